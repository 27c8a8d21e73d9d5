using System;
using System.Data.Common;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._42_1._0._0._43
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.42"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.43"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Component; }
        }

        public void DoUpgrade(DataAgent dataAgent)
        {
            UpdateBMRConf(dataAgent);

            // A unit that was BMR now reads BMR PLA44, which cannot name a single enum member
            // because identifiers have no spaces. It parses to UNKNOWN and takes no further step.
            FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum comp = FindCompType(dataAgent);
            if (comp == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PowerLogicEM5XXX || comp == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CROP_EMU5)
            {
                UpdateUnbalanceFetchMethod(dataAgent);
            }
        }

        private void UpdateBMRConf(DataAgent dataAgent)
        {
            ScriptQuery scriptQuery = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = 'BMR PLA44' WHERE ConfName = 'STD_COMPONENT_UNIT_TYPE' AND ConfValue = 'BMR';");
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }

        private void UpdateUnbalanceFetchMethod(DataAgent dataAgent)
        {
            ScriptQuery scriptQuery = new ScriptQuery("UPDATE MeasurementParameters SET SupportFetchingMethod = 15 WHERE Parameter LIKE 'STD_UNBAL_B10MIN_%';");
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }

        private FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum FindCompType(DataAgent dataAgent)
        {
            string val = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            if (dataAgent is PostgreSQLDataAgent)
            {
                val = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = true";
            }
            ScriptQuery scriptQuery = new ScriptQuery(val);
            string compTypeStr = null;

            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
                FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum cmpUnitType;
                // With several valid rows, the last one read wins. With none, compTypeStr stays
                // null, Enum.TryParse returns false and the method returns UNKNOWN.
                while (dataReader.Read())
                {
                    compTypeStr = dataReader.GetString(0);
                }
                if (Enum.TryParse(compTypeStr, out cmpUnitType))
                {
                    return cmpUnitType;
                }
                return FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNKNOWN;

            }
        }

    }
}
