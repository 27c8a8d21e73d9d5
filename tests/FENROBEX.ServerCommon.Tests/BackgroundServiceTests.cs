using System;
using System.Threading;
using FENROBEX.Server.Common.Threading;
using Xunit;

namespace FENROBEX.ServerCommon.Tests
{
    public class BackgroundServiceTests
    {
        enum Op { Work, Block, Tick }

        class Service : BackgroundServiceHandler
        {
            public int Ticks;

            public Service() : base("BackgroundServiceTests", TimeSpan.FromMilliseconds(10)) { }

            protected override HandlersCollection GetHandlers() { return AutoGenerateHandlers(typeof(Op)); }

            void DoWork() { }
            void DoBlock() { Thread.Sleep(Timeout.Infinite); }
            void DoTick() { Interlocked.Increment(ref Ticks); }

            public void Request(Op op) { Run((int)op); }
            public void TickEvery(TimeSpan interval) { SetPeriodicOperation((int)Op.Tick, interval, false); }

            // As the data coordinator and the FTP file fetcher do, every status change requests work.
            protected override void OnStatusChanged(BackgroundServiceStatus NewStatus, BackgroundServiceStatus OldStatus) { Run((int)Op.Work); }
            protected override void OnException(int Op, Exception ex) { }
        }

        static bool Within(TimeSpan limit, Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow + limit;
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(10);
            return condition();
        }

        [Fact]
        public void APeriodicOperationSetWhileRunningIsRun()
        {
            using (Service service = new Service())
            {
                Assert.True(service.StartSync(TimeSpan.FromSeconds(5)));
                service.TickEvery(TimeSpan.FromMilliseconds(50));
                Assert.True(Within(TimeSpan.FromSeconds(5), () => service.Ticks > 0));
            }
        }

        [Fact]
        public void AServiceAbortedAfterAStopTimedOutStartsAndKeepsRunning()
        {
            Service service = new Service();
            Assert.True(service.StartSync(TimeSpan.FromSeconds(5)));
            service.Request(Op.Block);
            Assert.True(Within(TimeSpan.FromSeconds(5), () => service.CurrentProcess == (int)Op.Block));
            Assert.False(service.StopSync(TimeSpan.FromMilliseconds(200)));

            Thread abort = new Thread(service.Abort) { IsBackground = true };
            abort.Start();
            Assert.True(abort.Join(TimeSpan.FromSeconds(10)));
            Assert.Equal(BackgroundServiceHandler.BackgroundServiceStatus.Stopped, service.ServiceStatus);

            Assert.True(service.StartSync(TimeSpan.FromSeconds(5)));
            Thread.Sleep(300);
            Assert.Equal(BackgroundServiceHandler.BackgroundServiceStatus.Running, service.ServiceStatus);
            service.Dispose();
        }
    }
}
