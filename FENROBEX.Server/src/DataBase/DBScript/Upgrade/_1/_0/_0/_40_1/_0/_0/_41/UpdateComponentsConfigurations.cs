using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Data.Common;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._40_1._0._0._41
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;
        string IUpgradeItem.FromVersion => "1.0.0.40";
        string IUpgradeItem.ToVersion => "1.0.0.41";

        public void DoUpgrade(DataAgent dataAgent)
        {
            DeleteValidateCertificateConf(dataAgent);
        }
        private void DeleteValidateCertificateConf(DataAgent dataAgent)
        {
            // Deleting a row that is already gone affects no rows, so this step can run more than
            // once.
            var sqlText = $@"DELETE FROM Conf_Configurations WHERE ConfName = 'STD_VALIDATE_CERTIFICATE_AUTHORITY';";

            var query = new ScriptQuery(sqlText);
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }

    }
}
