using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Threading;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Triggers;
using Quartz.Simpl;
using Xunit;

namespace FENROBEX.Scheduler.Tests
{
    public class SchedulerTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>Counts its runs per task ID, as the server's schedule task receives it.</summary>
        public class CountingJob : IJob
        {
            public static readonly ConcurrentDictionary<string, int> Runs = new ConcurrentDictionary<string, int>();
            public static readonly ConcurrentDictionary<string, CountdownEvent> Done = new ConcurrentDictionary<string, CountdownEvent>();

            public void Execute(IJobExecutionContext context)
            {
                string id = context.JobDetail.JobDataMap.GetString("TaskID");
                Runs.AddOrUpdate(id, 1, (k, v) => v + 1);
                if (Done[id].CurrentCount > 0)
                {
                    Done[id].Signal();
                }
            }
        }

        /// <summary>Runs until interrupted, reading what a global trigger listener added.</summary>
        public class WaitingJob : IInterruptableJob
        {
            public static readonly ManualResetEventSlim Started = new ManualResetEventSlim();
            public static readonly ManualResetEventSlim Stopped = new ManualResetEventSlim();
            public static object SeenGlobal;
            private readonly ManualResetEventSlim interrupted = new ManualResetEventSlim();

            public void Execute(IJobExecutionContext context)
            {
                SeenGlobal = context.MergedJobDataMap.Get("GlobalObjects");
                Started.Set();
                interrupted.Wait(Wait);
                Stopped.Set();
            }

            public void Interrupt()
            {
                interrupted.Set();
            }
        }

        private class AddingListener : ITriggerListener
        {
            public string Name { get { return "Adder"; } }
            public void TriggerFired(Trigger trigger, JobExecutionContext context) { context.MergedJobDataMap.Put("GlobalObjects", "global"); }
            public bool VetoJobExecution(Trigger trigger, JobExecutionContext context) { return false; }
            public void TriggerMisfired(Trigger trigger) { }
            public void TriggerComplete(Trigger trigger, JobExecutionContext context, SchedulerInstruction code) { }
        }

        [Fact]
        public void SchedulerRunsTheJobOnItsTriggerAndStopsAtShutdown()
        {
            NameValueCollection props = new NameValueCollection();
            props["quartz.scheduler.instanceName"] = "RunsTheJob";
            props["quartz.threadPool.threadCount"] = "2";
            IScheduler scheduler = new StdSchedulerFactory(props).GetScheduler();
            CountingJob.Done["task1"] = new CountdownEvent(3);
            try
            {
                scheduler.Start();
                IJobDetail job = JobBuilder.Create<CountingJob>().WithIdentity("task1", null).Build();
                job.JobDataMap["TaskID"] = "task1";
                ITrigger trigger = new SimpleTriggerImpl("task1", null, DateTimeOffset.UtcNow, null, SimpleTrigger.RepeatIndefinitely, TimeSpan.FromMilliseconds(200));

                scheduler.ScheduleJob(job, trigger);

                Assert.True(CountingJob.Done["task1"].Wait(Wait));
            }
            finally
            {
                scheduler.Shutdown(true);
            }
            int runs = CountingJob.Runs["task1"];
            Thread.Sleep(600);
            Assert.Equal(runs, CountingJob.Runs["task1"]);
            Assert.True(scheduler.IsShutdown);
            Assert.Throws<SchedulerException>(() => scheduler.Start());
        }

        [Fact]
        public void PausedJobFiresOnlyOnceResumed()
        {
            NameValueCollection props = new NameValueCollection();
            props["quartz.scheduler.instanceName"] = "PausesTheJob";
            IScheduler scheduler = new StdSchedulerFactory(props).GetScheduler();
            CountingJob.Done["task2"] = new CountdownEvent(1);
            try
            {
                scheduler.Start();
                IJobDetail job = JobBuilder.Create<CountingJob>().WithIdentity("task2", null).Build();
                job.JobDataMap["TaskID"] = "task2";
                scheduler.ScheduleJob(job, new SimpleTriggerImpl("task2", null, DateTimeOffset.UtcNow.AddMilliseconds(300), null, 0, TimeSpan.Zero));
                scheduler.PauseJob("task2", null);

                Assert.False(CountingJob.Done["task2"].Wait(TimeSpan.FromSeconds(1)));
                Assert.Equal(TriggerState.Paused, scheduler.GetTriggerState("task2", null));
                scheduler.ResumeJob("task2", null);

                Assert.True(CountingJob.Done["task2"].Wait(Wait));
            }
            finally
            {
                scheduler.Shutdown(true);
            }
        }

        [Fact]
        public void RunningJobIsInterruptedAndSeesTheGlobalListenersData()
        {
            // As FENROBEX.Scheduler sets its schedulers up: a shared pool, its own job store, a
            // global trigger listener that adds data to every run.
            SimpleThreadPool pool = new SimpleThreadPool(2, ThreadPriority.BelowNormal);
            pool.Initialize();
            DirectSchedulerFactory.Instance.CreateScheduler("Interrupts", "Interrupts", pool, new RAMJobStore());
            IScheduler scheduler = DirectSchedulerFactory.Instance.GetScheduler("Interrupts");
            try
            {
                scheduler.AddGlobalTriggerListener(new AddingListener());
                scheduler.Start();
                scheduler.ScheduleJob(new JobDetail("waiting", "jobs", typeof(WaitingJob)), new SimpleTrigger("now", "jobs", DateTime.UtcNow));

                Assert.True(WaitingJob.Started.Wait(Wait));
                Assert.Single(scheduler.GetCurrentlyExecutingJobs());
                Assert.True(scheduler.Interrupt("waiting", "jobs"));
                Assert.True(WaitingJob.Stopped.Wait(Wait));
                Assert.Equal("global", WaitingJob.SeenGlobal);
            }
            finally
            {
                scheduler.Shutdown(true);
            }
            Assert.Null(DirectSchedulerFactory.Instance.GetScheduler("Interrupts"));
        }
    }
}
