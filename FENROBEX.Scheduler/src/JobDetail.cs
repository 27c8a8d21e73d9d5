/*
 * Wraps a Quartz job detail so that callers name their own IScheduledJob class while Quartz stores
 * and runs a generic InternalJobWrapper around it, and converts the detail to and from a small XML
 * form. The constructors and the JobType setter close InternalJobWrapper over the caller's type
 * and store it on the Quartz detail. The JobType getter unwraps the type argument again. When
 * Quartz fires the job, InternalJobWrapper takes the DAL from the "GlobalObjects" entry of the
 * merged data map and records a JOB_START event. It then configures and runs its TJob instance and
 * records a JOB_END event whose Result reflects success, error, interruption or no data. Every
 * failure except the no-data case is rethrown as a Quartz.JobExecutionException.
 */
using System;
using System.Xml;
using Quartz;
using FENROBEX.Server.Common.Xml;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.DAL;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Data.Jobs;
using System.Collections.Generic;
namespace FENROBEX.Scheduler{
	/// <summary>
	/// Most properties read and write the wrapped Quartz object directly, so changes made here are
	/// visible through InnerObject.
	/// </summary>
	public class JobDetail : ICloneable {
		#region private variables
		/// <summary>
		/// The wrapped Quartz detail; Clone, Equals, GetHashCode and ToXml use only this object.
		/// </summary>
		private Quartz.JobDetail _JobDetail = null;
		/// <summary>
		/// This field and the next two live only on this wrapper, not on the Quartz detail, so
		/// ToXml never writes them.
		/// </summary>
		private String _SourceComponentPhysicalName = null;
		private JobParametersBase _JobParameters = null;
		private SolsaVelLog _Logger = null;
		#endregion variables

		#region constructors
		/// <summary>
		/// Used by Clone and JobDetailFromXml; it wraps an existing Quartz detail as is and assigns
		/// a GUID name only when the name is null or empty. Logger stays null here, unlike in the
		/// parameterless constructor.
		/// </summary>
		internal JobDetail(Quartz.JobDetail prmJobDetail) {
			if (prmJobDetail == null) {
				throw new ArgumentException("prmJobDetail");
			}
			this._JobDetail = prmJobDetail;
			if (String.IsNullOrEmpty(this._JobDetail.Name)) {
				this._JobDetail.Name=Guid.NewGuid().ToString();
			}
	
		}
		/// <summary>
		/// Starts with a dummy logger and a GUID name and sets no job type, while the JobType
		/// getter expects a generic wrapper type, so assign JobType before reading it.
		/// </summary>
		public JobDetail() {
			_Logger = SolsaVelLog.GetDummyLogInstance();
			_JobDetail = new Quartz.JobDetail();
			_JobDetail.Name =Guid.NewGuid().ToString();
		}
		public JobDetail(String prmName, String prmGroup, Type prmJobType) {
			if (prmJobType == null) {
				throw new ArgumentException("Job class cannot be null.");
			}
			// The IScheduledJob check runs first, and MakeGenericType then throws
			// ArgumentException if the class lacks the public parameterless constructor that the
			// wrapper's new() constraint requires.
			if (!typeof(IScheduledJob).IsAssignableFrom(prmJobType)) {
				throw new System.ArgumentException("Job class must implement the Job interface.");
			}
            Type genType = typeof(InternalJobWrapper<>);
            // Example: a prmJobType of MyJob is stored as InternalJobWrapper<MyJob>, and the
            // JobType getter returns MyJob again.
            Type jobType = genType.MakeGenericType(prmJobType);
			this._JobDetail = new Quartz.JobDetail(prmName, prmGroup, jobType);
			// Falls back to a GUID name when prmName is null or empty.
			if (String.IsNullOrEmpty(prmName)) {
				this._JobDetail.Name = Guid.NewGuid().ToString();
			}
		}
		/// <summary>
		/// Same checks and wrapping as the three-argument constructor; the volatile, durable and
		/// recovery flags also go to Quartz.
		/// </summary>
		public JobDetail(String prmName, String prmGroup, Type prmJobType, Boolean prmIsVolatile, Boolean prmIsDurable, Boolean prmRequestsRecovery) {
			if (prmJobType == null) {
				throw new ArgumentException("Job class cannot be null.");
			}
			if (!typeof(IScheduledJob).IsAssignableFrom(prmJobType)) {
				throw new System.ArgumentException("Job class must implement the Job interface.");
			}
            Type genType = typeof(InternalJobWrapper<>);
            Type jobType = genType.MakeGenericType(prmJobType);
            this._JobDetail = new Quartz.JobDetail(prmName, prmGroup, jobType, prmIsVolatile, prmIsDurable, prmRequestsRecovery);
			if (String.IsNullOrEmpty(prmName)) {
				this._JobDetail.Name = Guid.NewGuid().ToString();
			}
		}
		#endregion

		#region public properties
		public String SourceComponentPhysicalName {
			get {
				return _SourceComponentPhysicalName;
			}
			set{
				_SourceComponentPhysicalName = value;
			}		
		}
		public JobParametersBase JobParameters {
			get {
				return _JobParameters;
			}
			set {
				_JobParameters = value;
			}
		}
		public SolsaVelLog Logger {
			get {
				return _Logger;
			}
			set {
				_Logger = value;
			}
		}
		public String Name {
			get {
				return this._JobDetail.Name;
			}
			set {
				 // Unlike the constructors, this setter applies no GUID fallback for an empty
				 // name.
				 this._JobDetail.Name=value;
			}
		}
		public String Group {
			get {
				return this._JobDetail.Group;
			}
			set {
				this._JobDetail.Group = value;
			}
		}
		public String FullName {
			get {
				return this._JobDetail.FullName;
			}
		}
		public String Description {
			get {
				return this._JobDetail.Description;
			}
			set {
				this._JobDetail.Description = value;
			}
		}
		public Type JobType {
			get {
                // Unwraps InternalJobWrapper<T> to T; if the stored type is not generic, indexing
                // the empty argument array throws.
                return this._JobDetail.JobType.GetGenericArguments()[0];
			}
			set {
                if (value == null)
                {
                    throw new ArgumentException("Job class cannot be null.");
                }
                if (!typeof(IScheduledJob).IsAssignableFrom(value))
                {
                    throw new System.ArgumentException("Job class must implement the Job interface.");
                }
                Type genType = typeof(InternalJobWrapper<>);
                Type jobType = genType.MakeGenericType(value);
                this._JobDetail.JobType = jobType;
			}
		}
		public JobDataMap JobDataMap {
			get {
				// Each read builds a new JobDataMap wrapper around the detail's map.
				return new JobDataMap( this._JobDetail.JobDataMap);
			}
			set {
				// Stores the argument's inner Quartz map; a null value throws
				// NullReferenceException.
				this._JobDetail.JobDataMap=value.InnerObject;
			}
		}
		public Boolean RequestsRecovery {
			get {
				return this._JobDetail.RequestsRecovery;
			}
			set {
				this._JobDetail.RequestsRecovery=value;
			}
		}
		public Boolean Volatile {
			get {
				return this._JobDetail.Volatile;
			}
			set {
				this._JobDetail.Volatile=value;
			}
		}
		public virtual Boolean Durable {
			get {
				return this._JobDetail.Durable;
			}
			set {
				this._JobDetail.Durable=value;
			}
		}
		#endregion 

		#region object
		public override String ToString() {
			return _JobDetail.ToString();
		}
		public Object Clone() {
			// Only the Quartz detail is cloned, and it passes through the internal constructor, so
			// the copy's Logger, JobParameters and SourceComponentPhysicalName are null.
			return new JobDetail(_JobDetail.Clone() as Quartz.JobDetail);
		}
		/// <summary>
		/// Equality is decided by the wrapped Quartz details, ignoring the fields held only here; a
		/// non-JobDetail argument goes to Quartz.JobDetail.Equals unchanged.
		/// </summary>
		public override Boolean Equals(Object obj) {
			if (obj is JobDetail) {
				return _JobDetail.Equals(((JobDetail)obj).InnerObject);
			}
			return _JobDetail.Equals(obj);
		}
		public Boolean Equals(JobDetail prmDetail) {
			return prmDetail != null && _JobDetail.Equals(prmDetail.InnerObject);
		}
		/// <summary>
		/// Hashes the wrapped detail, matching Equals.
		/// </summary>
		public override Int32 GetHashCode() {
			return _JobDetail.GetHashCode();
		}
		#endregion object

		#region internal properties
		internal Quartz.JobDetail InnerObject {
			get {
				return _JobDetail;
			}
		}
		#endregion internal properties

		#region xml
		/// <summary>
		/// The stored JobType is the wrapper, so its full name goes into the JobType element rather
		/// than the caller's class. Booleans are written as "True" or "False", which
		/// JobDetailFromXml parses back.
		/// </summary>
		public String ToXml() {
				XmlDocument lXmlDoc = new XmlDocument();
				//root
				XmlElement lRoot = lXmlDoc.AddElement("JobDetail");
				lRoot.AddElement("Name", this._JobDetail.Name);
				lRoot.AddElement("Group", this._JobDetail.Group);
				lRoot.AddElement("Description", this._JobDetail.Description);
				lRoot.AddElement("JobType", this._JobDetail.JobType.FullName);
				lRoot.AddElement("RequestsRecovery", this._JobDetail.RequestsRecovery.ToString());
				lRoot.AddElement("Volatile", this._JobDetail.Volatile.ToString());
				lRoot.AddElement("Durable", this._JobDetail.Durable.ToString());
				XmlElement lParams = lRoot.AddElement("JobDataMap");
				XmlElement lItem = null;
				// Each data map entry becomes an Item element; its text is the value read with
				// GetString, and its Key attribute holds the key.
				foreach (String lKey in this._JobDetail.JobDataMap.GetKeys()) {
					lItem = lParams.AddElement("Item", this._JobDetail.JobDataMap.GetString(lKey));
					lItem.AddAtribute("Key", lKey);
				}

				return lXmlDoc.InnerXml;
				

		}
		public static JobDetail JobDetailFromXml(String prmXml) {
				XmlDocument lXmlDoc = new XmlDocument();
				// A null resolver keeps LoadXml from fetching external DTDs or entities.
				lXmlDoc.XmlResolver = null;
				lXmlDoc.LoadXml(prmXml);
				//root
				XmlElement lRoot = lXmlDoc["JobDetail"];
				if (lRoot == null) {
					throw new FormatException("JobDetail section missing");
				}
				// Built bare and filled in field by field; a missing or empty optional element
				// leaves the Quartz default in place.
				Quartz.JobDetail lJobDetail = new Quartz.JobDetail();
				XmlElement lName = lRoot["Name"];
				String lStrData;
				if (lName != null) {
					lStrData = lName.InnerText;
					if (!String.IsNullOrEmpty(lStrData)) {
						lJobDetail.Name=lStrData;
					}
				}
				lName = lRoot["Group"];
				if (lName != null) {
					lStrData = lName.InnerText;
					if (!String.IsNullOrEmpty(lStrData)) {
						lJobDetail.Group=lStrData;
					}
				}
				lName = lRoot["Description"];
				if (lName != null) {
					lStrData = lName.InnerText;
					if (!String.IsNullOrEmpty(lStrData)) {
						lJobDetail.Description=lStrData;
					}
				}
				// JobType is the only required element, and its text must resolve through
				// Type.GetType or a FormatException is thrown.
				lName = lRoot["JobType"];
				if (lName == null) {
					throw new FormatException("job type missing");
				}
				lStrData = lName.InnerText;
				if (String.IsNullOrEmpty(lStrData)) {
					throw new FormatException("job type missing");
				}
				Type lJobType = Type.GetType(lStrData, false);
				if (lJobType == null) {
					throw new FormatException("Invalid job type");
				}
				// Assigned without wrapping, so the text must already name the wrapper type, as
				// ToXml writes it, for the JobType getter to unwrap it.
				lJobDetail.JobType=lJobType;

				lName = lRoot["RequestsRecovery"];
				Boolean lBoolValue;
				if (lName != null) {
					lStrData = lName.InnerText;
					if (!String.IsNullOrEmpty(lStrData)) {
						// Any text other than true or false, in any letter case, throws; an absent
						// or empty value keeps the default.
						if (!Boolean.TryParse(lStrData, out lBoolValue)) {
							throw new FormatException("invalid value for RequestsRecovery");
						}
						lJobDetail.RequestsRecovery=lBoolValue;
					}
				}

				lName = lRoot["Volatile"];
				if (lName != null) {
					lStrData = lName.InnerText;
					if (!String.IsNullOrEmpty(lStrData)) {
						if (!Boolean.TryParse(lStrData, out lBoolValue)) {
							throw new FormatException("invalid value for Volatile");
						}
						lJobDetail.Volatile=lBoolValue;
					}
				}

				lName = lRoot["Durable"];
				if (lName != null) {
					lStrData = lName.InnerText;
					if (!String.IsNullOrEmpty(lStrData)) {
						if (!Boolean.TryParse(lStrData, out lBoolValue)) {
							throw new FormatException("invalid value for Durable");
						}
						lJobDetail.Durable=lBoolValue;
					}
				}



				lName = lRoot["JobDataMap"];
				if (lName != null) {
					String lKey;
					String lValue;
					// Only child nodes named Item are read and all others are skipped; each value
					// is stored as a string.
					foreach (XmlNode lNode in lName.ChildNodes) {
						if (lNode.Name == "Item") {
							if (lNode.Attributes["Key"] == null) {
								throw new FormatException("Key attribute is missing in JobDataMap item");
							}
							lKey = lNode.Attributes["Key"].InnerText;
							lValue = lNode.InnerText;
							lJobDetail.JobDataMap.Put(lKey, lValue);
						}
					}
				}

				// If no Name was given, the internal constructor supplies a GUID name.
				return new JobDetail(lJobDetail);

		}
		#endregion xml
		
	}
    /// <summary>
    /// The type Quartz actually schedules: it wraps a TJob with start and end event logging and
    /// turns TJob's exceptions into Quartz ones. The new() constraint lets the field initializer
    /// create the TJob.
    /// </summary>
    internal class InternalJobWrapper<TJob> : IStatefulJob, IInterruptableJob
        where TJob : IScheduledJob, new()
	{
        #region private variable
        private TJob _InnerJob = new TJob();
        #endregion private variable	

        #region IStatefulJob implementation

        void IJob.Execute(IJobExecutionContext context)
        {
            // Casts to the concrete Quartz context; any other IJobExecutionContext implementation
            // throws InvalidCastException.
            Execute((Quartz.JobExecutionContext)context);
        }

        public void Execute(Quartz.JobExecutionContext context)
        {           
            // The merged map must hold a "GlobalObjects" dictionary with a live "DAL" entry; these
            // lookups run before the start event and outside the try, so a failure here writes no
            // event.
            Dictionary<String, WeakReference>  lGlobalObjects = context.MergedJobDataMap.Get("GlobalObjects") as Dictionary<String, WeakReference>;
            //global objects
            IDAL lGlobalDAL = (IDAL)lGlobalObjects["DAL"].Target;
            
            //create job start event
            Int32 lInstanceID;
            DateTime lStartTime = DateTime.UtcNow;
            // The start event yields lInstanceID, and each JOB_END event below passes it back to
            // pair the end with this start.
            lGlobalDAL.Events.AddJobEvent(lStartTime, context.JobDetail.Name, context.JobDetail.Description, EventCode.JOB_START, null, out lInstanceID);

            try {

                //create execution context
                JobExecutionContext lJobExecutionContext = new JobExecutionContext(context, lGlobalObjects);
                lJobExecutionContext.JobInstanceID = lInstanceID;
                // Configure must precede Execute; it hands the job the Quartz context, the global
                // objects and the instance ID.
                _InnerJob.Configure(lJobExecutionContext);

                //execute job
                _InnerJob.Execute();

                //job done
                Dictionary<String, String> lParams = new Dictionary<string, string>();
                // StartTime is stored as ticks of 100 nanoseconds, so a start one second later
                // differs by 10,000,000.
                lParams.Add("StartTime", lStartTime.Ticks.ToString());
                // Result is added only when context.Result was set.
                if (context.Result != null) {
                    lParams.Add("Result", context.Result.ToString());
                }
                lGlobalDAL.Events.AddJobEvent(DateTime.UtcNow, context.JobDetail.Name, context.JobDetail.Description, lInstanceID, EventCode.JOB_END, lParams);

            } catch (FENROBEX.Scheduler.JobExecutionException prmJobEx) {
                //create job end event
                Dictionary<String, String> lParams = new Dictionary<string, string>();
                lParams.Add("StartTime", lStartTime.Ticks.ToString());
                lParams.Add("Result", JobResult.Error.ToString());
                lParams.Add("ErrorMessage", prmJobEx.Message);
                lGlobalDAL.Events.AddJobEvent(DateTime.UtcNow, context.JobDetail.Name, context.JobDetail.Description, lInstanceID, EventCode.JOB_END, lParams);

                // Copies the refire and unschedule flags, so Quartz acts on the job's own request.
                Quartz.JobExecutionException lEx = new Quartz.JobExecutionException(prmJobEx.Message, prmJobEx.InnerException);
                lEx.RefireImmediately = prmJobEx.RefireImmediately; 
                lEx.UnscheduleFiringTrigger= prmJobEx.UnscheduleFiringTrigger;
                lEx.UnscheduleAllTriggers = prmJobEx.UnscheduleAllTriggers;
                throw lEx;
              
            } catch (JobInterruptedException prmJobIntEx) {
                //create job end event
                Dictionary<String, String> lParams = new Dictionary<string, string>();
                lParams.Add("StartTime", lStartTime.Ticks.ToString());
                lParams.Add("Result", JobResult.Interrupted.ToString());
                lGlobalDAL.Events.AddJobEvent(DateTime.UtcNow, context.JobDetail.Name, context.JobDetail.Description, lInstanceID, EventCode.JOB_END, lParams);

                // An interruption is rethrown without those flags.
                Quartz.JobExecutionException lEx = new Quartz.JobExecutionException(prmJobIntEx.Message, prmJobIntEx.InnerException);
                throw lEx;


            } catch (JobNoDataException) {
                //create job end event

                Dictionary<String, String> lParams = new Dictionary<string, string>();
                // A no-data end is logged with Result NoData and not rethrown, so the method
                // returns normally.
                lParams.Add("StartTime", lStartTime.Ticks.ToString());
                lParams.Add("Result", JobResult.NoData.ToString());
                lGlobalDAL.Events.AddJobEvent(DateTime.UtcNow, context.JobDetail.Name, context.JobDetail.Description, lInstanceID, EventCode.JOB_END, lParams);

            } catch (Exception prmEx) {
                //create job end event
                Dictionary<String, String> lParams = new Dictionary<string, string>();
                lParams.Add("StartTime", lStartTime.Ticks.ToString());
                lParams.Add("Result", JobResult.Error.ToString());
                lParams.Add("ErrorMessage", prmEx.Message);
                lGlobalDAL.Events.AddJobEvent(DateTime.UtcNow, context.JobDetail.Name, context.JobDetail.Description, lInstanceID, EventCode.JOB_END, lParams);

                // The new exception keeps prmEx's message but takes prmEx.InnerException, not
                // prmEx, as its inner exception.
                Quartz.JobExecutionException lEx = new Quartz.JobExecutionException(prmEx.Message, prmEx.InnerException);
                throw lEx;

            }
        }
        #endregion IStatefulJob implementation

        #region IInterruptableJob implementation

        public void Interrupt()
        {
            // Forwards the interrupt to the same TJob instance that Execute runs.
            _InnerJob.Interrupt();
        }
        #endregion IInterruptableJob implementation
    }
  
}
