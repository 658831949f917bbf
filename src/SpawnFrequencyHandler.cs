/*
 * Decides each frame whether to spawn, spacing spawns by random millisecond intervals between the
 * two bounds.
 */
using System;

namespace GallaVia
{
	public class SpawnFrequencyHandler
	{
		private int minInterval;
		private int maxInterval;
		private Random rnd;

		/// <summary>
		/// Starts at 0, so the first call with positive elapsed time spawns.
		/// </summary>
		private double timeToNextUpdate;

		public SpawnFrequencyHandler(int minInterval, int maxInterval)
		{
			this.minInterval = minInterval;
			this.maxInterval = maxInterval;
			rnd = new Random();
		}

		public bool SpawnNow(double elapsedSeconds)
		{
			timeToNextUpdate -= elapsedSeconds;

			// It's time to spawn
			if (timeToNextUpdate < 0)
			{
				// Random.Next excludes its upper bound, so each draw falls in [minInterval,
				// maxInterval).
				var frameTimeMilliseconds = rnd.Next(minInterval, maxInterval);
				double frameTimeSeconds = (double)frameTimeMilliseconds / 1000;
				double maxFrameTimeSeconds = (double)maxInterval / 1000;
				// The overshoot carries over: with -0.1 s left and a draw of 700 ms, the next wait
				// is 0.6 s before it is passed to Mathn.Clamp with 0 and maxInterval in seconds.
				timeToNextUpdate = Mathn.Clamp(0, timeToNextUpdate + frameTimeSeconds, maxFrameTimeSeconds);

				return true;
			}

			return false;
		}
	}
}
