/*
 * Reports when a fixed delay has passed between updates and keeps any overshoot, so the average
 * rate holds.
 */
using System;

namespace GallaVia
{
	public class UpdateFrequencyHandler
	{
		/// <summary>
		/// Derived from Delay, so setting a frequency of 4 stores a 0.25 s delay.
		/// </summary>
		public double Frequency { get => 1 / Delay.TotalSeconds; set => Delay = TimeSpan.FromSeconds(1 / value); }
		public TimeSpan Delay { get; set; }
		public double RemainingTime { get; set; }

		public UpdateFrequencyHandler (double frequency) => Frequency = frequency;

		public UpdateFrequencyHandler (TimeSpan delay) => Delay = delay;

		public bool UpdateNow(double elapsedSeconds)
		{
			RemainingTime -= elapsedSeconds;

			if (RemainingTime < 0) {
				// A remaining time of -0.05 s with a 0.25 s delay becomes 0.2 s, so a late frame
				// shortens the next wait. Reset, or the starting value 0, makes the next positive
				// call return true.
				RemainingTime = Mathn.Clamp(0, RemainingTime + Delay.TotalSeconds, Delay.TotalSeconds);
				return true;
			}

			return false;
		}

		public bool UpdateNow(TimeSpan elapsedTime) => UpdateNow(elapsedTime.TotalSeconds);

		public void Reset () => RemainingTime = 0;
	}
}
