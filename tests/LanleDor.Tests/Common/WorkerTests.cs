/*
 * Tests Worker<int> and WorkerOutputManager<int> through ListWorker, whose OnRun counts its
 * passes, drains DataStore into Items under a lock and then calls Pause. The manager test starts
 * two workers and outputs four items to both. It checks that each worker got the valid items in
 * order, and that after StopAll a new item is not taken. The second test shows that a paused
 * worker runs OnRun again with no new data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class WorkerTests
    {
        /// <summary>
        /// Drains its queue like the service's workers, then pauses; a negative item throws.
        /// </summary>
        private sealed class ListWorker : Worker<int>
        {
            /// <summary>
            /// Snapshot reads Items on the test thread while OnRun adds on the worker's thread, so
            /// both sides lock on the list.
            /// </summary>
            public readonly List<int> Items = new List<int>();
            public int Passes;

            protected override void OnRun()
            {
                // Passes is raised with Interlocked because the test thread reads it while the
                // worker increments it.
                Interlocked.Increment(ref this.Passes);
                while (!this.DataStore.IsEmpty)
                {
                    int item = this.DataStore.Next();
                    if (item < 0)
                    {
                        // Throwing ends the pass with the remaining items still queued for a later
                        // pass.
                        throw new InvalidOperationException("bad item");
                    }

                    lock (this.Items)
                    {
                        this.Items.Add(item);
                    }
                }

                // Pause ends the pass; the second test shows that a paused worker calls OnRun
                // again even with an empty queue.
                this.Pause();
            }

            public int[] Snapshot()
            {
                lock (this.Items)
                {
                    return this.Items.ToArray();
                }
            }
        }

        [Fact]
        public void ManagerHandsItemsToStartedWorkersInOrderAndStopsThem()
        {
            var manager = new WorkerOutputManager<int>();
            var first = new ListWorker();
            var second = new ListWorker();
            manager.Tasks.Add(first);
            manager.Tasks.Add(second);
            manager.StartAll();

            // The throwing item is reported and the next pass takes the items after it.
            foreach (var item in new[] { 1, -1, 2, 3 })
            {
                manager.Output(item);
            }

            // Each worker must end up with 1, 2 and 3: the -1 is never added, and every item
            // reaches both workers.
            Assert.True(SpinWait.SpinUntil(() => first.Snapshot().Length == 3 && second.Snapshot().Length == 3, 5000));
            Assert.Equal(new[] { 1, 2, 3 }, first.Snapshot());
            Assert.Equal(new[] { 1, 2, 3 }, second.Snapshot());

            manager.StopAll();
            manager.Output(4);
            // The sleep gives a stopped worker time to take 4 if it still ran, so an unchanged
            // snapshot shows that it did not.
            Thread.Sleep(300);
            Assert.Equal(new[] { 1, 2, 3 }, first.Snapshot());
        }

        [Fact]
        public void PausedWorkerRunsAgainWithoutNewData()
        {
            // The service's XML worker marks old files on each pass, also when no data comes.
            var worker = new ListWorker();
            worker.Start();
            try
            {
                // Three passes within 5 seconds with nothing queued show that Pause does not wait
                // for data.
                Assert.True(SpinWait.SpinUntil(() => worker.Passes >= 3, 5000));
            }
            finally
            {
                worker.Stop();
            }
        }
    }
}
