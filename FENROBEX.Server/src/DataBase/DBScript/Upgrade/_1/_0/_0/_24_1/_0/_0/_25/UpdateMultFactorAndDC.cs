using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._24_1._0._0._25
{
    public class UpdateMultFactorAndDC : IUpgradeItem
    {
        #region Implemention of IUpgradeItem

        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.24"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.25"; }
        }

        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;

        public void DoUpgrade(DataAgent dataAgent)
        {
            // The delete step runs only for the SQL Server and SQLite agents; both send the same
            // SQL, so any other agent type goes straight to the rename.
            if (dataAgent is SqlDataAgent)
            {
                DeleteMultFactorAndDCSQLServer(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                DeleteMultFactorAndDCSQLITE(dataAgent);
            }
            // The rename runs last and for every agent type, with or without a delete before it.
            CHangeGatewayPortName(dataAgent);
        }

        private void DeleteMultFactorAndDCSQLServer(DataAgent dataAgent)
        {
            var myScript = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            var myQuery = new ScriptQuery(myScript);

            string strUnitType = null;
         
            // If several valid rows match, the loop keeps the value from the last one read.
            using (var reader = dataAgent.ExecuteReader(myQuery))
            {
                while (reader.Read())
                {
                    strUnitType = reader.GetString(0);
                }
            }

            // With no matching row, strUnitType stays null, TryParse fails and nothing is deleted.
            if (Enum.TryParse(strUnitType, out ComponentUnitTypeEnum unitType))
            {
                if (unitType == ComponentUnitTypeEnum.PQZIP_Meter)
                {
                    // An underscore in a LIKE pattern matches any single character and the
                    // trailing % matches any suffix, so this removes every channel's rows in one
                    // statement.
                    myScript = "DELETE FROM Conf_Configurations WHERE (ConfName LIKE 'STD_PQZ_MULT_FACTOR_CH_%' OR ConfName LIKE 'STD_PQZ_DC_OFFSET_CH_%')";
                    myQuery = new ScriptQuery(myScript);
                    dataAgent.ExecuteNonQuery(myQuery);
                }
            }

        }
        
        private void DeleteMultFactorAndDCSQLITE(DataAgent dataAgent)
        {
            var myScript = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            var myQuery = new ScriptQuery(myScript);

            string strUnitType = null;

            using (var reader = dataAgent.ExecuteReader(myQuery))
            {
                while (reader.Read())
                {
                    strUnitType = reader.GetString(0);
                }
            }

            if (Enum.TryParse(strUnitType, out ComponentUnitTypeEnum unitType))
            {
                if (unitType == ComponentUnitTypeEnum.PQZIP_Meter)
                {
                    myScript = "DELETE FROM Conf_Configurations WHERE (ConfName LIKE 'STD_PQZ_MULT_FACTOR_CH_%' OR ConfName LIKE 'STD_PQZ_DC_OFFSET_CH_%')";
                    myQuery = new ScriptQuery(myScript);
                    dataAgent.ExecuteNonQuery(myQuery);
                }
            }

        }

        private void CHangeGatewayPortName(DataAgent dataAgent)
        {
            // This changes every row with the old name, valid or not. If none exist, for example
            // on a second run, it updates zero rows.
            string myScript = "UPDATE Conf_Configurations SET ConfName = 'STD_MODBUS_GATEWAY_PORT' WHERE ConfName = 'STD_GATEWAY_PORT'";
            var myQuery = new ScriptQuery(myScript);
            dataAgent.ExecuteNonQuery(myQuery);
        }

        #endregion
    }
}
