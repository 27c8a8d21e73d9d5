/*
 * Stores and reads event-triggered scheduling data in SQL tables: pending events waiting to be
 * processed, event triggers, job details with their parameters, and records of jobs fired by an
 * event. Most public operations come in pairs. A public method creates a DataAgent in a using
 * block, and an internal overload takes an existing agent, so several operations can share one
 * connection and transaction. Query methods open the agent's connection, map DbDataReader rows
 * into objects, and close the connection in a finally block. Multi-step writes (job plus
 * parameters, whole-job deletion, triggered-job batches, paired deletes) wrap their statements in
 * a transaction and roll back on error. Job data maps are stored as serialized blobs, event
 * template lists as comma-separated integers, and fired times as tick counts.
 */
using Quartz;
using Quartz.Simpl;
using Quartz.Spi;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using CommonData = FENROBEX.Server.Common.Data;
using Common = FENROBEX.Server.Common;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.DAL.DalComponents.Shared;

namespace FENROBEX.DAL.Database
{
    /// <summary>
    /// Data access component that implements IEventTriggeredJobs on top of the DbDALComponent base;
    /// it declares no fields of its own, and each call builds fresh query objects and, through the
    /// public overloads, a fresh DataAgent.
    /// </summary>
    public class EventTriggeredJobs : DbDALComponent, IEventTriggeredJobs
    {
        #region Constructor

        /// <summary>
        /// Being protected internal, it can only be constructed from this assembly or a derived
        /// class; Parent goes to the base class, which supplies NewDataAgent for every public
        /// method here.
        /// </summary>
        protected internal EventTriggeredJobs(DbDAL Parent)
            : base(Parent)
        { }

        #endregion

        #region PendingEvents

        /// <summary>
        /// Runs the read on a short-lived agent that is disposed once the list is built.
        /// </summary>
        public List<PendingEvent> GetPendingEvents(Int32 Count)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetPendingEvents(DataAgent, Count);
            }
        }

        internal List<PendingEvent> GetPendingEvents(DataAgent DataAgent, Int32 Count)
        {
            // Count is an Int32 concatenated into the text, so it appears as plain digits.
            // Ordering by ID ascending returns the lowest IDs first: Count 2 over IDs 5, 3 and 9
            // yields 3 then 5.
            String SQL = "SELECT TOP (" + Count + ") * FROM EvTrig_PendingEvents ORDER BY ID ASC";
            SelectQuery Qry = new SelectQuery(SQL);
            // The connection is opened explicitly because the reader needs it open while rows are
            // consumed; the finally block closes it even if mapping a row throws.
            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    List<PendingEvent> List = new List<PendingEvent>();

                    while (Reader.Read())
                    {
                        PendingEvent Event = new PendingEvent();
                        Event.ID = Reader.GetValue<Int32>("ID");
                        Event.ComponentName = Reader.GetValue<String>("ComponentName");
                        Event.EventID = Reader.GetValue<Int32>("EventID");
                        // EventDefID holds the integer value of the EventCode, matching the
                        // (Int32) cast used when InsertPendingEvent writes the row.
                        Event.EventCode = Reader.GetValue<CommonData.Event.EventCode>("EventDefID");

                        List.Add(Event);
                    }
                    return List;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public Int32 InsertPendingEvent(String CmponentName, Int32 EventID, CommonData.Event.EventCode EventCode)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return InsertPendingEvent(CmponentName, EventID, EventCode, DataAgent);
            }
        }

        internal Int32 InsertPendingEvent(String CmponentName, Int32 EventID, CommonData.Event.EventCode EventCode, DataAgent DataAgent)
        {
            // The IF NOT EXISTS guard keys pending events on the ComponentName and EventID pair. A
            // second call for a pair already queued changes nothing, so the returned row count
            // tells a new row from a skipped one.
            String SQL = "IF NOT EXISTS(SELECT * FROM EvTrig_PendingEvents WHERE ComponentName = @ComponentName AND EventID = @EventID) " +
                         "INSERT INTO EvTrig_PendingEvents (ComponentName, EventID, EventDefID) VALUES(@ComponentName, @EventID, @EventDefID)";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("ComponentName", CmponentName);
            Qry.AddParameter("EventID", EventID);
            // The enum is stored as its underlying integer, which GetPendingEvents casts back from
            // the same column.
            Qry.AddParameter("EventDefID", (Int32)EventCode);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        public Int32 DeletePendingEvent(Int32 ID)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return DeletePendingEvent(ID, DataAgent);
            }
        }

        /// <summary>
        /// Removes one pending event by its row ID and returns the rows deleted, 0 when no row has
        /// that ID.
        /// </summary>
        internal Int32 DeletePendingEvent(Int32 ID, DataAgent DataAgent)
        {
            String SQL = "DELETE FROM EvTrig_PendingEvents WHERE ID = @ID";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("ID", ID);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        public Int32 DeletePendingEvent(Int32 EventID, String ComponentName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {              
                return DeletePendingEvent(EventID, ComponentName, DataAgent);
            }
        }

        /// <summary>
        /// Deletes by the event's identity instead of the row ID.
        /// DeletePendingEventAndTriggeredJobs calls this with the same EventID and ComponentName it
        /// then passes to DeleteTriggeredJobs.
        /// </summary>
        internal Int32 DeletePendingEvent(Int32 EventID, String ComponentName, DataAgent DataAgent)
        {
            String SQL = "DELETE FROM EvTrig_PendingEvents WHERE ComponentName = @ComponentName AND EventID = @EventID";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("ComponentName", ComponentName);
            Qry.AddParameter("EventID", EventID);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        public Int32 FlushPendingEvent()
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return FlushPendingEvent(DataAgent);
            }
        }

        /// <summary>
        /// Empties the whole pending-event table with no filter and returns how many rows were
        /// removed.
        /// </summary>
        internal Int32 FlushPendingEvent(DataAgent DataAgent)
        {
            String SQL = "DELETE FROM EvTrig_PendingEvents";
            ScriptQuery Qry = new ScriptQuery(SQL);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        #endregion

        #region EventTrigger

        public Int32 AddTrigger(EventTrigger Trigger)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return AddTrigger(Trigger, DataAgent);
            }
        }

        /// <summary>
        /// Upsert keyed on TriggerName plus TriggerGroup. An existing trigger has every other
        /// column overwritten; otherwise a new row is inserted. The return value is the row count
        /// of the statement that ran.
        /// </summary>
        internal Int32 AddTrigger(EventTrigger Trigger, DataAgent DataAgent)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("IF EXISTS (SELECT * FROM EvTrig_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup) ");
            SQL.Append("BEGIN ");
            SQL.Append("   UPDATE EvTrig_Triggers SET JobName = @JobName, JobGroup = @JobGroup, Description = @Description, Priority = @Priority, ErrorInstr = @ErrorInstr, JobData = @JobData, EventsTemplates = @EventsTemplates WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup ");
            SQL.Append("END ");
            SQL.Append("ELSE ");
            SQL.Append("BEGIN ");
            SQL.Append("   INSERT INTO EvTrig_Triggers (TriggerName, TriggerGroup, JobName, JobGroup, Description, Priority, ErrorInstr, JobData, EventsTemplates) VALUES (@TriggerName, @TriggerGroup, @JobName, @JobGroup, @Description, @Priority, @ErrorInstr, @JobData, @EventsTemplates) ");
            SQL.Append("END ");

            ScriptQuery Qry = new ScriptQuery(SQL.ToString());

            Qry.AddParameter("TriggerName", Trigger.TriggerName);
            Qry.AddParameter("TriggerGroup", Trigger.TriggerGroup);
            Qry.AddParameter("JobName", Trigger.JobName);
            Qry.AddParameter("JobGroup", Trigger.JobGroup);
            Qry.AddParameter("Description", Trigger.Description);
            Qry.AddParameter("Priority", Trigger.Priority);
            Qry.AddParameter("ErrorInstr", (Int32)Trigger.ErrorInstruction);
            // JobData is written as a serialized blob; GetEventTrigger(DbDataReader) restores it
            // with DataMap.Deserialize.
            Qry.AddParameter("JobData", DataMap.Serialize(Trigger.JobData));
            // Template IDs are joined with commas, so [3, 7] is stored as "3,7". An empty list is
            // stored as an empty string, which the reader treats as no templates.
            if (Trigger.EventsTemplates.Count > 0)
            {
                Qry.AddParameter("EventsTemplates", 0, Common.StringUtils.CollectionToString(Trigger.EventsTemplates, ","));
            }
            else
            {
                Qry.AddParameter("EventsTemplates", 0, String.Empty);
            }

            return DataAgent.ExecuteNonQuery(Qry);
        }

        public List<EventTrigger> GetEventTriggers()
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetEventTriggers(DataAgent);
            }
        }

        /// <summary>
        /// Returns every trigger row, each mapped by the private GetEventTrigger(DbDataReader); an
        /// empty table gives an empty list, not null.
        /// </summary>
        internal List<EventTrigger> GetEventTriggers(DataAgent DataAgent)
        {
            String SQL = "SELECT * FROM EvTrig_Triggers";
            SelectQuery Qry = new SelectQuery(SQL);

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    List<EventTrigger> List = new List<EventTrigger>();

                    while (Reader.Read())
                    {
                        EventTrigger Trigger = GetEventTrigger(Reader);

                        List.Add(Trigger);
                    }
                    return List;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public EventTrigger GetEventTrigger(String TriggerName, String TriggerGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetEventTrigger(TriggerName, TriggerGroup, DataAgent);
            }
        }

        /// <summary>
        /// Looks up one trigger by name and group. It returns null when no row matches and maps
        /// only the first row read.
        /// </summary>
        internal EventTrigger GetEventTrigger(String TriggerName, String TriggerGroup, DataAgent DataAgent)
        {
            String SQL = "SELECT * FROM EvTrig_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";
            SelectQuery Qry = new SelectQuery(SQL);
            Qry.AddParameter("TriggerName", TriggerName);
            Qry.AddParameter("TriggerGroup", TriggerGroup);

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    if (!Reader.Read()) return null;
                    EventTrigger Trigger = GetEventTrigger(Reader);

                    return Trigger;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public List<EventTrigger> GetTriggersOfJob(String JobName, String JobGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetTriggersOfJob(JobName, JobGroup, DataAgent);
            }
        }

        /// <summary>
        /// Collects all triggers whose JobName and JobGroup point at the given job; an empty list
        /// means the job has none.
        /// </summary>
        internal List<EventTrigger> GetTriggersOfJob(String JobName, String JobGroup, DataAgent DataAgent)
        {
            String SQL = "SELECT * FROM EvTrig_Triggers WHERE JobName = @JobName AND JobGroup = @JobGroup";
            SelectQuery Qry = new SelectQuery(SQL);
            Qry.AddParameter("JobName", JobName);
            Qry.AddParameter("JobGroup", JobGroup);

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    List<EventTrigger> List = new List<EventTrigger>();

                    while (Reader.Read())
                    {
                        EventTrigger Trigger = GetEventTrigger(Reader);

                        List.Add(Trigger);
                    }
                    return List;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Maps the reader's current row to an EventTrigger, so the caller must already have
        /// advanced the reader with Read. Columns are read by name, so their order in the table
        /// does not matter here.
        /// </summary>
        private EventTrigger GetEventTrigger(DbDataReader Reader)
        {
            EventTrigger Trigger = new EventTrigger();
            Trigger.TriggerName = Reader.GetValue<String>("TriggerName");
            Trigger.TriggerGroup = Reader.GetValue<String>("TriggerGroup");
            Trigger.JobName = Reader.GetValue<String>("JobName");
            Trigger.JobGroup = Reader.GetValue<String>("JobGroup");
            Trigger.Description = Reader.GetValue<String>("Description");
            Trigger.Priority = Reader.GetValue<Int32>("Priority");
            Trigger.ErrorInstruction = Reader.GetValue<EventTriggerErrorInstruction>("ErrorInstr");
            Byte[] JobDataBlob = Reader.GetValue<Byte[]>("JobData");
            Trigger.JobData = DataMap.Deserialize(JobDataBlob);
            String EventsTemplates = Reader.GetValue<String>("EventsTemplates");
            // Reverses the comma format written by AddTrigger: "3,7" appends 3 and 7 to the
            // trigger's EventsTemplates list, and null or empty leaves it as constructed.
            // Convert.ToInt32 throws on any piece that is not an integer.
            if (!String.IsNullOrEmpty(EventsTemplates))
                Trigger.EventsTemplates.AddRange(EventsTemplates.Split(',').ToList().ConvertAll(item => Convert.ToInt32(item)));

            return Trigger;
        }

        public Int32 DeleteEventTrigger(String TriggerName, String TriggerGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return DeleteEventTrigger(TriggerName, TriggerGroup, DataAgent);
            }
        }

        /// <summary>
        /// Deletes one trigger by name and group and returns the rows removed; rows in
        /// EvTrig_TriggeredJobs are not touched here, unlike in DeleteJob.
        /// </summary>
        internal Int32 DeleteEventTrigger(String TriggerName, String TriggerGroup, DataAgent DataAgent)
        {
            String SQL = "DELETE FROM EvTrig_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("TriggerName", TriggerName);
            Qry.AddParameter("TriggerGroup", TriggerGroup);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        public Int32 DeleteAllEventTriggersForJob(String JobName, String JobGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return DeleteAllEventTriggersForJob(JobName, JobGroup, DataAgent);
            }
        }

        /// <summary>
        /// Removes every trigger attached to a job and returns how many were deleted; the job row
        /// and its parameters stay.
        /// </summary>
        internal Int32 DeleteAllEventTriggersForJob(String JobName, String JobGroup, DataAgent DataAgent)
        {
            String SQL = "DELETE FROM EvTrig_Triggers WHERE JobName = @JobName AND JobGroup = @JobGroup";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("JobName", JobName);
            Qry.AddParameter("JobGroup", JobGroup);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        #endregion

        #region JobDetails

        public Int32 AddJobDetails(JobDetails JobDetails, Boolean Replace)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return AddJobDetails(JobDetails, Replace, DataAgent);
            }
        }

        /// <summary>
        /// Saves a job and its parameters in one transaction on the given agent. With Replace true,
        /// an existing job of the same name and group is updated. With Replace false, an existing
        /// job makes the script raise an error instead of writing. Any exception is rolled back and
        /// rethrown. Returns the row count of the job-details statement only.
        /// </summary>
        internal Int32 AddJobDetails(JobDetails JobDetails, Boolean Replace, DataAgent DataAgent)
        {
            Int32 Out = 0;

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();	//Add Job and Job Parameters in atomic transaction
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("IF EXISTS (SELECT * FROM EvTrig_JobDetails WHERE JobName = @JobName AND JobGroup = @JobGroup) ");
                SQL.Append("BEGIN ");
                if (Replace)
                {
                    SQL.Append("   UPDATE EvTrig_JobDetails SET Description = @Description, JobClassName = @JobClassName, IsDurable = @IsDurable, IsVolatile = @IsVolatile, RequestsRecovery = @RequestsRecovery, JobData = @JobData WHERE JobName = @JobName AND JobGroup = @JobGroup ");
                }
                else
                {
                    // Severity 16 is an error level in SQL Server, so this branch writes nothing
                    // and reports the existing job as an error.
                    SQL.Append("   RAISERROR('Job already exists.', 16, 1) ");
                }
                SQL.Append("END ");
                SQL.Append("ELSE ");
                SQL.Append("BEGIN ");
                SQL.Append("   INSERT INTO EvTrig_JobDetails (JobName, JobGroup, Description, JobClassName, IsDurable, IsVolatile, RequestsRecovery, JobData) VALUES (@JobName, @JobGroup, @Description, @JobClassName, @IsDurable, @IsVolatile, @RequestsRecovery, @JobData) ");
                SQL.Append("END ");

                ScriptQuery Qry = new ScriptQuery(SQL.ToString());
                Qry.AddParameter("JobName", JobDetails.JobName);
                Qry.AddParameter("JobGroup", JobDetails.JobGroup);
                Qry.AddParameter("Description", JobDetails.Description);
                // The stored class name is the string built by GetStorableJobTypeName, which the
                // read methods later pass to Type.GetType.
                Qry.AddParameter("JobClassName", GetStorableJobTypeName(JobDetails.JobType));
                Qry.AddParameter("IsDurable", JobDetails.IsDurable);
                Qry.AddParameter("IsVolatile", JobDetails.IsVolatile);
                Qry.AddParameter("RequestsRecovery", JobDetails.RequestsRecovery);
                Qry.AddParameter("JobData", DataMap.Serialize(JobDetails.JobData));

                Out = DataAgent.ExecuteNonQuery(Qry);

                // Parameters are rewritten after the job row: DB_UpdateJobParameters deletes the
                // job's parameters and inserts the new set. If it reports 0 rows, because the set
                // is empty or its own transaction rolled back, the insert is tried once more
                // directly.
                Int32 aux = DB_UpdateJobParameters(DataAgent, JobDetails, JobDetails.JobParameters);

                //If row not updated, insert a new one
                if (aux <= 0)
                {
                    DB_InsertJobParameters(DataAgent, JobDetails, JobDetails.JobParameters);
                }

                // The commit comes only after both the job row and the parameter writes have run.
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                DataAgent.CloseConnection();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }

            return Out;
        }

        /// <summary>
        /// Replaces a job's parameters by deleting them and inserting the new set inside a
        /// transaction of its own. Any exception is rolled back and not rethrown, and the method
        /// then returns 0, which AddJobDetails takes as its cue to insert. EvTrig_JobParameters
        /// rows carry JobName but no JobGroup.
        /// </summary>
        private Int32 DB_UpdateJobParameters(DataAgent DataAgent, JobDetails JobDetails, Common.Jobs.JobParametersBase JobParameters)
        {
            Int32 RowsAffected = 0;

            try
            {
                DataAgent.BeginTransaction();
                DB_DeleteJobParameters(DataAgent, JobDetails.JobName);
                RowsAffected += DB_InsertJobParameters(DataAgent, JobDetails, JobParameters);
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
            }

            return RowsAffected;
        }

        /// <summary>
        /// Deletes every parameter row with that job name; the affected row count is not used.
        /// </summary>
        private void DB_DeleteJobParameters(DataAgent DataAgent, String JobName)
        {
            String SQL = "DELETE FROM EvTrig_JobParameters WHERE JobName = @JobName";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("JobName", JobName);

            DataAgent.ExecuteNonQuery(Qry);
        }

        /// <summary>
        /// Converts the parameter object to name, type and value records through
        /// JobParametersTypeConverters and inserts one EvTrig_JobParameters row per entry. It
        /// returns the total rows inserted, so three parameters give 3 and an empty set gives 0.
        /// </summary>
        private Int32 DB_InsertJobParameters(DataAgent DataAgent, JobDetails job, Common.Jobs.JobParametersBase JobParameters)
        {
            Int32 NumRowsAffected = 0;

            //Add new parameters
            Dictionary<String, JobParametersTypeConverters.JobParametersDBFormat> JobParamColletion = JobParametersTypeConverters.GetParametersInDBFormat(JobParameters);
            foreach (KeyValuePair<String, JobParametersTypeConverters.JobParametersDBFormat> Pair in JobParamColletion)
            {
                InsertQuery Qry = new InsertQuery("EvTrig_JobParameters");

                Qry.AddParameter("JobName", job.JobName);
                Qry.AddParameter("ParameterName", Pair.Value.Name);
                // The type is stored as the enum member's name, which GetJobParameters parses back
                // with Enum.Parse.
                Qry.AddParameter("ParameterType", Pair.Value.Type.ToString());
                Qry.AddParameter("ParameterValue", Pair.Value.Value);

                NumRowsAffected += DataAgent.ExecuteNonQuery(Qry);
            }
            return NumRowsAffected;
        }

        public JobDetails GetJobBasicDetails(String JobName, String JobGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetJobBasicDetails(JobName, JobGroup, DataAgent);
            }
        }

        /// <summary>
        /// Reads the job row alone, without querying EvTrig_JobParameters; returns null when no job
        /// has that name and group.
        /// </summary>
        internal JobDetails GetJobBasicDetails(String JobName, String JobGroup, DataAgent DataAgent)
        {
            DataAgent.OpenConnection();
            try
            {
                String SQL = "SELECT * FROM EvTrig_JobDetails WHERE JobName = @JobName AND JobGroup = @JobGroup";
                SelectQuery Qry = new SelectQuery(SQL);
                Qry.AddParameter("JobName", JobName);
                Qry.AddParameter("JobGroup", JobGroup);

                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    if (!Reader.Read()) return null;

                    JobDetails JobDetails = new JobDetails();

                    JobDetails.JobName = Reader.GetValue<String>("JobName");
                    JobDetails.JobGroup = Reader.GetValue<String>("JobGroup");
                    JobDetails.Description = Reader.GetValue<String>("Description");

                    String JobType = Reader.GetValue<String>("JobClassName");
                    // Type.GetType resolves the string saved by GetStorableJobTypeName; a name it
                    // cannot resolve gives null here.
                    JobDetails.JobType = Type.GetType(JobType);

                    JobDetails.IsDurable = Reader.GetValue<Boolean>("IsDurable");
                    JobDetails.IsVolatile = Reader.GetValue<Boolean>("IsVolatile");
                    JobDetails.RequestsRecovery = Reader.GetValue<Boolean>("RequestsRecovery");
                    Byte[] JobDataBlob = Reader.GetValue<Byte[]>("JobData");
                    JobDetails.JobData = DataMap.Deserialize(JobDataBlob);

                    return JobDetails;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public JobDetails GetJobDetails(String JobName, String JobGroup, List<String> JobParameters = null)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetJobDetails(JobName, JobGroup, DataAgent, JobParameters);
            }
        }

        /// <summary>
        /// Same row mapping as GetJobBasicDetails, plus the job's parameters. JobParameters, when
        /// given, limits which parameter names are loaded; null loads them all.
        /// </summary>
        internal JobDetails GetJobDetails(String JobName, String JobGroup, DataAgent DataAgent, List<String> JobParameters)
        {
            DataAgent.OpenConnection();
            try
            {
                String SQL = "SELECT * FROM EvTrig_JobDetails WHERE JobName = @JobName AND JobGroup = @JobGroup";
                SelectQuery Qry = new SelectQuery(SQL);
                Qry.AddParameter("JobName", JobName);
                Qry.AddParameter("JobGroup", JobGroup);

                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    if (!Reader.Read()) return null;

                    JobDetails JobDetails = new JobDetails();

                    JobDetails.JobName = Reader.GetValue<String>("JobName");
                    JobDetails.JobGroup = Reader.GetValue<String>("JobGroup");
                    JobDetails.Description = Reader.GetValue<String>("Description");

                    String JobType = Reader.GetValue<String>("JobClassName");
                    JobDetails.JobType = Type.GetType(JobType);

                    JobDetails.IsDurable = Reader.GetValue<Boolean>("IsDurable");
                    JobDetails.IsVolatile = Reader.GetValue<Boolean>("IsVolatile");
                    JobDetails.RequestsRecovery = Reader.GetValue<Boolean>("RequestsRecovery");
                    Byte[] JobDataBlob = Reader.GetValue<Byte[]>("JobData");
                    JobDetails.JobData = DataMap.Deserialize(JobDataBlob);

                    // The short Name of the resolved type is passed as the class name, which
                    // GetJobParameters hands to JobParametersTypeConverters.GetClassType. This
                    // runs while the reader on DataAgent is still open.
                    JobDetails.JobParameters = GetJobParameters(JobDetails.JobName, JobDetails.JobType.Name, JobParameters);

                    return JobDetails;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public List<JobDetails> GetJobsDetails()
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetJobsDetails(DataAgent);
            }
        }

        /// <summary>
        /// Returns every job with its full parameter set; each row triggers a separate parameter
        /// query through GetJobParameters.
        /// </summary>
        internal List<JobDetails> GetJobsDetails(DataAgent DataAgent)
        {
            String SQL = "SELECT * FROM EvTrig_JobDetails";
            SelectQuery Qry = new SelectQuery(SQL);

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    List<JobDetails> List = new List<JobDetails>();

                    while (Reader.Read())
                    {
                        JobDetails JobDetails = new JobDetails();

                        JobDetails.JobName = Reader.GetValue<String>("JobName");
                        JobDetails.JobGroup = Reader.GetValue<String>("JobGroup");
                        JobDetails.Description = Reader.GetValue<String>("Description");

                        String JobType = Reader.GetValue<String>("JobClassName");
                        JobDetails.JobType = Type.GetType(JobType);

                        JobDetails.IsDurable = Reader.GetValue<Boolean>("IsDurable");
                        JobDetails.IsVolatile = Reader.GetValue<Boolean>("IsVolatile");
                        JobDetails.RequestsRecovery = Reader.GetValue<Boolean>("RequestsRecovery");
                        Byte[] JobDataBlob = Reader.GetValue<Byte[]>("JobData");
                        JobDetails.JobData = DataMap.Deserialize(JobDataBlob);
                        // Here the stored class name string is passed as read from the row, with
                        // no name filter, so all parameters of the job are loaded.
                        JobDetails.JobParameters = GetJobParameters(JobDetails.JobName, JobType);

                        List.Add(JobDetails);
                    }
                    return List;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Loads a job's parameter rows and rebuilds them into a parameter object. JobClassName
        /// picks the job type for the converter, and a non-null JobParameters restricts the rows to
        /// those names. The rows are gathered into a name-keyed dictionary before conversion.
        /// </summary>
        private Common.Jobs.JobParametersBase GetJobParameters(String JobName, String JobClassName, List<String> JobParameters = null)
        {
            Common.Jobs.JobParametersBase JobParam = new Common.Jobs.JobParametersBase();
            Common.Data.Enums.JobTypeEnum eType = JobParametersTypeConverters.GetClassType(JobClassName);

            Dictionary<String, JobParametersTypeConverters.JobParametersDBFormat> JobParametersDBFormat = new Dictionary<String, JobParametersTypeConverters.JobParametersDBFormat>();

            //Select parameters from DB
            using (DataAgent aux = NewDataAgent())
            {
                aux.OpenConnection();
                //Build the Query
                StringBuilder SQLQry = new StringBuilder();
                if (JobParameters == null)
                {
                    SQLQry.Append("SELECT * FROM EvTrig_JobParameters where JobName = @JobName");
                }
                else
                { 
                    // Builds one OR term per requested name. For ["A","B"] it gives WHERE JobName
                    // = @JobName AND (ParameterName = @ParameterName0 OR ParameterName =
                    // @ParameterName1). The loop stops one short so the last term can close the
                    // parenthesis without a trailing OR.
                    SQLQry.Append("SELECT * FROM EvTrig_JobParameters ");
                    StringBuilder parameters = new StringBuilder();
                    parameters.Append("WHERE ");
                    parameters.Append("JobName = @JobName ");
                    parameters.Append("AND (");
                    for (Int32 i = 0; i < JobParameters.Count - 1; i++)
                    {
                        parameters.Append("ParameterName = @ParameterName" + i + " ");
                        parameters.Append("OR ");
                    }
                    parameters.Append("ParameterName = @ParameterName" + (JobParameters.Count - 1) + ") ");
                    SQLQry.Append(parameters);
                }

                SelectQuery Qry = new SelectQuery(SQLQry.ToString());
                Qry.AddParameter("JobName", JobName);
                if (JobParameters != null)
                {
                    // Binds each name to the placeholder with the same index built above, so list
                    // position i pairs with @ParameterName followed by i.
                    for (Int32 i = 0; i < JobParameters.Count; i++)
                    {
                        Qry.AddParameter("ParameterName" + i, JobParameters[i]);
                    }
                }

                using (DbDataReader Reader = aux.ExecuteReader(Qry))
                {
                    while ( Reader.Read() ) 
                    {
                        // Values are read by position: columns 1, 2 and 3 are taken as name, type
                        // and value, so the table's column order matters here, unlike the
                        // name-based reads elsewhere.
                        String paramName = DataAgent.GetDataReaderValue<String>(Reader, 1);//Parameter Name
                        String paramType = DataAgent.GetDataReaderValue<String>(Reader, 2);//Parameter Type
                        String paramValue = DataAgent.GetDataReaderValue<String>(Reader, 3);//Parameter Value

                        Common.Jobs.JobParameterType jType = (Common.Jobs.JobParameterType)Enum.Parse(typeof(Common.Jobs.JobParameterType), paramType);
                        // Dictionary.Add throws on a repeated key, so two rows with the same
                        // parameter name for one job make the load fail.
                        JobParametersDBFormat.Add(paramName, new JobParametersTypeConverters.JobParametersDBFormat(paramName, jType, paramValue));
                    }
                }
            }
            //Parse parameters from DB
            return JobParametersTypeConverters.GetJobParametersFromDBParameters(JobParametersDBFormat, eType);
        }

        public List<String> GetJobGroupNames()
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetJobGroupNames(DataAgent);
            }
        }

        /// <summary>
        /// DISTINCT yields each group once; null or empty group names are skipped by the loop
        /// below.
        /// </summary>
        internal List<String> GetJobGroupNames(DataAgent DataAgent)
        {
            String SQL = "SELECT DISTINCT JobGroup FROM EvTrig_JobDetails";
            SelectQuery Qry = new SelectQuery(SQL);

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    List<String> List = new List<String>();

                    while (Reader.Read())
                    {
                        String JobGroup = Reader.GetValue<String>("JobGroup");
                        if (!String.IsNullOrEmpty(JobGroup))
                            List.Add(JobGroup);
                    }
                    return List;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public List<String> GetJobNames(String JobGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetJobNames(JobGroup, DataAgent);
            }
        }

        /// <summary>
        /// Lists the job names in one group and skips null or empty names; a group with no jobs
        /// gives an empty list.
        /// </summary>
        internal List<String> GetJobNames(String JobGroup, DataAgent DataAgent)
        {
            String SQL = "SELECT JobName FROM EvTrig_JobDetails WHERE JobGroup = @JobGroup";
            SelectQuery Qry = new SelectQuery(SQL);
            Qry.AddParameter("JobGroup", JobGroup);

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    List<String> List = new List<String>();

                    while (Reader.Read())
                    {
                        String JobGroupName = Reader.GetValue<String>("JobName");
                        if (!String.IsNullOrEmpty(JobGroupName))
                            List.Add(JobGroupName);
                    }
                    return List;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void DeleteJob(String JobName, String JobGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                DeleteJob(JobName, JobGroup, DataAgent);
            }
        }

        /// <summary>
        /// Removes a job and everything linked to it in one transaction, rolling back and
        /// rethrowing on failure. The order matters: fired-job rows are found by joining to
        /// EvTrig_Triggers, so they must go before the triggers. The triggers, the job row and
        /// finally its parameters follow.
        /// </summary>
        public void DeleteJob(String JobName, String JobGroup, DataAgent DataAgent)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                // The join matches on TriggerName alone, and the job filter applies to the
                // trigger's JobName and JobGroup. Every fired record whose trigger name belongs to
                // one of this job's triggers is removed.
                ScriptQuery Qry = new ScriptQuery("DELETE EvTrig_TriggeredJobs " +
                                                "FROM EvTrig_TriggeredJobs INNER JOIN EvTrig_Triggers ON EvTrig_TriggeredJobs.TriggerName = EvTrig_Triggers.TriggerName "
                                             + "WHERE (EvTrig_Triggers.JobName = @JobName) AND (EvTrig_Triggers.JobGroup = @JobGroup)");
                Qry.AddParameter("JobName", JobName);
                Qry.AddParameter("JobGroup", JobGroup);
                DataAgent.ExecuteNonQuery(Qry);

                Qry = new ScriptQuery("DELETE FROM EvTrig_Triggers WHERE (JobName = @JobName) AND (JobGroup = @JobGroup)");
                Qry.AddParameter("JobName", JobName);
                Qry.AddParameter("JobGroup", JobGroup);
                DataAgent.ExecuteNonQuery(Qry);

                Qry = new ScriptQuery("DELETE FROM EvTrig_JobDetails WHERE (JobName = @JobName) AND (JobGroup = @JobGroup)");
                Qry.AddParameter("JobName", JobName);
                Qry.AddParameter("JobGroup", JobGroup);
                DataAgent.ExecuteNonQuery(Qry);

                // Parameters are deleted by JobName alone, the same key they are stored under.
                DB_DeleteJobParameters(DataAgent, JobName);

                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        #endregion

        #region Triggered

        public Int32 AddTriggeredJobs(List<EventTriggeredJob> TriggeredJobs)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return AddTriggeredJobs(TriggeredJobs, DataAgent);
            }
        }

        /// <summary>
        /// Inserts one EvTrig_TriggeredJobs row per item in a single transaction and returns the
        /// summed row counts. A failed insert rolls back the whole batch and rethrows. An empty
        /// list inserts nothing and returns 0.
        /// </summary>
        internal Int32 AddTriggeredJobs(List<EventTriggeredJob> TriggeredJobs, DataAgent DataAgent)
        {
            Int32 Out = 0;

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();	//Add Triggered Jobs and Trigger to Schedule in atomic transaction
            try
            {
                foreach (EventTriggeredJob ETJob in TriggeredJobs)
                {
                    InsertQuery Qry = new InsertQuery("EvTrig_TriggeredJobs");
                    Qry.AddParameter("TriggerName", ETJob.TriggerName);
                    Qry.AddParameter("TriggerGroup", ETJob.TriggerGroup);
                    // FiredTime is stored as a tick count in 100-nanosecond units;
                    // GetTriggeredJobs rebuilds it with new DateTime(Ticks), so the original
                    // DateTimeKind is not kept.
                    Qry.AddParameter("FiredTime", ETJob.FiredTime.Ticks);
                    Qry.AddParameter("Priority", ETJob.Priority);
                    Qry.AddParameter("TriggeredEventID", ETJob.TriggeredEventID);
                    Qry.AddParameter("TriggeredEventComponentName", ETJob.TriggeredEventComponentName);
                    // Templates use the same comma-joined format as triggers, so [3, 7] becomes
                    // "3,7", which GetTriggeredJobs splits back into integers.
                    Qry.AddParameter("EventsTemplates", Common.StringUtils.CollectionToString(ETJob.TriggeredTemplates, ","));
                    Qry.AddParameter("Status", (Int32)ETJob.Status);

                    Out += DataAgent.ExecuteNonQuery(Qry);
                }

                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }

            return Out;
        }

        public List<EventTriggeredJob> GetTriggeredJobs(Int32 TriggeredEventID, String TriggeredEventComponentName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetTriggeredJobs(TriggeredEventID, TriggeredEventComponentName, DataAgent);
            }
        }

        /// <summary>
        /// Returns all fired-job records for one event, identified by its ID and component name. In
        /// each EventTriggeredJob, the event fields come from the arguments, not from the row.
        /// </summary>
        internal List<EventTriggeredJob> GetTriggeredJobs(Int32 TriggeredEventID, String TriggeredEventComponentName, DataAgent DataAgent)
        {
            String SQL = "SELECT * FROM EvTrig_TriggeredJobs WHERE TriggeredEventID = @TriggeredEventID AND TriggeredEventComponentName = @TriggeredEventComponentName";
            SelectQuery Qry = new SelectQuery(SQL);
            Qry.AddParameter("TriggeredEventID", TriggeredEventID);
            Qry.AddParameter("TriggeredEventComponentName", TriggeredEventComponentName);

            DataAgent.OpenConnection();
            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(Qry))
                {
                    List<EventTriggeredJob> List = new List<EventTriggeredJob>();

                    while (Reader.Read())
                    {
                        String TriggerName = Reader.GetValue<String>("TriggerName");
                        String TriggerGroup = Reader.GetValue<String>("TriggerGroup");
                        Int64 Ticks = Reader.GetValue<Int64>("FiredTime");
                        DateTime FiredTime = new DateTime(Ticks);
                        Int32 Priority = Reader.GetValue<Int32>("Priority");
                        String EventsTemplates = Reader.GetValue<String>("EventsTemplates");
                        List<Int32> EventTemplates;
                        // Null or empty template text gives an empty list; otherwise "3,7" parses
                        // to [3, 7], and a non-integer piece makes Convert.ToInt32 throw.
                        if (!String.IsNullOrEmpty(EventsTemplates))
                            EventTemplates = EventsTemplates.Split(',').ToList().ConvertAll(item => Convert.ToInt32(item));
                        else 
                            EventTemplates = new List<Int32>(0);
                        EventTriggeredJobStatus status = Reader.GetValue<EventTriggeredJobStatus>("Status");

                        // Priority and FiredTime are assigned after construction because the
                        // constructor takes neither.
                        EventTriggeredJob ETJob = new EventTriggeredJob(TriggerName, TriggerGroup, TriggeredEventID, TriggeredEventComponentName, EventTemplates, status);
                        ETJob.Priority = Priority;
                        ETJob.FiredTime = FiredTime;

                        List.Add(ETJob);
                    }
                    return List;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public Int32 ChangeTriggeredJobStatus(Int32 TriggeredEventID, String TriggeredEventComponentName, EventTriggeredJobStatus NewStatus)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return ChangeTriggeredJobStatus(TriggeredEventID, TriggeredEventComponentName, NewStatus, DataAgent);
            }
        }

        /// <summary>
        /// Sets the same status on every fired-job row of the event and returns how many rows
        /// changed; 0 means the event had none.
        /// </summary>
        internal Int32 ChangeTriggeredJobStatus(Int32 TriggeredEventID, String TriggeredEventComponentName, EventTriggeredJobStatus NewStatus, DataAgent DataAgent)
        {
            String SQL = "UPDATE EvTrig_TriggeredJobs SET Status = @Status WHERE TriggeredEventID = @TriggeredEventID AND TriggeredEventComponentName = @TriggeredEventComponentName";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("TriggeredEventID", TriggeredEventID);
            Qry.AddParameter("TriggeredEventComponentName", TriggeredEventComponentName);
            Qry.AddParameter("Status", (Int32)NewStatus);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        public Int32 DeleteTriggeredJobs(Int32 TriggeredEventID, String TriggeredEventComponentName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return DeleteTriggeredJobs(TriggeredEventID, TriggeredEventComponentName, DataAgent);
            }
        }

        /// <summary>
        /// Deletes every fired-job record for the event and returns the count removed, 0 when none
        /// existed.
        /// </summary>
        internal Int32 DeleteTriggeredJobs(Int32 TriggeredEventID, String TriggeredEventComponentName, DataAgent DataAgent)
        {
            String SQL = "DELETE FROM EvTrig_TriggeredJobs WHERE TriggeredEventID = @TriggeredEventID AND TriggeredEventComponentName = @TriggeredEventComponentName";
            ScriptQuery Qry = new ScriptQuery(SQL);
            Qry.AddParameter("TriggeredEventID", TriggeredEventID);
            Qry.AddParameter("TriggeredEventComponentName", TriggeredEventComponentName);

            return DataAgent.ExecuteNonQuery(Qry);
        }

        #endregion

        #region Transactions

        public void DeletePendingEventAndTriggeredJobs(Int32 EventID, String ComponentName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                DeletePendingEventAndTriggeredJobs(EventID, ComponentName, DataAgent);
            }
        }

        /// <summary>
        /// Clears an event from both the pending queue and the fired-job table in one transaction,
        /// pending row first. On failure the transaction is rolled back and the exception is not
        /// rethrown, so the method returns normally either way.
        /// </summary>
        internal void DeletePendingEventAndTriggeredJobs(Int32 EventID, String ComponentName, DataAgent DataAgent)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                DeletePendingEvent(EventID, ComponentName, DataAgent);
                DeleteTriggeredJobs(EventID, ComponentName, DataAgent);
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Saves the job, replacing any existing one, and then its trigger under one transaction on
        /// a shared agent. The trigger's job fields are overwritten with the job's, so it points at
        /// the job just saved. Failure rolls back and rethrows.
        /// </summary>
        public void AssignTriggerToJob(JobDetails Job, EventTrigger Trigger)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                DataAgent.OpenConnection();
                DataAgent.BeginTransaction();
                try
                {
                    AddJobDetails(Job, true, DataAgent);
                    // These assignments must run before AddTrigger, which writes whatever JobName
                    // and JobGroup the trigger carries at that moment.
                    Trigger.JobName = Job.JobName;
                    Trigger.JobGroup = Job.JobGroup;
                    AddTrigger(Trigger, DataAgent);
                    DataAgent.CommitTransaction();
                }
                catch
                {
                    DataAgent.RollbackTransaction();
                    throw;
                }
                finally
                {
                    DataAgent.CloseConnection();
                }
            }
        }

        #endregion

        #region Utility

        /// <summary>
        /// Builds the string stored as JobClassName: namespace, type name and simple assembly name,
        /// with no version, culture or key. For example, MyNs.MyJob in assembly Jobs gives
        /// "MyNs.MyJob,Jobs". Being virtual, a subclass can override this format.
        /// </summary>
        protected virtual String GetStorableJobTypeName(Type jobType)
        {
            StringBuilder jobTypeNameBuilder = new StringBuilder();
            // Generic types format each type argument recursively inside its own brackets. For
            // MyNs.Wrapper`1 over MyNs.Job, both in Jobs, this writes "MyNs.Wrapper`1[" and then
            // "[MyNs.Job,Jobs]," for the argument.
            if (jobType.IsGenericType)
            {
                jobTypeNameBuilder.Append(jobType.Namespace);
                jobTypeNameBuilder.Append(".");
                jobTypeNameBuilder.Append(jobType.Name);
                jobTypeNameBuilder.Append("[");
                Type[] typeParameters = jobType.GetGenericArguments();
                foreach (var typeParameter in typeParameters)
                {
                    jobTypeNameBuilder.Append("[");
                    jobTypeNameBuilder.Append(GetStorableJobTypeName(typeParameter));
                    jobTypeNameBuilder.Append("],");
                }
                // Drops the comma after the last argument, turning
                // "MyNs.Wrapper`1[[MyNs.Job,Jobs]," into "MyNs.Wrapper`1[[MyNs.Job,Jobs]"; the
                // next appends close the list and add the assembly, giving
                // "MyNs.Wrapper`1[[MyNs.Job,Jobs]],Jobs".
                jobTypeNameBuilder.Remove(jobTypeNameBuilder.Length - 1, 1);
                jobTypeNameBuilder.Append("],");
                jobTypeNameBuilder.Append(jobType.Assembly.GetName().Name);
            }
            else
            {
                jobTypeNameBuilder.Append(jobType.Namespace);
                jobTypeNameBuilder.Append(".");
                jobTypeNameBuilder.Append(jobType.Name);
                jobTypeNameBuilder.Append(",");
                jobTypeNameBuilder.Append(jobType.Assembly.GetName().Name);
            }
            return jobTypeNameBuilder.ToString();
        }

        #endregion
    }
}
