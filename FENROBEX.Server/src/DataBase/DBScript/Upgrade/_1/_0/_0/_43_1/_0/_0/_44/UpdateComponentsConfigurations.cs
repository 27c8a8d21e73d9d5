using System.Data.Common;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._43_1._0._0._44
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.43"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.44"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Component; }
        }

        public void DoUpgrade(DataAgent dataAgent)
        {
            // This is an ordinal, case-sensitive comparison. A null result from a database with no
            // valid unit-type row is simply unequal, so nothing is inserted.
            if (FindCompType(dataAgent) == "LINAX PQ5000")
            {
                UpdateLINAXConf(dataAgent);
            }
        }

        private void UpdateLINAXConf(DataAgent dataAgent)
        {
            string str;
            // IsValid is written as true on PostgreSQL and as 1 on other agents. The two
            // statements are otherwise identical, end in semicolons and go out together in one
            // call.
            if (dataAgent is PostgreSQLDataAgent)
            {
                str = ("INSERT INTO Conf_Configurations(ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_RECALC_EVENTS_COMPLIANCE_WHEN_HISTORICAL_DATA_INSERT', 'BOOL', 'True', 0, true); ");
                str += ("INSERT INTO Conf_Configurations(ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_WRITE_PQDIF_INFO_TO_CONFIGURATIONS', 'BOOL', 'False', 0, true); ");
            }
            else
            {
                str = ("INSERT INTO Conf_Configurations(ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_RECALC_EVENTS_COMPLIANCE_WHEN_HISTORICAL_DATA_INSERT', 'BOOL', 'True', 0 ,1); ");
                str += ("INSERT INTO Conf_Configurations(ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_WRITE_PQDIF_INFO_TO_CONFIGURATIONS', 'BOOL', 'False', 0 ,1); ");
            }

            ScriptQuery scriptQuery = new ScriptQuery(str);
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }
        private string FindCompType(DataAgent dataAgent)
        {
            string val = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            if (dataAgent is PostgreSQLDataAgent)
            {
                val = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = true";
            }
            ScriptQuery scriptQuery = new ScriptQuery(val);
            string compTypeStr = null;

            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
                // When several valid rows exist, the value from the last row read is returned.
                while (dataReader.Read())
                {
                    compTypeStr = dataReader.GetString(0);
                }
            }
            return compTypeStr;
        }

    }
}
