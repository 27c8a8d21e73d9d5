/*
 * Polls a set of site components to see which ones hold binary data and summary data for the
 * window from StartTime to EndTime. Each component ends up sorted into sets of components that
 * have data, that have none, and that are unreachable. The constructor strips path prefixes from
 * the names. Each Wait method then queries the components that are still pending, through
 * ComponentsManager proxies, records a coverage ratio for each, drops the ones that are satisfied
 * or unreachable, and sleeps between rounds until none remain pending or the wait time runs out.
 * Progress goes out through eProgressChanged as the fraction of the wait time that has elapsed,
 * and setting StopJob makes the next per-component check throw JobInterruptedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Site.Jobs
{
    internal sealed class NodesDataChecker : IDisposable
    {
        /// <summary>
        /// NotifyProgressChanged always passes null as the obj argument.
        /// </summary>
        internal delegate void ProgressChangedHandler(NodesDataChecker Sender, double NewProgress, object obj);
        internal delegate void DisposingHandler(NodesDataChecker Sender);        

        /// <summary>
        /// Start and end of the window passed to every node query; their difference also scales the
        /// summary ratio.
        /// </summary>
        private DateTime _StartTime;
        private DateTime _EndTime;
        /// <summary>
        /// Names with any backslash path prefix removed, in input order; duplicates are kept here
        /// but collapse in the HashSets built by the Wait methods.
        /// </summary>
        private List<string> _ComponentsList;
        private ComponentsManager _SiteComponents;

        private bool _StopJob;

        private double _Progress;

        /// <summary>
        /// Maps a component name to its latest positive ratio; a later round overwrites an earlier
        /// value.
        /// </summary>
        private Dictionary<string, double> _ComponentsWithBinaryData;
        private Dictionary<string, double> _ComponentsWithSummaryData;
        /// <summary>
        /// Filled only after a wait finishes, with components that never got a positive ratio and
        /// are not in the unreachable set.
        /// </summary>
        private HashSet<string> _ComponentsWithNoBinaryData;
        private HashSet<string> _ComponentsWithNoSummaryData;
        /// <summary>
        /// Shared by both Wait methods, and nothing ever removes entries, so a component marked
        /// unreachable once stays marked for the life of the instance.
        /// </summary>
        private HashSet<string> _UnreachableComponents;

        public NodesDataChecker(DateTime StartTime, DateTime EndTime, List<string> ComponentsList, ComponentsManager SiteComponents)
        {
            _StartTime = StartTime;
            _EndTime = EndTime;
            _SiteComponents = SiteComponents;
            _Progress = 0;
            _ComponentsWithBinaryData = new Dictionary<string, double>();
            _ComponentsWithSummaryData = new Dictionary<string, double>();
            _ComponentsWithNoBinaryData = new HashSet<string>();
            _ComponentsWithNoSummaryData = new HashSet<string>();
            _UnreachableComponents = new HashSet<string>();

            // Example: "Site\\Area\\Node7" is stored as "Node7", so lookups and result keys use
            // the bare name.
            _ComponentsList = new List<string>();
            foreach (var component in ComponentsList)
            {
                _ComponentsList.Add(RemoveNodePath(component));
            }
        }                

        /// <summary>
        /// These properties return the live collections, so callers see results as the Wait methods
        /// fill them.
        /// </summary>
        public Dictionary<string, double> ComponentsWithBinaryData { get { return _ComponentsWithBinaryData; } }

        public HashSet<string> ComponentsWithNoBinaryData { get { return _ComponentsWithNoBinaryData; } }

        public Dictionary<string, double> ComponentsWithSummaryData { get { return _ComponentsWithSummaryData; } }

        public HashSet<string> ComponentsWithNoSummaryData { get { return _ComponentsWithNoSummaryData; } }

        public HashSet<string> UnreachableComponents { get { return _UnreachableComponents; } }

        /// <summary>
        /// The setter caps values above 1 and raises eProgressChanged on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public double CurrentProgress
        {
            get { return _Progress; }
            private set
            {
                if (value > 1)
                {
                    value = 1;
                }

                _Progress = value;
                NotifyProgressChanged(_Progress);
            }
        }

        /// <summary>
        /// MinimumPercentOfNodeDataToContinue is compared directly with the value
        /// CheckDataConsistency returns, so both must use the same scale.
        /// </summary>
        public void WaitUntillNodesHaveBinaryData(double MinimumPercentOfNodeDataToContinue, TimeSpan TimeToWaitForDataOnNodes)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();

            // A separate pending set, so satisfied or dropped components stop being polled while
            // _ComponentsList stays intact for the final classification.
            var componentsToCheck = new HashSet<string>(_ComponentsList);

            while (true)
            {
                // Removals are collected and applied after the loop because removing from a
                // HashSet while enumerating it throws InvalidOperationException.
                var componentsToRemove = new List<string>();

                foreach (string component in componentsToCheck)
                {
                    // Checked before each component, so a stop request takes effect within a round
                    // rather than only between rounds.
                    CheckStop();
                    double coverageFactor = 0;                    

                    ISolsaVelBase componentBase;
                    if (!_SiteComponents.TryGetComponentProxy(component, out componentBase))
                    {
                        // Если приложение не найдено, то узел или недоступен, или не существует
                        componentsToRemove.Add(component);
                        _UnreachableComponents.Add(component);
                    }
                    else
                    {                        
                        if (componentBase.GetObjectType() != SolsaVelType.Node)
                        {
                            componentsToRemove.Add(component);
                            _UnreachableComponents.Add(component);
                        }

                        IPQSNode nodeComponent = componentBase as IPQSNode;

                        // A failing query marks the component unreachable but leaves it pending
                        // with a ratio of 0, so it is retried next round; a later success does not
                        // take it out of the unreachable set.
                        try
                        {
                            coverageFactor = nodeComponent.CheckDataConsistency(_StartTime, _EndTime);
                        }
                        catch
                        {
                            _UnreachableComponents.Add(component);
                        }
                        
                        if (coverageFactor > 0)
                        {
                            _ComponentsWithBinaryData[component] = coverageFactor;
                        }

                        // Once a component reaches the threshold it is no longer polled, and its
                        // recorded ratio is frozen.
                        if (coverageFactor >= MinimumPercentOfNodeDataToContinue)
                        {
                            componentsToRemove.Add(component);
                        }
                    }
                }

                foreach (string removeComponent in componentsToRemove)
                {
                    componentsToCheck.Remove(removeComponent);
                }

                // Another round runs only while time remains and something is still pending.
                if (watch.Elapsed <= TimeToWaitForDataOnNodes && componentsToCheck.Count > 0)
                {
                    // Example: with a 10-minute wait and 150 s elapsed, progress is 150 / 600 =
                    // 0.25.
                    CurrentProgress = watch.Elapsed.TotalSeconds / TimeToWaitForDataOnNodes.TotalSeconds;
                    // The sleep is 1/100 of the wait time with a floor of 60 s: a 2-hour wait
                    // sleeps 72 s, while a 30-minute wait would give 18 s and is raised to 60 s.
                    TimeSpan sleepInterval = TimeSpan.FromSeconds(TimeToWaitForDataOnNodes.TotalSeconds / 100.0);

                    if (sleepInterval < TimeSpan.FromSeconds(60))
                    {
                        sleepInterval = TimeSpan.FromSeconds(60);
                    }

                    // The cast truncates fractional seconds, for example 72.5 s becomes 72 s;
                    // StopJob is not observed while the thread sleeps.
                    Thread.Sleep(1000 * ((int)sleepInterval.TotalSeconds));

                    // If the deadline passed during the sleep, the loop ends without a final round
                    // of queries.
                    if (watch.Elapsed <= TimeToWaitForDataOnNodes && componentsToCheck.Count > 0)
                    {
                        CurrentProgress = watch.Elapsed.TotalSeconds / TimeToWaitForDataOnNodes.TotalSeconds;

                        continue;
                    }
                }

                break;
            }

            // Components that were never unreachable but never reported a positive ratio are
            // recorded as having no binary data.
            foreach (string component in _ComponentsList)
            {
                if (!_ComponentsWithBinaryData.ContainsKey(component) && !_UnreachableComponents.Contains(component))
                {
                    _ComponentsWithNoBinaryData.Add(component);
                }
            }

            // Reported only on normal completion; a JobInterruptedException leaves progress at its
            // last value and the result sets partly filled.
            CurrentProgress = 1;
        }

        /// <summary>
        /// Same polling scheme as the binary check, but the ratio here is the share of the window
        /// that is not still awaiting recalculation.
        /// </summary>
        public void WaitUntillNodesHaveSummaryData(double MinimumPercentOfNodeDataToContinue, TimeSpan TimeToWaitForDataOnNodes)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();

            // With StartTime equal to EndTime, the division below yields infinity or NaN, and such
            // a ratio fails both threshold checks.
            TimeSpan interval = _EndTime - _StartTime;
            double minutes = interval.TotalMinutes;

            var componentsToCheck = new HashSet<string>(_ComponentsList);
            while (true)
            {
                var componentsToRemove = new List<string>();

                foreach (string component in componentsToCheck)
                {
                    CheckStop();
                    double recalcPercent = 0;

                    ISolsaVelBase componentBase;
                    if (!_SiteComponents.TryGetComponentProxy(component, out componentBase))
                    {
                        // Если приложение не найдено, то узел или недоступен, или не существует
                        componentsToRemove.Add(component);
                        _UnreachableComponents.Add(component);
                    }
                    else
                    {                        
                        if (componentBase.GetObjectType() != SolsaVelType.Node)
                        {
                            componentsToRemove.Add(component);
                            _UnreachableComponents.Add(component);
                        }

                        IPQSNode nodeComponent = componentBase as IPQSNode;

                        try
                        {
                            // CheckRecalcDuraion returns ticks; example: with a 60-minute window
                            // and 15 minutes left to recalculate, recalcPercent = 1 - 15 / 60 =
                            // 0.75; a recalculation longer than the window gives a negative ratio
                            // that is not recorded.
                            TimeSpan recalcTime = TimeSpan.FromTicks(nodeComponent.CheckRecalcDuraion(_StartTime, _EndTime));
                            double recalcMinutes = recalcTime.TotalMinutes;
                            recalcPercent = 1 - recalcMinutes / minutes;
                        }
                        catch
                        {
                            _UnreachableComponents.Add(component);
                        }
                        
                        if (recalcPercent > 0)
                        {
                            _ComponentsWithSummaryData[component] = recalcPercent;
                        }

                        if (recalcPercent >= MinimumPercentOfNodeDataToContinue)
                        {
                            componentsToRemove.Add(component);
                        }
                    }
                }

                foreach (string removeComponent in componentsToRemove)
                {
                    componentsToCheck.Remove(removeComponent);
                }

                // Same stopping and sleep rules as the binary pass: at least 60 s between rounds.
                if (watch.Elapsed <= TimeToWaitForDataOnNodes && componentsToCheck.Count > 0)
                {
                    CurrentProgress = watch.Elapsed.TotalSeconds / TimeToWaitForDataOnNodes.TotalSeconds;
                    TimeSpan sleepInterval = TimeSpan.FromSeconds(TimeToWaitForDataOnNodes.TotalSeconds / 100.0);

                    if (sleepInterval < TimeSpan.FromSeconds(60))
                    {
                        sleepInterval = TimeSpan.FromSeconds(60);
                    }
                    Thread.Sleep(1000 * ((int)sleepInterval.TotalSeconds));

                    if (watch.Elapsed <= TimeToWaitForDataOnNodes && componentsToCheck.Count > 0)
                    {
                        CurrentProgress = watch.Elapsed.TotalSeconds / TimeToWaitForDataOnNodes.TotalSeconds;
                        continue;
                    }
                }

                break;
            }

            // Unreachable entries from either pass exclude a component from this set.
            foreach (string component in _ComponentsList)
            {
                if (!_ComponentsWithSummaryData.ContainsKey(component) && !_UnreachableComponents.Contains(component))
                {
                    _ComponentsWithNoSummaryData.Add(component);
                }
            }

            CurrentProgress = 1;
        }

        /// <summary>
        /// Can be set from another thread; it takes effect at the next CheckStop call, not during a
        /// sleep.
        /// </summary>
        public bool StopJob { get { return _StopJob; } set { _StopJob = value; } }

        internal event ProgressChangedHandler eProgressChanged;
        private void NotifyProgressChanged(double NewProgress)
        {
            if (eProgressChanged != null)
            {
                eProgressChanged(this, NewProgress, null);
            }
        }

        internal event DisposingHandler eDisposing;
        private void NotifyDisposing()
        {
            if (eDisposing != null)
            {
                eDisposing(this);
            }
        }

        /// <summary>
        /// The exception propagates out of the running Wait method and stops it immediately.
        /// </summary>
        private void CheckStop()
        {
            if (_StopJob)
            {
                throw new JobInterruptedException();
            }
        }

        /// <summary>
        /// Only backslash separators are recognised; a name ending in a backslash becomes an empty
        /// string.
        /// </summary>
        private string RemoveNodePath(string NodeNameWithPath)
        {
            string retString = string.Empty;

            int lastSlash = NodeNameWithPath.LastIndexOf('\\');
            
            if (lastSlash != -1)
            {
                retString = NodeNameWithPath.Substring(lastSlash + 1);
            }
            else
            {
                retString = NodeNameWithPath;
            }

            return retString;
        }

        /// <summary>
        /// Only raises eDisposing; the checker releases no other resources.
        /// </summary>
        public void Dispose()
        {
            NotifyDisposing();
        }  
    }
}
