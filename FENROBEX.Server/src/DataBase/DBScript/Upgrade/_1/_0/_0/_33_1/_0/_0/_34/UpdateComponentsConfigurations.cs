using System.Data.Common;
using System.Text;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using FENROBEX.Security;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._33_1._0._0._34
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        #region IUpgradeItem Implementation

        string IUpgradeItem.FromVersion { get { return "1.0.0.33"; } }

        string IUpgradeItem.ToVersion { get { return "1.0.0.34"; } }

        public DatabaseScriptType DBScriptType { get { return DatabaseScriptType.Component; } }

        public void DoUpgrade(DataAgent dataAgent)
        {

            // Unlike the previous upgrade step, an unparseable type becomes Undefined and the
            // method still runs, because the password encryption applies to every unit type.
            ComponentUnitTypeEnum compType = FindCompType(dataAgent);
            UpgradeComponentConfigurations(dataAgent, compType);
        }

        /// <summary>
        /// The last matching row wins. No row, or text that is not a member name or number, returns
        /// Undefined.
        /// </summary>
        private ComponentUnitTypeEnum FindCompType(DataAgent dataAgent)
        {
            var selectQuery = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string returnStr = null;
            using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
            {
                while (reader.Read())
                {
                    returnStr = reader.GetString(0);
                }
            }

            if (System.Enum.TryParse(returnStr, out ComponentUnitTypeEnum rType))
                return rType;

            return ComponentUnitTypeEnum.Undefined;
        }

        private void UpgradeComponentConfigurations(DataAgent dataAgent, ComponentUnitTypeEnum componentUnitTypeEnum)
        {
            StringBuilder sb = new StringBuilder();

            if (componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2210 || componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2200)
            {
                // fetchData stays empty when no valid row exists, and an empty value matches
                // neither the FTP nor the SFTP branch below.
                var selectQuery = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_FETCH_DATA_METHOD_TYPE' AND IsValid = 1");
                string fetchData = string.Empty;
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        fetchData = reader.GetString(0);
                    }
                }

                selectQuery = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_DEVICE_ENABLE_SECURE_COMMUNICATION' AND IsValid = 1");
                bool isSecure = false;
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // bool.TryParse accepts True or False in any letter case. Any other text
                        // sets isSecure to false, and when there are several rows the last one
                        // read decides.
                        bool.TryParse(reader.GetString(0), out isSecure);
                    }
                }

                // Example: FTP with the flag on becomes data method Https with file method FTPS.
                // FTP with the flag off becomes Http with FTP.
                if (fetchData == "FTP")
                {
                    if (isSecure)
                    {
                        sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = 'Https' WHERE ConfName = 'STD_FETCH_DATA_METHOD_TYPE' AND IsValid = 1;");
                        // This is a plain INSERT with no existence check, unlike the guarded
                        // inserts used for MeasurementParameters.
                        sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_FETCH_FILE_METHOD_TYPE', 'STRING', 'FTPS', 0, 1);");
                    }
                    else
                    {
                        sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = 'Http' WHERE ConfName = 'STD_FETCH_DATA_METHOD_TYPE' AND IsValid = 1;");
                        sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_FETCH_FILE_METHOD_TYPE', 'STRING', 'FTP', 0, 1);");
                    }
                }
                else if (fetchData == "SFTP")
                {
                    // For SFTP the file method stays SFTP whatever the flag says; only the data
                    // method follows the flag.
                    if (isSecure)
                    {
                        sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = 'Https' WHERE ConfName = 'STD_FETCH_DATA_METHOD_TYPE' AND IsValid = 1;");
                        sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_FETCH_FILE_METHOD_TYPE', 'STRING', 'SFTP', 0, 1);");
                    }
                    else
                    {
                        sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = 'Http' WHERE ConfName = 'STD_FETCH_DATA_METHOD_TYPE' AND IsValid = 1;");
                        sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_FETCH_FILE_METHOD_TYPE', 'STRING', 'SFTP', 0, 1);");
                    }

                    // Only Swan_2210 also gets a new download directory path, and only on the SFTP
                    // branch.
                    if (componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2210)
                    {
                        sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '/mnt/PQZ/PQZDA_' WHERE ConfName = 'STD_FILE_DOWNLOAD_DIRECTORY_PATH' AND IsValid = 1;");
                    }
                }

                // This delete runs for both unit types whatever the fetch method was. It removes
                // every row with that name, valid or not.
                sb.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName = 'STD_DEVICE_ENABLE_SECURE_COMMUNICATION';");
            }

            // Encrypt the password values
            EncryptVal(StandardConfigurationEnum.ENCRYPTED_FTP_PASSWORD, dataAgent, ref sb);
            EncryptVal(StandardConfigurationEnum.ENCRYPTED_SMTP_PASSWORD, dataAgent, ref sb);
            EncryptVal(StandardConfigurationEnum.SNMP_VERISON_3_AUTHENTCATION_PASSWORD, dataAgent, ref sb);
            EncryptVal(StandardConfigurationEnum.SNMP_VERISON_3_PRIVACY_PASSWORD, dataAgent, ref sb);

            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                ScriptQuery query = new ScriptQuery(sb.ToString());
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Reads the last valid value stored under the enum member's name, so ToString must match
        /// ConfName exactly. A non-empty value queues an UPDATE that replaces it with the
        /// EncryptWithTripleDES result; an empty or missing value queues nothing.
        /// </summary>
        private static void EncryptVal(StandardConfigurationEnum parameter, DataAgent dataAgent, ref StringBuilder sb)
        {
            var selectQuery = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='" + parameter.ToString() + "' AND IsValid = 1");
            string valToEncrypt = string.Empty;

            using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
            {
                while (reader.Read())
                {
                    valToEncrypt = reader.GetString(0);
                }
            }

            if (!string.IsNullOrEmpty(valToEncrypt))
            {
                string encrypted = Encryption.EncryptWithTripleDES(valToEncrypt);
                sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '" + encrypted + "' WHERE ConfName = '" + parameter.ToString() + "'AND IsValid = 1;");
            }
        }

        #endregion
    }
}
