using System;
using System.Text;
using System.Data.Common;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Component;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.DataBase.DBScript;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._29_1._0._0._30
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        #region IUpgradeItem Members

        string IUpgradeItem.FromVersion
        {
            get
            {
                return "1.0.0.29";
            }
        }
         
        string IUpgradeItem.ToVersion
        {
            get
            {
                return "1.0.0.30";
            }
        }

        public DatabaseScriptType DBScriptType
        {
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        /// <summary>
        /// REMARK: Any changes or new methods added should be taking into concideration the database supported types 
        /// 
        /// To guarantee smotth update or downgrade any changed in the configuration types should be only "ADDED"
        /// and not deleted as this would cause all update scripts to fail when reading this property
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            UpgradeComponentConfigurations(dataAgent);
        }

        /// <summary>
        /// Reads the unit type, then issues at most one UPDATE; any read or parse that yields no
        /// listed member leaves the database unchanged.
        /// </summary>
        private void UpgradeComponentConfigurations(DataAgent dataAgent)
        {
            ScriptQuery query = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string selectedComponentUnitType = null;

            using (DbDataReader reader = dataAgent.ExecuteReader(query))
            {
                // The last valid row wins when several match; with none, the value stays null and
                // the parse below fails.
                while (reader.Read())
                {
                    selectedComponentUnitType = reader.GetString(0);
                }
            }

            StringBuilder conf_confgurationsQuery = new StringBuilder();

            FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum componentUnitType;
            // Same parse as the earlier step: case-sensitive, numeric text accepted, and a null or
            // unknown name skips everything.
            if (Enum.TryParse(selectedComponentUnitType, out componentUnitType))
            {
                switch (componentUnitType)
                {
                    // The nine members share one UPDATE. With no default branch, any other parsed
                    // value matches no case and no statement runs.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_MODBUS:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_MODBUS_DS:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_MODBUS_AS:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_EN50160_2015_AS:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_EN50160_2015_AS_CLP:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_UNIPER:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_EN50160_2015_LI_COM_LINK:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_UNIPER_INTER_HARMONIC:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CF_UPMB:
                        // Changes only an existing valid row to the string 'False'; if the key is
                        // missing, no row is inserted.
                        query = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = 'False' WHERE ConfName ='STD_IS_USE_SUMMARY_IF_BINARY_EXISTS' AND IsValid = 1;");

                        dataAgent.ExecuteNonQuery(query);
                        break;
                }
            }
        }
    }
    #endregion
}
