/*
 * Reads and deletes stored energy measurements by time span, for database-specific subclasses to
 * build on. Each public method checks the span, creates its own DataAgent and passes it to an
 * internal overload, so internal callers can supply an agent of their own. GetEnergy opens the
 * connection and asks the subclass for a reader through GetEnergyData. It collects each row into
 * parallel time lists and one value list per requested energy type, then hands these to an
 * EnergyRecord through IDALEnergyRecord. The nested exceptions wrap failed stored-procedure calls
 * and carry the affected span or record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FENROBEX.PQZIP;
using FENROBEX.DBFramework;

using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL.Request;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DAL.Database;
using FENROBEX.Server.Common.Data.Enums;
using System.Data.Common;
using FENROBEX.PQZIP.Records;

namespace FENROBEX.Node.DAL.Database
{
    public abstract class Energy: DbNodeDALComponent, IEnergy
    {
        #region Constants

        /// <summary>
        /// Starting capacity for the per-row lists; it only saves early resizing, and the lists
        /// still grow when more rows come back.
        /// </summary>
        const int ESTIMATE_NUMBER_OF_RECORDS = 1024;

        #endregion

        #region Abstract interface

        /// <summary>
        /// Subclasses add one record through the caller's agent; LogException is handed on to the
        /// agent call.
        /// </summary>
        internal abstract void InsertEnergyRecord (EnergyEventRecord Record, bool LogException, DataAgent DataAgent);
        /// <summary>
        /// Must return a reader that GetEnergy then owns and disposes. It needs the en_start_time
        /// and en_end_time columns plus the column of each requested energy type, or GetOrdinal
        /// will fail once rows exist.
        /// </summary>
        protected abstract DbDataReader GetEnergyData(EnergyRequest prmRequest, DataAgent prmDataAgent);
        #endregion

        #region Contstructor

        protected internal Energy(DbNodeDAL Parent) : base(Parent) { }

        #endregion

        #region Exceptions

        public class GetEnergyException : DataException
        {
            /// <summary>
            /// Kept so a catcher can see which span and which type flags failed.
            /// </summary>
            public readonly EnergyRequest Request;

            public GetEnergyException(EnergyRequest Request, Exception InnerException)
                : base(GetMessage(Request), InnerException)
            {
                this.Request = Request;
            }

            static string GetMessage(EnergyRequest Request)
            {
                StringBuilder sb = new StringBuilder();
                // The times are formatted with ToString, so the text follows the current culture's
                // date format.
                sb.AppendFormat("Could not fetch Energy information with for time span: {0} to {1}.",
                    Request.StartTime.ToString(), Request.EndTime.ToString());

                return sb.ToString();
            }
        }

        public class InsertEnergyRecordException : DataException
        {
            public readonly EnergyEventRecord Record;

            static string GetMessage (EnergyEventRecord Record, string AdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Could not insert Energy record. ");

                // When no extra info is given, the message goes straight from the fixed sentence
                // to the span.
                if (!String.IsNullOrEmpty(AdditionalInfo))
                    sb.Append(AdditionalInfo);

                sb.AppendFormat("Time span: {0} to {1}", 
                    Record.StartTime.ToString(), Record.EndTime.ToString());

                return sb.ToString();
            }

            /// <summary>
            /// Plain insert failure with no extra detail.
            /// </summary>
            internal InsertEnergyRecordException(EnergyEventRecord Record, Exception InnerException):
                this(Record, null, InnerException) 
            {}

            internal InsertEnergyRecordException(EnergyEventRecord Record, string AdditionalInfo, Exception InnerException): 
                base(GetMessage(Record, AdditionalInfo), InnerException)
            {
                this.Record = Record;
            }

        }

        /// <summary>
        /// SqlEnergy raises this when the insert procedure reports severity 16, state 2.
        /// </summary>
        public class InsertEnergyTimeOverlapException : InsertEnergyRecordException
        {
            public InsertEnergyTimeOverlapException(EnergyEventRecord Record, Exception InnerException):
                base(Record, "Time overlap.", InnerException)
            {}
        }

        /// <summary>
        /// SqlEnergy raises this when the insert procedure reports severity 16, state 1.
        /// </summary>
        public class InsertEnergyRecordExistsException : InsertEnergyRecordException
        { 
            public InsertEnergyRecordExistsException(EnergyEventRecord Record, Exception InnerException) : 
                base(Record, "Record exists.", InnerException) 
            {}
        }

        public class DeleteEnergyException : DataException
        {
            /// <summary>
            /// Bounds kept so a caller can retry or report the exact span.
            /// </summary>
            public readonly DateTime StartTime;
            public readonly DateTime EndTime;

            internal DeleteEnergyException(DateTime Start, DateTime End, Exception InnerException)
                : base(String.Format("Could not delete Energy for time span {0} to {1}",
                    Start.ToString(), End.ToString()),
                    InnerException)
            {
                StartTime = Start;
                EndTime = End;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Deletes all Energy data between StartTime and EndTime.
        /// </summary>
        public int Delete(DateTime StartTime, DateTime EndTime)
        {
            // Equal start and end pass; only a reversed span is rejected.
            if (StartTime > EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");

            // The agent is disposed whether the delete returns or throws.
            using (DataAgent Agent = this.NewDataAgent())
                return Delete(StartTime, EndTime, Agent);
        }

        /// <summary>
        /// Deletes all Energy data between StartTime and EndTime.
        /// </summary>
        internal int Delete (DateTime StartTime, DateTime EndTime, DataAgent DataAgent)
        {
            // Checked again because internal callers reach this overload directly with their own
            // agent.
            if (StartTime > EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");

            StoredProcedure sp = new StoredProcedure("Dat_Energy_DeleteByTime");
            // Bounds are sent as Ticks, the same long form that GetEnergy reads back from
            // en_start_time and en_end_time.
            sp.Parameters.AddInputParam("StartTime", StartTime.Ticks);
            sp.Parameters.AddInputParam("EndTime", EndTime.Ticks);
            
            try
            {
                // Returns whatever row count ExecuteNonQuery reports for the procedure.
                return DataAgent.ExecuteNonQuery(sp);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException Ex)
            {
                // Only a failed procedure run is wrapped; any other exception passes through
                // unchanged.
                throw new DeleteEnergyException(StartTime, EndTime, Ex);
            }
        }

        /// <summary>
        /// Gets all the relevant Energy data for the period between StartTime and EndTime.
        /// </summary>
        public EnergyRecord GetEnergy(DateTime StartTime, DateTime EndTime)
        {
            if (StartTime > EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");

            // Only the times are set; the type flags and EventTimeOption keep EnergyRequest's
            // defaults.
            EnergyRequest Request = new EnergyRequest();
            Request.StartTime = StartTime;
            Request.EndTime = EndTime;

            return GetEnergy(Request);
        }

        /// <summary>
        /// Gets all the relevant Energy data for the period between StartTime and EndTime.
        /// </summary>
        public EnergyRecord GetEnergy(EnergyRequest Request)
        {
            if (Request == null)
                throw new ArgumentNullException("Request");

            if (Request.StartTime > Request.EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");

            // Agent lives for this one call and is disposed afterwards.
            using (DataAgent Agent = this.NewDataAgent())
                return GetEnergy(Request, Agent);
        }

        internal EnergyRecord GetEnergy(EnergyRequest Request, DataAgent DataAgent)
        {
            if (Request == null)
                throw new ArgumentNullException("Request");

            if (Request.StartTime > Request.EndTime)
                throw new InvalidOperationException("The start time cannot be bigger than the end time");

            // Checked after the span so a bad request is reported first.
            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            // The connection is opened here and closed in the finally block, so the reader is only
            // used while the connection is open.
            DataAgent.OpenConnection();
            try
            {
                using ( DbDataReader DReader = this.GetEnergyData(Request, DataAgent))
                {
                    // An empty result returns before any GetOrdinal call, so no column names are
                    // checked.
                    if (!DReader.HasRows)
                        return new EnergyRecord();

                    List<Int64> StartTimes = new List<long>(ESTIMATE_NUMBER_OF_RECORDS);
                    List<Int64> EndTimes = new List<long>(ESTIMATE_NUMBER_OF_RECORDS);
                    // Capacity 5 matches the five energy types that can be requested.
                    Dictionary<EnergyType, List<float>> EnergyValues = new Dictionary<EnergyType, List<float>>(5);

                    // Only requested types get a list. This key set drives both the per-row loop
                    // and the values passed to the result.
                    if (Request.Get_kw_in)
                        EnergyValues.Add(EnergyType.kw_in, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));

                    if (Request.Get_kw_out)
                        EnergyValues.Add(EnergyType.kw_out, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));

                    if (Request.Get_kVA)
                        EnergyValues.Add(EnergyType.kVA, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));

                    if (Request.Get_kVAr_in)
                        EnergyValues.Add(EnergyType.kVAr_in, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));

                    if (Request.Get_kVAr_out)
                        EnergyValues.Add(EnergyType.kVAr_out, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));

                    // These locals are column positions, not times; they are looked up once and
                    // reused for every row.
                    int StartTime = DReader.GetOrdinal("en_start_time");
                    int EndTime = DReader.GetOrdinal("en_end_time");

                    // Filled under the same flags as EnergyValues, so Ordinals[Type] in the loop
                    // always has a key.
                    Dictionary<EnergyType, int> Ordinals = new Dictionary<EnergyType,int>();

                    if (Request.Get_kw_in) Ordinals.Add(EnergyType.kw_in, DReader.GetOrdinal("en_kw_in"));
                    if (Request.Get_kw_out) Ordinals.Add(EnergyType.kw_out, DReader.GetOrdinal("en_kw_out"));
                    if (Request.Get_kVA) Ordinals.Add(EnergyType.kVA, DReader.GetOrdinal("en_kVA"));
                    if (Request.Get_kVAr_in) Ordinals.Add(EnergyType.kVAr_in, DReader.GetOrdinal("en_kVAr_in"));
                    if (Request.Get_kVAr_out) Ordinals.Add(EnergyType.kVAr_out, DReader.GetOrdinal("en_kVAr_out"));

                    // Every row appends once to each list, so all lists stay the same length. For
                    // example, 3 rows with kw_in and kVA requested give StartTimes, EndTimes and
                    // two value lists, each holding 3 items.
                    while (DReader.Read())
                    {
                        StartTimes.Add(DataAgent.GetDataReaderValue<long>(DReader, StartTime));
                        EndTimes.Add(DataAgent.GetDataReaderValue<long>(DReader, EndTime));

                        foreach (EnergyType Type in EnergyValues.Keys)
                            EnergyValues[Type].Add(DataAgent.GetDataReaderValue<float>(DReader, Ordinals[Type]));
                    }

                    EnergyRecord Result = new EnergyRecord();
                    // The setters are only reachable through the IDALEnergyRecord interface, so
                    // the result is used through that reference.
                    IDALEnergyRecord DALResult = Result;
                    DALResult.SetTimeVector(StartTimes, EndTimes);
                    foreach (EnergyType Type in EnergyValues.Keys)
                        DALResult.SetEnergyValues(Type, EnergyValues[Type]);

                    return Result;
                }
            }
            finally
            {
                // Runs after a normal return, the early empty return, or an exception while
                // reading.
                DataAgent.CloseConnection();
            }

        }

        #endregion
    }
}
