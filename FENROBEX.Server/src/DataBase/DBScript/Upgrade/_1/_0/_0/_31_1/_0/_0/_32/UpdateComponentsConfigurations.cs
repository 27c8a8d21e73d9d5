using System;
using System.Text;

using System.Data.Common;

using FENROBEX.Data.Component.Enum;

using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._31_1._0._0._32
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
       string IUpgradeItem.FromVersion => "1.0.0.31";

        string IUpgradeItem.ToVersion => "1.0.0.32";
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;
        public void DoUpgrade(DataAgent dataAgent)
        {
            UpgradeComponentConfigurations(dataAgent);
        }
        private void UpgradeComponentConfigurations(DataAgent dataAgent)
        {
            //Get the configuration of the STD_COMPONENT_UNIT_TYPE
            var selectQuery = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            // If several valid rows exist, the last one read wins. If there are none, the value
            // stays null, TryParse fails and nothing is inserted.
            string stdCompUnitName = null;
            using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
            {
                while (reader.Read())
                {
                    stdCompUnitName = reader.GetString(0);
                }
            }
            //Create the custom queries for the devices
            StringBuilder customScriptQueryStrBuilder = new StringBuilder();

            ComponentUnitTypeEnum stdComponentUnitType;
            // TryParse accepts a case-sensitive member name or a numeric string. A number that is
            // not a defined member still parses and lands in the default branch.
            if (Enum.TryParse(stdCompUnitName, out stdComponentUnitType))
            {
                switch (stdComponentUnitType)
                {
                    case ComponentUnitTypeEnum.UDPAPI:
                    case ComponentUnitTypeEnum.TCPAPI:
                    case ComponentUnitTypeEnum.DORRATOR_SYS_FILE:
                    case ComponentUnitTypeEnum.Gopher_SYS_FILE:
                    case ComponentUnitTypeEnum.DORRATOR_FTP_FILE:
                        {
                            // Example: TCPAPI or UDPAPI produce two INSERT lines; the three file
                            // types produce only this one.
                            customScriptQueryStrBuilder.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_BUILD_1_MINUTE_SYNC_FROM_HISTORICAL_DATA', 'BOOL', 'True', 0, 1);");
                            // add the validate certificate boolean, turned off
                            if (stdComponentUnitType == ComponentUnitTypeEnum.UDPAPI ||stdComponentUnitType == ComponentUnitTypeEnum.TCPAPI)
                            {
                                customScriptQueryStrBuilder.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_VALIDATE_CERTIFICATE_AUTHORITY', 'BOOL', 'False', 0, 1);");
                            }
                        }
                        break;
                    default:
                        break;
                }

            }
            // The batch is sent only if at least one INSERT was appended; all lines go in one
            // ExecuteNonQuery call.
            if (!string.IsNullOrEmpty(customScriptQueryStrBuilder.ToString()))
            {
                // The variable that held the select query is reused for the insert batch.
                selectQuery = new ScriptQuery(customScriptQueryStrBuilder.ToString());
                dataAgent.ExecuteNonQuery(selectQuery);
            }
        }

    }

}
