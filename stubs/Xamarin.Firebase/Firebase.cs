// Stand-in for Xamarin's Firebase bindings (Xamarin.Firebase): no Google back end is reached. FirebaseApp and
// FirebaseAnalytics keep what the app gives them (events are kept in memory); the job dispatcher keeps the
// scheduled jobs by tag and runs a job's service when asked to (Run), as the device's scheduler would.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; private set; }
        public static FirebaseApp InitializeApp(Context context) => Instance ?? (Instance = new FirebaseApp());
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();
        public static FirebaseAnalytics GetInstance(Context context) => _instance;
        public readonly List<Tuple<string, Bundle>> Events = new List<Tuple<string, Bundle>>();
        public void LogEvent(string name, Bundle parameters) { lock (Events) Events.Add(Tuple.Create(name, parameters)); }
        public void SetUserProperty(string name, string value) { }

        public static class Param
        {
            public const string ItemId = "item_id";
            public const string ItemName = "item_name";
            public const string ContentType = "content_type";
        }
        public static class Event
        {
            public const string SelectContent = "select_content";
        }
    }
}

namespace Firebase.JobDispatcher
{
    public enum Lifetime { UntilNextBoot = 1, Forever = 2 }
    public enum Constraint { OnUnmeteredNetwork = 1, OnAnyNetwork = 2, DeviceCharging = 4, DeviceIdle = 8 }

    public class JobTrigger : Java.Lang.Object
    {
        internal JobTrigger(int windowStart, int windowEnd) { WindowStart = windowStart; WindowEnd = windowEnd; }
        public int WindowStart { get; }
        public int WindowEnd { get; }
    }

    public static class Trigger
    {
        public static JobTrigger Now => new JobTrigger(0, 0);
        public static JobTrigger ExecutionWindow(int windowStart, int windowEnd) => new JobTrigger(windowStart, windowEnd);
    }

    public interface IJobParameters : IJavaObject
    {
        string Tag { get; }
        Bundle Extras { get; }
    }

    public class Job : Java.Lang.Object, IJobParameters
    {
        internal Type Service;
        public string Tag { get; internal set; }
        public Bundle Extras { get; internal set; } = new Bundle();
        public JobTrigger Trigger { get; internal set; }
        public bool ReplaceCurrent { get; internal set; }
        public Lifetime Lifetime { get; internal set; }
        public Constraint[] Constraints { get; internal set; }

        public class Builder : Java.Lang.Object
        {
            readonly Job _job = new Job();
            public Builder SetService<T>(string tag) where T : JobService { _job.Service = typeof(T); _job.Tag = tag; return this; }
            public Builder SetTag(string tag) { _job.Tag = tag; return this; }
            public Builder SetTrigger(JobTrigger trigger) { _job.Trigger = trigger; return this; }
            public Builder SetReplaceCurrent(bool replace) { _job.ReplaceCurrent = replace; return this; }
            public Builder SetConstraints(Constraint[] constraints) { _job.Constraints = constraints; return this; }
            public Builder SetLifetime(Lifetime lifetime) { _job.Lifetime = lifetime; return this; }
            public Builder SetRecurring(bool recurring) => this;
            public Builder SetExtras(Bundle extras) { _job.Extras = extras; return this; }
            public Job Build() => _job;
        }
    }

    public abstract class JobService : Service
    {
        protected JobService() { }
        public abstract bool OnStartJob(IJobParameters job);
        public abstract bool OnStopJob(IJobParameters job);
        /// <summary>The jobs reported finished, with whether each asked to be run again.</summary>
        public static readonly List<Tuple<string, bool>> Finished = new List<Tuple<string, bool>>();
        public void JobFinished(IJobParameters job, bool needsReschedule) { lock (Finished) Finished.Add(Tuple.Create(job.Tag, needsReschedule)); }
        public override IBinder OnBind(Intent intent) => null;
    }

    /// <summary>Keeps the scheduled jobs by tag (a job with ReplaceCurrent replaces one of its tag).</summary>
    public class FirebaseJobDispatcher : Java.Lang.Object
    {
        public const int ScheduleResultSuccess = 0;
        public const int CancelResultSuccess = 0;
        static readonly Dictionary<string, Job> _jobs = new Dictionary<string, Job>();
        public static IReadOnlyDictionary<string, Job> Scheduled { get { lock (_jobs) return new Dictionary<string, Job>(_jobs); } }
        public Job.Builder NewJobBuilder() => new Job.Builder();
        public int Schedule(Job job)
        {
            lock (_jobs)
            {
                if (_jobs.ContainsKey(job.Tag) && !job.ReplaceCurrent) return 1;
                _jobs[job.Tag] = job;
            }
            return ScheduleResultSuccess;
        }
        public int Cancel(string tag) { lock (_jobs) _jobs.Remove(tag); return CancelResultSuccess; }
        public int CancelAll() { lock (_jobs) _jobs.Clear(); return CancelResultSuccess; }

        /// <summary>Runs a scheduled job as the device would: creates its service and calls OnStartJob.</summary>
        public static bool Run(string tag)
        {
            Job job;
            lock (_jobs) if (!_jobs.TryGetValue(tag, out job)) return false;
            var service = (JobService)Activator.CreateInstance(job.Service, true);
            service.OnCreate();
            return service.OnStartJob(job);
        }
    }

    public static class FirebaseJobDispatcherHelpers
    {
        public static FirebaseJobDispatcher CreateJobDispatcher(this Context context) => new FirebaseJobDispatcher();
    }
}
