using System;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._25_1._0._0._26
{
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        #region Implemention of IUpgradeItem

        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.25"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.26"; }
        }

        public DatabaseScriptType DBScriptType => DatabaseScriptType.Component;

        public void DoUpgrade(DataAgent dataAgent)
        {
            // This is the only step this upgrade runs.
            InsertConfigurationsr(dataAgent);
        }

        private void InsertConfigurationsr(DataAgent dataAgent)
        {
            var myScript = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            var myQuery = new ScriptQuery(myScript);

            string strUnitType = null;

            // If several valid rows match, the last row read supplies the unit type.
            using (var reader = dataAgent.ExecuteReader(myQuery))
            {
                while (reader.Read())
                {
                    strUnitType = reader.GetString(0);
                }
            }

            var sb = new StringBuilder();
            // If no unit-type row exists or its text names no ComponentUnitTypeEnum member,
            // TryParse fails and no settings are inserted at all.
            if (Enum.TryParse(strUnitType, out ComponentUnitTypeEnum unitType))
            {
                switch (unitType)
                {
                    // These four unit types use HTTP for configuration updates. They report phasor
                    // amplitude/angle support and average-angle support, and they use non-degree
                    // angle units.
                    case ComponentUnitTypeEnum.PQZIP_Meter:
                    case ComponentUnitTypeEnum.G5:
                    case ComponentUnitTypeEnum.FocusIII:
                    case ComponentUnitTypeEnum.PQZIP_Nano:
                        {
                            // Each statement lists its values as name, value, type, TimeStamp 0,
                            // IsValid 1, which does not match the column list as written. The
                            // Replace before execution reorders the columns so they fit.
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'FTP' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_IP',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PORT',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PATH', ''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_USER_NAME', 'upgrade' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PASSWORD', 'upgrade' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'Http' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_IP', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PORT', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PATH',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_IS_SUPPORT_PHASORAMPANG', 'True' , 'BOOL', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_AVG_ANGLE_SUPPORTED', 'True' , 'BOOL', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_DEVICE_ANGLE_UNITS_DEGREES', 'False' , 'BOOL', 0, 1);");
                            // Every line contains the exact column text, so the Replace applies to
                            // all of them. For example, ('STD_IS_AVG_ANGLE_SUPPORTED', 'True',
                            // 'BOOL', ...) ends up storing 'True' in ConfValue and 'BOOL' in
                            // ConfType. All the statements go to the agent as one script in a
                            // single call.
                            myQuery = new ScriptQuery(sb.ToString().Replace("(ConfName, ConfType, ConfValue,", "(ConfName, ConfValue, ConfType,"));
                            dataAgent.ExecuteNonQuery(myQuery);
                            break;
                        }
                    // These two meter types use FTP for both connections and share a preset upload
                    // path and login. Average-angle support is true for both, while the other two
                    // flags depend on which of the two it is.
                    case ComponentUnitTypeEnum.MeterPro:
                    case ComponentUnitTypeEnum.MeterPlus:
                        {
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'FTP' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_IP',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PORT',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PATH', '/CF_UPMB/upload'  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_USER_NAME', 'Admin' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PASSWORD', 'AdminAdmin' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'FTP' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_IP', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PORT', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PATH','/CF_UPMB/upload'  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME', 'Admin' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD', 'AdminAdmin' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_AVG_ANGLE_SUPPORTED', 'True' , 'BOOL', 0, 1);");
                            // For MeterPro, phasor amplitude/angle support and degree units are
                            // both true. For MeterPlus, both are false, so it ends with AVG True,
                            // PHASORAMPANG False and DEGREES False.
                            if (unitType == ComponentUnitTypeEnum.MeterPro)
                            {
                                sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_IS_SUPPORT_PHASORAMPANG', 'True' , 'BOOL', 0, 1);");
                                sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_DEVICE_ANGLE_UNITS_DEGREES', 'True' , 'BOOL', 0, 1);");
                            }
                            else
                            {
                                sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_IS_SUPPORT_PHASORAMPANG', 'False' , 'BOOL', 0, 1);");
                                sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_DEVICE_ANGLE_UNITS_DEGREES', 'False' , 'BOOL', 0, 1);");
                            }
                            myQuery = new ScriptQuery(sb.ToString().Replace("(ConfName, ConfType, ConfValue,", "(ConfName, ConfValue, ConfType,"));
                            dataAgent.ExecuteNonQuery(myQuery);
                            break;
                        }
                    // Any other parsed unit type lands here, including FocusII. This branch uses
                    // FTP for both connections with empty address, port, path and login values,
                    // and sets both phasor support and degree units to false.
                    default:
                        {
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_CONNECTION_TYPE', 'FTP' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_IP',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PORT',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PATH', ''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_USER_NAME', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_UPGRADE_PASSWORD', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE', 'FTP' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_IP', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PORT', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PATH',''  , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD', '' , 'STRING', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_IS_SUPPORT_PHASORAMPANG', 'False' , 'BOOL', 0, 1);");
                            sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_DEVICE_ANGLE_UNITS_DEGREES', 'False' , 'BOOL', 0, 1);");
                            // Only FocusII stores false for average-angle support. Every other
                            // unit type that reaches this branch stores true.
                            if (unitType == ComponentUnitTypeEnum.FocusII)
                            {
                                sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_AVG_ANGLE_SUPPORTED', 'False' , 'BOOL', 0, 1);");
                            }
                            else
                            {
                                sb.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_AVG_ANGLE_SUPPORTED', 'True' , 'BOOL', 0, 1);");
                            }
                            // The same column reordering as in the other branches is applied to
                            // this batch before it runs.
                            myQuery = new ScriptQuery(sb.ToString().Replace("(ConfName, ConfType, ConfValue,", "(ConfName, ConfValue, ConfType,"));
                            dataAgent.ExecuteNonQuery(myQuery);
                            break;
                        }
                }
            }
        }

        // ReSharper disable once UnusedMember.Local
        private void UpdateRealTimeParameters(DataAgent dataAgent)
        {
            var myScript = "SELECT ConfValue, TimeStamp FROM Conf_Configurations " +
                            "WHERE ConfName ='STD_COMPONENT_LIST_OF_REALTIME_PARAMETERS' " +
                             "AND IsValid = 1";
            var myQuery = new ScriptQuery(myScript);


            var strList = string.Empty;
            var timeStamp = long.MinValue;

            using (var reader = dataAgent.ExecuteReader(myQuery))
            {
                var value = string.Empty;
                var valueTimeStamp = long.MinValue;
                while (reader.Read())
                {
                    value = reader.GetString(0);
                    valueTimeStamp = reader.GetInt64(1);
                }
                if (timeStamp < valueTimeStamp)
                {
                    strList = value;
                    timeStamp = valueTimeStamp;
                }
            }
            if (!string.IsNullOrEmpty(strList))
            {
                var listRealtimeParameters = strList.Split('#');
                foreach (var item in listRealtimeParameters)
                {
                    var mList = MeasurementParameterFactory.GenerateListOfMeasurementParameters(item);
                    var mParam = mList.First();
                    var syncInt = GetEqualSyncAndCalcBase.GetSync(mParam.CalcultionBase);
                    mParam.SyncInterval = syncInt;
                    mParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.PQ_RegHistogram;
                    strList = strList + mParam.ToString() + "#";
                }
            }

            if (!string.IsNullOrEmpty(strList))
            {
                strList = strList.Remove(strList.Length - 1);
                var myScript2 = "UPDATE Conf_Configurations SET ConfValue = '" + strList.Replace("'", "''")
                    + "' WHERE ConfName = 'STD_COMPONENT_LIST_OF_REALTIME_PARAMETERS' AND  IsValid = 1";
                myQuery = new ScriptQuery(myScript2);
                dataAgent.ExecuteNonQuery(myQuery);
            }
        }

        #endregion
    }
}
