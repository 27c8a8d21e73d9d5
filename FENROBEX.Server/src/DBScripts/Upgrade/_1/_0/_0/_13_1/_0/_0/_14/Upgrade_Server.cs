using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Data.Common;

namespace FENROBEX.Server.DBScripts.Upgrade._1._0._0._13_1._0._0._14
{
    public class Upgrade_Server : IUpgradeItem
    {

        string IUpgradeItem.FromVersion
        {
            get
            {
                return "1.0.0.13";
            }
        }
        string IUpgradeItem.ToVersion
        {
            get
            {
                return "1.0.0.14";
            }
        }

        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Server;
            }
        }

        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
                if (dataAgent is SqlDataAgent)
                {
                    UpdateMSSQL(dataAgent);
                }
                else if(dataAgent is SQLiteDataAgent)
                {
                    UpdateSqlite(dataAgent);
                }
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
            }
        }

        private void UpdateSqlite(DataAgent dataAgent)
        {
            // SQLite needs ADD COLUMN, and each ALTER adds only one column, so there is one
            // statement per table.
            ScriptQuery scriptQuery = new ScriptQuery(
                    "ALTER TABLE Security_Users ADD COLUMN Priority int; " +
                    "ALTER TABLE Security_Groups ADD COLUMN Priority int; ");
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
            }
            // This update is a separate call after the ALTERs. If an ALTER throws, for example
            // because Priority already exists, the exception jumps to DoUpgrade's catch and no row
            // gets the value 10.
            scriptQuery = new ScriptQuery(
                    "UPDATE Security_Users SET Priority = 10; " +
                    "UPDATE Security_Groups SET Priority = 10;");
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
            }
        }

        private void UpdateMSSQL(DataAgent dataAgent)
        {
            // SQL Server's ALTER TABLE uses ADD without the COLUMN keyword. Existing rows keep
            // NULL in Priority, because this path sets no value.
            ScriptQuery scriptQuery = new ScriptQuery(
                    "ALTER TABLE Security_Users ADD Priority int; " +
                    "ALTER TABLE Security_Groups ADD Priority int; ");
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
            }

        }
    }
}
