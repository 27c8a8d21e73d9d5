using System.Collections.Generic;

using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// Client-side description of one job; subclasses override the On... hooks to fill in trigger
    /// and scheduling details.
    /// </summary>
    public class JobBase
    {
        #region embedded classes
        
        public enum TriggerType
        {
            Manual,
            Scheduled,
            EventTriggered,
            // Names the server and other parts use.
            None,
            Unknown
        }

        #endregion

        #region internal parameters

        public SolsaVelDescriptor Component;
        public TriggerType TrigType;
        public string JobID;
        public string JobName;
        public UIElements.Main.Wizard.JobWizard.JobType JobEnumType;

        public Dictionary<string, string> SelectedComponents; // key = component name, value = component serialize data

        /// <summary>
        /// Stays null until a caller assigns job-specific data.
        /// </summary>
        public object JobData = null;
        public Dictionary<int, string> Templates;

        #endregion
        
        
        #region constructor
        
        public JobBase()
        {
            //Initalize the SelectedComponents dictionary that will hold the
            //list of selected components added in addition to the selected component
            //associated with this job.
            SelectedComponents = new Dictionary<string, string>();
            // Templates also starts empty, so callers can add entries without a null check.
            Templates = new Dictionary<int, string>();
        }

        #endregion


        #region public methods

        /// <summary>
        /// The base hook does nothing, so the dictionary is left unchanged unless a subclass
        /// overrides OnGetTriggerDetails.
        /// </summary>
        public void GetTriggerDetails(Dictionary<string, object> dictionary)
        {
            OnGetTriggerDetails(dictionary);
        }

        /// <summary>
        /// The same applies here: jobParams is untouched unless a subclass overrides
        /// OnGetEffectiveSchedulingDetails.
        /// </summary>
        public void GetEffectiveSchedulingDetails(Server.Common.Jobs.JobParametersBase jobParams)
        {
            OnGetEffectiveSchedulingDetails(jobParams);
        }

        #endregion


        #region virtual methods

        protected virtual void OnGetTriggerDetails(Dictionary<string, object> dictionary)
        {
        }

        protected virtual void OnGetEffectiveSchedulingDetails(Server.Common.Jobs.JobParametersBase jobParams)
        {
        }


        #endregion
    }
}
