/*
 * Stores and reads events of three kinds (PQ, system and job) through stored procedures, and
 * answers questions about a job's latest start and end events. An insert picks a procedure by
 * event subtype, writes the event row, then writes one row per entry in Params, all inside one
 * transaction on the caller's DataAgent. A read takes a reader from the subclass's GetEventsData
 * and walks its result sets in a fixed order: system, PQ and job events, then parameters. Every
 * insert clears the three last-ID caches. A JOB_START or JOB_END insert also drops that job's
 * entry from the job-events cache, so the next GetJobEvents call queries the database again.
 */
#region Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;  
using System.Threading;
using System.IO;
using System.Data.Common;
using System.Data.SqlClient;

using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DBFramework.Queries;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;

using FENROBEX.DAL.Request;
#endregion

namespace FENROBEX.DAL.Database {
	/// <summary>
	/// Abstract; a subclass supplies GetEventsData, which must return result sets in the order that
	/// GetEvents reads them.
	/// </summary>
	public abstract class Events : DbDALComponent, IEvents {

		/// <summary>
		/// Keyed by job name and holding the four events found by GetJobEvents. It is also the lock
		/// object that guards it, both in GetJobEvents and in InsertEventRecord.
		/// </summary>
		private Dictionary<String, JobEvents>              _JobEventsCache;
		/// <summary>
		/// Null means not yet fetched. InsertEventRecord resets these caches to null, so the next
		/// GetLast*EventID call queries again.
		/// </summary>
		private int?                                       _LastEventIDCache;
		private int?                                       _LastPQEventIDCache;
		private int?                                       _LastSystemEventIDCache;
		/// <summary>
		/// Held by the AddJobEvent overload that returns JobInstanceID, so only one such insert
		/// runs at a time.
		/// </summary>
		private object                                     _GetJobInstanceLock = new object();

		#region PROPERTIES
	
		#endregion
		
		#region INTERNAL

			#region ABSTRACT

			/// <summary>
			/// Must return the event rows for Request. For a plain EventRequest it returns system,
			/// PQ and job sets in that order, followed by a parameter set when Request.GetParams is
			/// true.
			/// </summary>
			protected abstract DbDataReader GetEventsData(	EventRequest Request, DataAgent DataAgent);

			#endregion


		#endregion
			           

		#region CONSTRUCTOR

		protected internal Events(DbDAL Parent) : base(Parent) {
			_LastEventIDCache = null;
			_LastPQEventIDCache = null;
			_LastSystemEventIDCache = null;
			_JobEventsCache = new Dictionary<string, JobEvents>();
		}

		#endregion

		#region PUBLIC

		#region InsertEvent

		/// <summary>
		/// Wraps the event in a storage record and inserts it on a new DataAgent that is disposed
		/// when the insert returns.
		/// </summary>
		public void InsertEvent(EventBase Event) {
			if(Event == null) throw new ArgumentNullException("Event");
			FENROBEX.Server.Common.Data.ToStorage.EventRecord Record = new FENROBEX.Server.Common.Data.ToStorage.EventRecord(Event);
			InsertEventRecord(Record);
		}

		#endregion

		#region InsertEventRecord

		public void InsertEventRecord(FENROBEX.Server.Common.Data.ToStorage.EventRecord Record) {
			if(Record == null) throw new ArgumentNullException("Record");
			using(DataAgent Agent = NewDataAgent()) {
				InsertEventRecord(Record, Agent);
			}
		}

		#endregion

		#region InsertEventRecord (DataAgent)

		/// <summary>
		/// Passes only Record.EventItem on, so any other content of the record is not written here.
		/// </summary>
		public virtual void InsertEventRecord(FENROBEX.Server.Common.Data.ToStorage.EventRecord Record, DataAgent DataAgent) {
			InsertEventRecord(Record.EventItem, DataAgent);
		}

		#endregion

		#region InsertEvent (DataAgent)

		/// <summary>
		/// Writes the event row and its parameters in one transaction. On success it sets Event.ID
		/// and, for job events, Event.JobInstanceID. The DataAgent's connection is opened here and
		/// closed in the finally block, whatever the outcome.
		/// </summary>
		public virtual void InsertEventRecord(EventBase Event, DataAgent DataAgent) {
			if(DataAgent == null) throw new ArgumentNullException("DataAgent");
			if(Event == null) throw new ArgumentNullException("Event");

			// Any insert may change the highest stored ID, so all three cached values are dropped
			// before writing.
			_LastEventIDCache = null;
			_LastPQEventIDCache = null;
			_LastSystemEventIDCache = null;

			// Only JOB_START and JOB_END change what GetJobEvents returns, so other job codes
			// leave the cached entry in place.
			if(Event is JobEvent) {
				if(Event.Code == EventCode.JOB_START || Event.Code == EventCode.JOB_END) {

					bool lockTaken = false;
					try {
						Monitor.Enter(_JobEventsCache, ref lockTaken);
						_JobEventsCache.Remove(((JobEvent)Event).JobName);
					}
					finally {
						if(lockTaken) Monitor.Exit(_JobEventsCache);
					}
				}
			}

			DataAgent.OpenConnection();
			try {
				DataAgent.BeginTransaction();

				string spName;

				// PQEvent is tested first, so an event matching several of these types goes to the
				// first matching procedure. Any other EventBase subtype throws
				// NotSupportedException, which the catch at the bottom answers by rolling back.
				if(Event is PQEvent) {
					spName = "Ev_PQEvent_INSERT";
				}
				else if(Event is SystemEvent) {
					spName = "Ev_SystemEvent_INSERT";
				}
				else if(Event is JobEvent) {
					spName = "Ev_JobEvent_INSERT";
				}
				else {
					throw new NotSupportedException(String.Format("Inserting event record of type '{0}' is not supported", Event.GetType().ToString()));
				}

				StoredProcedure UpStoredProcedure = new StoredProcedure(spName);

				SPParameters SPParameters = UpStoredProcedure.Parameters;
				SPParameters.AddInputParam("EventDefID"     , (int?)Event.Code);
				SPParameters.AddInputParam("Status"         , (int?)0);
				// Times are stored as DateTime.Ticks. The readers below rebuild them with new
				// DateTime(ticks), so the DateTimeKind is not kept.
				SPParameters.AddInputParam("StartTime"      , Event.StartTime.Ticks);
				SPParameters.AddInputParam("EndTime"        , Event.EndTime.Ticks);

				if(Event is PQEvent) {
					SPParameters.AddInputParam("Severity"        , ((EventBase)(PQEvent)Event).Severity);
					SPParameters.AddInputParam("Quality"         , (int?)((PQEvent)Event).Quality);
					SPParameters.AddInputParam("Phases"          , (int?)((PQEvent)Event).Phases);
					SPParameters.AddInputParam("Deviation"       , ((PQEvent)Event).Deviation);
					SPParameters.AddInputParam("Value"           , ((PQEvent)Event).Value);
					SPParameters.AddInputParam("DeviceMACAdress" , Event.DeviceMACAdress);
					// A null SourceComponentID is sent as an empty string, and a missing
					// SourceEventID is sent as 0.
					SPParameters.Add(new SPInputParameter("SourceComponentID", DBDataType.String, 50, Event.SourceComponentID == null ? string.Empty : Event.SourceComponentID));
					SPParameters.Add(new SPInputParameter("SourceEventID", DBDataType.Integer, Event.SourceEventID.HasValue ? Event.SourceEventID.Value : 0));
				}
				else if(Event is SystemEvent) {
					SPParameters.AddInputParam("AditionalData"   , ((SystemEvent)Event).AditionalBinaryData);
					SPParameters.AddInputParam("DeviceMACAdress" , Event.DeviceMACAdress);
					SPParameters.Add(new SPInputParameter("SourceComponentID", DBDataType.String, 50, Event.SourceComponentID == null ? string.Empty : Event.SourceComponentID));
					SPParameters.Add(new SPInputParameter("SourceEventID", DBDataType.Integer, Event.SourceEventID.HasValue ? Event.SourceEventID.Value : 0));
				}
				else if(Event is JobEvent) {
					SPParameters.AddInputParam("JobName"          , ((JobEvent)Event).JobName);
					// int.MinValue marks a job event with no instance yet. JobInstanceID is then
					// left out, and the procedure's NewJobInstanceID output gives the instance
					// that is copied back onto the event at the end.
					if(((JobEvent)Event).JobInstanceID != int.MinValue) {
						SPParameters.AddInputParam("JobInstanceID"    , ((JobEvent)Event).JobInstanceID);
					}
					SPParameters.AddOutputParam("NewJobInstanceID", DBDataType.Integer);
				}
				// The procedure's return value is the new event ID, read after execution and used
				// as the key for the parameter rows.
				SPParameters.AddReturnParam();
				
				try {
					DataAgent.ExecuteNonQuery(UpStoredProcedure);
				}
				catch(DataAgent.CouldNotRunStoredProcedureException ex) {
				    if(ex.InnerException is SqlException) {
						var sqlEx = ex.InnerException as SqlException;
						// A SqlException with class (severity) 16 becomes
						// InsertEventExistsException when its state is 1, and
						// InsertEventNotDefinedException when its state is 2. Any other
						// SqlException becomes a plain InsertEventException.
						if(sqlEx.Class == 16 && sqlEx.State == 1) {
						    throw new InsertEventExistsException(Event, ex);
						}
						else if(sqlEx.Class == 16 && sqlEx.State == 2) {
							throw new InsertEventNotDefinedException(Event, ex);
						}
						else {
							throw new InsertEventException(Event, string.Empty, ex);
						}
					}
				}

				int EventID = (int)UpStoredProcedure.Parameters.GetReturnParam().Value;

				// Each parameter is its own Ev_EventParam_INSERT call on the same transaction. A
				// name longer than 50 characters throws before that parameter is written, and the
				// whole insert rolls back.
				if(Event.Params.Count > 0) {
					foreach(KeyValuePair<string, string> Param in Event.Params) {

						if(Param.Key.Length > 50) {
							throw new InvalidOperationException(String.Format("Parameter name too long '{0}'. Can be only 50 chars.", Param.Key));
						}

						StoredProcedure InsertSP = new StoredProcedure("Ev_EventParam_INSERT");
						
						InsertSP.Parameters.AddInputParam("EventID"   , EventID);
						InsertSP.Parameters.AddInputParam("ParamName" , Param.Key);
						InsertSP.Parameters.AddInputParam("Value"     , Param.Value);

						try {
							DataAgent.ExecuteNonQuery(InsertSP);
						}
						catch(DataAgent.CouldNotRunStoredProcedureException ex) {
							throw new InsertEventException(Event, "Could not insert events parameters", ex);
						}
					}
				}

				// Event.ID is set only after the event row and every parameter row have been
				// written.
				Event.ID = EventID;

				if(Event is JobEvent) {
					// Reads the output parameter. Its value is the caller-supplied instance when
					// one was sent, or a new one when it was left out.
					var value = UpStoredProcedure.Parameters["NewJobInstanceID"].Value;
					((JobEvent)Event).JobInstanceID = (int)value;
				}

				DataAgent.CommitTransaction();
			}
			catch(InsertEventExistsException) {
				DataAgent.CommitTransaction();
				throw;
			}
			catch(InsertEventNotDefinedException) {
				DataAgent.CommitTransaction();
				throw;
			}
			catch(Exception) {
				DataAgent.RollbackTransaction();
				throw;
			}
			finally {
				DataAgent.CloseConnection();
			}
		}

		#endregion

		#region GetEvents

		/// <summary>
		/// Checks the time range, then runs the read on a new DataAgent that is disposed before the
		/// result is returned.
		/// </summary>
		public EventRecord GetEvents(EventRequest Request) {
			if(Request == null) throw new ArgumentNullException("Request");

			// Lifted nullable comparison: the check only throws when both times are set and start
			// is later than end. For example, start 10:00 with end 09:00 throws; a null end never
			// throws.
			if(   (Request.StartTime > Request.EndTime)
			   && (  (Request.StartTime.HasValue && Request.EndTime.HasValue)
				  )
			  ) {
				throw new InvalidOperationException("The start time cannot be bigger than the end time");
			}

			EventRecord RetVal;
			using(DataAgent DataAgent = NewDataAgent()) {
				RetVal = GetEvents(Request, DataAgent);
			}
			return RetVal;
		}

		#endregion

		#region GetEvents (DataAgent)

		/// <summary>
		/// Builds an EventRecord from the reader returned by GetEventsData. A secondary sort field
		/// without a primary sort field is rejected.
		/// </summary>
		public virtual EventRecord GetEvents(EventRequest Request, DataAgent DataAgent) {
			if(Request == null) throw new ArgumentNullException("Request");
			if(Request.PrimarySortField == null) {
				if(Request.SecondarySortField != null) {
					throw new ArgumentException("The PrimarySortField was not specified", "Request");
				}
			}
			if(DataAgent == null) throw new ArgumentNullException("DataAgent");

			DataAgent.OpenConnection();
			try {

				using(DbDataReader Reader = GetEventsData(Request, DataAgent)) {
					EventRecord RetVal = new EventRecord();

					// Stays null unless parameters are requested, so the loaders add events to it
					// only when GetParams is true.
					Dictionary<Int32, EventBase> EventsCache = null;
					
					if(Request.GetParams) {
						EventsCache = new Dictionary<Int32, EventBase>();
					}


					#region Read Events

					// The typed request classes are tested first, because a non-null Request
					// always matches the final EventRequest branch.
					if(Request is SystemEventRequest) {
						if(Reader.HasRows) {
							LoadSystemEventsFromReader(Reader, RetVal, EventsCache, ((SystemEventRequest)Request).GetAditionalData);
						}
					}
					else if(Request is PQEventRequest) {
						if(Reader.HasRows) {
							LoadPQEventsFromReader(Reader, RetVal, EventsCache);
						}
					} 
					else if(Request is JobEventRequest) {
						if(Reader.HasRows) {
							LoadJobEventFromReader(Reader, RetVal, EventsCache);
						}
					} 
					else if(Request is EventRequest) {
						// A plain EventRequest reads up to three result sets in order (system with
						// binary data, PQ, job), using NextResult to move between them.
						if(Reader.HasRows) {
							LoadSystemEventsFromReader(Reader, RetVal, EventsCache, true);
						}

						if(Reader.NextResult()) {
							LoadPQEventsFromReader(Reader, RetVal, EventsCache);
						}

						if(Reader.NextResult()) {
							LoadJobEventFromReader(Reader, RetVal, EventsCache);
						}
					}
					

					#endregion

					#region Read params

					// The parameter set is read only when at least one event was loaded. With no
					// events, the set is not consumed.
					if(Request.GetParams) {
						if(EventsCache.Count > 0) {
							if(Reader.NextResult()) {
								LoadEventsParametersFromReader(Reader, EventsCache);
							}
						}
					}

					#endregion

					return RetVal;
				}
			}
			finally {
				DataAgent.CloseConnection();
			}
			
		}

		#endregion

			#region Load from reader

			/// <summary>
			/// Attaches each parameter row to its event through EventsCache. A row whose EventID
			/// was not loaded into the cache throws KeyNotFoundException.
			/// </summary>
			private void LoadEventsParametersFromReader(DbDataReader Reader, Dictionary<Int32, EventBase> EventsCache) {
				if(!Reader.HasRows) return;

				int EventID = Reader.GetOrdinal("EventID");
				int ParamNameOrdinal = Reader.GetOrdinal("ParamName");
				int ValueOrdinal = Reader.GetOrdinal("Value");

				while(Reader.Read()) {
					int ID = DataAgent.GetDataReaderValue<int>(Reader, EventID); 
					string ParamName = DataAgent.GetDataReaderValue<string>(Reader, ParamNameOrdinal); 
					string Value = DataAgent.GetDataReaderValue<string>(Reader, ValueOrdinal);

					// For FullFileName, only the file name is kept, so a stored value of
					// "C:\out\run.csv" becomes "run.csv".
					if (ParamName.Equals("FullFileName"))
					{
						FileInfo saveFileInfo = new FileInfo(Value);
						Value = saveFileInfo.Name;
					}
					// Params.Add is given each name; if the same event has two rows with the same
					// name, the second Add receives a key that is already present.
					EventsCache[ID].Params.Add(ParamName, Value);
				}
			}

			/// <summary>
			/// Reads every row of the current result set as a PQEvent. Column ordinals are looked
			/// up once, before the loop.
			/// </summary>
			private void LoadPQEventsFromReader(DbDataReader Reader, EventRecord ResultSet, Dictionary<Int32, EventBase> EventsCache) {
				if(!Reader.HasRows) return;

				int EventIDOrdinal = Reader.GetOrdinal("EventID");
				int EventDefIDOrdinal = Reader.GetOrdinal("EventDefID");
				int EventTypeOrdinal = Reader.GetOrdinal("EventType");
				int StatusOrdinal = Reader.GetOrdinal("Status");
				int SeverityOrdinal = Reader.GetOrdinal("Severity");
				int StartTimeOrdinal = Reader.GetOrdinal("StartTime");
				int EndTimeOrdinal = Reader.GetOrdinal("EndTime");
				int DeviceMACAdressOrdinal = Reader.GetOrdinal("DeviceMACAdress");
				int SourceComponentIDOrdinal = Reader.GetOrdinal("SourceComponentID");
				int SourceEventIDOrdinal = Reader.GetOrdinal("SourceEventID");
				int QualityOrdinal = Reader.GetOrdinal("Quality");
				int PhasesOrdinal = Reader.GetOrdinal("Phases");
				int DeviationOrdinal = Reader.GetOrdinal("Deviation");
				int ValueOrdinal = Reader.GetOrdinal("Value");

				while(Reader.Read()) {
					PQEvent Event = new PQEvent();
					Event.ID = DataAgent.GetDataReaderValue<int>(Reader, EventIDOrdinal);
					// EventDefID is the same integer that InsertEventRecord sends from Event.Code.
					Event.Code = (EventCode)DataAgent.GetDataReaderValue<int>(Reader, EventDefIDOrdinal);
					((EventBase)Event).Severity = DataAgent.GetDataReaderValue<byte>(Reader, SeverityOrdinal);
					Event.StartTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, StartTimeOrdinal));
					Event.EndTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, EndTimeOrdinal));
					Event.DeviceMACAdress = DataAgent.GetDataReaderValue<string>(Reader, DeviceMACAdressOrdinal);
					Event.SourceComponentID = DataAgent.GetDataReaderValue<string>(Reader, SourceComponentIDOrdinal);
					Event.SourceEventID = DataAgent.GetDataReaderValue<int?>(Reader, SourceEventIDOrdinal);
					Event.Quality = DataAgent.GetDataReaderValue<byte>(Reader, QualityOrdinal);
					Event.Phases = DataAgent.GetDataReaderValue<byte>(Reader, PhasesOrdinal);
					Event.Deviation = DataAgent.GetDataReaderValue<float>(Reader, DeviationOrdinal);
					Event.Value = DataAgent.GetDataReaderValue<float>(Reader, ValueOrdinal);

					((IDALEventRecord)ResultSet).AddEvent(Event);

					// Adding an ID already in the cache throws. That can happen if two result sets
					// return the same EventID.
					if(EventsCache != null) EventsCache.Add(Event.ID, Event);
				}
			}

			/// <summary>
			/// Same shape as the PQ loader. The binary AditionalData column is read only when
			/// GetAditionalData is true; otherwise that property keeps its default.
			/// </summary>
			private void LoadSystemEventsFromReader(DbDataReader Reader, EventRecord ResultSet, Dictionary<Int32, EventBase> EventsCache, bool GetAditionalData) {
				if(!Reader.HasRows) return;

				int EventIDOrdinal = Reader.GetOrdinal("EventID");
				int EventDefIDOrdinal = Reader.GetOrdinal("EventDefID");
				int EventTypeOrdinal = Reader.GetOrdinal("EventType");
				int StatusOrdinal = Reader.GetOrdinal("Status");
				int SeverityOrdinal = Reader.GetOrdinal("Severity");
				int StartTimeOrdinal = Reader.GetOrdinal("StartTime");
				int EndTimeOrdinal = Reader.GetOrdinal("EndTime");
				int DeviceMACAdressOrdinal = Reader.GetOrdinal("DeviceMACAdress");
				int SourceComponentIDOrdinal = Reader.GetOrdinal("SourceComponentID");
				int SourceEventIDOrdinal = Reader.GetOrdinal("SourceEventID");
				int AditionalData = Reader.GetOrdinal("AditionalData");

				while(Reader.Read()) {
					SystemEvent Event = new SystemEvent();
					Event.ID = DataAgent.GetDataReaderValue<int>(Reader, EventIDOrdinal);
					Event.Code = (EventCode)DataAgent.GetDataReaderValue<int>(Reader, EventDefIDOrdinal);
					Event.Severity = DataAgent.GetDataReaderValue<byte>(Reader, SeverityOrdinal);
					Event.StartTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, StartTimeOrdinal));
					Event.EndTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, EndTimeOrdinal));
					Event.DeviceMACAdress = DataAgent.GetDataReaderValue<string>(Reader, DeviceMACAdressOrdinal);
					Event.SourceComponentID = DataAgent.GetDataReaderValue<string>(Reader, SourceComponentIDOrdinal);
					Event.SourceEventID = DataAgent.GetDataReaderValue<int?>(Reader, SourceEventIDOrdinal);
					if(GetAditionalData) {
						Event.AditionalBinaryData = DataAgent.GetDataReaderValue<byte[]>(Reader, AditionalData);
					}
					((IDALEventRecord)ResultSet).AddEvent(Event);
					if(EventsCache != null) EventsCache.Add(Event.ID, Event);
				}
			}

			/// <summary>
			/// Reads job event rows. These carry JobName and JobInstanceID instead of device and
			/// source columns.
			/// </summary>
			private void LoadJobEventFromReader(DbDataReader Reader, EventRecord ResultSet, Dictionary<Int32, EventBase> EventsCache) {
				if(!Reader.HasRows) return;

				int EventIDOrdinal = Reader.GetOrdinal("EventID");
				int EventDefIDOrdinal = Reader.GetOrdinal("EventDefID");
				int EventTypeOrdinal = Reader.GetOrdinal("EventType");
				int StatusOrdinal = Reader.GetOrdinal("Status");
				int SeverityOrdinal = Reader.GetOrdinal("Severity");
				int StartTimeOrdinal = Reader.GetOrdinal("StartTime");
				int EndTimeOrdinal = Reader.GetOrdinal("EndTime");
				int JobNameOrdinal = Reader.GetOrdinal("JobName");
				int JobInstanceIDOrdinal = Reader.GetOrdinal("JobInstanceID");

				while(Reader.Read()) {
					JobEvent Event = new JobEvent();
					Event.ID = DataAgent.GetDataReaderValue<int>(Reader, EventIDOrdinal);
					Event.Code = (EventCode)DataAgent.GetDataReaderValue<int>(Reader, EventDefIDOrdinal);
					Event.Severity = DataAgent.GetDataReaderValue<byte>(Reader, SeverityOrdinal);
					Event.StartTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, StartTimeOrdinal));
					Event.EndTime = new DateTime(DataAgent.GetDataReaderValue<long>(Reader, EndTimeOrdinal));
					Event.JobName = DataAgent.GetDataReaderValue<string>(Reader, JobNameOrdinal);
					Event.JobInstanceID = DataAgent.GetDataReaderValue<int>(Reader, JobInstanceIDOrdinal);

					((IDALEventRecord)ResultSet).AddEvent(Event);
					if(EventsCache != null) EventsCache.Add(Event.ID, Event);
				}
			}

			#endregion

		#region GetLastEventID

		/// <summary>
		/// Returns the cached value when there is one; otherwise it runs Ev_GetLastEventID and
		/// keeps its return value until the next insert clears it.
		/// </summary>
		public int GetLastEventID() {
			if(_LastEventIDCache == null) {
				using(DataAgent DataAgent = NewDataAgent()) {
					StoredProcedure Command = new StoredProcedure("Ev_GetLastEventID");
					Command.Parameters.AddReturnParam();
					DataAgent.ExecuteNonQuery(Command);
					_LastEventIDCache = (int)Command.Parameters.GetReturnParam().Value;
				}
			}
			return _LastEventIDCache.Value;
		}

		#endregion

		#region GetLastPQEventID

		/// <summary>
		/// Same pattern as GetLastEventID, using Ev_GetLastPQEventID and its own cache field.
		/// </summary>
		public int GetLastPQEventID() {
			if(_LastPQEventIDCache == null) {
				using(DataAgent DataAgent = NewDataAgent()) {
					StoredProcedure Command = new StoredProcedure("Ev_GetLastPQEventID");
					Command.Parameters.AddReturnParam();
					DataAgent.ExecuteNonQuery(Command);
					_LastPQEventIDCache = (int)Command.Parameters.GetReturnParam().Value;
				}
			}
			return _LastPQEventIDCache.Value;
		}

		#endregion

		#region GetLastSystemEventID

		/// <summary>
		/// Runs Ev_GetLastSystemEventID and returns its value directly from inside the using block
		/// whenever the cache field is null.
		/// </summary>
		public int GetLastSystemEventID() {
			if(_LastSystemEventIDCache == null) {
				using(DataAgent DataAgent = NewDataAgent()) {
					StoredProcedure Command = new StoredProcedure("Ev_GetLastSystemEventID");
					Command.Parameters.AddReturnParam();
					DataAgent.ExecuteNonQuery(Command);
					return (int)Command.Parameters.GetReturnParam().Value;
				}
			}
			return _LastSystemEventIDCache.Value;
		}
        
		#endregion

		#region AddJobEvent

		/// <summary>
		/// Inserts a job event with no instance ID (new JobEvent leaves JobInstanceID at whatever
		/// default that type sets). It returns the instance ID that the insert writes back.
		/// AdditionalData entries become event parameters.
		/// </summary>
		public void AddJobEvent(DateTime Time, string JobName, string JobDescription, EventCode JobEventCode, IDictionary<string, string> AdditionalData, out int JobInstanceID) {
			JobEvent Event;
			bool lockTaken = false;
			try {
				// While this lock is held, InsertEventRecord also takes the _JobEventsCache lock
				// for JOB_START and JOB_END codes.
				Monitor.Enter(_GetJobInstanceLock, ref lockTaken);
				Event = new JobEvent() { StartTime = Time, EndTime = Time, JobName = JobName, JobDescription = JobDescription, Code = JobEventCode };
				if(AdditionalData != null) {
					foreach(KeyValuePair<String, String> KVP in AdditionalData) {
						Event.Params.Add(KVP.Key, KVP.Value);
					}
				}
				InsertEvent(Event);
				JobInstanceID = Event.JobInstanceID;
			}
			finally {
				if(lockTaken) Monitor.Exit(_GetJobInstanceLock);
			}
		}

		/// <summary>
		/// Inserts a job event for an instance the caller already holds, without taking
		/// _GetJobInstanceLock.
		/// </summary>
		public void AddJobEvent(DateTime Time, string JobName, string JobDescription, int JobInstanceID, EventCode JobEventCode, IDictionary<string, string> AdditionalData) {
			JobEvent Event = new JobEvent() { StartTime = Time, EndTime = Time, JobName = JobName, JobDescription = JobDescription, Code = JobEventCode, JobInstanceID = JobInstanceID };
			if(AdditionalData != null) {
				foreach(KeyValuePair<String, String> KVP in AdditionalData) {
					Event.Params.Add(KVP.Key, KVP.Value);
				}
			}
			InsertEvent(Event);
		}

		#endregion

		#region GetJobEvents

		/// <summary>
		/// Returns four job events: the latest start, the end that shares its instance, the latest
		/// end, and the start that shares that end's instance. Any of them is null when no match
		/// exists. The result is cached per job name while the lock is held.
		/// </summary>
		public void GetJobEvents(  string JobName
								 , out JobEvent Start, out JobEvent EndOfStart, out JobEvent End, out JobEvent StartOfEnd) {

			bool lockTaken = false;
			try {
				Monitor.Enter(_JobEventsCache, ref lockTaken);
				JobEvents JobEvents;
				// A cached entry is returned even when all four events are null. It is refreshed
				// only after a JOB_START or JOB_END insert for this job removes it.
				if(_JobEventsCache.TryGetValue(JobName, out JobEvents)) {
					Start      = JobEvents.Start;
					EndOfStart = JobEvents.EndOfStart;
					End        = JobEvents.End;
					StartOfEnd = JobEvents.StartOfEnd;
					return;
				}

				JobEvents = new JobEvents();

				// Latest start: one JOB_START for this job, sorted by JobInstanceID descending, so
				// the highest instance wins.
				JobEventRequest EvRequest = new JobEventRequest();
				EvRequest.JobName = JobName;
				EvRequest.EventCodes.Add(EventCode.JOB_START);
				EvRequest.MaxNumberOfEvents = 1;
				EvRequest.PrimarySortField = EventSortField.JobInstanceID;
				EvRequest.PrimarySortDirection = SortDirection.Descending;
				EvRequest.GetParams = true;

				EventRecord Events = GetEvents(EvRequest);

				if(Events.Count == 1) JobEvents.Start = Events.FirstEvent as JobEvent;

				// For example, if the latest start has instance 7, this looks up the JOB_END of
				// instance 7. If that job is still running, none is found and EndOfStart stays
				// null.
				if(JobEvents.Start != null) {
					int JobInstance = JobEvents.Start.JobInstanceID;

					EvRequest = new JobEventRequest();
					EvRequest.JobName = JobName;
					EvRequest.JobInstanceID = JobInstance;
					EvRequest.EventCodes.Add(EventCode.JOB_END);
					EvRequest.MaxNumberOfEvents = 1;
					EvRequest.GetParams = true;
					Events = GetEvents(EvRequest);

					if(Events.Count == 1) JobEvents.EndOfStart = Events.FirstEvent as JobEvent;
				}

				// Latest end, chosen the same way by highest JobInstanceID. It can belong to an
				// older instance than Start.
				EvRequest = new JobEventRequest();
				EvRequest.JobName = JobName;
				EvRequest.EventCodes.Add(EventCode.JOB_END);
				EvRequest.MaxNumberOfEvents = 1;
				EvRequest.PrimarySortField = EventSortField.JobInstanceID;
				EvRequest.PrimarySortDirection = SortDirection.Descending;
				EvRequest.GetParams = true;

				Events = GetEvents(EvRequest);

				if(Events.Count == 1) JobEvents.End = Events.FirstEvent as JobEvent;
				
				// Finds the JOB_START that opened the instance of the latest end.
				if(JobEvents.End != null) {
					int JobInstance = JobEvents.End.JobInstanceID;

					EvRequest = new JobEventRequest();
					EvRequest.JobName = JobName;
					EvRequest.JobInstanceID = JobInstance;
					EvRequest.EventCodes.Add(EventCode.JOB_START);
					EvRequest.MaxNumberOfEvents = 1;
					EvRequest.GetParams = true;
					Events = GetEvents(EvRequest);

					if(Events.Count == 1) JobEvents.StartOfEnd = Events.FirstEvent as JobEvent;
				}

				// Add cannot find a duplicate here, because the lookup above missed and the lock
				// is still held.
				_JobEventsCache.Add(JobName, JobEvents);


				Start      = JobEvents.Start;
				EndOfStart = JobEvents.EndOfStart;
				End        = JobEvents.End;
				StartOfEnd = JobEvents.StartOfEnd;
			}
			finally {
				if(lockTaken) Monitor.Exit(_JobEventsCache); 
			}
		}


		#endregion

		#region AddJobErrorEvent_OutOfMemoryError

		/// <summary>
		/// An empty or null ErrorMessage adds no parameter, so the event is stored without one.
		/// </summary>
		public void AddJobErrorEvent_OutOfMemoryError(string JobName, string JobDescription, int JobInstance, string ErrorMessage) {
			Dictionary<String, String> AdditionalData = new Dictionary<String, String>();

			if(!String.IsNullOrEmpty(ErrorMessage)) {
				AdditionalData.Add("ErrorMessage", ErrorMessage);
			}

			// Timestamped with DateTime.UtcNow for both start and end, under the instance the
			// caller passes in.
			AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance, EventCode.JOB_ERROR_OUT_OF_MEMORY, AdditionalData);
		}

		/// <summary>
		/// Holder for the four results of GetJobEvents, stored in _JobEventsCache.
		/// </summary>
		private class JobEvents {
			public JobEvent Start;
			public JobEvent EndOfStart;
			public JobEvent End;
			public JobEvent StartOfEnd;
		}

		#endregion

		#region Obsolete

		/// <summary>
		/// Always throws NotSupportedException.
		/// </summary>
		public EventBase GetEvent(int ID) {
			throw new NotSupportedException();
		}

		#endregion

		#endregion

		#region EXCEPTIONS

		#region GetEventException

		/// <summary>
		/// Its message shows the request's start and end times; a null time prints as an empty
		/// string.
		/// </summary>
		public class GetEventException : DataException {
			public readonly EventRequest Request;

			public GetEventException(EventRequest Request, Exception InnerException) : base(GetMessage(Request), InnerException) {
				this.Request = Request;
			}

			private static string GetMessage(EventRequest Request) {
				StringBuilder Msg = new StringBuilder();
				Msg.AppendFormat("Could not fetch Event information with for time span: {0} to {1}.", Request.StartTime.ToString(), Request.EndTime.ToString());
				return Msg.ToString();
			}
		}

		#endregion

		#region InsertEventException

		/// <summary>
		/// Base type for insert failures. The typed subclasses below are the only ones that
		/// InsertEventRecord commits on before rethrowing.
		/// </summary>
		public class InsertEventException : DataException {
			public readonly EventBase Event;

			internal InsertEventException(EventBase Event, string AdditionalInfo, Exception InnerException) : base(GetMessage(Event, AdditionalInfo), InnerException) {
				this.Event = Event;
			}

			/// <summary>
			/// AdditionalInfo is appended directly after the fixed prefix, before the event's time
			/// span.
			/// </summary>
			private static string GetMessage(EventBase Event, string AdditionalInfo) {
				StringBuilder Msg = new StringBuilder();
				Msg.Append("Could not insert Event record. ");
				if(!String.IsNullOrEmpty(AdditionalInfo)) {
					Msg.Append(AdditionalInfo);
				}
				Msg.AppendFormat("Time span: Event time: {0} to {1}", Event.StartTime.ToString(), Event.EndTime.ToString());

				return Msg.ToString();
			}
		}

		/// <summary>
		/// Raised for SQL error class 16, state 1 from the insert procedure.
		/// </summary>
		public class InsertEventExistsException : InsertEventException {
			public InsertEventExistsException(EventBase Event, Exception InnerException) : base(Event, "Record exists.", InnerException) { }
		}

		public class InsertEventNotDefinedException : InsertEventException {
			/// <summary>
			/// Raised for SQL error class 16, state 2. The message includes the event's code.
			/// </summary>
			public InsertEventNotDefinedException(EventBase Event, Exception InnerException) : base(Event, string.Format("Event definition is not defined ({0}).", Event.Code), InnerException) { }
		}

		#endregion

		#region DeleteEventException

		/// <summary>
		/// Holds the requested deletion range alongside the message.
		/// </summary>
		public class DeleteEventException : DataException {
			public readonly DateTime StartTime;
			public readonly DateTime EndTime;

			internal DeleteEventException(DateTime Start, DateTime End, Exception InnerException) : base(string.Format("Could not delete Event for time span {0} to {1}", Start.ToString(), End.ToString()), InnerException) {
				this.StartTime = Start;
				this.EndTime = End;
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Returns the Value of the first parameter row found for EventID, whatever its ParamName,
		/// or an empty string when there is none. It opens and closes the caller's DataAgent
		/// connection.
		/// </summary>
		public string GetOutputFullName(int EventID, FENROBEX.DBFramework.DataAgent DataAgent)
		{
			string retVal = string.Empty;
			// The event ID is joined into the SQL text as a number.
			string sqlCommand = "SELECT Value FROM Ev_EventParamValues WHERE EventID =  " + EventID.ToString();
			SelectQuery UpSelectQuery = new SelectQuery(sqlCommand);
			DataAgent.OpenConnection();
			try
			{
				DbDataReader UpDbDataReader = DataAgent.ExecuteReader(UpSelectQuery);
				// Only the first row is read; a NULL Value fails the string cast and ends up in
				// the catch below.
				if (UpDbDataReader.Read())
				{
					int valuesOrdinal = UpDbDataReader.GetOrdinal("Value");
					retVal = (string)UpDbDataReader[valuesOrdinal];
				}
				return retVal;
			}
			catch (Exception )
			{
				// Any failure in the read, including the cast, is replaced by an Exception with
				// this fixed message.
				throw new Exception("Fail to get the file path from the D.B");
			}
			finally
			{
				DataAgent.CloseConnection();
			}

		}
	}
}
