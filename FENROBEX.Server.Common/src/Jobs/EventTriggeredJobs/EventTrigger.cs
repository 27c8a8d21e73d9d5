using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    /// <summary>
    /// A trigger that fires a job on events from the templates listed in EventsTemplates. Name and
    /// group default so that every new instance has a unique identity.
    /// </summary>
    [DataContract]
    public class EventTrigger : Trigger
    {
        /// <summary>
        /// Used whenever a null trigger group or job group is given.
        /// </summary>
        public const string DEFAULT_GROUP = "DEFAULT";

        private string _TriggerName;
        private string _TriggerGroup;
        private string _JobName;
        private string _JobGroup;
        private string _Description;
        private int _Priority;
        private EventTriggerErrorInstruction _ErrorInstruction;
        private DataMap _JobData;
        private List<int> _EventsTemplates;

        private Key _Key;

        public EventTrigger()
            : base(TriggerTypeEnum.Event)
        {
            // A fresh GUID makes each trigger's name unique without the caller setting one.
            _TriggerName = Guid.NewGuid().ToString();
            _TriggerGroup = DEFAULT_GROUP;
            _EventsTemplates = new List<int>();
        }

        public EventTrigger(List<int> EventsTemplates)
            : base(TriggerTypeEnum.Event)
        {
            _TriggerName = Guid.NewGuid().ToString();
            _TriggerGroup = DEFAULT_GROUP;
            // The given list is stored as is, not copied. Later changes by the caller show up
            // here, and null is accepted.
            _EventsTemplates = EventsTemplates;
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="Trigger" />.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Thrown if a null or empty name is given.
        /// </exception>
        [DataMember]
        public override string TriggerName
        {
            get { return _TriggerName; }
            set
            {
                // Rejects null or "" but accepts a whitespace-only name, unlike the group setters.
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentException("Trigger name cannot be null or empty.");
                }
                _TriggerName = value;
            }
        }

        /// <summary>
        /// Gets or sets the group that this <see cref="Trigger" /> belongs to.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Thrown if the group name is an empty string.
        /// </exception>
        [DataMember]
        public override string TriggerGroup
        {
            get { return _TriggerGroup; }
            set
            {
                // Null is turned into DEFAULT_GROUP, while an empty or whitespace-only group is
                // rejected.
                if (value != null && value.Trim().Length == 0)
                {
                    throw new ArgumentException("Group name cannot be an empty string.");
                }
                if (value == null)
                {
                    value = DEFAULT_GROUP;
                }

                _TriggerGroup = value;
            }
        }
                /// <summary>
        /// Get the full name of the Trigger in the format "group.name".
        /// </summary>
        public virtual string FullName
        {
            // For a new trigger this is "DEFAULT.<guid>".
            get { return this.TriggerGroup + "." + this.TriggerName; }
        }

        /// <summary>
        /// Gets or sets the name of the associated job.
        /// </summary>
        public virtual string JobName
        {
            get { return _JobName; }
            set
            {
                // Despite the message, null is accepted and stored. Only empty or whitespace names
                // throw.
                if (value != null && value.Trim().Length == 0)
                {
                    throw new ArgumentException("Job name cannot be null or empty.");
                }
                this._JobName = value;
            }
        }
       
        /// <summary>
        /// Gets or sets the name of the associated job's 
        /// group.
        /// </summary>
        public virtual string JobGroup
        {
            get { return _JobGroup; }
            set
            {
                // Null falls back to DEFAULT_GROUP, and a blank group throws.
                if (value != null && value.Trim().Length == 0)
                {
                    throw new ArgumentException("Group name cannot be null or empty.");
                }
                if (value == null)
                {
                    value = DEFAULT_GROUP;
                }

                _JobGroup = value;
            }
        }

        /// <summary>
        /// Get a <see cref='Key'/> representing the identity of this trigger.
        /// </summary>
        public virtual Key Key
        {
            get
            {
                if (_Key == null)
                {
                    // The key is built once, on first read. Later changes to TriggerName or
                    // TriggerGroup do not update it.
                    _Key = new Key(this.TriggerName, this.TriggerGroup);
                }
                return _Key;
            }
        }

       
        /// <summary>
        /// Return the full name of the Job in the format "group.name".
        /// </summary>
        /// <returns></returns>
        public virtual string FullJobName
        {
            // This reads the fields directly, so no default group is applied. If neither JobGroup
            // nor JobName was ever set, it returns ".".
            get { return this._JobGroup + "." + this._JobName; }
        }
       
        /// <summary>
        /// Gets or sets the description given to the <see cref="Trigger" /> instance by 
        /// its creator (if any).
        /// </summary>
        [DataMember]
        public override string Description
        {
            get { return _Description; }
            set { this._Description = value; }
        }

        /// <summary>
        /// Gets or set the priority of this <see cref="Trigger" />
        /// </summary>
        public virtual int Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }

        /// <summary>
        /// Gets/Sets the JobDataMap associated with the event triggered job.
        /// </summary>
        public virtual DataMap JobData
        {
            get
            {
                if (_JobData == null)
                {
                    // Created on first read, so this getter never returns null unless null was set
                    // explicitly.
                    _JobData = new DataMap();
                }
                return _JobData;
            }
            set { this._JobData = value; }
        }

        /// <summary>
        /// Defines the error instruction to give schedular that will be executed 
        /// in case of event error.
        /// </summary>
        /// <returns></returns>
        [DataMember]
        public EventTriggerErrorInstruction ErrorInstruction
        {
            get { return _ErrorInstruction; }
            set { _ErrorInstruction = value; }
        }

        [DataMember]
        public List<int> EventsTemplates
        {
            get { return _EventsTemplates; }
            set { _EventsTemplates = value; }
        }

        #region trigger inteface
        /// <summary>
        /// Called after a job has been executed, and before the trigger's Triggered() method has been called.
        /// </summary>
        public virtual EventManagerInstruction ExecutionComplete(JobExecutionContext context, JobExecutionException exception)
        {
            // The flags are checked in order: refire beats deleting this trigger, which beats
            // deleting all triggers for the job.
            if (exception != null)
            {
                if (exception.RefireImmediately)
                {
                    return EventManagerInstruction.ReExecuteJob;
                }
                if (exception.DeleteThisTrigger)
                {
                    return EventManagerInstruction.DeleteTrigger;
                }
                if (exception.DeleteAllTriggersForJob)
                {
                    return EventManagerInstruction.DeleteAllTriggersForJob;
                }
            }

            // No exception, or an exception with no flags set, leaves the trigger unchanged.
            return EventManagerInstruction.NoInstruction;
        }

        #endregion

    }


}
