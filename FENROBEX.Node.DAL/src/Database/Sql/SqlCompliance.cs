/*
 * Inserts one compliance record through the Dat_Compliance_INSERT stored procedure, using a
 * DataAgent supplied by the caller, so the caller owns the connection and any transaction around
 * the insert. A procedure failure is turned into a Compliance exception type by inspecting the
 * underlying SqlException, which lets callers tell an existing record or a time overlap apart from
 * other insert errors.
 */
using System;
using FENROBEX.PQZIP.Records;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DBFramework;
using FENROBEX.DAL.Database;

namespace FENROBEX.Node.DAL.Database.Sql
{
    /// <summary>
    /// Represents database component that is responsible for compliance handling in SQL Server implementation.
    /// </summary>
    public class SqlCompliance : Compliance
    {
        protected internal SqlCompliance (DbNodeDAL Parent)
            :base(Parent)
        {}

        // ========================

        internal override void InsertComplianceRecord (ComplianceEventRecord Record, bool LogException, DataAgent DataAgent)
        {
            // Both arguments are checked before any parameter is built, so neither null reaches
            // the stored procedure.
            if (Record == null)
                throw new ArgumentNullException("Record");

            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            // The parameter names must match the procedure's, and the values are converted to
            // plain database types first: the standard and version enums to int and the running
            // flag to a byte.
            StoredProcedure sp = new StoredProcedure("Dat_Compliance_INSERT");

            SPParameters Params = sp.Parameters;
            Params.AddInputParam("EndTime", Record.EndTime);
            Params.AddInputParam("Duration", Record.DurationInSeconds);
            Params.AddInputParam("Standard", (int)Record.ComplianceStandard);
            Params.AddInputParam("IsRunning", HelperFunctions.BoolToByte(Record.IsModuleRunning));
            Params.AddInputParam("Data", Record.ComplianceCodeByteArray);
            Params.AddInputParam("Version", (int)Record.Version);

            try
            {
                // LogException is passed through to the agent unchanged.
                DataAgent.ExecuteNonQuery (sp, LogException);
            }
            catch (FENROBEX.DBFramework.DataAgent.CouldNotRunStoredProcedureException ex)
            {
                // Only failures whose inner exception is a SqlException are mapped by error code; any
                // other inner exception becomes the general insert exception.
                if (!(ex.InnerException is System.Data.SqlClient.SqlException))
                    throw new Compliance.InsertComplianceRecordException (Record, ex);

                if (ex.InnerException is System.Data.SqlClient.SqlException)
                {
                    System.Data.SqlClient.SqlException se = ex.InnerException as System.Data.SqlClient.SqlException;

                    // SqlException.Class is the error's severity and State is its state number,
                    // and both must match: severity 16 with state 1 or state 2 picks a specific
                    // exception, while any other pair, such as severity 16 with state 3 or
                    // severity 14 with state 1, falls through to the general
                    // InsertComplianceRecordException.
                    if (se.Class == 16 && se.State == 1) // this represents record exists
                        throw new Compliance.InsertComplianceRecordExistsException (Record, ex);
                    else if (se.Class == 16 && se.State == 2) // this represents time overlap
                        throw new Compliance.InsertComplianceTimeOverlapException(Record, ex);
                    else
                        throw new Compliance.InsertComplianceRecordException (Record, ex);
                }                
            }
        }
    }
}
