using System.Collections.Generic;
using System.Diagnostics;

using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Configurations.Enums;

using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._15_1._0._0._16
{
    public class UpgradeServer : IUpgradeItem
    {
        string IUpgradeItem.FromVersion => "1.0.0.15";
        string IUpgradeItem.ToVersion => "1.0.0.16";
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Server;

        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
                AddCertificateConf(dataAgent);
            }
            catch
            {
                Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade update db Credentials");
            }
        }

        private void AddCertificateConf(DataAgent dataAgent)
        {
            List<ScriptQuery> scriptQueries = new List<ScriptQuery>();

            // This literal is joined into the SQL text: 1 by default, true for the PostgreSQL
            // agent.
            string isValid = "1";
            if (dataAgent is PostgreSQLDataAgent)
            {
                isValid = "true";
            }

            // TimeStamp is 0 and ConfName is fixed. Nothing checks for an existing row, so a rerun
            // inserts again unless the table rejects it.
            ScriptQuery scriptQuery = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES " +
                                                        "('STD_CERTIFICATE_WHITE_LIST', 'VSTRING', @confVal, 0, " + isValid + ");");
            // The configuration value is passed as a parameter, not joined into the text.
            scriptQuery.AddParameter("confVal", "E=info@vendor.example, OU=RnD, O=Vendor, S=Region, C=IL#2F86BC3DD9B73701FAD91E450F9B421CD86B2CD3#E=info@vendor.example, CN=VendorRootCA, OU=RnD, O=Vendor, S=Region, C=IL");
            scriptQueries.Add(scriptQuery);

            // The variable is reused for the second query; the first is already in the list.
            scriptQuery = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES " +
                                                        "('STD_SSH_FINGERPRINTS', 'STRING', @confVal, 0, " + isValid + ");");
            scriptQuery.AddParameter("confVal", "ssh-rsa 2048 +j3eH5XNwA8L4OEa21VXkH2mZvcSvLFwkob3s+6hLig=;ssh-rsa 2048 dPxZsW7CauE2W5lcHny0aR16sbd6OhiI6V/DQ+fPAo0=");
            scriptQueries.Add(scriptQuery);
            
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQueries);
        }
    }
}
