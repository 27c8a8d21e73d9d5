using System;
using System.Threading.Tasks;
using FENROBEX.Server.Common.Scheduler;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The throttle that starts queued tasks, one slot per drain loop.</summary>
    public class LongRunningSchedulerTests
    {
        [Fact]
        public void ATaskThatFaultsDoesNotKeepItsSlotFromTheTasksQueuedAfterIt()
        {
            var scheduler = new LongRunningScheduler(1);
            Task faulting = scheduler.QueueTask(new Task(() => { throw new InvalidOperationException("fails"); }));
            Task next = scheduler.QueueTask(new Task(() => { }));

            Assert.True(next.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(faulting.IsFaulted);
        }
    }
}
