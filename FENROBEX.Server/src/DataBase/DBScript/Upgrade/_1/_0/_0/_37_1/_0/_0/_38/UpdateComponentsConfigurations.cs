/*
 * Rewrites measurement parameter names in place: every Parameter containing
 * MULTI_STD_IHRMSPA_0:511_ or MULTI_STD_IHRMSA_0:511_ has that text replaced by the matching
 * 0:1023_ form, and rows without it are written back unchanged.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Data.Common;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._37_1._0._0._38
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;
        string IUpgradeItem.FromVersion => "1.0.0.37";
        string IUpgradeItem.ToVersion => "1.0.0.38";

        public void DoUpgrade(DataAgent dataAgent)
        {
            UpdateIHRMSHrmonics(dataAgent);
        }
        private void UpdateIHRMSHrmonics(DataAgent dataAgent)
        {
            string renameIHRMSPAQuery = $@"UPDATE MeasurementParameters SET Parameter = replace( Parameter, 'MULTI_STD_IHRMSPA_0:511_', 'MULTI_STD_IHRMSPA_0:1023_');";
            string renameIHRMSAQuery = $@"UPDATE MeasurementParameters SET Parameter = replace( Parameter, 'MULTI_STD_IHRMSA_0:511_', 'MULTI_STD_IHRMSA_0:1023_');";

            // Neither search text occurs inside the other, so running the two updates in this
            // order or the reverse gives the same result.
            var query = new ScriptQuery(renameIHRMSPAQuery);
            dataAgent.ExecuteNonQueryWithoutTransaction(query);

            query = new ScriptQuery(renameIHRMSAQuery);
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }

    }
}
