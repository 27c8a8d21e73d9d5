using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._44_1._0._0._45
{
    /// <summary>
    /// FromVersion and ToVersion are implemented explicitly, so they can only be reached through an
    /// IUpgradeItem reference, while DBScriptType is public on the class itself.
    /// </summary>
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.44"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.45"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Component; }
        }

        /// <summary>
        /// Both steps use the compType string read up front. The FastModbus updates touch other
        /// Conf_Configurations names, not STD_COMPONENT_UNIT_TYPE, so the value stays accurate for
        /// the PF-true step that follows.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            string compType = FindCompType(dataAgent);
            // The == operator compares ordinally and case-sensitively. A null from a database
            // without a valid unit-type row fails the test and skips the FastModbus updates.
            if(compType=="FastModbus")
            {
                UpdateFastModbusConf(dataAgent);
            }
            FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum comp;
            // Enum.TryParse here is case-sensitive and returns false for null or for a name the
            // enum does not define. A purely numeric string would parse to that number even if no
            // member has it.
            if(!Enum.TryParse(compType,out comp))
            {
                // UNKNOWN makes InsertPFTrue do nothing. The check returns false without a query,
                // and the insert switch appends no statements.
                comp= FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNKNOWN;
            }
            // This runs whether or not the FastModbus branch was taken.
            InsertPFTrue(dataAgent, comp);

        }

        /// <summary>
        /// Both updates touch only valid rows, so invalid copies of the same setting
        /// keep their old values. Running the step twice writes the same values again with no
        /// further effect.
        /// </summary>
        private void UpdateFastModbusConf(DataAgent dataAgent)
        {
            // The literal is spliced into both UPDATE statements below so that IsValid is compared
            // as a boolean on PostgreSQL and as the integer 1 elsewhere.
            string isValid = dataAgent is PostgreSQLDataAgent ? "true" : "1";
            ScriptQuery scriptQuery = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = 'FastModbusGateway' WHERE ConfName = 'GATEWAY_CODE' AND IsValid = " + isValid + "; ");
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);

            // This second statement is sent in its own call. If the first call throws, this one is
            // never reached.
            scriptQuery = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = '0.04' WHERE ConfName = 'STD_TIME_BETWEEN_FETCH_INSTANT_DATA_IN_SECONDS' AND IsValid = " + isValid + "; ");
            dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
        }

        /// <summary>
        /// Returns the ConfValue of the valid STD_COMPONENT_UNIT_TYPE row, or null when there is
        /// none. The loop overwrites on each row, so with several valid rows the last one the
        /// reader returns wins, and no ORDER BY fixes which one that is.
        /// </summary>
        private string FindCompType(DataAgent dataAgent)
        {
            string val = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1";
            if (dataAgent is PostgreSQLDataAgent)
            {
                val = "SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = true";
            }
            ScriptQuery scriptQuery = new ScriptQuery(val);
            string compTypeStr = null;

            // The using block closes the reader before the value is returned, before DoUpgrade
            // issues more statements through the same agent.
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
                while (dataReader.Read())
                {
                    compTypeStr = dataReader.GetString(0);
                }
            }
            return compTypeStr;
        }

        /// <summary>
        /// Reports whether any MeasurementParameters row has a Parameter starting with STD_PFTRUE.
        /// It queries only for the ten unit types that InsertPFTrue has statements for, and returns
        /// false for any other type without touching the database. The query ignores which type
        /// wrote the rows, so a single matching row blocks the whole insert.
        /// </summary>
        private bool CheckIfPFTrueExists(DataAgent dataAgent, FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum componentUnitTypeEnum)
        {
            bool contains = false;
            switch (componentUnitTypeEnum)
            {
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PowerLogicEM5XXX:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.BMRLOAD:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.BMR:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SatecGx:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CROP_EMU5:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CISCO_IES:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_BMR:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_LT1000:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_LT3000:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_BMR_NEW:
                    // No filter by type or validity is applied. Any parameter name with this
                    // prefix counts.
                    ScriptQuery scriptQuery = new ScriptQuery("SELECT Parameter FROM MeasurementParameters WHERE Parameter LIKE 'STD_PFTRUE%'");

                    using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
                    {
                        // One Read call is enough, because reaching any row proves that at least
                        // one match exists.
                        if (dataReader.Read())
                        {
                            contains = true;
                        }
                    }

                    break;
                // Types without PF-true statements, UNKNOWN included, land here and report false.
                // InsertPFTrue then builds no SQL for them either.
                default:
                    break;
            }
            return contains;
        }

        /// <summary>
        /// Builds a batch of INSERT statements for MeasurementParameters, chosen by unit type, and
        /// sends the batch in one call. Because the existence check runs first, a run after a
        /// successful one sees the STD_PFTRUE rows and inserts nothing. Any type added here must
        /// also be added to the switch in CheckIfPFTrueExists; otherwise the check returns false
        /// for it and its rows are inserted again on every run.
        /// </summary>
        private void InsertPFTrue(DataAgent dataAgent, FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum componentUnitTypeEnum)
        {
            if (!CheckIfPFTrueExists(dataAgent, componentUnitTypeEnum))
            {
                // These two values fill Resolution_2 and Resolution_3, the ninth and tenth
                // columns. For example, a Quantity 9 row on a non-PostgreSQL agent becomes
                // VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, 1, 1, 2, 9,
                // ''), which gives thirteen values for thirteen columns.
                string valueDateTime = "1, 1,";
                if (dataAgent is PostgreSQLDataAgent)
                {
                    // The trailing commas are part of the fragment, so each statement appends
                    // SupportChannelType right after it without adding its own separator.
                    valueDateTime = "true, true,";
                }
                List<ScriptQuery> pfTrueScriptQueries = new List<ScriptQuery>();
                StringBuilder stringBuilder = new StringBuilder();
                // Each statement ends with a semicolon and is appended to one string, so the full
                // set for a type reaches the database as a single script.
                switch (componentUnitTypeEnum)
                {
                    // UNKNOWN appends nothing, and the Length check below then skips execution.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNKNOWN:

                        break;
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CISCO_IES:
                        #region CommandForCISCO
                        // This block adds eight rows. UP1, UP2, UP3 and UP123 are each inserted
                        // once with Quantity 9 and SupportInstant 2, then again below with
                        // Quantity 3 and SupportInstant 0. All eight use SupportFetchingMethod 1
                        // and FetchDataMethodFlag 0.
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");

                        // The second half repeats the same four parameter names with Quantity 3.
                        // Each name therefore appears in two rows that differ only in Quantity and
                        // SupportInstant.
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");

                        #endregion
                        break;
                    // These five types share the eight-row layout of the block above, except that
                    // the four Quantity 9 rows carry FetchDataMethodFlag 4. The Quantity 3 rows
                    // keep 0.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PowerLogicEM5XXX:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.BMRLOAD:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_BMR:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_LT1000:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_LT3000:
                        #region Command For Others
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                            + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                            + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                            + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 9, 'IS1MIN', 2, 1, 4, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 9, 'IS1MIN', 2, 1, 4, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 9, 'IS1MIN', 2, 1, 4, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 9, 'IS1MIN', 2, 1, 4, 0, 0, " + valueDateTime + " 2, 9, '');");

                        // These Quantity 3 rows match the other blocks' Quantity 3 rows exactly,
                        // FetchDataMethodFlag 0 included.
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                            + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                            + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                            + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        #endregion
                        break;
                    // BMR and SatecGx get eight rows with exactly the same values as the CISCO_IES
                    // block.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.BMR:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SatecGx:
                        #region CommandForBMR
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");

                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        #endregion
                        break;
                    // Only the UP1 parameter is added here, as one Quantity 9 row and one Quantity
                    // 3 row, so this type gets two rows rather than eight.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.UNIPHASER_BMR_NEW:
                        #region CommandForUNIPHASER_BMR
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                            + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                            + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                            + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 9, 'IS1MIN', 2, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 3, 'IS1MIN', 0, 1, 0, 0, 0, " + valueDateTime + " 2, 9, '');");
                        #endregion
                        break;
                    // This is the eight-row layout again, but every row, for both quantities, uses
                    // SupportFetchingMethod 15 and FetchDataMethodFlag 5.
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CROP_EMU5:
                        #region CommandForCROP_EMU5
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                            + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                            + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                            + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 9, 'IS1MIN', 2, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 9, 'IS1MIN', 2, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 9, 'IS1MIN', 2, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 9, 'IS1MIN', 2, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");

                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                            + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                            + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                            + "VALUES('STD_PFTRUE_BCYC_UP1_FEEDER_#', 3, 'IS1MIN', 0, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP2_FEEDER_#', 3, 'IS1MIN', 0, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP3_FEEDER_#', 3, 'IS1MIN', 0, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");
                        stringBuilder.Append("INSERT INTO MeasurementParameters(Parameter, Quantity, Interval, SupportInstant,"
                           + " SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2,"
                           + " Resolution_3, SupportChannelType, FENROBEXType, Details) "
                           + "VALUES('STD_PFTRUE_BCYC_UP123_FEEDER_#', 3, 'IS1MIN', 0, 15, 5, 0, 0, " + valueDateTime + " 2, 9, '');");
                        #endregion
                        break;
                    // Types outside the ten listed cases leave the builder empty.
                    default:
                        break;
                }
                // An empty builder means no statements apply, as for UNKNOWN or unlisted types, so
                // no call is made.
                if (stringBuilder.Length != 0)
                {
                    ScriptQuery scriptQuery = new ScriptQuery(stringBuilder.ToString());
                    // All appended INSERTs for the type go out in this one call.
                    dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
                }
            }
        }

        /// <summary>
        /// Creates an index named Class_Index on Ev_Events(Class). Only the SqlDataAgent path first
        /// looks the index up in sys.indexes. On any other agent IsExist stays false and CREATE
        /// INDEX is sent with no prior check.
        /// </summary>
        private void AddEventClassIndex(DataAgent dataAgent)
        {
            ScriptQuery scriptQuery;
            bool IsExist = false;
            if (dataAgent is SqlDataAgent)
            {
                // The lookup matches the index both by name and by the Ev_Events object id, so an
                // index with this name on another table is not counted.
                scriptQuery = new ScriptQuery("SELECT * FROM sys.indexes WHERE name = 'Class_index' AND object_id = OBJECT_ID('Ev_Events');");

                using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
                {
                    if (dataReader.Read())
                    {
                        IsExist = true;
                    }
                }
            }

            // This is reached with IsExist false either when the SqlDataAgent lookup found no row
            // or when no lookup was made.
            if (!IsExist)
            {
                scriptQuery = new ScriptQuery("CREATE INDEX Class_Index ON Ev_Events(Class)");
                dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
            }
        }
    }
}
