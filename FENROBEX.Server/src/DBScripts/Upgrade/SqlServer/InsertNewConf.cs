/*
 * Adds a STD_ENABLE_DATA_ACQUISITION configuration row set to True, unless a valid
 * STD_COMPONENT_UNIT_TYPE value already contains "Investigate". DoUpgrade catches every exception
 * from the check or the insert and only writes a trace line, so the caller never sees a failure.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Linq;
using System.Text;
using System.Data.Common;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public class InsertNewConf : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get
            {
                return "1.0.0.4";
            }
        }
        string IUpgradeItem.ToVersion
        {
            get
            {
                return "1.0.0.5";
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
                InsertDataAcquisitionConf(dataAgent);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
            }
        }

        private void InsertDataAcquisitionConf(DataAgent dataAgent)
        {
            ScriptQuery scriptQuery = new ScriptQuery(
                    "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            // This stays false when no valid STD_COMPONENT_UNIT_TYPE row exists at all, so the
            // insert runs in that case too. The test is a case-sensitive substring match, so a
            // value such as "Investigate_X" also counts.
            bool invstgExist = false;
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
                while (dataReader.Read())
                {
                    if (dataReader.GetString(0).Contains("Investigate"))
                    {
                        invstgExist = true;
                    }
                }
            }

            if (!invstgExist)
            {
                scriptQuery = new ScriptQuery(
                    "INSERT INTO Conf_Configurations (ConfName,ConfType,ConfValue,TimeStamp,IsValid) VALUES ('STD_ENABLE_DATA_ACQUISITION','BOOL','True',0,1);");

                // This runs after the reader's using block has disposed it.
                dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQuery);
            }

        }
    }
}
