using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using Trace = System.Diagnostics.Trace;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public class Upgrade_SupportedParameters : IUpgradeItem
    {
        /// <summary>
        /// Explicit interface implementations, so the version pair is visible only through an
        /// IUpgradeItem reference.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.0"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.1"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Component; }
        }


        public void DoUpgrade(DataAgent dataAgent)
        {
            try
            {
                // An agent of neither type does nothing and returns normally.
                if (dataAgent is SqlDataAgent)
                {
                    GetConfSqlite(dataAgent);
                }
                else if (dataAgent is SQLiteDataAgent)
                {
                    GetConfMSSQL(dataAgent);
                }

            }
            catch
            {
                // The exception is swallowed without its details, so the caller never learns that
                // the upgrade failed.
                Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
            }
        }


        private void GetConfSqlite(DataAgent dataAgent)
        {
   
        }


        private void GetConfMSSQL(DataAgent dataAgent)
        {
     
        }
    }
}
