using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Component.Enum;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._38_1._0._0._39
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;
        string IUpgradeItem.FromVersion => "1.0.0.38";
        string IUpgradeItem.ToVersion => "1.0.0.39";

        public void DoUpgrade(DataAgent dataAgent)
        {
            if (dataAgent is SqlDataAgent)
            {
                UpdateComplianceTableMSSQL(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                UpdateComplianceTableSQLite(dataAgent);
            }
            // Runs after the column step whichever branch above was taken, including when neither
            // was.
            UpgradeG4kConfigurations(dataAgent);
        }

        private void UpdateComplianceTableMSSQL(DataAgent dataAgent)
        {
            var sqlText = $@"ALTER TABLE Compliance ADD XMLFullSummary VarBinary(MAX); ";

            var query = new ScriptQuery(sqlText);
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }
        private void UpdateComplianceTableSQLite(DataAgent dataAgent)
        {
            var sqlText = $@"ALTER TABLE Compliance ADD XMLFullSummary Binary;";

            var query = new ScriptQuery(sqlText);
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }
        /// <summary>
        /// Nothing is inserted when no valid STD_COMPONENT_UNIT_TYPE row exists or its text does
        /// not parse, because TryParse then fails and the batch is never run. When there are
        /// several rows, the last one read decides.
        /// </summary>
        private void UpgradeG4kConfigurations(DataAgent dataAgent)
        {
            var findSTD = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string unitType = null;

            using (var dbReaderSTD = dataAgent.ExecuteReader(findSTD))
                while (dbReaderSTD.Read())
                    unitType = dbReaderSTD.GetString(0);

            var sqlText = new StringBuilder();
            if (Enum.TryParse(unitType, out ComponentUnitTypeEnum result))
            {
                // G5 and G5_Lite get both rows, and the four listed Lite types get only
                // STD_COMPONENT_UPGRADE_CONNECTION_TYPE. Any other parsed type gets the same two
                // rows as G5.
                if (result == ComponentUnitTypeEnum.G5 ||
                    result == ComponentUnitTypeEnum.G5_Lite)
                {
                    // Each row is written as valid, with TimeStamp 0 and value FTP, and AppendLine
                    // joins the statements into one batch that a single call runs.
                    sqlText.AppendLine($@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'STRING', 'FTP', 0, 1);");
                    sqlText.AppendLine($@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'STRING', 'FTP', 0, 1);");
                }
                else if (result == ComponentUnitTypeEnum.G5_Lite_Evo ||
                    result == ComponentUnitTypeEnum.EdgeGrid_Lite ||
                    result == ComponentUnitTypeEnum.EG233_Lite ||
                    result == ComponentUnitTypeEnum.EG433_Lite)
                {
                    sqlText.AppendLine($@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'STRING', 'FTP', 0, 1);");
                }
                else
                {
                    sqlText.AppendLine($@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'STRING', 'FTP', 0, 1);");
                    sqlText.AppendLine($@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'STRING', 'FTP', 0, 1);");
                }

                var query = new ScriptQuery(sqlText.ToString());
                dataAgent.ExecuteNonQueryWithoutTransaction(query);
            }
        }
    }
}
