using Common.Logging;
using FENROBEX.Data.Component;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._46_1._0._0._47
{
    public class UpgradeComp : IUpgradeItem
    {
        /// <summary>
        /// Represents the old version number.
        /// </summary>
        public string FromVersion
        {
            get { return "1.0.0.46"; }
        }

        /// <summary>
        /// Represents the new version number.
        /// </summary>
        public string ToVersion
        {
            get { return "1.0.0.47"; }
        }

        /// <summary>
        /// Represents the script type.
        /// </summary>
        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        /// <summary>
        /// Do Upgrade.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            ComponentUnitTypeEnum componentUnitType;
            // A null or unrecognised unit type string maps to None. None is not in the list below,
            // so Files is left untouched.
            if (!Enum.TryParse<ComponentUnitTypeEnum>(FindCompType(dataAgent), out componentUnitType))
            {
                componentUnitType = ComponentUnitTypeEnum.None;
            }
            // The energy update runs for every unit type, before the unit-type check.
            UpdateEnergyParametes(dataAgent);
                        
            if (componentUnitType == ComponentUnitTypeEnum.IC5_PQM_XM_H || 
                componentUnitType == ComponentUnitTypeEnum.IC5_PQM_XM_S || 
                componentUnitType == ComponentUnitTypeEnum.PQM_III || 
                componentUnitType == ComponentUnitTypeEnum.Siemens_PAC3200 || 
                componentUnitType == ComponentUnitTypeEnum.Siemens_PAC3100 ||
                componentUnitType == ComponentUnitTypeEnum.Siemens_SENTRON_PAC3100 ||
                componentUnitType == ComponentUnitTypeEnum.GEPQM ||
                componentUnitType == ComponentUnitTypeEnum.GEPQM_II)
            {
                ClearFilesTable(dataAgent);
            }
        }

        private void UpdateEnergyParametes(DataAgent dataAgent)
        {
            // LIKE '%ENERGY%' matches ENERGY anywhere in the parameter name. The new value is
            // written as the string literal '15'.
            ScriptQuery query = new ScriptQuery("UPDATE MeasurementParameters SET SupportFetchingMethod = '15' WHERE Parameter like '%ENERGY%'");
            dataAgent.ExecuteNonQueryWithoutTransaction(query);
        }

        private void ClearFilesTable(DataAgent dataAgent)
        {
            ScriptQuery query = new ScriptQuery("SELECT ParameterName FROM StatusMapTable");

            // hasTable becomes true only when StatusMapTable returns at least one row. An empty
            // StatusMapTable leaves Files as it is.
            bool hasTable = false;
            using (DbDataReader rdr = dataAgent.ExecuteReader(query))
            {
                while (rdr.Read())
                {
                    hasTable = true;
                }
            }
            if (hasTable)
            {
                string clearFilesTable;
                // SQLite has no TRUNCATE statement, so it deletes all rows instead. Every other
                // agent uses TRUNCATE TABLE.
                if (dataAgent is SQLiteDataAgent)
                {
                    clearFilesTable = "DELETE FROM Files;";
                }
                else
                {
                    clearFilesTable = "TRUNCATE TABLE Files;";
                }
                query = new ScriptQuery(clearFilesTable);
                dataAgent.ExecuteNonQueryWithoutTransaction(query);
            }
        }

        /// <summary>
        /// Finds the component unite type.
        /// </summary>
        /// <returns></returns>
        private string FindCompType(DataAgent dataAgent)
        {
            string config = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";

            if (dataAgent is PostgreSQLDataAgent)
            {
                config = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = true";
            }
            ScriptQuery query = new ScriptQuery(config);
            String result = null;
            using (DbDataReader rdr = dataAgent.ExecuteReader(query))
            {
                // When several valid rows match, the last one wins. With no rows the method
                // returns null, which DoUpgrade turns into None.
                while (rdr.Read())
                {
                    result = rdr.GetString(0);
                }
            }
            return result;
        }
    }
}
