using FENROBEX.Data.Component.Enum;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._27_1._0._0._28
{
    /// <summary>
    /// Implements the version pair explicitly and DBScriptType and DoUpgrade publicly; it holds no
    /// fields, so each run works only from the data agent passed in.
    /// </summary>
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        #region Implementation of IUpgradeItem

        #region Overrides of IUpgradeItem

        /// <summary>
        /// These are explicit interface implementations, so the version strings can be read only
        /// through an IUpgradeItem reference, not through the class type.
        /// </summary>
        string IUpgradeItem.FromVersion { get { return "1.0.0.27"; } }

        string IUpgradeItem.ToVersion { get { return "1.0.0.28"; } }

        #endregion

        #region Overrides of IUpgradeItem

        public DatabaseScriptType DBScriptType { get { return DatabaseScriptType.Component; } }

        /// <summary>
        /// Sole entry point; the read of the unit type and the write of the script both happen
        /// inside this one call.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            UpgradeEnergyParameters(dataAgent); 
        }

        /// <summary>
        /// Makes exactly two calls on the data agent: one reader for the unit type and one
        /// non-query for the built script. The rows inserted depend on the unit type, while the
        /// renames at the end apply to every database.
        /// </summary>
        private void UpgradeEnergyParameters( DataAgent dataAgent)
        {
            // Reads only valid rows of STD_COMPONENT_UNIT_TYPE. The query has no ORDER BY, so if
            // several valid rows exist, the database decides which one comes last.
            var dataReadQuery = new ScriptQuery($"SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            // Stays null when no valid row exists, which makes the parse below fail.
            var componentUnitType = (string)null;
            // The reader is disposed when this block ends, before any write is issued on the same
            // data agent.
            using (var reader = dataAgent.ExecuteReader(dataReadQuery))
            {
                // Each row overwrites the previous value, so the last row read wins; with zero
                // rows the null above is kept.
                while (reader.Read())
                {
                    componentUnitType = reader.GetString(0);
                }
            }
            // Each statement is appended on its own line and ends in a semicolon, so the final
            // string is one multi-statement batch.
            var scriptBuilder = new StringBuilder();
            ComponentUnitTypeEnum unitType;
            // This overload of Enum.TryParse is case-sensitive and also accepts a numeric string.
            // On failure unitType is set to the enum's zero value and every insert in this block
            // is skipped.
            if (Enum.TryParse(componentUnitType, out unitType))
            {
                // Hiteshi and PQZen get SupportPhasorAmpAng. This set shares no type with the
                // switch below, so at most one STD_GATEWAY_SUPPORT_PHASORAMPANG_TYPE row is
                // inserted, and types in neither set get none.
                if (unitType == ComponentUnitTypeEnum.Hiteshi || unitType == ComponentUnitTypeEnum.PQZen)
                {
                    scriptBuilder.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_SUPPORT_PHASORAMPANG_TYPE', 'STRING', 'SupportPhasorAmpAng', 0, 1);");
                }
                // Ecatode, FlukeNetwork, AIV and ClampOnMeterPQ get SupportOnlyHRMSANG instead.
                // The switch has no default, so any other type adds nothing here.
                switch (unitType)
                {
                    case ComponentUnitTypeEnum.Ecatode:
                    case ComponentUnitTypeEnum.FlukeNetwork:
                    case ComponentUnitTypeEnum.AIV:
                    case ComponentUnitTypeEnum.ClampOnMeterPQ:
                        {
                            scriptBuilder.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_GATEWAY_SUPPORT_PHASORAMPANG_TYPE', 'STRING', 'SupportOnlyHRMSANG', 0, 1);");
                            break;
                        }
                }
                // These seven types get all nine IMPANG, IMPAMP and IMPAMPANG rows, one of each
                // for UP1, UP2 and UP3. ClampOnMeterPQ is not listed, so it gets the gateway
                // setting above but none of these rows.
                if (unitType == ComponentUnitTypeEnum.Hiteshi ||
                    unitType == ComponentUnitTypeEnum.PQZen ||
                    unitType == ComponentUnitTypeEnum.Ecatode || 
                    unitType == ComponentUnitTypeEnum.FlukeNetwork || 
                    unitType == ComponentUnitTypeEnum.PQZip ||
                    unitType == ComponentUnitTypeEnum.NPA ||
                    unitType == ComponentUnitTypeEnum.PowerCommander)
                {
                    // Each row uses Quantity 10, SupportChannelType 2 and FENROBEXType 9. The angle
                    // and amplitude rows set SupportFetchingMethod 1 with FetchDataMethodFlag 0.
                    // The combined AMPANG rows reverse this, with SupportFetchingMethod 0 and
                    // FetchDataMethodFlag 6.
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPANG_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPANG_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMP_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMP_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMP_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMPANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 0,6,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMPANG_BCYC_UP2_FEEDER_#', 10, 'IS1MIN', 0, 0,6,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMPANG_BCYC_UP3_FEEDER_#', 10, 'IS1MIN', 0, 0,6,0,0,0,2,9,'');");
                }
                else if (unitType == ComponentUnitTypeEnum.AIV)
                {
                    // AIV gets only the UP1 row of each kind, with the same column values as the
                    // UP1 rows above. Because this is an else-if, no type receives both sets.
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMP_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 1,0,0,0,0,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_IMPAMPANG_BCYC_UP1_FEEDER_#', 10, 'IS1MIN', 0, 0,6,0,0,0,2,9,'');");
                }
                // Twelve types, the seven above plus AIV, HMG, Ellipse, Virtual and ION9000, get
                // nineteen rows. All share Quantity 8, SupportFetchingMethod 1,
                // FetchDataMethodFlag 0, Resolution_2 and Resolution_3 of 1, SupportChannelType 2
                // and FENROBEXType 9. This check is separate from the chain above, so AIV, for
                // example, gets three rows there and nineteen here, twenty-two in all.
                if (unitType == ComponentUnitTypeEnum.Hiteshi ||
                    unitType == ComponentUnitTypeEnum.PQZen ||
                    unitType == ComponentUnitTypeEnum.Ecatode ||
                    unitType == ComponentUnitTypeEnum.FlukeNetwork ||
                    unitType == ComponentUnitTypeEnum.PQZip ||
                    unitType == ComponentUnitTypeEnum.NPA ||
                    unitType == ComponentUnitTypeEnum.PowerCommander ||
                    unitType == ComponentUnitTypeEnum.AIV ||
                    unitType == ComponentUnitTypeEnum.HMG ||
                    unitType == ComponentUnitTypeEnum.Ellipse ||
                    unitType == ComponentUnitTypeEnum.Virtual ||
                    unitType == ComponentUnitTypeEnum.ION9000)
                {
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_RMS_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_RMSFUND_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_RMSNONFUND_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THD_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDEVEN_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDODD_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_KF_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_UNBAL_BCYC_UV123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_UNBAL_BCYC_UI123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ZUNBAL_BCYC_UV123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ZUNBAL_BCYC_UI123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ZSEQ_BCYC_UV123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ZSEQ_BCYC_UI123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_NSEQ_BCYC_UV123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_NSEQ_BCYC_UI123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_PSEQ_BCYC_UV123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_PSEQ_BCYC_UI123_FEEDER_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    // The '#' and range parts of these names are stored as literal text; this
                    // script does not expand them.
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HRMSINCYC_0:511_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                    scriptBuilder.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HRMSPERINCYC_2:511_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,1,1,2,9,'');");
                }
            }
            // This switch sits outside the TryParse block, so it still runs when parsing failed,
            // using the enum's zero value. Every path, default included, appends exactly one
            // STD_IS_USE_SUMMARY_IF_BINARY_EXISTS row, so each database receives this key.
            switch (unitType)
            {
                // These ten types set the flag to false, the same value the default branch writes.
                case ComponentUnitTypeEnum.Hiteshi:
                case ComponentUnitTypeEnum.PQZen:
                case ComponentUnitTypeEnum.PQZip:
                case ComponentUnitTypeEnum.FlukeNetwork:
                case ComponentUnitTypeEnum.Ecatode:
                case ComponentUnitTypeEnum.ClampOnMeterPower:
                case ComponentUnitTypeEnum.ClampOnMeterPQ:
                case ComponentUnitTypeEnum.HMG:
                case ComponentUnitTypeEnum.AIV:
                case ComponentUnitTypeEnum.Ellipse:
                    {
                        scriptBuilder.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_USE_SUMMARY_IF_BINARY_EXISTS', 'BOOL', 'false', 0, 1);");
                        break;
                    }
                // These twelve types set it to true; only a type listed here gets true.
                case ComponentUnitTypeEnum.PowerCommander:
                case ComponentUnitTypeEnum.NPA:
                case ComponentUnitTypeEnum.FlukeBMRA:
                case ComponentUnitTypeEnum.FlukeRecorder:
                case ComponentUnitTypeEnum.Virtual:
                case ComponentUnitTypeEnum.PQManager:
                case ComponentUnitTypeEnum.ION9000:
                case ComponentUnitTypeEnum.Sentinel:
                case ComponentUnitTypeEnum.ProMettro:
                case ComponentUnitTypeEnum.DBPower:
                case ComponentUnitTypeEnum.DBIntellicheck:
                case ComponentUnitTypeEnum.Bluegiga:
                    {
                        scriptBuilder.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_USE_SUMMARY_IF_BINARY_EXISTS', 'BOOL', 'true', 0, 1);");
                        break;
                    }
                // Any type not listed above gets false, the same as the first group.
                default:
                    {
                        scriptBuilder.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_USE_SUMMARY_IF_BINARY_EXISTS', 'BOOL', 'false', 0, 1);");
                        break;
                    }
            }
            // From here on, every statement runs for all unit types. Each renames a stored mapping
            // by inserting UP123 before FEEDER_1; an UPDATE that matches no row changes nothing,
            // so databases without the old names are unaffected.
            scriptBuilder.AppendLine("UPDATE Historicaly_DataMapping SET ParameterName = 'STD_ENERGYAPP_ISN_BCYC_QSAMPLE_UP123_FEEDER_1' WHERE ParameterName = 'STD_ENERGYAPP_ISN_BCYC_QSAMPLE_FEEDER_1';");
            scriptBuilder.AppendLine("UPDATE Historicaly_DataMapping SET ParameterName = 'STD_ENERGYINACT_ISN_BCYC_QSAMPLE_UP123_FEEDER_1' WHERE ParameterName = 'STD_ENERGYINACT_ISN_BCYC_QSAMPLE_FEEDER_1';");
            scriptBuilder.AppendLine("UPDATE Historicaly_DataMapping SET ParameterName = 'STD_ENERGYINREA_ISN_BCYC_QSAMPLE_UP123_FEEDER_1' WHERE ParameterName = 'STD_ENERGYINREA_ISN_BCYC_QSAMPLE_FEEDER_1';");
            scriptBuilder.AppendLine("UPDATE Historicaly_DataMapping SET ParameterName = 'STD_ENERGYOUTACT_ISN_BCYC_QSAMPLE_UP123_FEEDER_1' WHERE ParameterName = 'STD_ENERGYOUTACT_ISN_BCYC_QSAMPLE_FEEDER_1';");
            scriptBuilder.AppendLine("UPDATE Historicaly_DataMapping SET ParameterName = 'STD_ENERGYOUTREA_ISN_BCYC_QSAMPLE_UP123_FEEDER_1' WHERE ParameterName = 'STD_ENERGYOUTREA_ISN_BCYC_QSAMPLE_FEEDER_1';");
            
            // Same rename for the BAUTO measurement parameters; only the exact old names match, so
            // rows already in the UP123 form are left alone.
            scriptBuilder.AppendLine("UPDATE MeasurementParameters SET Parameter = 'STD_ENERGYAPP_BAUTO_UP123_FEEDER_#' WHERE Parameter = 'STD_ENERGYAPP_BAUTO_FEEDER_#';");
            scriptBuilder.AppendLine("UPDATE MeasurementParameters SET Parameter = 'STD_ENERGYINACT_BAUTO_UP123_FEEDER_#' WHERE Parameter = 'STD_ENERGYINACT_BAUTO_FEEDER_#';");
            scriptBuilder.AppendLine("UPDATE MeasurementParameters SET Parameter = 'STD_ENERGYINREA_BAUTO_UP123_FEEDER_#' WHERE Parameter = 'STD_ENERGYINREA_BAUTO_FEEDER_#';");
            scriptBuilder.AppendLine("UPDATE MeasurementParameters SET Parameter = 'STD_ENERGYOUTACT_BAUTO_UP123_FEEDER_#' WHERE Parameter = 'STD_ENERGYOUTACT_BAUTO_FEEDER_#';");
            scriptBuilder.AppendLine("UPDATE MeasurementParameters SET Parameter = 'STD_ENERGYOUTREA_BAUTO_UP123_FEEDER_#' WHERE Parameter = 'STD_ENERGYOUTREA_BAUTO_FEEDER_#';");
            // Renames the configuration key only; the row's value, type and validity are kept.
            scriptBuilder.AppendLine("UPDATE Conf_Configurations SET ConfName = 'STD_TIME_BETWEEN_FETCH_INSTANT_DATA_IN_SECONDS' WHERE ConfName = 'STD_TIME_BETWEEN_FETCH_INSTANT_DATA_USING_SUMMARY_BUILDER_IN_SECONDS';");
            // Renames this one parameter to its 0:1023 form; only the Parameter column changes.
            scriptBuilder.AppendLine("UPDATE MeasurementParameters SET Parameter = 'MULTI_STD_IHRMSB_0:1023_B200MS_CH_#' WHERE Parameter = 'MULTI_STD_IHRMSB_0:511_B200MS_CH_#';");
            // Changes only the declared type of STD_FILE_EXTENSION; its stored value is not
            // touched.
            scriptBuilder.AppendLine("UPDATE Conf_Configurations SET ConfType = 'VSTRING' WHERE ConfName = 'STD_FILE_EXTENSION';");

            // The whole batch goes to the database in a single ExecuteNonQuery. Nothing here
            // checks for existing rows before inserting, so a second run would try the same
            // INSERTs again.
            var writeCommand = new ScriptQuery(scriptBuilder.ToString());
            dataAgent.ExecuteNonQuery(writeCommand);
        }

        #endregion

        #endregion
    }
}
