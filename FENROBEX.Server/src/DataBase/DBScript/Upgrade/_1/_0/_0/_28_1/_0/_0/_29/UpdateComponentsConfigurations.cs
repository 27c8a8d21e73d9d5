using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._28_1._0._0._29
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        #region Implementation of IUpgradeItem

        #region Overrides of IUpgradeItem

        string IUpgradeItem.FromVersion { get { return "1.0.0.28"; } }

        string IUpgradeItem.ToVersion { get { return "1.0.0.29"; } }

        #endregion

        #region Overrides of IUpgradeItem

        public DatabaseScriptType DBScriptType { get { return DatabaseScriptType.Component; } }

        public void DoUpgrade(DataAgent dataAgent)
        {
            UpgradeMeasurementParametersTable(dataAgent);
        }

        private void UpgradeMeasurementParametersTable(DataAgent dataAgent)
        {
            // Adds the column with no default, so existing rows hold NULL in it until the update
            // below.
            var dropScript = $"ALTER TABLE MeasurementParameters ADD FetchingHistoricalPeriod real;";
            var dropQuery = new ScriptQuery(dropScript);
            dataAgent.ExecuteNonQuery(dropQuery);
            // Must run after the ALTER, because the column does not exist before it; this leaves
            // existing rows at 0 instead of NULL.
            dropScript = $"UPDATE MeasurementParameters SET FetchingHistoricalPeriod = 0;";
            dropQuery = new ScriptQuery(dropScript);
            dataAgent.ExecuteNonQuery(dropQuery);            
        }
        #endregion
        #endregion
    }
}
