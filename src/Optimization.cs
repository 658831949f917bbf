using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace GallaVia
{
	public static class Optimization {
		/// <summary>
		/// Measures how many CPU ticks it takes for certain piece of code to execute. If you want milliseconds, divide 'Stopwatch.Frequency' by 1000.
		/// Useful for micro-optimization when comparing multiple methods.
		/// </summary>
		public static long[] Measure(int reps, Action action)
		{
			// Warms-up
			action();

			// Setup stopwatch
			var s = new Stopwatch ();
			// A reps of zero returns an empty array after the single warm-up call; a negative reps
			// throws.
			var results = new long[reps];

			for(int i = 0; i < reps; i++) {
				s.Restart();
				action();
				s.Stop();

				results[i] = s.ElapsedTicks;
			}

			return results;
		}

		/// <summary>
		/// Measures how many CPU ticks it takes for certain piece of code to execute. If you want milliseconds, divide 'Stopwatch.Frequency' by 1000.
		/// Useful for micro-optimization when comparing multiple methods.
		/// Asynchronous Measurment.
		/// </summary>
		public static async Task<long[]> MeasureAsync (int reps, Action action)
		{
			// Warms-up
			action();

			// Setup stopwatch
			var stopwatch = new Stopwatch();
			var results = new long[reps];

			for (int i = 0; i < reps; i++)
			{
				stopwatch.Restart();
				// Each tick count includes the cost of scheduling onto the thread pool, not only
				// the action itself.
				await Task.Run(action);
				stopwatch.Stop();

				results[i] = stopwatch.ElapsedTicks;
			}

			return results;
		}

		/// <summary>
		/// Measures how many CPU ticks it takes for certain piece of code to execute. If you want milliseconds, divide 'Stopwatch.Frequency' by 1000.
		/// Useful for micro-optimization when comparing multiple methods.
		/// Asynchronous Multitasked Measurment.
		/// </summary>
		public static async Task<long[][]> MeasureAsync (int reps, int taskCount, Action action)
		{
			// All measurement loops run concurrently, so the per-task timings affect one another.
			// The result holds one array per task, in the order the tasks were started.
			var tasks = new List<Task<long[]>>(taskCount);
			for (int i = 0; i < taskCount; i++)
				tasks.Add(MeasureAsync(reps, action));

			return await Task.WhenAll(tasks);
		}
	}
}
