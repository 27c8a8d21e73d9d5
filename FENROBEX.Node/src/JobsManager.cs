/*
 * Node job manager that passes its construction arguments to the SolsaVel base and adds enum-typed
 * entry points over it. Both AssignJob overloads resolve a data type through GetJobDataType, then
 * forward the job type's enum name to the base AssignJob with either a scheduler trigger or an
 * event trigger. GetJobGroupByJobType parses that string back into the enum, and two helpers list
 * the job type and event code enum values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.DataComposers.GraphComposer;
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.SolsaVel;
using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;

namespace FENROBEX.Node
{
	public class JobsManager : FENROBEX.SolsaVel.JobsManager
	{
	    public JobsManager(string PhysicalName, SolsaVelLog Logger, FENROBEX.Scheduler.Scheduler Scheduler, EventManager EventManager, IDAL DAL, string DataRootDirectory)
	        : base(PhysicalName, Logger, Scheduler, EventManager, DAL, DataRootDirectory)
	    {
	    }
        
        //////////////////////////////////////////////////////////

        /// <summary>
		/// Add Jobs to be executed by job scheduler for given trigger
		/// </summary>
        public string AssignJob(JobTypeEnum JobType, string JobDescription, Dictionary<string, object> JobData, JobParametersBase JobParameters, SchedulerTrigger TriggerDetails)
        {
            // GetJobDataType runs before the base call, so an ArgumentException from it leaves no
            // job assigned.
            Type JobDataType = GetJobDataType(JobType);
            return base.AssignJob(JobType.ToString(), JobDataType, JobDescription, JobData, JobParameters, TriggerDetails);
		}

		/// <summary>
		/// Add Jobs to be executed by job scheduler for event
		/// </summary>
        public string AssignJob(JobTypeEnum JobType, string JobDescription, Dictionary<string, object> JobData, JobParametersBase JobParameters, EventTrigger TriggerDetails)
		{
            Type JobDataType = GetJobDataType(JobType);
            return base.AssignJob(JobType.ToString(), JobDataType, JobDescription, JobData, JobParameters, TriggerDetails);
        }

        //////////////////////////////////////////////////////////

        public JobTypeEnum[] GetAvailableJobsTypes()
        {
            // Enum.GetValues yields values sorted by their underlying numbers, not by declaration
            // order, and members sharing a number appear once per name.
            JobTypeEnum[] Types = Enum.GetValues(typeof(JobTypeEnum)).Cast<JobTypeEnum>().ToArray();
            return Types;
        }

        public EventCode[] GetAvailableEvents()
        {
            EventCode[] Events = Enum.GetValues(typeof(EventCode)).Cast<EventCode>().ToArray();
            return Events;
        }

        protected Type GetJobDataType(JobTypeEnum JobType)
        {
            throw new ArgumentException(string.Format("JobType '{0}' is not supported", JobType.ToString()));
        }

        protected override string GetJobGroupByJobType(string JobType)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for any name not in
            // JobTypeEnum, so only exact enum names, such as JobType.ToString() from AssignJob,
            // are accepted.
            JobTypeEnum jobTypeEnum = (JobTypeEnum)Enum.Parse(typeof(JobTypeEnum), JobType);

            switch (jobTypeEnum)
            {

                // With no cases listed, every job type that parses falls to default and gets an
                // empty group name.
                default: return string.Empty;
            }
        }
	}
}
