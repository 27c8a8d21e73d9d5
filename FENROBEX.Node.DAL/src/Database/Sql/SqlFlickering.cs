/*
 * Reads and writes flickering events through SQL Server stored procedures for the shared
 * Flickering base, which is given the parent DbNodeDAL. Reading builds the query parameters from a
 * FlickeringRequest and returns an open reader. Inserting sends one FlickeringEventRecord and
 * turns the SQL error state into a specific exception type.
 */
#region Namespaces
using System;
using System.Data.Common;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.PQZIP.Records;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Data.Codes;
using System.Data.SqlClient;
#endregion

namespace FENROBEX.Node.DAL.Database.Sql
{
    public class SqlFlickering : Flickering
    {
        protected internal SqlFlickering(DbNodeDAL Parent)
            : base(Parent) { }

        protected override DbDataReader GetFlickeringData(FlickeringRequest Request, DataAgent DataAgent)
        {
            #region Get SP Name
            var sp = new StoredProcedure("Dat_Flickering_GET");
            #endregion

            #region Set SP Parameters
            var speParams = sp.Parameters;

            // Times are sent as tick counts (100-nanosecond units), not as DateTime values.
            speParams.AddInputParam("StartTime", Request.StartTime.Ticks);
            speParams.AddInputParam("EndTime", Request.EndTime.Ticks);
            speParams.AddInputParam("EventTimeOption", (int)Request.EventTimeOption);

            speParams.AddInputParam("Type", (int)Request.FlickeringType);

            // Each requested phase adds a flag parameter set to 1. Phases that are not requested
            // add no parameter, so a null or empty Phases array sends no phase flags, and phase
            // values outside these six cases are skipped.
            if (Request.Phases != null && Request.Phases.Length > 0)
            {
                foreach (var phase in Request.Phases)
                {
                    switch (phase)
                    {
                        case CodesPhase.L1: speParams.AddInputParam("v1", 1); break;
                        case CodesPhase.L2: speParams.AddInputParam("v2", 1); break;
                        case CodesPhase.L3: speParams.AddInputParam("v3", 1); break;
                        case CodesPhase.L12: speParams.AddInputParam("v12", 1); break;
                        case CodesPhase.L23: speParams.AddInputParam("v23", 1); break;
                        case CodesPhase.L31: speParams.AddInputParam("v31", 1); break;
                    }
                }
            }
            #endregion

            #region Return SP Results
            // The open reader is handed to the caller, which must read and close it. A
            // stored-procedure failure is rethrown as GetFlickeringException, which carries the
            // request.
            try { return DataAgent.ExecuteReader(sp); }
            catch (DataAgent.CouldNotRunStoredProcedureException exp)
            { throw new GetFlickeringException(Request, exp); }
            #endregion
        }

        internal override void InsertFlickeringRecord(FlickeringEventRecord Record, bool LogException, DataAgent DataAgent)
        {
            #region Validation
            if (Record == null) throw new ArgumentNullException("Record");
            if (DataAgent == null) throw new ArgumentNullException("DataAgent");
            #endregion

            #region Get SP Name
            var sp = new StoredProcedure("Dat_Flickering_INSERT");
            #endregion

            #region Set SP Parameters
            var speParams = sp.Parameters;
            // Unlike the read path, EndTime is passed as the record holds it, not converted to
            // ticks.
            speParams.AddInputParam("EndTime", Record.EndTime);
            speParams.AddInputParam("Type", (int)Record.Type);

            speParams.AddInputParam("fl_v1", Record.V1);
            speParams.AddInputParam("fl_v2", Record.V2);
            speParams.AddInputParam("fl_v3", Record.V3);
            speParams.AddInputParam("fl_v12", Record.V12);
            speParams.AddInputParam("fl_v23", Record.V23);
            speParams.AddInputParam("fl_v31", Record.V31);
            #endregion

            #region Run SP
            try
            {
                // LogException is passed through to the data agent unchanged.
                DataAgent.ExecuteNonQuery(sp, LogException);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException exp)
            {
                // A SqlException with severity 16 is sorted by its State: State 1 means the record
                // already exists, State 2 means its time overlaps another record, and any other
                // combination raises the general insert exception.
                if (exp.InnerException is SqlException)
                {
                    var se = exp.InnerException as SqlException;
                    if (se.Class == 16 && se.State == 1) throw new InsertFlickeringRecordExistsException(Record, exp);
                    if (se.Class == 16 && se.State == 2) throw new InsertFlickeringTimeOverlapException(Record, exp);
                    else throw new InsertFlickeringRecordException(Record, exp);
                }
                // A failure whose inner exception is not a SqlException also raises the general
                // insert exception.
                throw new InsertFlickeringRecordException(Record, exp);
            }
            #endregion
        }
    }
}
