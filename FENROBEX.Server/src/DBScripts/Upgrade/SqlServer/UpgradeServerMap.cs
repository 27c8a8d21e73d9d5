using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Linq;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    /// <summary>
    /// Add map providers : GoogleMapProvider and BingMapProvider
    /// from 1.0.0.8 to 1.0.0.9
    /// </summary>
    public class UpgradeServerMap : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.8"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.9"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Server; }
        }

        public void DoUpgrade(DataAgent dataAgent)
        {
            if (dataAgent is SqlDataAgent)
            {
                AddMapProvidersSQLServer(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                AddMapProvidersSqlite(dataAgent);
            }
        }

        private void AddMapProvidersSqlite(DataAgent dataAgent)
        {
            // Both statements travel in one script. Under OR IGNORE, a conflict on the first row
            // does not stop the second.
            ScriptQuery scriptQuery = new ScriptQuery(
                "INSERT OR IGNORE INTO Map_Providers(Map_Code, Status) VALUES('GoogleMapProvider', 0); " +
                "INSERT OR IGNORE INTO Map_Providers(Map_Code, Status) VALUES('BingMapProvider', 0);");
            dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQuery);
        }

        private void AddMapProvidersSQLServer(DataAgent dataAgent)
        {
            ScriptQuery scriptQuery = new ScriptQuery(
                "INSERT INTO Map_Providers(Map_Code, Status) VALUES('GoogleMapProvider', 0); " +
                "INSERT INTO Map_Providers(Map_Code, Status) VALUES('BingMapProvider', 0);");
            dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQuery);
        }
    }
}
