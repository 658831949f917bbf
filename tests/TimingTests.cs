/*
 * Checks the timing helpers by passing elapsed times straight to Repeater, UpdateFrequencyHandler
 * and SpawnFrequencyHandler, so each call sequence is a trace of their clocks with no real
 * waiting. TaskPool and Optimization run real actions and are awaited, with counters updated
 * through Interlocked because the actions may run concurrently.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace GallaVia.Tests
{
    public class TimingTests
    {
        [Fact]
        public void RepeaterInvokesAfterDelayAtMostOncePerUpdate()
        {
            int invokes = 0;
            var repeater = new Repeater(() => invokes++, 3, 1, 0.5f);
            // Traced: 1.4 in total fires nothing and 1.6 fires once. A step of 5 fires only once
            // more, so missed calls are not made up. By the end the count stops at three, and
            // Update returns true.
            Assert.False(repeater.Update(1.4f));
            Assert.Equal(0, invokes);
            Assert.False(repeater.Update(0.2f));
            Assert.Equal(1, invokes);
            Assert.False(repeater.Update(5f));
            Assert.Equal(2, invokes);
            Assert.True(repeater.Update(0.1f));
            Assert.True(repeater.Update(5f));
            Assert.Equal(3, invokes);
        }

        [Fact]
        public void TriggerReadsOnce()
        {
            var trigger = new Trigger();
            Assert.False(trigger.Triggered);
            trigger.Set();
            // GetSilently reads the flag without clearing it, since Triggered still shows true
            // afterwards.
            Assert.True(trigger.GetSilently());
            Assert.True(trigger.Triggered);
            Assert.False(trigger.Get());
        }

        [Fact]
        public void UpdateFrequencyHandlerFiresOncePerDelayAndCarriesOvershoot()
        {
            var handler = new UpdateFrequencyHandler(4);
            // The first call fires at once. The third call of 0.1 fires again and leaves
            // RemainingTime at 0.2. A whole second then fires just once and leaves RemainingTime
            // at 0, so an overshoot that large is not carried.
            Assert.True(handler.UpdateNow(0.1));
            Assert.False(handler.UpdateNow(0.1));
            Assert.True(handler.UpdateNow(0.1));
            Assert.Equal(0.2, handler.RemainingTime, 6);
            Assert.True(handler.UpdateNow(TimeSpan.FromSeconds(1)));
            Assert.Equal(0, handler.RemainingTime);
        }

        [Fact]
        public void SpawnFrequencyHandlerWaitsWithinItsBounds()
        {
            var spawner = new SpawnFrequencyHandler(100, 500);
            // With bounds 100 and 500, the first call spawns; a step of 0.097 after that is too
            // soon, while a step of 0.5 is enough.
            Assert.True(spawner.SpawnNow(0.001));
            Assert.False(spawner.SpawnNow(0.097));
            Assert.True(spawner.SpawnNow(0.5));
        }

        [Fact]
        public async Task TaskPoolRunsNoMoreThanItsCapacity()
        {
            var pool = new TaskPool(2);
            int running = 0, most = 0, done = 0;
            for (int i = 0; i < 6; i++)
                await pool.EnqueueTaskAsync(() =>
                {
                    int now = Interlocked.Increment(ref running);
                    // most records the peak number of actions running together; the lock keeps the
                    // read and the write of that maximum from interleaving.
                    lock (pool) most = Math.Max(most, now);
                    Thread.Sleep(20);
                    Interlocked.Decrement(ref running);
                    Interlocked.Increment(ref done);
                });
            await pool.WaitAll();
            Assert.Equal(2, pool.Capacity);
            // The lower bound is 1 because the six 20 ms actions need not overlap, but the count
            // may never exceed the capacity of 2.
            Assert.InRange(most, 1, 2);
            Assert.Equal(6, done);
        }

        [Fact]
        public async Task RunAllRunsEveryItem()
        {
            var items = new ConcurrentBag<int>();
            await TaskPool.RunAll(Enumerable.Range(0, 10), i => items.Add(i));
            Assert.Equal(Enumerable.Range(0, 10), items.OrderBy(i => i));

            var indexes = new ConcurrentBag<int>();
            // For items 0 to 2, the third argument is called with 1, 2 and 3 rather than with the
            // items themselves.
            await TaskPool.RunAll(Enumerable.Range(0, 3), i => { }, indexes.Add);
            Assert.Equal(new[] { 1, 2, 3 }, indexes.OrderBy(i => i));
        }

        [Fact]
        public async Task WaitAllSurfacesATaskException()
        {
            var pool = new TaskPool(2);
            await pool.EnqueueTaskAsync((Action)(() => throw new InvalidOperationException()));
            // WaitAll rethrows the task's own exception type, not a wrapper, and RunAll does the
            // same when one item fails while the others still sleep.
            await Assert.ThrowsAsync<InvalidOperationException>(() => pool.WaitAll());
            await Assert.ThrowsAsync<InvalidOperationException>(() => TaskPool.RunAll(Enumerable.Range(0, 8), i =>
            {
                if (i == 0) throw new InvalidOperationException();
                Thread.Sleep(20);
            }));
        }

        [Fact]
        public async Task MeasureCallsTheActionOnceMoreThanReps()
        {
            int calls = 0;
            // Measure returns one timing per repetition but calls the action four times for three;
            // MeasureAsync does the same, taking calls from 4 to 8.
            Assert.Equal(3, Optimization.Measure(3, () => calls++).Length);
            Assert.Equal(4, calls);
            Assert.Equal(3, (await Optimization.MeasureAsync(3, () => Interlocked.Increment(ref calls))).Length);
            Assert.Equal(8, calls);
        }
    }
}
