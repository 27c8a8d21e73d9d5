/*
 * Wraps one job and the component record it belongs to, and turns that job's status into cell and
 * tooltip text. The status comes from the parent site record's Jobs status list and is copied into
 * a string dictionary keyed by name. The dictionary is built the first time a cell or tooltip asks
 * for it and is rebuilt only by RefreshJobStatuses. TryGetJobStatus reads that dictionary
 * directly, so it needs the dictionary to be built first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Jobs;
using System.Globalization;

namespace FENROBEX.Client.Winform.Utils
{
    public class JobRecord
    {
        public JobColumnsData ColumnsData;

        public JobRecord(SolsaVelRecord comp, JobBase.TriggerType triggerType)
        {
            ColumnsData = new JobColumnsData();
            _ParentComponent = comp;

            // The Scheduled trigger type gets a schedule-trigger job; any other trigger type gets
            // an event-trigger job.
            if (triggerType == JobBase.TriggerType.Scheduled)
            {
                _Job = new JobScheduleTrigger();
            }
            else
            {
                _Job = new JobEventTrigger();
            }

            _TriggerType = triggerType;
        }

        public JobRecord(SolsaVelRecord comp, JobBase.TriggerType triggerType, JobType jobType)
        {
            ColumnsData = new JobColumnsData();
            _ParentComponent = comp;

            // Only COMTRADE has its own job class; every other job type leaves _Job null and falls
            // through to the same trigger-type choice as the other constructor.
            switch (jobType)
            {
                case JobType.COMTRADE:

                    _Job = new JobCOMTRADEEventTrigger();

                    break;

            }


            if (_Job == null)
            {
                if (triggerType == JobBase.TriggerType.Scheduled)
                {
                    _Job = new JobScheduleTrigger();
                }
                else
                {
                    _Job = new JobEventTrigger();
                }
            }

            // The given trigger type is stored even when a COMTRADE job was created.
            _TriggerType = triggerType;
        }

        private JobBase.TriggerType _TriggerType;
        private JobBase _Job;
        private SolsaVelRecord _ParentComponent;

        public JobBase Job
        {
            get { return _Job; }
            set { _Job = value; }
        }

        public SolsaVelRecord ParentComponent
        {
            get { return _ParentComponent; }
        }

        public bool IsJobStatusesValid
        {
            get
            {
                // This is true as soon as the dictionary has been built, even when no matching job
                // was found and it is empty.
                if( _JobStatuses == null)
                {
                    return false;
                }
                return true;
            }
        }

        public JobBase.TriggerType TriggerType
        {
            get { return _TriggerType; }
            set { _TriggerType = value; }
        }


        /// <summary>
        /// Values are stored as strings: booleans as "True"/"False", times as tick counts and
        /// progress in invariant culture, and the cell methods parse them back.
        /// </summary>
        private Dictionary<string, string> _JobStatuses;


        public string GetComponentStatuseForCell(Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders Column, out double ProgressVal, out string RealValue)
        {
            RealValue = string.Empty;
            string val = string.Empty;

            // Columns that have no case below return "###".
            string returnVal = "###";
            string comp_Name = _ParentComponent.PhysicalName;
            ProgressVal = 0;

            // While the parent's status is not valid, the job status column shows the initializing
            // text and any other column shows an empty string, and the cache is not built.
            if (_ParentComponent.IsStatusValid == false)
            {
                if (Column == Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.JobStatus)
                {
                    returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_JobStatus_Initializing") + "...";
                    RealValue = "INITIALIZING";
                }
                else
                {
                    returnVal = string.Empty;
                }
                return returnVal;
            }

            if (_JobStatuses == null)
            {
                _JobStatuses = GetJobStatus();
            }


            switch (Column)
            {
                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.JobStatus:
                    // GetJobStatus adds IsExecuting together with the other keys, so a missing key
                    // means no job with this ID was found in the site status.
                    if (_JobStatuses.TryGetValue("IsExecuting", out val) == false)
                    {
                        RealValue = "INITIALIZING";
                        returnVal = "###";
                    }
                    else
                    {
                        bool isExcuting;
                        // If the value cannot be parsed as a bool, the display text stays "###",
                        // but RealValue still gets the raw value below.
                        if (bool.TryParse(val, out isExcuting))
                        {
                            if (isExcuting)
                            {
                                bool isExcutingJobCanceling = false;
                                string isExcutingJobCancelingValue;
                                if (_JobStatuses.TryGetValue("JobExecutionStatus", out isExcutingJobCancelingValue))
                                {
                                    // "Canceling" is compared with the text of the stored
                                    // execution status.
                                    if (isExcutingJobCancelingValue == "Canceling")
                                    {
                                        isExcutingJobCanceling = true;
                                    }
                                }

                                if (isExcutingJobCanceling == false)
                                {
                                    returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_JobStatus_Running");
                                    string ProgressString = string.Empty;
                                    double ProgressD;

                                    if (_JobStatuses.TryGetValue("Progress", out ProgressString))
                                    {
                                        // Progress is stored as a fraction and parsed with the
                                        // invariant culture it was written in. For example, "0.42"
                                        // gives a ProgressVal of 42. While the job is not running,
                                        // or is being canceled, ProgressVal stays 0.
                                        if (double.TryParse(ProgressString, NumberStyles.Float, CultureInfo.InvariantCulture, out ProgressD))
                                        {
                                            ProgressVal = ProgressD * 100;
                                        }
                                    }
                                }
                                else
                                {
                                    returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_JobStatus_Canceling") + "...";
                                }
                            }
                            else
                            {
                                returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_JobStatus_NotRunning");
                            }
                        }
                        RealValue = val;
                    }

                    break;

                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.LastOperation:
                    if (_JobStatuses.TryGetValue("LastExecution", out val) == false)
                    {
                        RealValue = "";
                        returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_LastOperation_StatusUnavailable");
                    }
                    else
                    {
                        // The value is a tick count written by GetJobStatus; a zero tick count
                        // equals DateTime.MinValue and is shown as "never".
                        DateTime dt_UTC = new DateTime(Int64.Parse(val));
                        if (DateTime.MinValue == dt_UTC)
                        {
                            returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_LastOperation_StatusNever");
                        }
                        else
                        {
                            DateTime dt;
                            dt = Globals.FromUTCToLocalTime(dt_UTC);
                            string date = dt.ToShortDateString();
                            string time = dt.ToShortTimeString();
                            try
                            {
                                // The translated format is filled with the local date as {0} and
                                // the local time as {1}. If string.Format throws, the fallback
                                // text joins the UTC value and the local date.
                                returnVal = string.Format(LanguagePack.Instance.Translate("MAIN_Jobs_NextOperation_StatusDateTime"), date, time);
                            }
                            catch
                            {
                                returnVal = dt_UTC.ToString() + " at " + date;
                            }
                        }

                        RealValue = val;
                    }
                    break;

                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.NextOperation:

                    // Here DateTime.MaxValue marks "never", and the unavailable and never texts
                    // are shared with the LastOperation column.
                    if (_JobStatuses.TryGetValue("NextFireTimeUtc", out val) == false)
                    {
                        RealValue = "";
                        returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_LastOperation_StatusUnavailable");
                    }
                    else
                    {
                        DateTime dt_UTC = new DateTime(Int64.Parse(val));
                        if (DateTime.MaxValue == dt_UTC)
                        {
                            returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_LastOperation_StatusNever");
                        }
                        else
                        {
                            DateTime dt;
                            dt = Globals.FromUTCToLocalTime(dt_UTC);
                            string date = dt.ToShortDateString();
                            string time = dt.ToShortTimeString();
                            try
                            {
                                // The same date and time format key is used as in the
                                // LastOperation case.
                                returnVal = string.Format(LanguagePack.Instance.Translate("MAIN_Jobs_NextOperation_StatusDateTime"), date, time);
                            }
                            catch
                            {
                                returnVal = dt_UTC.ToString() + " at " + date;
                            }
                        }

                        RealValue = val;
                    }
                    break;

                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.LastResult:

                    // The last result is shown exactly as it is stored.
                    if (_JobStatuses.TryGetValue("LastResult", out val) == false)
                    {
                        RealValue = "";
                        returnVal = LanguagePack.Instance.Translate("MAIN_Jobs_LastOperation_StatusUnavailable");
                    }
                    else
                    {
                        RealValue = val;
                        returnVal = val;
                    }

                    break;


            }

            return returnVal;
        }

        /// <summary>
        /// Only the Components column gets a tooltip; every other column returns an empty string,
        /// and Title is always empty. Unlike the cell method, this builds the cache without
        /// checking whether the parent's status is valid.
        /// </summary>
        public string GetToolTipTextForCell(Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders Column, out string Title)
        {
            Title = string.Empty;
            string returnVal = string.Empty;

            if (_JobStatuses == null)
            {
                _JobStatuses = GetJobStatus();
            }

            string val;

            switch (Column)
            {
                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.Components:
                    System.Text.StringBuilder tip = new System.Text.StringBuilder();
                    tip.Append(LanguagePack.Instance.Translate("Task ID"));
                    tip.Append(" : ");
                    // Each label and value pair ends with a line break. The type lines are added
                    // only when a matching job was found in the status.
                    tip.AppendLine(_Job.JobID);

                    tip.Append(LanguagePack.Instance.Translate("Task Name"));
                    tip.Append(" : ");
                    tip.AppendLine(_Job.JobName);

                    if (_JobStatuses.TryGetValue("JobType", out val))
                    {
                        tip.Append(LanguagePack.Instance.Translate("Task Type"));
                        tip.Append(" : ");
                        tip.AppendLine(val);
                    }

                    if (_JobStatuses.TryGetValue("TriggerType", out val))
                    {
                        tip.Append(LanguagePack.Instance.Translate("Trigger Type"));
                        tip.Append(" : ");
                        tip.AppendLine(val);
                    }

                    returnVal = tip.ToString();
                    break;

            }

            return returnVal;
        }

        public bool TryGetJobStatus(string status, out string value)
        {
            // If no cell or tooltip has built the dictionary yet, it is still null and this call
            // throws; check IsJobStatusesValid first.
            return _JobStatuses.TryGetValue(status, out value);
        }

        public void RefreshJobStatuses()
        {
            // Outside of this call the dictionary is built only once, so call it to pick up newer
            // status from the parent component.
            _JobStatuses = GetJobStatus();
        }

        private Dictionary<string, string> GetJobStatus()
        {
            // An empty dictionary is returned when the parent is not a site record, has no Jobs
            // status, or that status is not a list of JobStatus.
            Dictionary<string, string> jobStatuses = new Dictionary<string, string>();

            SolsaVelSiteRecord comp = _ParentComponent as SolsaVelSiteRecord;
            if (comp == null)
            {
                return jobStatuses;
            }

            object jobStatusObj = null;
            comp.TryGetStatus(SiteParameter.Jobs, out jobStatusObj);
            if (jobStatusObj == null)
            {
                return jobStatuses;
            }

            List<JobStatus> jobStatusList = jobStatusObj as List<JobStatus>;
            if (jobStatusList == null)
            {
                return jobStatuses;
            }

            //Search for the job
            foreach (JobStatus job in jobStatusList)
            {
                // Jobs are matched by comparing the status Name with this job's ID; the loop stops
                // at the first match.
                if (job.Name != _Job.JobID)
                {
                    continue;
                }

                // Trigger types other than timed and event are reported as Scheduled.
                JobBase.TriggerType trigerType = JobBase.TriggerType.Scheduled;


                if (job.TriggerType == TriggerTypeEnum.TimedTrigger)
                {
                    trigerType = JobBase.TriggerType.Scheduled;
                }
                else if (job.TriggerType == TriggerTypeEnum.EventTrigger)
                {
                    trigerType = JobBase.TriggerType.EventTriggered;
                }

                // Add cannot meet a duplicate key here, because the dictionary is new and the loop
                // exits after the first match.
                jobStatuses.Add("TriggerType", trigerType.ToString());
                jobStatuses.Add("Name", job.Name);
                jobStatuses.Add("Description", job.Description);
                jobStatuses.Add("JobType", job.JobType);
                jobStatuses.Add("IsExecuting", job.IsExecuting.ToString());
                jobStatuses.Add("LastExecution", job.LastExecution.Ticks.ToString());

                if (job.ExecutingInstances != null)
                {
                    // With several executing instances, each one overwrites these two keys, so the
                    // last one's values remain; with none, the keys are absent and the cell shows
                    // no progress.
                    foreach (var executingDetail in job.ExecutingInstances)
                    {
                        jobStatuses["Progress"] = executingDetail.Progress.ToString(CultureInfo.InvariantCulture);
                        jobStatuses["JobExecutionStatus"] = executingDetail.JobExecutionStatus.ToString();
                    }
                }

                jobStatuses.Add("LastResult", job.LastResult.ToString());
                // Stored as ticks, so the NextOperation cell can compare it with
                // DateTime.MaxValue.
                jobStatuses.Add("NextFireTimeUtc", job.NextFireTime.Ticks.ToString());

                break;

            }

            return jobStatuses;
        }

    }
}
