/*
 * Fires OnRepeat a set number of times at fixed intervals after an optional delay, driven by the
 * elapsed seconds passed to Update.
 */
using System;

namespace GallaVia
{
	public class Repeater
	{
		public float TotalInvokes { get; private set; }
		public float Interval { get; private set; }
		public float Delay { get; private set; }
		public float ElapsedTime { get; private set; }
		public int ElapsedInvokes { get; private set; }
		public event Action OnRepeat;

		public Repeater (Action onRepeat, float totalInvokes, float interval, float delay = 0) {
			OnRepeat += onRepeat;
			TotalInvokes = totalInvokes;
			Interval = interval;
			Delay = delay;
			// Starts at minus the delay, so the first call fires after delay plus one interval.
			// With delay 2 and interval 1, it fires once the total elapsed time reaches 3.
			ElapsedTime = -delay;
			ElapsedInvokes = 0;
		}

		public bool Update (float elapsedSeconds) {
			ElapsedTime += elapsedSeconds;
			// Fires at most once per Update; if several intervals passed, the remaining calls
			// follow on later updates. The cast truncates toward zero, so negative time during the
			// delay gives 0 and fires nothing.
			if ((int)(ElapsedTime / Interval) > ElapsedInvokes && ElapsedInvokes < TotalInvokes)
				Invoke();

			return ElapsedInvokes >= TotalInvokes;
		}

		private void Invoke()
		{
			OnRepeat();
			ElapsedInvokes++;
		}
	}
}
