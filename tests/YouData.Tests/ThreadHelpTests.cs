/*
 * Checks ThreadHelp's setup of a SmartThreadPool and its work-item groups. A group runs all queued
 * items, never more at once than its concurrency, and passes each item's argument to the per-item
 * callback. It calls the idle handler when done, and a suspended group waits for Start.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Amib.Threading;
using Xunit;
using YouData;

namespace YouData.Tests
{
    public class ThreadHelpTests
    {
        [Fact]
        public void A_group_runs_its_items_with_the_per_item_and_idle_callbacks()
        {
            List<object> finished = new List<object>();
            ManualResetEvent idle = new ManualResetEvent(false);
            int running = 0, most = 0;
            // Concurrency 2, not suspended: six 20 ms items, so at most two may overlap, and the
            // callback gets each argument from 0 to 5.
            IWorkItemsGroup group = ThreadHelp.Init_Group(ThreadHelp.Init_STP(), state => { lock (finished) finished.Add(state); }, g => idle.Set(), 2, false, WorkItemPriority.Normal);

            for (int i = 0; i < 6; i++)
            {
                group.QueueWorkItem<int>(n =>
                {
                    int now = Interlocked.Increment(ref running);
                    lock (finished) most = System.Math.Max(most, now);
                    Thread.Sleep(20);
                    Interlocked.Decrement(ref running);
                }, i);
            }

            Assert.True(idle.WaitOne(5000));
            // Items may finish in any order, so the arguments are sorted before comparing.
            Assert.Equal(new object[] { 0, 1, 2, 3, 4, 5 }, finished.ToArray().OrderBy(o => (int)o));
            Assert.True(most <= 2);
        }

        [Fact]
        public void A_suspended_group_runs_only_after_Start()
        {
            SmartThreadPool stp = ThreadHelp.Init_STP();
            ManualResetEvent idle = new ManualResetEvent(false);
            bool ran = false;
            IWorkItemsGroup group = ThreadHelp.Init_Group(stp, null, g => idle.Set(), 1, true, WorkItemPriority.Normal);

            group.QueueWorkItem<bool>(v => ran = v, true);
            // The pool going idle with ran still false shows that a suspended group hands nothing
            // to the pool until Start.
            stp.WaitForIdle();
            Assert.False(ran);

            group.Start();
            Assert.True(idle.WaitOne(5000));
            Assert.True(ran);
            // Without a pool, Init_Group gives no group at all.
            Assert.Null(ThreadHelp.Init_Group(null, null, null, 1, false, WorkItemPriority.Normal));
        }
    }
}
