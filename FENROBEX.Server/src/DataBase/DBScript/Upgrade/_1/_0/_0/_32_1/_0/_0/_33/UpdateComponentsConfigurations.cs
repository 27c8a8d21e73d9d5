using System;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Security;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._32_1._0._0._33
{
    /// <summary>
    /// Implements IUpgradeItem with fixed version strings and the Component script type. It keeps
    /// no fields, so every value it needs is read from the database inside DoUpgrade.
    /// </summary>
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        #region IUpgradeItem Implementation

        string IUpgradeItem.FromVersion { get { return "1.0.0.32"; } }

        string IUpgradeItem.ToVersion { get { return "1.0.0.33"; } }

        public DatabaseScriptType DBScriptType { get { return DatabaseScriptType.Component; } }

        public void DoUpgrade(DataAgent dataAgent)
        {

            // A null result means either no valid STD_COMPONENT_UNIT_TYPE row exists or its text
            // did not parse. In that case none of the three steps runs and the database is left
            // untouched.
            ComponentUnitTypeEnum? compType = FindCompType(dataAgent);
            if (compType != null)
            {
                // This step runs before AddComponentParameters, so its UPDATEs reach only rows
                // that already exist. Rows inserted by the next step keep the literal values
                // written in their INSERT statements.
                UpgradeComponentParameters(dataAgent, (ComponentUnitTypeEnum)compType);
                AddComponentParameters(dataAgent, (ComponentUnitTypeEnum)compType);
                UpgradeComponentConfigurations(dataAgent, (ComponentUnitTypeEnum)compType);
            }
        }

        /// <summary>
        /// Reads every matching row and keeps the value of the last one read, so the returned type
        /// follows the last valid row when there are duplicates. With no row, returnStr stays null,
        /// Enum.TryParse fails and the method returns null.
        /// </summary>
        private ComponentUnitTypeEnum? FindCompType(DataAgent dataAgent)
        {
            var selectQuery = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string returnStr = null;
            using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
            {
                while (reader.Read())
                {
                    returnStr = reader.GetString(0);
                }
            }

            // Enum.TryParse without an ignoreCase argument is case-sensitive, so "Swan_2210"
            // parses but "swan_2210" does not. A numeric string also parses into the enum type.
            if (Enum.TryParse(returnStr, out ComponentUnitTypeEnum rType))
                return rType;

            return null;
        }

        /// <summary>
        /// Queues the per-unit-type edits to MeasurementParameters. Swell_1506 and Swan_2210 get a
        /// new SupportInstant value on sixteen BCYC rows, followed by fetching updates on eight
        /// 3-second and 10-minute rows. Swan_2100 gets only those eight fetching updates. Swan_2220
        /// gets four of them plus two guarded inserts. Any other type produces no SQL.
        /// </summary>
        private void UpgradeComponentParameters(DataAgent dataAgent, ComponentUnitTypeEnum componentUnitTypeEnum)
        {
            StringBuilder sb = new StringBuilder();
            // The bool results of these TryParse calls are ignored. If a name were not a member of
            // its enum, the out variable would hold that enum's zero value, and that zero would be
            // written into the SQL.
            Enum.TryParse("CALC_AND_AUTO_FETCH", out SupportFetchingMethodEnum sFetchType);
            Enum.TryParse("AUTO_FETCH", out FetchingMethodEnum fetchType);

            // Casting to byte before ToString puts the numeric value into the SQL rather than the
            // member name. For example, a member whose value is 3 becomes the literal 3 in "SET
            // SupportFetchingMethod = 3".
            string caa_af = ((byte)sFetchType).ToString();
            string auo_f = ((byte)fetchType).ToString();
            
            // Both unit types take the same sixteen SupportInstant updates: four quantity prefixes
            // (ACTPWRH, REAPWRH, APPPWRH, PFH), each with UP1, UP2, UP3 and UP123.
            if (componentUnitTypeEnum == ComponentUnitTypeEnum.Swell_1506 || componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2210)
            {
                Enum.TryParse("SupportAllQuntities", out SupportInstantParameterEnum supportInstant);
                string instantVal = ((byte)supportInstant).ToString();

                // AppendLine places its line break after "= ", which is in the middle of the
                // statement. SQL treats that break as whitespace, and the trailing ";" is what
                // separates this statement from the one appended next.
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_ACTPWRH_BCYC_UP1_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_ACTPWRH_BCYC_UP2_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_ACTPWRH_BCYC_UP3_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_ACTPWRH_BCYC_UP123_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_REAPWRH_BCYC_UP1_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_REAPWRH_BCYC_UP2_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_REAPWRH_BCYC_UP3_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_REAPWRH_BCYC_UP123_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_APPPWRH_BCYC_UP1_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_APPPWRH_BCYC_UP2_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_APPPWRH_BCYC_UP3_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_APPPWRH_BCYC_UP123_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_PFH_BCYC_UP1_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_PFH_BCYC_UP2_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_PFH_BCYC_UP3_FEEDER_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = ").Append(instantVal).Append(" WHERE Parameter = 'STD_PFH_BCYC_UP123_FEEDER_#';");

                // Each update sets two columns in one statement: SupportFetchingMethod takes the
                // CALC_AND_AUTO_FETCH number and FetchDataMethodFlag takes the AUTO_FETCH number.
                // Only rows whose Parameter matches exactly are changed; a missing row is not
                // created here.
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_THD_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'MULTI_STD_HRMSPER_2:50_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TDD_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TDD_B10MIN_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'MULTI_STD_HDD_1:50_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'MULTI_STD_HDD_1:50_B10MIN_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TIF_B10MIN_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TIF_B3SEC_CH_#';");
            }
            else if (componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2100)
            {
                // Swan_2100 receives the same eight fetching updates but no SupportInstant
                // changes.
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_THD_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'MULTI_STD_HRMSPER_2:50_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TDD_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TDD_B10MIN_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'MULTI_STD_HDD_1:50_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'MULTI_STD_HDD_1:50_B10MIN_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TIF_B10MIN_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TIF_B3SEC_CH_#';");
            }
            else if (componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2220) {
                // For Swan_2220 the TDD and HDD rows are left out. Instead, the THD and HRMSPER
                // 3-second rows are also ensured to exist.
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_THD_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'MULTI_STD_HRMSPER_2:50_B3SEC_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TIF_B10MIN_CH_#';");
                sb.AppendLine("UPDATE MeasurementParameters SET SupportFetchingMethod = ").Append(caa_af).Append(", FetchDataMethodFlag = ").Append(auo_f).Append(" WHERE Parameter = 'STD_TIF_B3SEC_CH_#';");

                // The insert syntax is chosen by agent type. SqlDataAgent gets the SQL Server IF
                // NOT EXISTS guard; any other agent gets INSERT OR IGNORE, which is SQLite syntax.
                if (dataAgent is SqlDataAgent)
                {
                    // The IF applies only to the single INSERT that follows it. The existence
                    // check matches on both Parameter and Interval, so a row with the same
                    // Parameter but a different Interval does not block the insert.
                    sb.AppendLine("IF NOT EXISTS (SELECT Parameter FROM MeasurementParameters WHERE Parameter = 'MULTI_STD_HRMSPER_2:50_B3SEC_CH_#' AND Interval = 'IS3SEC') ");
                    // Values are listed in column order, for example SupportFetchingMethod 15,
                    // FetchDataMethodFlag 5, SupportChannelType 2 and FENROBEXType 9. They are
                    // literals rather than caa_af and auo_f. Because the UPDATEs come earlier in
                    // the same batch, those UPDATEs do not reach a row created here.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('MULTI_STD_HRMSPER_2:50_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,2,9,'');");

                    sb.AppendLine("IF NOT EXISTS (SELECT Parameter FROM MeasurementParameters WHERE Parameter = 'STD_THD_B3SEC_CH_#' AND Interval = 'IS3SEC') ");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('STD_THD_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,2,9,'');");
                }
                else
                {
                    // INSERT OR IGNORE skips the row only when it would violate a constraint on
                    // the table. A duplicate Parameter and Interval pair is therefore avoided only
                    // if such a constraint exists.
                    sb.AppendLine("INSERT OR IGNORE INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('MULTI_STD_HRMSPER_2:50_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,2,9,'');");

                    sb.AppendLine("INSERT OR IGNORE INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('STD_THD_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,2,9,'');");
                }
            }

            // The builder is empty for every unit type not matched above, and in that case no
            // query is sent.
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                ScriptQuery query = new ScriptQuery(sb.ToString());
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Runs only for a SqlDataAgent; any other agent gets no rows from this step. For the
        /// twelve listed unit types, it inserts four 3-second rows, each guarded by IF NOT EXISTS
        /// on Parameter and Interval, so running it again adds no duplicates. Swan_2220 is not in
        /// the list.
        /// </summary>
        private void AddComponentParameters(DataAgent dataAgent, ComponentUnitTypeEnum componentUnitTypeEnum)
        {
            if (dataAgent is SqlDataAgent)
            {
                if (componentUnitTypeEnum == ComponentUnitTypeEnum.Humming_4580 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Svelta_4540 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Gyro_4561 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_1000 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Kite_4501 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Swell_1506 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2210 ||
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Desire_4021 ||
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Revolution_4535 ||
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2100 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2200 || 
                    componentUnitTypeEnum == ComponentUnitTypeEnum.Revolution_4530)
                {
                    StringBuilder sb = new StringBuilder();
                    // Here AppendLine ends the IF line, and the INSERT starts with a space on the
                    // next line. SupportChannelType is 1 for the HDD and TDD rows and 2 for the
                    // HRMSPER and THD rows; the other values are the same in all four rows.
                    sb.AppendLine("IF NOT EXISTS (SELECT * FROM MeasurementParameters WHERE Parameter = 'MULTI_STD_HDD_1:50_B3SEC_CH_#' AND Interval = 'IS3SEC')")
                        .Append(" INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('MULTI_STD_HDD_1:50_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,1,9,'');");

                    sb.AppendLine("IF NOT EXISTS (SELECT * FROM MeasurementParameters WHERE Parameter = 'MULTI_STD_HRMSPER_2:50_B3SEC_CH_#' AND Interval = 'IS3SEC')")
                        .Append(" INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('MULTI_STD_HRMSPER_2:50_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,2,9,'');");

                    sb.AppendLine("IF NOT EXISTS (SELECT * FROM MeasurementParameters WHERE Parameter = 'STD_TDD_B3SEC_CH_#' AND Interval = 'IS3SEC')")
                        .Append(" INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('STD_TDD_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,1,9,'');");

                    sb.AppendLine("IF NOT EXISTS (SELECT * FROM MeasurementParameters WHERE Parameter = 'STD_THD_B3SEC_CH_#' AND Interval = 'IS3SEC')")
                        .Append(" INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, ")
                        .Append("FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ")
                        .Append("('STD_THD_B3SEC_CH_#', 0, 'IS3SEC',0, 15, 5,0,0,1,1,2,9,'');");

                    // No emptiness check is needed here, because inside this branch the builder
                    // always holds all four statements.
                    var sccript = new ScriptQuery(sb.ToString());
                    dataAgent.ExecuteNonQuery(sccript);
                }
            }
        }

        /// <summary>
        /// Only Swan_2210 and Swan_2200 are changed. Each gets an empty user name and an empty
        /// password, and an upgrade path literal that differs between the two types. Only rows with
        /// IsValid = 1 are updated, and a missing row is not created.
        /// </summary>
        private void UpgradeComponentConfigurations(DataAgent dataAgent, ComponentUnitTypeEnum componentUnitTypeEnum)
        {
            StringBuilder sb = new StringBuilder();

            if (componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2210) {
                sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '' WHERE ConfName = 'STD_COMPONENT_UPGRADE_USER_NAME'AND IsValid = 1;");
                sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '' WHERE ConfName = 'STD_COMPONENT_UPGRADE_PASSWORD'AND IsValid = 1;");
                sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '/mnt/PQZ/' WHERE ConfName = 'STD_COMPONENT_UPGRADE_PATH' AND IsValid = 1;");
            }
            else if (componentUnitTypeEnum == ComponentUnitTypeEnum.Swan_2200) {
                sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '' WHERE ConfName = 'STD_COMPONENT_UPGRADE_USER_NAME'AND IsValid = 1;");
                sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '' WHERE ConfName = 'STD_COMPONENT_UPGRADE_PASSWORD'AND IsValid = 1;");
                sb.AppendLine("UPDATE Conf_Configurations SET ConfValue = '/upgrade/' WHERE ConfName = 'STD_COMPONENT_UPGRADE_PATH' AND IsValid = 1;");
            }

            // Every other unit type leaves the builder empty, so no query is executed.
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                ScriptQuery query = new ScriptQuery(sb.ToString());
                dataAgent.ExecuteNonQuery(query);
            }
        }

        #endregion
    }
}
