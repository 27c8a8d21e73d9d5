/*
 * Runs the energy stored procedures for SQL Server. GetEnergyData builds a Dat_Energy_GET call
 * from the request and returns its reader for Energy.GetEnergy to consume. InsertEnergyRecord runs
 * Dat_Energy_INSERT and turns SqlException severity and state codes into the specific insert
 * exceptions of the base class.
 */
using System;

using FENROBEX.Node;

using FENROBEX.DBFramework;

using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;

using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.DAL.Database.Sql;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Server.Common.Node;
using System.Data.SqlClient;
using System.Data.Common;
using FENROBEX.PQZIP.Records;

namespace FENROBEX.Node.DAL.Database.Sql
{
    public class SqlEnergy:Energy
    {
        #region Contstructor

        protected internal SqlEnergy(DbNodeDAL Parent) : base(Parent) { }

        #endregion

        #region Overriden methods

        protected override DbDataReader GetEnergyData(EnergyRequest Request, DataAgent DataAgent)
        {
            StoredProcedure sp = new StoredProcedure("Dat_Energy_GET");

            SPParameters prms = sp.Parameters;

            // Tick values, so the procedure compares longs in the form GetEnergy later reads back.
            prms.AddInputParam("StartTime", Request.StartTime.Ticks);
            prms.AddInputParam("EndTime", Request.EndTime.Ticks);
            // The enum is sent as its integer value.
            prms.AddInputParam("EventTimeOption", (int)Request.EventTimeOption);

            // A flag is added only when true; a type that was not requested sends no parameter at
            // all, leaving the procedure's own handling of an absent value.
            if (Request.Get_kw_in)
                prms.AddInputParam("Get_kw_in", true);

            if (Request.Get_kw_out)
                prms.AddInputParam("Get_kw_out", true);

            if (Request.Get_kVA)
                prms.AddInputParam("Get_kVA", true);

            if (Request.Get_kVAr_in)
                prms.AddInputParam("Get_kVAr_in", true);

            if (Request.Get_kVAr_out)
                prms.AddInputParam("Get_kVAr_out", true);

            DbDataReader DReader;

            try
            {
                // The reader goes back to Energy.GetEnergy, which disposes it and closes the
                // connection.
                DReader = DataAgent.ExecuteReader(sp);

            }
            catch (DataAgent.CouldNotRunStoredProcedureException Ex)
            {
                // The whole request is attached so the message shows the span that failed.
                throw new GetEnergyException(Request, Ex);
            }
            
            return DReader;
        }

        /// <summary>
        /// Inserts a Energy Event Record in the Database.
        /// </summary>
        /// <param name="Record">The record to insert.</param>
        /// <param name="LogException">True if a CouldNotRunStoredProcedureException should be written to the error logger; False otherwise.</param>
        /// <param name="DataAgent">The DataAgent to be used for the insertion.</param>
        internal override void InsertEnergyRecord(EnergyEventRecord Record, bool LogException, DataAgent DataAgent)
        {
            // The agent is checked before the record, so a call missing both reports DataAgent.
            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            if (Record == null)
                throw new ArgumentNullException("Record");

            StoredProcedure sp = new StoredProcedure("Dat_Energy_INSERT");
            SPParameters prms = sp.Parameters;

            prms.AddInputParam("StartTime", Record.StartTime);
            prms.AddInputParam("EndTime", Record.EndTime);
            prms.AddInputParam("kw_in", Record.Kw_in);
            prms.AddInputParam("kw_out", Record.Kw_out);
            prms.AddInputParam("kVA", Record.KVA);
            prms.AddInputParam("kVAr_in", Record.KVAr_in);
            prms.AddInputParam("kVAr_out", Record.KVAr_out);

            try
            {
                // LogException tells the agent whether to log a failed procedure run.
                DataAgent.ExecuteNonQuery(sp, LogException);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException Ex)
            {
                // Only a SqlException cause is classified; any other cause falls to the generic
                // exception below.
                if (Ex.InnerException is SqlException)
                {
                    SqlException SqlEx = Ex.InnerException as SqlException;
                    // Severity 16 with state 1 becomes RecordExists and state 2 becomes
                    // TimeOverlap. For example, severity 16 with state 3, or any other severity,
                    // ends as a plain InsertEnergyRecordException.
                    if (SqlEx.Class == 16 && SqlEx.State == 1)
                        throw new InsertEnergyRecordExistsException(Record, Ex);
                    else if (SqlEx.Class == 16 && SqlEx.State == 2)
                        throw new InsertEnergyTimeOverlapException(Record, Ex);
                    else
                        throw new InsertEnergyRecordException(Record, Ex);
                }
                throw new InsertEnergyRecordException(Record, Ex);
            }
        }

        #endregion
    }
}
