// Written from its callers (the job wizards, JobRecord, SolsaVelSiteRecord.AssignJob; the original file is not in
// the sources): a job that the server runs when one of its templates' events comes; the trigger sent to the
// server lists those templates.
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;

namespace FENROBEX.Client.Winform.Utils
{
    public class JobEventTrigger : JobBase
    {
        public JobEventTrigger() : base()
        {
            TrigType = JobBase.TriggerType.EventTriggered;
        }

        protected override void OnGetTriggerDetails(Dictionary<string, object> dictionary)
        {
            dictionary.Add("TriggerDetail", new EventTrigger(Templates.Keys.ToList<int>()));
        }
    }

    /// <summary>
    /// An event-triggered COMTRADE export job.
    /// </summary>
    public class JobCOMTRADEEventTrigger : JobEventTrigger
    {
        public JobCOMTRADEEventTrigger() : base()
        {
            JobEnumType = UIElements.Main.Wizard.JobWizard.JobType.COMTRADE;
        }
    }
}
