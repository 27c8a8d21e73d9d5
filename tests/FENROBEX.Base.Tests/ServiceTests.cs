using System;
using System.Threading;
using FENROBEX.Service;
using TelroLor;
using Xunit;

namespace FENROBEX.Base.Tests
{
    public class ServiceTests
    {
        private class CountingService : FENROBEXService
        {
            public int Runs;
            public readonly SemaphoreSlim Ran = new SemaphoreSlim(0);
            // A run ends once Release is set.
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim(true);

            public CountingService() : base("Counting")
            {
            }

            public override void Init()
            {
                AddOperation(1, () => { Interlocked.Increment(ref Runs); Ran.Release(); Release.Wait(5000); }, PQZTimeSpan.FromMilliseconds(200));
            }
        }

        [Fact]
        public void OperationRunsOnItsTimerUntilStop()
        {
            CountingService service = new CountingService();
            service.Init();
            service.Start();
            Assert.Equal(FENROBEXServiceStatusEnum.Running, service.Status);

            // A second run shows the timer is started again after each run.
            Assert.True(service.Ran.Wait(5000));
            Assert.True(service.Ran.Wait(5000));
            Thread.Sleep(50);
            service.Stop();
            int runs = service.Runs;
            Thread.Sleep(500);

            Assert.Equal(FENROBEXServiceStatusEnum.Stopped, service.Status);
            Assert.Equal(runs, service.Runs);
            Assert.Throws<ArgumentException>(() => service.RunOperation(2));
        }

        [Fact]
        public void AServiceStoppedDuringARunDoesNotRunAgain()
        {
            CountingService service = new CountingService();
            service.Release.Reset();
            service.Init();
            service.Start();
            Assert.True(service.Ran.Wait(5000));

            service.Stop();
            service.Release.Set();
            Thread.Sleep(600);

            Assert.Equal(1, service.Runs);
        }
    }
}
