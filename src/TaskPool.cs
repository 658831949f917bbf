/*
 * Runs delegates on the thread pool while keeping their tasks in a fixed number of slots, which is
 * the list's starting capacity (processor count by default). An enqueue adds a new slot while the
 * list is below capacity. Once the list is full, it polls every retryInterval milliseconds for a
 * completed task and overwrites that slot. The task an enqueue returns finishes when the work has
 * been started, not when it ends; WaitAll is what waits for the started work. RunAll wraps this
 * for a sequence: one fresh pool, one enqueue per item, then WaitAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GallaVia
{
	public class TaskPool
	{
		/// <summary>
		/// The list only grows by Add while Count is below Capacity, so it never passes its
		/// starting capacity and Capacity stays fixed.
		/// </summary>
		protected volatile List<Task> taskList;
		/// <summary>
		/// Static, so every TaskPool instance checks and fills its slots under this same lock.
		/// </summary>
		protected static object QueueLock { get; } = new object();
		public IEnumerable<Task> TaskList => taskList;
		protected int Count => taskList.Count;
		public int Capacity => taskList.Capacity;

		/// <summary>
		/// Creates a TaskPool with default capacity <see cref="Environment.ProcessorCount"/>
		/// </summary>
		public TaskPool () : this(Environment.ProcessorCount) { }

		/// <summary>
		/// Creates a TaskPool with a <paramref name="capacity"/>
		/// </summary>
		public TaskPool (int capacity) {
			taskList = new List<Task>(capacity);
		}
		

		/// <summary>
		/// Blocks the calling thread until the work has taken a slot; it does not wait for the work
		/// to finish.
		/// </summary>
		[Obsolete ("Use EnqueueTaskAsync().Wait() instead")]
		public void EnqueueTask (Action action, int retryInterval = 1) => EnqueueTaskAsync(action, retryInterval).Wait ();
		[Obsolete ("Use EnqueueTaskAsync().Wait() instead")]
		public void EnqueueTask (Action action, CancellationToken cancellationToken, int retryInterval = 1) => EnqueueTaskAsync(action, cancellationToken, retryInterval).Wait ();
		[Obsolete ("Use EnqueueTaskAsync().Wait() instead")]
		public void EnqueueTask (Func<Task> func, int retryInterval = 1) => EnqueueTaskAsync(func, retryInterval).Wait ();
		[Obsolete ("Use EnqueueTaskAsync().Wait() instead")]
		public void EnqueueTask (Func<Task> func, CancellationToken cancellationToken, int retryInterval = 1) => EnqueueTaskAsync(func, cancellationToken, retryInterval).Wait ();

		public async Task EnqueueTaskAsync (Action action, int retryInterval = 1)
		{
			// Fast path: a free slot exists, so the task is added without polling.
			lock (QueueLock)
			{
				if (Count < Capacity)
				{
					taskList.Add(Task.Run(action));
					return;
				}
			}

			// The lock is released between polls, so other enqueuers are not held up during the
			// delay.
			while (true)
			{
				lock (QueueLock)
				{
					// A faulted or cancelled task counts as completed. A faulted one is kept inside
					// the task that replaces it, so WaitAll still surfaces its exception.
					int index = taskList.FindIndex(t => t.IsCompleted);

					if (index >= 0)
					{
						taskList[index] = KeepFault(taskList[index], Task.Run(action));
						return;
					}
				}

				await Task.Delay(retryInterval);
			}
		}

		/// <summary>
		/// If the token is cancelled before the work starts, the task ends up cancelled, which
		/// counts as completed and lets its slot be reused.
		/// </summary>
		public async Task EnqueueTaskAsync (Action action, CancellationToken cancellationToken, int retryInterval = 1)
		{
			lock (QueueLock)
			{
				if (Count < Capacity)
				{
					taskList.Add(Task.Run(action, cancellationToken));
					return;
				}
			}

			while (true)
			{
				lock (QueueLock)
				{
					int index = taskList.FindIndex(t => t.IsCompleted);

					if (index >= 0)
					{
						taskList[index] = KeepFault(taskList[index], Task.Run(action, cancellationToken));
						return;
					}
				}

				await Task.Delay(retryInterval);
			}
		}

		/// <summary>
		/// Task.Run unwraps the task the function returns, so the slot stays busy until that inner
		/// task ends, not only until the function returns.
		/// </summary>
		public async Task EnqueueTaskAsync (Func<Task> func, int retryInterval = 1)
		{
			lock (QueueLock)
			{
				if (Count < Capacity)
				{
					taskList.Add(Task.Run(func));
					return;
				}
			}

			while (true)
			{
				lock (QueueLock)
				{
					int index = taskList.FindIndex(t => t.IsCompleted);

					if (index >= 0)
					{
						taskList[index] = KeepFault(taskList[index], Task.Run(func));
						return;
					}
				}

				await Task.Delay(retryInterval);
			}
		}

		public async Task EnqueueTaskAsync (Func<Task> func, CancellationToken cancellationToken, int retryInterval = 1)
		{
			lock (QueueLock)
			{
				if (Count < Capacity)
				{
					taskList.Add(Task.Run(func, cancellationToken));
					return;
				}
			}

			while (true)
			{
				lock (QueueLock)
				{
					int index = taskList.FindIndex(t => t.IsCompleted);

					if (index >= 0)
					{
						taskList[index] = KeepFault(taskList[index], Task.Run(func, cancellationToken));
						return;
					}
				}

				await Task.Delay(retryInterval);
			}
		}

		/// <summary>
		/// Items are enqueued one at a time and in order, with a 10 ms pause after each one takes a
		/// slot.
		/// </summary>
		public async Task EnqueueTaskAsync (IEnumerable<Action> actions, int retryInterval = 1)
		{
			foreach(var action in actions) {
				await EnqueueTaskAsync(action, retryInterval);
				await Task.Delay(10);
			}
		}

		public async Task EnqueueTaskAsync (IEnumerable<Action> actions, CancellationToken cancellationToken, int retryInterval = 1)
		{
			foreach(var action in actions) {
				await EnqueueTaskAsync(action, cancellationToken, retryInterval);
				await Task.Delay(10);
			}
		}

		public async Task EnqueueTaskAsync (IEnumerable<Func<Task>> funcs, int retryInterval = 1)
		{
			foreach(var func in funcs) {
				await EnqueueTaskAsync(func, retryInterval);
				await Task.Delay(10);
			}
		}

		public async Task EnqueueTaskAsync (IEnumerable<Func<Task>> funcs, CancellationToken cancellationToken, int retryInterval = 1)
		{
			foreach(var func in funcs) {
				await EnqueueTaskAsync(func, cancellationToken, retryInterval);
				await Task.Delay(10);
			}
		}

		/// <summary>
		/// Task.WhenAll takes its own copy of the list when called, so work enqueued later is not
		/// awaited. Any fault kept by KeepFault surfaces here.
		/// </summary>
		public Task WaitAll () => Task.WhenAll (TaskList.Where (t => t != null));

		/// <summary>
		/// The task that takes a faulted task's slot also carries that fault.
		/// </summary>
		private static Task KeepFault (Task replaced, Task next) => replaced.IsFaulted ? Task.WhenAll (replaced, next) : next;

		/// <summary>
		/// A null sequence or delegate returns at once with nothing run. Each foreach iteration has
		/// its own t, so each queued lambda works on its own item.
		/// </summary>
		public static async Task RunAll<T> (IEnumerable<T> enumerable, Action<T> action) {
			if (enumerable == null || action == null)
				return;
			var taskPool = new TaskPool();
			foreach (var t in enumerable)
				await taskPool.EnqueueTaskAsync(() => action.Invoke(t));

			await taskPool.WaitAll();
		}

		public static async Task RunAll<T> (IEnumerable<T> enumerable, Action<T> action, CancellationToken cancellationToken) {
			if (enumerable == null || action == null)
				return;
			var taskPool = new TaskPool();
			foreach (var t in enumerable)
				await taskPool.EnqueueTaskAsync(() => action.Invoke(t), cancellationToken);

			await taskPool.WaitAll();
		}

		/// <summary>
		/// indexAction runs on the caller after each item takes a slot and receives a 1-based
		/// count; three items give 1, 2, 3. The count reports started items, not finished ones.
		/// </summary>
		public static async Task RunAll<T> (IEnumerable<T> enumerable, Action<T> action, Action<int> indexAction) {
			if (enumerable == null || action == null)
				return;
			var taskPool = new TaskPool();
			int index = 0;
			foreach (var t in enumerable) {
				await taskPool.EnqueueTaskAsync(() => action.Invoke(t));
				indexAction(++index);
			}

			await taskPool.WaitAll();
		}

		public static async Task RunAll<T> (IEnumerable<T> enumerable, Action<T> action, CancellationToken cancellationToken, Action<int> indexAction) {
			if (enumerable == null || action == null)
				return;
			var taskPool = new TaskPool();
			int index = 0;
			foreach (var t in enumerable) {
				await taskPool.EnqueueTaskAsync(() => action.Invoke(t), cancellationToken);
				indexAction(++index);
			}

			await taskPool.WaitAll();
		}

		/// <summary>
		/// The async lambda is passed as a Func&lt;Task&gt;, so each slot is held until that item's
		/// task completes.
		/// </summary>
		public static async Task RunAll<T> (IEnumerable<T> enumerable, Func<T, Task> func) {
			if (enumerable == null || func == null)
				return;
			var taskPool = new TaskPool();
			foreach (var t in enumerable)
				await taskPool.EnqueueTaskAsync(async () => await func.Invoke(t));

			await taskPool.WaitAll();
		}

		public static async Task RunAll<T> (IEnumerable<T> enumerable, Func<T, Task> func, CancellationToken cancellationToken) {
			if (enumerable == null || func == null)
				return;
			var taskPool = new TaskPool();
			foreach (var t in enumerable)
				await taskPool.EnqueueTaskAsync(async () => await func.Invoke(t), cancellationToken);

			await taskPool.WaitAll();
		}
		public static async Task RunAll<T> (IEnumerable<T> enumerable, Func<T, Task> func, Action<int> indexAction) {
			if (enumerable == null || func == null)
				return;
			var taskPool = new TaskPool();
			int index = 0;
			foreach (var t in enumerable) {
				await taskPool.EnqueueTaskAsync(async () => await func.Invoke(t));
				indexAction(++index);
			}

			await taskPool.WaitAll();
		}
		public static async Task RunAll<T> (IEnumerable<T> enumerable, Func<T, Task> func, CancellationToken cancellationToken, Action<int> indexAction) {
			if (enumerable == null || func == null)
				return;
			var taskPool = new TaskPool();
			int index = 0;
			foreach (var t in enumerable) {
				await taskPool.EnqueueTaskAsync(async () => await func.Invoke(t), cancellationToken);
				indexAction(++index);
			}

			await taskPool.WaitAll();
		}
	}
}
