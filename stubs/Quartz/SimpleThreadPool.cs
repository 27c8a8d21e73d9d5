// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.Scheduler calls): the registry serves
// Quartz only from 3.x on, whose API differs. A fixed set of worker threads the jobs run on.
using System;
using System.Collections.Generic;
using System.Threading;

using Quartz.Spi;

namespace Quartz.Simpl
{
    /// <summary>
    /// ThreadCount worker threads, started by Initialize (once, however often it is called). A
    /// runnable handed in after Shutdown still runs, on a thread of its own.
    /// </summary>
    public class SimpleThreadPool : IThreadPool
    {
        private readonly object sync = new object();
        private readonly Queue<IThreadRunnable> work = new Queue<IThreadRunnable>();
        private readonly List<Thread> workers = new List<Thread>();
        private int threadCount;
        private ThreadPriority threadPriority = ThreadPriority.Normal;
        private int available;
        private bool initialized;
        private bool isShutdown;

        public SimpleThreadPool(int threadCount, ThreadPriority threadPriority)
        {
            ThreadCount = threadCount;
            ThreadPriority = threadPriority;
        }

        public int ThreadCount
        {
            get { return threadCount; }
            set { threadCount = value; }
        }

        public ThreadPriority ThreadPriority
        {
            get { return threadPriority; }
            set { threadPriority = value; }
        }

        public int PoolSize
        {
            get { return threadCount; }
        }

        public void Initialize()
        {
            lock (sync)
            {
                if (initialized)
                {
                    return;
                }
                if (threadCount <= 0)
                {
                    throw new SchedulerConfigException("Thread count must be > 0");
                }
                initialized = true;
                for (int i = 0; i < threadCount; i++)
                {
                    Thread t = new Thread(WorkerLoop);
                    t.Name = "SimpleThreadPoolWorker" + "-" + (i + 1);
                    t.Priority = threadPriority;
                    workers.Add(t);
                    available++;
                    t.Start();
                }
            }
        }

        private void WorkerLoop()
        {
            while (true)
            {
                IThreadRunnable runnable;
                lock (sync)
                {
                    while (work.Count == 0 && !isShutdown)
                    {
                        Monitor.Wait(sync);
                    }
                    if (work.Count == 0)
                    {
                        return;
                    }
                    runnable = work.Dequeue();
                }
                try
                {
                    runnable.Run();
                }
                catch (Exception)
                {
                    // A failing runnable must not take its worker down.
                }
                lock (sync)
                {
                    available++;
                    Monitor.PulseAll(sync);
                }
            }
        }

        public bool RunInThread(IThreadRunnable runnable)
        {
            if (runnable == null)
            {
                return false;
            }
            lock (sync)
            {
                while (available < 1 && !isShutdown)
                {
                    Monitor.Wait(sync, 500);
                }
                if (!isShutdown)
                {
                    available--;
                    work.Enqueue(runnable);
                    Monitor.PulseAll(sync);
                    return true;
                }
            }
            Thread last = new Thread(runnable.Run);
            last.Name = "SimpleThreadPoolWorker" + "-LastJob";
            last.Priority = threadPriority;
            last.Start();
            return true;
        }

        public int BlockForAvailableThreads()
        {
            lock (sync)
            {
                while (available < 1 && !isShutdown)
                {
                    Monitor.Wait(sync, 500);
                }
                return isShutdown ? 1 : available;
            }
        }

        /// <summary>Lets the workers end once the queued work is done; waits for them when asked.</summary>
        public void Shutdown(bool waitForJobsToComplete)
        {
            Thread[] toJoin;
            lock (sync)
            {
                isShutdown = true;
                Monitor.PulseAll(sync);
                toJoin = workers.ToArray();
            }
            if (waitForJobsToComplete)
            {
                foreach (Thread t in toJoin)
                {
                    if (t != Thread.CurrentThread)
                    {
                        t.Join();
                    }
                }
            }
        }
    }

    /// <summary>Finds a type by assembly-qualified name, or by full name in the loaded assemblies.</summary>
    public class SimpleTypeLoadHelper : ITypeLoadHelper
    {
        public void Initialize()
        {
        }

        public Type LoadType(string name)
        {
            if (name == null)
            {
                return null;
            }
            Type t = Type.GetType(name, false);
            if (t != null)
            {
                return t;
            }
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name, false);
                if (t != null)
                {
                    return t;
                }
            }
            throw new TypeLoadException("Could not load type '" + name + "'.");
        }
    }
}
