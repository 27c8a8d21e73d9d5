/*
 * Accepts jobs by JobTypeEnum value, resolves each value to a job class and a job group, and hands
 * the request to the inherited SolsaVel JobsManager under the enum member's name. The two
 * AssignJob overloads differ only in trigger kind, scheduler or event. Both go through
 * GetJobDataType, which throws for unsupported types before the base is called.
 * GetJobGroupByJobType is the override through which a job type name is mapped back to its group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.SolsaVel;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;
using FENROBEX.Site.Jobs;

namespace FENROBEX.Site
{
    public class JobsManager : FENROBEX.SolsaVel.JobsManager
    {
        /// <summary>
        /// Built once from every EventCode value. GetAvailableEvents hands out this same list
        /// instance, so a caller that changes it changes it for all callers.
        /// </summary>
        private static readonly List<EventCode> _AllEventsList = new List<EventCode>((EventCode[])Enum.GetValues(typeof(EventCode)));
        /// <summary>
        /// Holds every JobTypeEnum value; the select passes them through unchanged.
        /// GetAvailableJobsTypes returns this shared instance.
        /// </summary>
        private static readonly List<JobTypeEnum> _AllSiteJobs = new List<JobTypeEnum>((from x in ((JobTypeEnum[])Enum.GetValues(typeof(JobTypeEnum))) select x).ToArray());

        public JobsManager(string PhysicalName, SolsaVelLog Logger, FENROBEX.Scheduler.Scheduler Scheduler, EventManager EventManager, IDAL DAL, string DataRootDirectory)
            : base(PhysicalName, Logger, Scheduler, EventManager, DAL, DataRootDirectory)
        {
        }

        /// <summary>
        /// The enum member's name, for example SiteCOMTRADEGeneratorJob, is the job type string
        /// passed to the base.
        /// </summary>
        public string AssignJob(JobTypeEnum JobType, string JobDescription, Dictionary<string,object> JobData, JobParametersBase JobParameters, SchedulerTrigger TriggerDetails)
        {
            Type jobDataType = GetJobDataType(JobType);
            return base.AssignJob(JobType.ToString(), jobDataType, JobDescription, JobData, JobParameters, TriggerDetails);
        }

        public string AssignJob(JobTypeEnum JobType, string JobDescription, Dictionary<string, object> JobData, JobParametersBase JobParameters, EventTrigger TriggerDetails)
        {
            Type jobDataType = GetJobDataType(JobType);
            return base.AssignJob(JobType.ToString(), jobDataType, JobDescription, JobData, JobParameters, TriggerDetails);
        }

        /// <summary>
        /// Gets the avaiable jobs on the jobsmanager
        /// </summary>
        public List<JobTypeEnum> GetAvailableJobsTypes()
        { 
            return _AllSiteJobs;
        }
        public List<EventCode> GetAvailableEvents() 
        {
            return _AllEventsList;
        }


        /// <summary>
        /// Any value without a case here raises ArgumentException. A new enum member therefore
        /// needs a case here and in GetJobGroupByJobType before it can be assigned.
        /// </summary>
        protected Type GetJobDataType(JobTypeEnum JobType)
        {
            switch (JobType)
            {
                case JobTypeEnum.SiteCOMTRADEGeneratorJob:
                    return typeof(COMTRADEGeneratorJob);
                case JobTypeEnum.SitePQDIFGeneratorJob:
                    return typeof(PQDIFGeneratorJob);
                case JobTypeEnum.SitePQZIPGeneratorJob:
                    return typeof(PQZIPGeneratorJob);
                case JobTypeEnum.SiteNotificationGeneratorJob:
                    return typeof(NotificationGeneratorJob);
                case JobTypeEnum.SiteReportGeneratorJob:
                    return typeof(ReportGeneratorJob);
                case JobTypeEnum.SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob:
                    return typeof(DeviceFirmwareAndConfigurationUpdateGeneratorJob);
                case JobTypeEnum.SiteEnergyMeterJob:
                    return typeof(EnergyMeterJob);
                case JobTypeEnum.PriredorEventDetectionJob:
                    return typeof(PriredorEventDetectionJob);
                default:
                    throw new ArgumentException(string.Format("JobType '{0}' is not supported", JobType.ToString()));
            }
        }

        protected override string GetJobGroupByJobType(string JobType)
        {
            // IsDefined with a string matches member names only, case-sensitively, so a numeric
            // string such as "3" is rejected before Parse runs.
            if (!Enum.IsDefined(typeof(JobTypeEnum), JobType))
            {
                throw new ArgumentException("JobType is not valid");
            }
            JobTypeEnum jobTypeEnum = (JobTypeEnum) Enum.Parse(typeof (JobTypeEnum), JobType);

            // Only the firmware and configuration update job belongs to the Configuration group,
            // and every other listed type is Export. A defined value without a case gets an empty
            // group name.
            switch (jobTypeEnum)
            {
                case JobTypeEnum.SiteCOMTRADEGeneratorJob:
                    return "Export";
                case JobTypeEnum.SitePQDIFGeneratorJob:
                    return "Export";
                case JobTypeEnum.SitePQZIPGeneratorJob:
                    return "Export";
                case JobTypeEnum.SiteNotificationGeneratorJob:
                    return "Export";
                case JobTypeEnum.SiteReportGeneratorJob:
                    return "Export";
                case JobTypeEnum.SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob:
                    return "Configuration";
                case JobTypeEnum.SiteEnergyMeterJob:
                    return "Export";
                case JobTypeEnum.PriredorEventDetectionJob:
                    return "Export";               
                default:
                    return string.Empty;
            }
        }
    }
}
