/*
 * Replaces the ENERGY measurement parameter definitions. If MeasurementParameters has any row
 * whose Parameter contains ENERGY, every such row is deleted and five fixed
 * STD_ENERGY…_BAUTO_FEEDER_# rows are inserted. If no such row exists, the table is left
 * unchanged, so this step only replaces rows and never adds them to a database that has none. The
 * SQL Server and SQLite methods differ only in how the probe limits itself to one row (TOP 1
 * versus LIMIT 1). DoUpgrade catches any exception from either path and writes a trace line, and
 * any other agent type does nothing.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Data.Common;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public class Upgrade_Energy : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get
            {
                return "1.0.0.14";
            }
        }
        string IUpgradeItem.ToVersion
        {
            get
            {
                return "1.0.0.15";
            }
        }

        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
                if (dataAgent is SqlDataAgent)
                {
                    GetConfMSSQL(dataAgent);
                }
                else if (dataAgent is SQLiteDataAgent)
                {
                    GetConfSqlite(dataAgent);
                }
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
            }
        }

        private void GetConfSqlite(DataAgent dataAgent)
        {
            // Only the existence of a match matters, so the probe reads at most one row and
            // ignores its value.
            bool energyExist = false;
            ScriptQuery scriptQuery = new ScriptQuery(
                "SELECT Parameter FROM MeasurementParameters WHERE Parameter LIKE '%ENERGY%' LIMIT 1;");
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
                if (dataReader.Read())
                {
                    energyExist = true;
                }
            }

            if (energyExist)
            {
                // The delete must come first in the script. The new names contain ENERGY too, so
                // running the inserts before it would remove them again.
                string deleteenergyall = "DELETE FROM MeasurementParameters WHERE Parameter LIKE '%ENERGY%';";
                // The five inserts share the same values in every column except Parameter.
                string ENERGYINACT = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYINACT_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYINREA = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYINREA_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYAPP = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYAPP_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYOUTACT = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYOUTACT_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYOUTREA = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYOUTREA_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                // The statements are joined into one script, so the delete and the five inserts go
                // out in a single call. Running the step again on an upgraded database deletes the
                // same five rows and inserts them again, which ends in the same state.
                string sqlenergyall = deleteenergyall + ENERGYINACT + ENERGYINREA + ENERGYAPP + ENERGYOUTACT + ENERGYOUTREA;

                scriptQuery = new ScriptQuery(sqlenergyall);
                dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQuery);
            }
        }

        private void GetConfMSSQL(DataAgent dataAgent)
        {
            bool energyExist = false;
            // TOP 1 is the SQL Server form of the SQLite probe's LIMIT 1.
            ScriptQuery scriptQuery = new ScriptQuery(
                "SELECT TOP 1 Parameter FROM MeasurementParameters WHERE Parameter LIKE '%ENERGY%';");
            // Whether LIKE ignores case here depends on the column's collation.
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
                if (dataReader.Read())
                {
                    energyExist = true;
                }
            }

            if (energyExist)
            {
                string deleteenergyall = "DELETE FROM MeasurementParameters WHERE Parameter LIKE '%ENERGY%';";
                string ENERGYINACT = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYINACT_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYINREA = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYINREA_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYAPP = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYAPP_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYOUTACT = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYOUTACT_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";
                string ENERGYOUTREA = "INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES('STD_ENERGYOUTREA_BAUTO_FEEDER_#', 11, 'ISN', 0, 14, 5, 0, 0, 0, 4, 9, '');";

                // This script has the same delete-then-insert order and the same five rows as the
                // SQLite path.
                string sqlenergyall = deleteenergyall + ENERGYINACT + ENERGYINREA + ENERGYAPP + ENERGYOUTACT + ENERGYOUTREA;

                scriptQuery = new ScriptQuery(sqlenergyall);
                dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQuery);
            }

        }
    }
}
