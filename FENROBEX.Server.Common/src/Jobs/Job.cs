using System;
using System.Linq;
using FENROBEX.Logger;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Information provided when progress value changes
    /// </summary>
    public class ProgressChangedArgs : EventArgs
    {
        /// <summary>
        /// Between 0 and 1 after clamping, or NaN when no estimate exists.
        /// </summary>
        public double Progress;
    }

    /// <summary>
    /// Base for background jobs. Execute drives status from Working_PreExecution to Done and calls
    /// OnExecute. Cancellation is cooperative: derived code must poll IsCanceled or Status.
    /// </summary>
    public abstract class Job
    {
        #region Types

        #region Delegates

        public delegate void ProgressChangedHandler(object sender, ProgressChangedArgs e);
        public delegate void StatusChangedHandler(object sender, StatusChangedArgs e);

        #endregion Delegates

        /// <summary>
        /// Define the quantity of the data process needed to perform job:
        /// - WholeTimePeriod						: The data including the events (user request, service etc.)
        /// - WholeTimePeriod/AlarmsOnly			: The set of user defined disturbances 
        /// - WholeTimePeriod/WholeTimePeriodAndAlarms	: Both of two data types defined above
        /// - AlarmBasedJob						: The data related to sites associated with one alarm
        /// </summary>
        protected enum DataContextEnum
        {
            WholeTimePeriod = 0,
            EventsOnly = 1,
            WholeTimePeriodAndEvents = 2,
            EventBasedJob = 3
        }



        /// <summary>
        /// Define the status of an ExportDatabaseService instance
        ///  Undefined                      : No Status
        ///  Done							: 
        ///  Working_PreExecution           : Retrieving data from the database | Loading xml template
        ///  Working_WaitingForData			: Request sent to TP, Waiting for data
        ///  Working_RetrievingData			: 
        ///  Working_ShippingData			: 
        ///  Working_Processing				: 
        ///  Working_WritingFile			: 
        ///  Working_PostExecution			: 
        /// </summary>
        public enum JobStatus
        {
            Undefined = 0,
            Initializing = 1,
            Working_PreExecution = 2,
            Working_WaitingForData = 3,
            Working_RetrievingData = 4,
            Working_SendingData = 5,
            Working_Processing = 6,
            Working_WritingFile = 7,
            Working_PostExecution = 8,
            Canceling = 9,
            Done = 10,
            // Names the server and other parts use.
            DoingBackgroundWork = 11
        }

        /// <summary>
        /// Information provided when status value changes
        /// </summary>
        public class StatusChangedArgs : EventArgs
        {
            public JobStatus Status;
        }

        public class TimePeriod
        {
            public DateTime StartTime;
            public DateTime EndTime;

            public TimePeriod(DateTime StartTime, DateTime EndTime)
            {
                this.StartTime = StartTime;
                this.EndTime = EndTime;
            }
        }
        #endregion Types

        #region Members

        private string _ComponentPhysicalName;

        /// <summary>
        /// Reference to SolsaVelLog instance used for logging messages
        /// </summary>
        private SolsaVelLog _Logger;

        /// <summary>
        /// Timestamp referriring to execution starts
        /// </summary>
        private DateTime _StartExecutionTimeStamp;

        /// <summary>
        /// Timestamp referriring to execution ended
        /// </summary>
        private DateTime _EndExecutionTimeStamp;

        /// <summary>
        /// Remaining Execution Time
        /// </summary>
        private TimeSpan _RemainingExecutionTime;

        /// <summary>
        /// Progress of export. NaN if progress cannot be estimated by the derived class.
        /// </summary>
        private double _Progress;

        private JobStatus _Status;

        private bool _HasError;
        private bool _NoData;
        private bool _NoRelevantParameters;

        /// <summary>
        /// Defines wether the error will stop the export process right away or not
        /// </summary>
        private bool _StopAfterError;

        private bool _CompleteWithErrors;

        /// <summary>
        /// State of canceled flag for execution control
        /// </summary>
        private volatile bool _IsCanceled;


        private String _JobName;

        private String _JobDescription;

        private Int32 _JobInstanceID;

        private String _BaseDataRootDirectory;

        private String _DataRootDirectory;

        protected Data.Jobs.JobResult _Result;

        #endregion Members

        #region Events

        /// <summary>
        /// Event raised when Progress property changes
        /// </summary>
        public event ProgressChangedHandler eProgressChanged;

        /// <summary>
        /// Indicates progress has changed
        /// </summary>
        private void NotifyProgressChanged()
        {
            if (this.eProgressChanged == null)
            {
                return;
            }
            ProgressChangedArgs eArgs = new ProgressChangedArgs();
            eArgs.Progress = this._Progress;
            if (eProgressChanged != null)
            {
                eProgressChanged(this, eArgs);
            }
        }

        /// <summary>
        /// Event raised when Status property changes
        /// </summary>
        public event StatusChangedHandler eStatusChanged;


        /// <summary>
        /// Indicates that status value has changed.
        /// </summary>
        protected void NotifyStatusChanged()
        {
            StatusChangedArgs eArgs = new StatusChangedArgs();
            eArgs.Status = this._Status;

            // Every status change is logged before handlers run, including the switch to Canceling
            // made inside the Status getter.
            this.Logger.Report(LogType.Info, "Job " + _ComponentPhysicalName + " status has changed to " + _Status.ToString()
                               , SolsaVelLog.TagList(LogTag.Task), "system");

            if (eStatusChanged != null)
            {
                eStatusChanged(this, eArgs);
            }
        }
        #endregion Events

        #region Constructor

        /// <summary>
        /// The parameterless constructor runs first to set defaults. A null logger falls back to
        /// the dummy instance, so Logger is never null.
        /// </summary>
        public Job(string ComponentName, SolsaVelLog Logger)
            : this()
        {
            this._ComponentPhysicalName = ComponentName;

            if (Logger != null)
            {
                this._Logger = Logger;
            }
            else
            {
                this._Logger = SolsaVelLog.GetDummyLogInstance();
            }
        }

        public Job()
        {
            // Read once at construction, so later changes to FENROBEXGlobal.DataRootDirectory are not
            // seen by this job.
            this._BaseDataRootDirectory = FENROBEXGlobal.DataRootDirectory;

            this._Logger = SolsaVelLog.GetDummyLogInstance();

            this._ComponentPhysicalName = null;

            // NaN means no estimate until Execute sets progress to 0.
            this._Progress = Double.NaN;

            this._StartExecutionTimeStamp = DateTime.MinValue;

            this._EndExecutionTimeStamp = DateTime.MinValue;

            this._Status = JobStatus.Undefined;

            // Nothing in this class updates the remaining time, so it stays at MaxValue unless
            // derived code changes the field.
            this._RemainingExecutionTime = TimeSpan.MaxValue;

            this._HasError = false;
            this._NoData = false;
            this._NoRelevantParameters = false;

            // With the default true, any error also raises the cancel flag.
            this._StopAfterError = true;

            this._IsCanceled = false;

            this._CompleteWithErrors = false;
        }
        #endregion Constructor

        #region Execution

        /// <summary>
        /// Execution logic to be defined by the derived class. It is only called by Execute method. 
        /// </summary>
        abstract protected void OnExecute();

        /// <summary>
        /// Second phase of job execution. Does the required logic and sets the state of HasError flag and SuccessfulJobStatus property.
        /// </summary>
        public void Execute()
        {
            try
            {
                try
                {
                    // This goes through InternalStatus because the Status setter rejects
                    // Working_PreExecution, Working_PostExecution and Done.
                    this.InternalStatus = JobStatus.Working_PreExecution;
                   this._StartExecutionTimeStamp = DateTime.UtcNow;
                   // Set through the property so that listeners receive the initial 0.
                   this.Progress = 0;

                    OnPreExecution();

                    // An exception from OnExecute is held so the result and notifications are
                    // computed before it is rethrown.
                    Exception ex = null;
                    try
                    {
                        OnExecute();

                        
                    }
                    catch (Exception e)
                    {
                        ex = e;
                        HasError = true;
                    }

                    // The result is computed before notifications so they can use it, and again
                    // after so any flag they change is reflected.
                    CalculateJobResult();
                    HandleNotifications();
                    CalculateJobResult();

                    // A failed OnExecute skips PostExecution. The finally block still records the
                    // end time and Done.
                    if (ex != null)
                    {
                        throw ex;
                    }

                    InternalStatus = JobStatus.Working_PostExecution;
                    OnPostExecution();
                }
                catch (OutOfMemoryException OOM)
                {
                    HandleOutOfMemoryException(OOM);
                }
            }
            finally
            {
                // This always runs, so listeners see Done even when an exception escapes.
                this._EndExecutionTimeStamp = DateTime.UtcNow;
                this.InternalStatus = JobStatus.Done;
            }
        }

        protected virtual void CalculateJobResult()
        {
            // Precedence is canceled, then no data, then error, then complete with errors, then
            // succeeded. Because HasError raises the cancel flag when StopAfterError is true (the
            // default), a failing job ends as Interrupted, not Failed.
            _Result = Data.Jobs.JobResult.Succeeded;
            if (IsCanceled == true)
            {
                _Result = Data.Jobs.JobResult.Interrupted;
                return;
            }
            if (this.NoData == true || this.NoRelevantParameters == true)
            {
                _Result = Data.Jobs.JobResult.NoData;
                return;
            }
            if (this.HasError == true)
            {
                _Result = Data.Jobs.JobResult.Failed;
                return;
            }
            if (this.CompleteWithErrors == true)
            {
                this._Result = Data.Jobs.JobResult.CompleteWithErrors;
                return;
            }
        }

        protected virtual void HandleNotifications()
        {
        }

        protected virtual void HandleOutOfMemoryException(OutOfMemoryException OOM)
        {
            _HasError = true;
            this.Logger.Report(LogType.Error, "Job ran out of memory", SolsaVelLog.TagList(LogTag.Task), OOM, "system");
            // Rethrown so Execute's finally still marks Done and the caller sees the exception.
            throw OOM;
        }

        protected virtual void OnPreExecution()
        {
        }

        protected virtual void OnPostExecution()
        {
        }

        protected string BaseDataRootDirectory
        {
            get
            {
                return _BaseDataRootDirectory;
            }
        }

        /// <summary>
        /// Returns true if the job was interrupted
        /// </summary>
        protected virtual bool IsCanceled
        {
            get
            {
                return _IsCanceled;
            }
        }

        #endregion Execution

        public virtual void CheckConfiguration()
        {

        }

        #region Management

        /// <summary>
        /// Terminates the job process. Also, sets the job undergoing status as unsuccessful.
        /// </summary>
        public void Interrupt()
        {
            this.Logger.Report(LogType.Warning, "Job " + _ComponentPhysicalName + " was manually interrupted"
                               , SolsaVelLog.TagList(LogTag.Task), "system");
            // This only sets the flag. OnExecute must check it to stop, and reading Status then
            // switches to Canceling. The field is volatile so the worker thread sees the change.
            this._IsCanceled = true;
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// Represents the instance of SolsaVelLog used for loggin
        /// </summary>
        protected SolsaVelLog Logger
        {
            get { return _Logger; }
            set { _Logger = value; }
        }

        /// <summary>
        /// Gets the physical name of the component
        /// </summary>
        protected string ComponentPhysicalName
        {
            get { return _ComponentPhysicalName; }
        }

        /// <summary>
        /// Sets the status without validation and notifies the change
        /// </summary>
        private JobStatus InternalStatus
        {
            set
            {
                _Status = value;
                NotifyStatusChanged();
            }
        }

        /// <summary>
        /// Gets the timestamp referring to job start
        /// </summary>
        public DateTime StartExecutionTimeStamp
        {
            get { return _StartExecutionTimeStamp; }
        }

        /// <summary>
        /// Gets the timestamp referring to job end
        /// </summary>
        public DateTime EndExecutionTimeStamp
        {
            get { return _EndExecutionTimeStamp; }
        }

        /// <summary>
        /// Expressed in percentage
        /// </summary>
        public double Progress
        {
            get { return this._Progress; }
            protected set
            {
                // Clamped to 0..1. For example, 1.5 becomes 1.0 and -0.2 becomes 0. NaN passes
                // through unchanged.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1.0;
                }
                this._Progress = value;
                NotifyProgressChanged();
            }
        }


        /// <summary>
        /// Gets the remaining execution time. NOTE: Current ProgressService cannot perform time prediction
        /// </summary>
        public TimeSpan RemainingExecutionTime
        {
            get { return _RemainingExecutionTime; }
        }

        /// <summary>
        /// Gets/sets the status of the task
        /// </summary>
        public JobStatus Status
        {
            get
            {//Chekc if canceled
                // Reading Status has a side effect: a pending cancel becomes Canceling status and
                // one notification is raised.
                if (this.IsCanceled && this._Status != JobStatus.Canceling)
                {
                    this._Logger.Report(LogType.Info, "User Canceld Job " + _JobName, SolsaVelLog.TagList(LogTag.Task), "system");
                    this._IsCanceled = true;
                    this._Status = JobStatus.Canceling;
                    this.NotifyStatusChanged();
                }
                return this._Status;
            }
            protected set
            {
                // Setting the current value is a no-op and raises no notification.
                if (value == _Status)
                {
                    return;
                }
                // Once Canceling, derived code cannot change status. Only Execute's InternalStatus
                // can move it on.
                if(this._Status == JobStatus.Canceling)
                {
                    return;
                }

                switch (value)
                {
                    // These phases belong to Execute. Derived classes may set only Initializing,
                    // the other Working_* states and Canceling.
                    case JobStatus.Undefined:
                    case JobStatus.Working_PreExecution:
                    case JobStatus.Working_PostExecution:
                    case JobStatus.Done:
                        throw new InvalidOperationException("Can't manually change status to " + value.ToString());
                   case  JobStatus.Canceling:
                        // Setting Canceling directly also raises the cancel flag, so IsCanceled
                        // agrees with Status.
                        _IsCanceled = true;
                        _Status = value;
                        break;
                    default:
                        _Status = value;
                        break;
                }



                NotifyStatusChanged();
            }
        }

        /// <summary>
        /// Wether the result of the execution should be considered as successful or not. If the derived class cannot establish the result automatically,
        /// its value should be manually set anywhere inside OnExecute method. Once this variable is set to true, cannot be changed by other method in any way.
        /// </summary>
        public bool HasError
        {
            get { return this._HasError; }
            set
            {
                // One-way: once true, assigning false has no effect.
                if (!this._HasError)
                {
                    if (value)
                    {
                        this._HasError = true;
                    }
                }

                // The cancel flag is raised even when the assigned value is false, as long as an
                // earlier error is recorded.
                if (_HasError && _StopAfterError)
                {
                    _IsCanceled = true;
                }
            }
        }

        /// <summary>
        /// Wether the result of the execution should be considered as successful or not. If the derived class cannot establish the result automatically,
        /// its value should be manually set anywhere inside OnExecute method. Once this variable is set to true, cannot be changed by other method in any way.
        /// </summary>
        public bool NoData
        {
            get { return this._NoData; }
            set { this._NoData = value; }
        }

        public bool NoRelevantParameters
        {
            get { return this._NoRelevantParameters; }
            set { this._NoRelevantParameters = value; }
        }

        /// <summary>
        /// Determines wether the process should be continue if any error has occurred. Default values is false. 
        /// It should be set before Execute method is called 
        /// </summary>
        public bool CompleteWithErrors
        {
            get { return this._CompleteWithErrors; }
            set { this._CompleteWithErrors = value; }
        }

        /// <summary>
        /// The result CalculateJobResult worked out at the end of Execute.
        /// </summary>
        public Data.Jobs.JobResult Result
        {
            get { return _Result; }
        }

        public string JobName
        {
            get { return _JobName; }
            set { _JobName = value; }
        }

        public string JobDescription
        {
            get { return _JobDescription; }
            set { _JobDescription = value; }
        }

        public Int32 JobInstanceID
        {
            get { return _JobInstanceID; }
            set { _JobInstanceID = value; }
        }

        public String DataRootDirectory
        {
            get { return _DataRootDirectory; }
            set { _DataRootDirectory = value; }
        }
        #endregion Properties
    }
}
