/*
 * Fetches temperature readings for a time range through the Dat_Temperature_GET stored procedure
 * and returns the open DbDataReader. The caller's DataAgent and its connection must stay open
 * until that reader has been read and disposed.
 */
using System.Data.Common;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Node.DAL.Request;

namespace FENROBEX.Node.DAL.Database.Sql
{
    /// <summary>
    /// Represents Sql database component that is responsible for temperature handling.
    /// </summary>
    public class SqlTemperature : Temperature
    {
        protected internal SqlTemperature (DbNodeDAL Parent)
            :base(Parent)
        {}

        protected override System.Data.Common.DbDataReader GetTemperatureData(TemperatureRequest Request, DataAgent DataAgent)
        {
            StoredProcedure Sp = new StoredProcedure("Dat_Temperature_GET");
            SPParameters Params = Sp.Parameters;

            // Times are sent as DateTime.Ticks, 100-nanosecond units counted from
            // DateTime.MinValue, so an unset MinValue time becomes 0; the three temperature values
            // are passed as they are.
            Params.AddInputParam("StartTime", Request.StartTime.Ticks);
            Params.AddInputParam("EndTime", Request.EndTime.Ticks);
            Params.AddInputParam("DSPTemperature", Request.DSPTemperature);
            Params.AddInputParam("PSUTemperature", Request.PSUTemperature);
            Params.AddInputParam("ExternalTemperature", Request.ExternalTemperature);

            DbDataReader result;

            try
            {
                result = DataAgent.ExecuteReader(Sp);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException ex)
            {
                // Only a procedure failure is wrapped, and the new exception carries the whole
                // request; when this happens no reader is returned.
                throw new Temperature.GetTemperatureException(Request, ex);
            }

            return result;
        }
    }
}
