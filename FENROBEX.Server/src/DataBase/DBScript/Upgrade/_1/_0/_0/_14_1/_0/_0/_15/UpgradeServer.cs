using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;

using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Security;

using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._14_1._0._0._15
{
    public class UpgradeServer : IUpgradeItem
    {
        string IUpgradeItem.FromVersion => "1.0.0.14";
        string IUpgradeItem.ToVersion => "1.0.0.15";
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Server;

        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
                UpdateCredentials(dataAgent);
            }
            catch
            {
                Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade update db Credentials");
            }
        }

        private void UpdateCredentials(DataAgent dataAgent)
        {
            // All rows are read and encrypted before any update is sent, so the reader is closed
            // before the writes. GetString on a NULL column throws, which ends the whole step
            // before anything is written.
            SelectQuery selectQuery = new SelectQuery("SELECT GUID, ConnectionString FROM Local_Components;".ToString());

            List<string> ids = new List<string>();
            List<string> passwords = new List<string>();

            using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
            {
                while (reader.Read())
                {
                    string id = reader.GetString(0);
                    string password = reader.GetString(1);

                    ids.Add(id);

                    string encryptedPassword = Encryption.EncryptWithTripleDES(password);
                    passwords.Add(encryptedPassword);
                }
            }

            ScriptQuery scriptQuery = new ScriptQuery("UPDATE Local_Components SET ConnectionString = @connectionString WHERE GUID = @id;");
            List<ScriptQuery> scriptQueries = new List<ScriptQuery>() { scriptQuery };

            // Both lists were filled in reader order, so index n of passwords belongs to index n
            // of ids; the pairing depends on that shared order.
            scriptQuery.AddMultiValueParameter("connectionString", DBDataType.String, 0, passwords);
            scriptQuery.AddMultiValueParameter("id", DBDataType.String, 0, ids);

            // Running this step a second time would encrypt the already encrypted text again.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQueries);
        }
    }
}
