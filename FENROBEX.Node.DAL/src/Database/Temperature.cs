/*
 * Stores, reads and deletes temperature samples through stored procedures; each sample has an
 * event time plus DSP, PSU and external temperatures. A read turns the rows of the
 * subclass-supplied GetTemperatureData reader into one TemperatureRecord. That record holds a time
 * vector and one value list per requested parameter. Public methods create their own DataAgent and
 * delegate to internal overloads that take one. Database failures are rethrown as the nested
 * exception types, and a duplicate-key insert is singled out as
 * InsertTemperatureRecordExistsException.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;


using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;

using FENROBEX.PQZIP;
using FENROBEX.PQZIP.Records;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;

using FENROBEX.Node.DAL.Database;
using FENROBEX.Node.DAL.Request;

using FENROBEX.Node.Common.Data.FromStorage;

using FENROBEX.DBFramework.StoredProcedures;
using DataException = FENROBEX.DAL.Database.DataException;



namespace FENROBEX.Node.DAL.Database
{

    /// <summary>
    /// Provides access to Temperature information 
    /// </summary>
    public abstract class Temperature : DbNodeDALComponent, ITemperature
    {

        /// <summary>
        /// Provides access to Temperature information 
        /// </summary>
        protected internal Temperature (DbNodeDAL prmParent) : base (prmParent)
        {
        }



        /// <summary>
        /// Estimated number of records, used as initial list capacity
        /// </summary>
        const int ESTIMATE_NUMBER_OF_RECORDS = 1024;

        /// <summary>
        /// Gets the Temperature information (actually records 10 minute aggregation)
        /// </summary>
        /// <param name="prmRequest">Request Object</param>
        /// <param name="prmDataAgent">DataAgent to use</param>
        /// <returns>Reader over the temperature records</returns>
        protected abstract DbDataReader GetTemperatureData(TemperatureRequest prmRequest, DataAgent prmDataAgent);



        #region InsertTemperatureRecord


        /// <summary>
        /// Writes one sample with the caller's agent. LogException is passed straight to
        /// ExecuteNonQuery.
        /// </summary>
        internal void InsertTemperatureRecord(TemperatureEventRecord Record, bool LogException, DataAgent DataAgent)
        {

            if (Record == null)
            {
                throw new ArgumentNullException("Record");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            StoredProcedure _SP = new StoredProcedure("Dat_Temperature_INSERT");
            SPParameters _Params = _SP.Parameters;

            // The row is keyed by the record's end time, read through the EventRecord cast.
            _Params.AddInputParam("te_event_time", ((EventRecord)Record).EndTime);

            _Params.AddInputParam("te_internal_temperature_DSP", Record.DSP);
            _Params.AddInputParam("te_internal_temperature_PSU", Record.PSU);
            _Params.AddInputParam("te_external_temperature", Record.ExternalTemperature);

            try
            {
                DataAgent.ExecuteNonQuery(_SP, LogException);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException e)
            {

                // Only a SqlException cause is inspected; any other cause is wrapped as the
                // general insert exception below.
                if (e.InnerException is SqlException)
                {

                    SqlException _SQLEx = e.InnerException as SqlException;

                    // SQL Server error 2627 with severity class 14 and state 1 is a primary or
                    // unique key violation, meaning a row with the same key already exists.
                    // Callers can catch this more specific type to treat the case as a duplicate
                    // rather than a failure.
                    if (_SQLEx.Class == 14 && _SQLEx.Number == 2627 && _SQLEx.State == 1)
                    {
                        throw new InsertTemperatureRecordExistsException(Record, e);
                    }
                    else
                    {
                        throw new InsertTemperatureRecordException(Record, e);
                    }

                }

                // Reached when the cause is not a SqlException.
                throw new InsertTemperatureRecordException(Record, e);

            }



        }




        #endregion

        #region GetTemperature


        /// <summary>
        /// Gets the Temperature information (actually records 10 minute aggregation)
        /// </summary>
        /// <param name="StartTime">Start time</param>
        /// <param name="EndTime">End time</param>
        /// <returns>TemperatureRecord</returns>
        public TemperatureRecord GetTemperature(DateTime StartTime, DateTime EndTime)
        {

            // The range is checked before any database work, so a reversed range fails without
            // opening a connection. Equal start and end times are allowed.
            if (StartTime > EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            TemperatureRequest _Request = new TemperatureRequest();
            _Request.StartTime = StartTime;
            _Request.EndTime = EndTime;

            // Only the times are set here; the DSP, PSU and external flags are left as the new
            // TemperatureRequest has them.
            return GetTemperature(_Request);

        }


        /// <summary>
        /// Gets the Temperature information (actually records 10 minute aggregation)
        /// </summary>
        /// <param name="Request">Request Object</param>
        /// <returns>TemperatureRecord</returns>
        public TemperatureRecord GetTemperature(TemperatureRequest Request)
        {

            if (Request == null)
            {
                throw new ArgumentNullException("Request");
            }

            if (Request.StartTime > Request.EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            // The agent is disposed after the read. The internal overload repeats the checks, so
            // DAL code passing its own agent gets the same validation.
            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                return GetTemperature(Request, _DataAgent);
            }

        }

        /// <summary>
        /// Gets the Temperature information (actually records 10 minute aggregation)
        /// </summary>
        /// <param name="Request">Request Object</param>
        /// <param name="DataAgent">DataAgent to use</param>
        /// <returns>TemperatureRecord</returns>
        internal TemperatureRecord GetTemperature(TemperatureRequest Request, DataAgent DataAgent)
        {

            if (Request == null)
            {
                throw new ArgumentNullException("Request");
            }

            if (Request.StartTime > Request.EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }


            // Opened here and closed in the finally block, so the reader from GetTemperatureData
            // is consumed on an open connection. The connection is released even if reading
            // throws.
            DataAgent.OpenConnection();

            try
            {

                using (DbDataReader _Reader = GetTemperatureData(Request, DataAgent))
                {

                    // no data
                    if (!_Reader.HasRows)
                    {
                        // An empty result gives a record with no time vector or values set, not
                        // null.
                        return new TemperatureRecord();
                    }

                    #region Local variables


                    // times
                    List<long> _TimeList = new List<long>();

                    // values collections
                    Dictionary<TemperatureParameter, List<float>> _TemperatureValues = new Dictionary<TemperatureParameter, List<float>>(3);
                    // Only parameters whose request flag is set get a value list, and these keys
                    // decide which columns the loop below reads. With all three flags off, only
                    // times are collected.
                    if (Request.DSPTemperature)
                    {
                        _TemperatureValues.Add(TemperatureParameter.InternalDSP, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));
                    }
                    if (Request.PSUTemperature)
                    {
                        _TemperatureValues.Add(TemperatureParameter.InternalPSU, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));
                    }
                    if (Request.ExternalTemperature)
                    {
                        _TemperatureValues.Add(TemperatureParameter.External, new List<float>(ESTIMATE_NUMBER_OF_RECORDS));
                    }

                    // column ordinal on query
                    int _TimeOrdinal = _Reader.GetOrdinal("te_event_time");
                    // Ordinals are looked up once before the loop and only for requested
                    // parameters. A column missing from the reader therefore matters only when its
                    // flag is set.
                    Dictionary<TemperatureParameter, int> _TemperatureValuesOrdinal = new Dictionary<TemperatureParameter, int>();
                    if (Request.DSPTemperature)
                    {
                        _TemperatureValuesOrdinal.Add(TemperatureParameter.InternalDSP, _Reader.GetOrdinal("te_internal_temperature_DSP"));
                    }
                    if (Request.PSUTemperature)
                    {
                        _TemperatureValuesOrdinal.Add(TemperatureParameter.InternalPSU, _Reader.GetOrdinal("te_internal_temperature_PSU"));
                    }
                    if (Request.ExternalTemperature)
                    {
                        _TemperatureValuesOrdinal.Add(TemperatureParameter.External, _Reader.GetOrdinal("te_external_temperature"));
                    }

                    #endregion

                    // loop 
                    while (_Reader.Read())
                    {

                        // Each row adds one time and one value to every requested list. All lists
                        // stay the same length as the time list, and index i in each refers to the
                        // same row.
                        _TimeList.Add(DataAgent.GetDataReaderValue<long>(_Reader, _TimeOrdinal));

                        // Both dictionaries were filled under the same flags, so they have the
                        // same keys and the ordinal lookup cannot miss.
                        foreach (TemperatureParameter _Key in _TemperatureValues.Keys)
                        {
                            _TemperatureValues[_Key].Add(DataAgent.GetDataReaderValue<float>(_Reader, _TemperatureValuesOrdinal[_Key]));
                        }

                    }


                    // The vectors are handed over through the IDALTemperatureRecord interface. For
                    // a request with the DSP and external flags over 3 rows, the record gets 3
                    // times and two lists of 3 values each.
                    TemperatureRecord _TemperatureRecord = new TemperatureRecord();
                    ((IDALTemperatureRecord)_TemperatureRecord).SetTimeVector(_TimeList);
                    foreach (TemperatureParameter _Key in _TemperatureValues.Keys)
                    {
                        ((IDALTemperatureRecord)_TemperatureRecord).SetTemperatureValues(_Key, _TemperatureValues[_Key]);
                    }

                    return _TemperatureRecord;


                }

            }
            finally
            {
                DataAgent.CloseConnection();
            }

        }


        #endregion

        #region DeleteTemperature


        /// <summary>
        /// Deletes all the temperature information whose time is equal or bigger 
        /// to the Start parameter and lesser or equal to the end parameter
        /// </summary>
        /// <param name="StartTime">Start time</param>
        /// <param name="EndTime">End time</param>
        /// <returns>Number of affected rows</returns>
        public int Delete(DateTime StartTime, DateTime EndTime)
        {

            if (StartTime > EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            using (DataAgent _DataAgent = base.NewDataAgent())
            {
                return Delete(StartTime, EndTime, _DataAgent);
            }

        }



        /// <summary>
        /// Deletes all the temperature information whose time is equal or bigger 
        /// to the Start parameter and lesser or equal to the end parameter
        /// </summary>
        /// <param name="StartTime">Start time</param>
        /// <param name="EndTime">End time</param>
        /// <param name="prmDataAgent">DataAgent to use</param>
        /// <returns>Number of affected rows</returns>
        internal int Delete(DateTime StartTime, DateTime EndTime, DataAgent prmDataAgent)
        {

            // Here the agent is checked before the range, so a null agent reports
            // ArgumentNullException first.
            if (prmDataAgent == null)
            {
                throw new ArgumentNullException("prmDataAgent");
            }

            if (StartTime > EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            // Times are sent as DateTime.Ticks values; a start time one second later than another
            // differs by 10,000,000 ticks.
            StoredProcedure _SP = new StoredProcedure("Dat_Temperature_DeleteByTime");
            _SP.Parameters.AddInputParam("StartTime", StartTime.Ticks);
            _SP.Parameters.AddInputParam("EndTime", EndTime.Ticks);
            try
            {
                return prmDataAgent.ExecuteNonQuery(_SP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException e)
            {
                // Only stored-procedure failures are wrapped with the time range; any other
                // exception passes through.
                throw new DeleteTemperatureException(StartTime, EndTime, e);
            }
        }




        #endregion

        #region Exceptions

        /// <summary>
        /// Exception for errors fetching temperature information
        /// </summary>
        public class GetTemperatureException : DataException
        {

            /// <summary>
            /// The request whose fetch failed, kept so handlers can read its times and flags.
            /// </summary>
            public readonly TemperatureRequest Request;

            public GetTemperatureException(TemperatureRequest Request, Exception InnerException)
                : base(GetMessage(Request), InnerException)
            {
                this.Request = Request;
            }

            /// <summary>
            /// Builds the message from the request's start and end times, formatted by
            /// DateTime.ToString in the current culture.
            /// </summary>
            private static string GetMessage (TemperatureRequest Request)
            {
 
                StringBuilder _SB = new StringBuilder ();
                _SB.AppendFormat ("Could not fetch temperature information for time span: {0} to {1}.",
                    Request.StartTime.ToString (), Request.EndTime.ToString());

                return _SB.ToString();

            }


        }





        /// <summary>
        /// Exception for error inserting temperature records
        /// </summary>
        public class InsertTemperatureRecordException : DataException
        {
            public readonly TemperatureEventRecord Record;

            /// <summary>
            /// Chains to the three-argument constructor with no extra text.
            /// </summary>
            internal InsertTemperatureRecordException(TemperatureEventRecord Record, Exception InnerException)
                : this (Record, null, InnerException)
            {
            }

            internal InsertTemperatureRecordException(TemperatureEventRecord Record, string AdditionalInfo, Exception InnerException)
                : base(GetMessage (Record, AdditionalInfo), InnerException)
            {
                this.Record = Record;
            }

            private static string GetMessage(TemperatureEventRecord Record, string AdditionalInfo)
            {

                StringBuilder _SB = new StringBuilder();
                _SB.Append ("Could not insert temperature record. ");
                // Extra text, such as "Record exists." from the duplicate-key subclass, goes
                // between the fixed prefix and the event time. A null or empty value adds nothing.
                if (!string.IsNullOrEmpty(AdditionalInfo))
                {
                    _SB.Append(AdditionalInfo);
                }

                _SB.AppendFormat("Event time: {0}", ((EventRecord)Record).EndTime.ToString());

                return _SB.ToString();

            }

        }

        /// <summary>
        /// Exception specific for insert duplicate PK
        /// </summary>
        public class InsertTemperatureRecordExistsException : InsertTemperatureRecordException
        {
            /// <summary>
            /// Adds "Record exists." to the message so the duplicate case reads differently from a
            /// general insert failure.
            /// </summary>
            public InsertTemperatureRecordExistsException(TemperatureEventRecord Record, Exception InnerException)
                : base(Record, "Record exists.", InnerException)
            {
            }
        }




        /// <summary>
        /// Exception for errors during temperature deletion
        /// </summary>
        public class DeleteTemperatureException : DataException
        {
            public readonly DateTime StartTime;
            public readonly DateTime EndTime;

            /// <summary>
            /// Keeps both bounds as fields as well as in the message, so handlers can read the
            /// range without parsing the text.
            /// </summary>
            internal DeleteTemperatureException (DateTime Start, DateTime End, Exception InnerException) : base
                ("Could not delete temperature for time span " + Start.ToString () + " to " + End.ToString (), InnerException)
            {
                this.StartTime = Start;
                this.EndTime = End;
            }
        }

    #endregion

    }
}
