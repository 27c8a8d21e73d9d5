using System;
using System.Text;
using System.Data.Common;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Component;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.DataBase.DBScript;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._26_1._0._0._27
{
    /// <summary>
    /// Holds no fields, so each DoUpgrade run reads the database afresh and keeps nothing between
    /// calls.
    /// </summary>
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        #region IUpgradeItem Members

        /// <summary>
        /// Implemented explicitly, so this version pair is reachable only through an IUpgradeItem
        /// reference, not on the class itself.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get
            {
                return "1.0.0.26";
            }
        }
         
        string IUpgradeItem.ToVersion
        {
            get
            {
                return "1.0.0.27";
            }
        }

        /// <summary>
        /// Unlike the two version properties, this one is public on the class; it places the step
        /// among the component database scripts.
        /// </summary>
        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        /// <summary>
        /// REMARK: Any changes or new methods added should be taking into concideration the database supported types 
        /// 
        /// To guarantee smotth update or downgrade any changed in the configuration types should be only "ADDED"
        /// and not deleted as this would cause all update scripts to fail when reading this property
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            // All the work is in one method, so the outcome depends entirely on the unit type read
            // there.
            UpgradeG4kConfigurations(dataAgent);
        }

        /// <summary>
        /// Reads STD_COMPONENT_UNIT_TYPE, then builds and executes one SQL batch for that unit
        /// type, or changes nothing at all when the value cannot be parsed.
        /// </summary>
        private void UpgradeG4kConfigurations(DataAgent dataAgent)
        {
            // Only rows with IsValid = 1 count; if no such row exists, selectedComponentUnitType
            // stays null.
            ScriptQuery query = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string selectedComponentUnitType = null;

            using (DbDataReader reader = dataAgent.ExecuteReader(query))
            {
                // If several valid rows match, each read overwrites the previous one, so the last
                // row returned wins.
                while (reader.Read())
                {
                     selectedComponentUnitType= reader.GetString(0);
                }
            }

            // Statements are appended one per line, each ending in a semicolon, and sent as a
            // single command text at the end.
            StringBuilder conf_confgurationsQuery = new StringBuilder();

            // Queued first for every unit type, but it only runs if the parse below succeeds,
            // because the batch is executed inside that branch.
            conf_confgurationsQuery.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName = 'STD_COMPONENT_IGNORE_FILE_SUMMARIES';");
            
            FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum componentUnitType;
            // This TryParse overload is case-sensitive and also accepts numeric text. A null,
            // empty or unknown name yields false, and the whole batch, including the DELETE above,
            // is skipped. A number that is not a defined member still parses and lands in the
            // default branch.
            if (Enum.TryParse(selectedComponentUnitType, out componentUnitType))
            {
        
                switch (componentUnitType)
                {
                    // CF_MODBUS switches GATEWAY_CODE, drops three Modbus gateway keys and adds a
                    // website user name, then jumps into the CF_MODBUS_DS case, so it gets both
                    // sets: 1 + 5 + 13 = 19 statements in all, against 1 + 13 = 14 for
                    // CF_MODBUS_DS alone.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_MODBUS:
                        conf_confgurationsQuery.AppendLine("UPDATE Conf_Configurations SET ConfValue = 'Json_G4' WHERE ConfName = 'GATEWAY_CODE';");
                        // These DELETEs and the UPDATE above match by name only, with no IsValid
                        // filter, so every row with that name is affected.
                        conf_confgurationsQuery.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName = 'STD_MODBUS_GATEWAY_PORT';");
                        conf_confgurationsQuery.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName = 'MODBUS_GATEWAY_MAPPING_CODES';");
                        conf_confgurationsQuery.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName = 'STD_GATEWAY_SLAVE_ID';");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_DEVICE_WEBSITE_USERNAME', 'STRING', '', 0, 1);");
                        // C# forbids implicit fall-through between non-empty cases, so goto case
                        // is what lets CF_MODBUS reuse the CF_MODBUS_DS inserts after its own
                        // statements.
                        goto case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_MODBUS_DS;

                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_MODBUS_DS:
                        // Every insert here writes TimeStamp 0 and IsValid 1, and no existence
                        // check is made before it. Upgrade and configuration-update keys both
                        // default to FPT, the upload path and the Admin user name.
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'STRING', 'FPT', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_IP', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PORT', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PATH', 'STRING', '/CF_UPMB/upload', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_USER_NAME', 'STRING', 'Admin', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PASSWORD', 'STRING', 'ADMIN_PASSWORD_PLACEHOLDER', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'STRING', 'FPT', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_IP', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PORT', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PATH', 'STRING', '/CF_UPMB/upload', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME', 'STRING', 'Admin', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD', 'STRING', 'ADMIN_PASSWORD_PLACEHOLDER', 0, 1);");
                        // STD_COMPONENT_DOWNLOAD_MODE, typed INT1 with value 0, is added only for
                        // CF_MODBUS and CF_MODBUS_DS; the other branches do not seed it.
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_DOWNLOAD_MODE', 'INT1', '0', 0, 1);");
                        break;
                    // These four unit types share the same 12 inserts: FPT for upgrades, Http for
                    // configuration updates, an 'upgrade' user name, and empty paths plus empty
                    // configuration-update credentials.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_MODBUS_AS:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_EN50160_2015_AS:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_EN50160_2015_AS_CLP:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_UNIPER:

                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'STRING', 'FPT', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_IP', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PORT', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PATH', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_USER_NAME', 'STRING', 'upgrade', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PASSWORD', 'STRING', 'UPGRADE_PASSWORD_PLACEHOLDER', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'STRING', 'Http', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_IP', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PORT', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PATH', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD', 'STRING', '', 0, 1);");
                        break;

                    // Any other parsed value, including a number with no named member, gets the
                    // same 12 keys, with FPT for both connection types and every other value
                    // empty.
                    default:
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'STRING', 'FPT', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_IP', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PORT', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PATH', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_USER_NAME', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PASSWORD', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'STRING', 'FPT', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_IP', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PORT', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PATH', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME', 'STRING', '', 0, 1);");
                        conf_confgurationsQuery.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD', 'STRING', '', 0, 1);");
                        break;
                }
                // Runs once, after the switch, so the DELETE, any unit-specific changes and the
                // inserts reach the database together as one command text.
                query = new ScriptQuery(conf_confgurationsQuery.ToString());
                dataAgent.ExecuteNonQuery(query);
            }
        }

        #endregion
    }
}
