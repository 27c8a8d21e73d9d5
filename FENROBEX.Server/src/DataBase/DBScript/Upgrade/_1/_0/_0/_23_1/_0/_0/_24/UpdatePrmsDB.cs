using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._23_1._0._0._24
{
    /// <summary>
    /// Upgrade item for the component database. The version strings and the script type are fixed
    /// constants, so this step always reports the same range no matter which database it runs
    /// against.
    /// </summary>
    public class UpdatePrmsDB : IUpgradeItem
    {
        /// <summary>
        /// Implemented explicitly, so FromVersion and ToVersion are reachable only through an
        /// IUpgradeItem reference. ToVersion is declared the same way.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.23"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.24"; }
        }

        /// <summary>
        /// Public, unlike the two version properties. It marks this step as belonging to the
        /// Component script type.
        /// </summary>
        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Component; }
        }

        /// <summary>
        /// Dispatches on the concrete agent type. An agent that is neither SqlDataAgent nor
        /// SQLiteDataAgent makes this method return without reading or writing anything.
        /// </summary>
        public void DoUpgrade(DataAgent dataAgent)
        {
            // The SQL Server branch is tested first. Its early return keeps a single agent from
            // running both insert paths.
            if (dataAgent is SqlDataAgent)
            {
                InsertMsrPrmsMSSQL(dataAgent);
                return;
            }

            if (dataAgent is SQLiteDataAgent)
            {
                InsertMsrPrmsSqlite(dataAgent);
                return;
            }
        }

        /// <summary>
        /// SQL Server path. It reads the unit type, gathers the parameter rows for it, and runs one
        /// guarded insert. It does nothing when the unit type is missing, cannot be parsed, or maps
        /// to no parameters.
        /// </summary>
        private void InsertMsrPrmsMSSQL(DataAgent dataAgent)
        {
            // Only rows flagged IsValid = 1 with this exact ConfName are considered. The name is a
            // literal inside the SQL text, so no parameters are bound to this query.
            ScriptQuery query = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string unitType = null;
            // The reader is disposed by the using block before the insert runs, so the read is
            // finished before any write starts.
            using (var reader = dataAgent.ExecuteReader(query))
            {
                // Each row overwrites unitType. With several valid rows the last one read wins,
                // and with none unitType stays null.
                while (reader.Read())
                {
                    unitType = reader.GetString(0);
                }
            }
            ComponentUnitTypeEnum unitTypeEnum;
            // This is the generic Enum.TryParse, which returns false for null or for text matching
            // no member. In that case no lists are filled and no SQL is run. A numeric string is
            // also accepted as a value.
            if (ComponentUnitTypeEnum.TryParse(unitType, out unitTypeEnum))
            {
                // These eleven lists are parallel. Each helper appends exactly one value to every
                // list per parameter, so index i across all of them describes one row. For the
                // general set all lists end with six entries.
                List<string> prms = new List<string>();
                List<byte> quantity = new List<byte>();
                List<string> interval = new List<string>();
                List<byte> supportChannelType = new List<byte>();
                List<byte> supportInstant = new List<byte>();
                List<byte> supportFetching = new List<byte>();
                List<byte> fetchDataFlag = new List<byte>();
                List<float> fetchPeriod = new List<float>();
                List<byte> fenrobexType = new List<byte>();
                List<bool> res1 = new List<bool>();
                List<bool> res2 = new List<bool>();
                // Nine unit types share the general set of six parameters.
                // SELSingleIndividualPhase gets three, and PQZinPhase and P3S3 get four. An enum
                // value not listed here falls through the switch with empty lists.
                switch (unitTypeEnum)
                {
                    case ComponentUnitTypeEnum.SingleIndividualPhase:
                    case ComponentUnitTypeEnum.P3S4803:
                    case ComponentUnitTypeEnum.P3S4MTPLR:
                    case ComponentUnitTypeEnum.P3S4Universal:
                    case ComponentUnitTypeEnum.P3S4Landis_N:
                    case ComponentUnitTypeEnum.P3S3Landis_N:
                    case ComponentUnitTypeEnum.ElectromationalER:
                    case ComponentUnitTypeEnum.P3S4Enermet_V4_3_3:
                    case ComponentUnitTypeEnum.P3S4Generic:
                        AddGeneralPrms(prms, quantity, interval, supportChannelType, supportInstant, supportFetching, fetchDataFlag, fetchPeriod, fenrobexType, res1, res2);
                        break;
                    case ComponentUnitTypeEnum.SELSingleIndividualPhase:
                        AddSELPrms(prms, quantity, interval, supportChannelType, supportInstant, supportFetching, fetchDataFlag, fetchPeriod, fenrobexType, res1, res2);
                        break;
                    case ComponentUnitTypeEnum.PQZinPhase:
                    case ComponentUnitTypeEnum.P3S3:
                        AddPureSinglePhasePrms(prms, quantity, interval, supportChannelType, supportInstant, supportFetching, fetchDataFlag, fetchPeriod, fenrobexType, res1, res2);
                        break;
                    // P3S2 is listed explicitly but adds nothing. Like any unlisted value, it
                    // leaves prms empty, so the insert below is skipped.
                    case ComponentUnitTypeEnum.P3S2:
                        break;
                }
                // Guards against building and executing a statement with no values bound. It also
                // protects the prms[0] access below from an empty list.
                if (0 < prms.Count)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    // The existence test uses the first name in the list, written into the SQL as
                    // a literal. Single quotes are doubled, following the SQL rule for quotes
                    // inside a string literal. For all three helpers the first name is the UP1
                    // parameter.
                    stringBuilder.Append("IF NOT EXISTS (SELECT * FROM MeasurementParameters WHERE Parameter = '" + prms[0].Replace("'", "''") + "')");
                    stringBuilder.Append(" BEGIN ");
                    // Column order here differs from the order of the AddMultiValueParameter
                    // calls. Values are matched by the @ names, not by position. Details is always
                    // written as an empty string.
                    stringBuilder.Append("INSERT INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES (@parameter, @quantity, @interval, @supportInstant, @supportFetchingMethod, @fetchDataMethodFlag, @fetchingPeriod, @resolution_2, @resolution_3, @supportChannelType, @fenrobexType, '');");
                    stringBuilder.Append(" END ");

                    // This replaces the earlier SELECT query object. The same variable is reused
                    // for the insert.
                    query = new ScriptQuery(stringBuilder.ToString());
                    List<ScriptQuery> queries = new List<ScriptQuery>() { query };

                    // Each name must match a placeholder in the SQL text exactly. The lists must
                    // stay the same length and in the same order, or values from different
                    // parameters would end up in one row.
                    query.AddMultiValueParameter("parameter", DBDataType.String, 0, prms);
                    query.AddMultiValueParameter("quantity", DBDataType.Byte, 0, quantity);
                    query.AddMultiValueParameter("interval", DBDataType.String, 0, interval);
                    query.AddMultiValueParameter("supportChannelType", DBDataType.Byte, 0, supportChannelType);
                    query.AddMultiValueParameter("supportInstant", DBDataType.Byte, 0, supportInstant);
                    query.AddMultiValueParameter("fetchDataMethodFlag", DBDataType.Byte, 0, fetchDataFlag);
                    // The list filled from SupportFetchingMethodEnum goes to
                    // supportFetchingMethod. The list filled from FetchingMethodEnum goes to
                    // fetchDataMethodFlag. Keep this pairing if the helpers change.
                    query.AddMultiValueParameter("supportFetchingMethod", DBDataType.Byte, 0, supportFetching);
                    query.AddMultiValueParameter("fetchingPeriod", DBDataType.Float, 0, fetchPeriod);
                    // res1 binds to the Resolution_2 column and res2 to Resolution_3. The list
                    // names are offset by one from the column names.
                    query.AddMultiValueParameter("resolution_2", DBDataType.Boolean, 0, res1);
                    query.AddMultiValueParameter("resolution_3", DBDataType.Boolean, 0, res2);
                    query.AddMultiValueParameter("fenrobexType", DBDataType.Byte, 0, fenrobexType);
                    // The single query is wrapped in a list because this execute method takes a
                    // collection of queries.
                    dataAgent.ExecuteNonQueryWithoutOpenConnection(queries);
                }
            }
        }

        /// <summary>
        /// SQLite counterpart of the SQL Server path. It has the same read, the same unit-type
        /// switch and the same bound lists. Only the duplicate handling differs: SQLite's INSERT OR
        /// IGNORE replaces the IF NOT EXISTS block.
        /// </summary>
        private void InsertMsrPrmsSqlite(DataAgent dataAgent)
        {
            // Same configuration lookup as the SQL Server path. Again the last valid row read
            // decides the unit type.
            ScriptQuery query = new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string unitType = null;
            using (var reader = dataAgent.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    unitType = reader.GetString(0);
                }
            }
            ComponentUnitTypeEnum unitTypeEnum;
            // A null or unknown value makes TryParse return false. The method then ends without
            // touching MeasurementParameters.
            if (ComponentUnitTypeEnum.TryParse(unitType, out unitTypeEnum))
            {
                List<string> prms = new List<string>();
                List<byte> quantity = new List<byte>();
                List<string> interval = new List<string>();
                List<byte> supportChannelType = new List<byte>();
                List<byte> supportInstant = new List<byte>();
                List<byte> supportFetching = new List<byte>();
                List<byte> fetchDataFlag = new List<byte>();
                List<float> fetchPeriod = new List<float>();
                List<byte> fenrobexType = new List<byte>();
                List<bool> res1 = new List<bool>();
                List<bool> res2 = new List<bool>();
                // This mapping must be kept identical to the one in the SQL Server path, or the
                // two databases would get different parameter sets for the same unit type.
                switch (unitTypeEnum)
                {
                    case ComponentUnitTypeEnum.SingleIndividualPhase:
                    case ComponentUnitTypeEnum.P3S4803:
                    case ComponentUnitTypeEnum.P3S4MTPLR:
                    case ComponentUnitTypeEnum.P3S4Universal:
                    case ComponentUnitTypeEnum.P3S4Landis_N:
                    case ComponentUnitTypeEnum.P3S3Landis_N:
                    case ComponentUnitTypeEnum.ElectromationalER:
                    case ComponentUnitTypeEnum.P3S4Enermet_V4_3_3:
                    case ComponentUnitTypeEnum.P3S4Generic:
                        AddGeneralPrms(prms, quantity, interval, supportChannelType, supportInstant, supportFetching, fetchDataFlag, fetchPeriod, fenrobexType, res1, res2);
                        break;
                    case ComponentUnitTypeEnum.SELSingleIndividualPhase:
                        AddSELPrms(prms, quantity, interval, supportChannelType, supportInstant, supportFetching, fetchDataFlag, fetchPeriod, fenrobexType, res1, res2);
                        break;
                    case ComponentUnitTypeEnum.PQZinPhase:
                    case ComponentUnitTypeEnum.P3S3:
                        AddPureSinglePhasePrms(prms, quantity, interval, supportChannelType, supportInstant, supportFetching, fetchDataFlag, fetchPeriod, fenrobexType, res1, res2);
                        break;
                    // As in the SQL Server path, P3S2 yields no rows. The count check below then
                    // skips the insert.
                    case ComponentUnitTypeEnum.P3S2:
                        break;
                }
                if (0 < prms.Count)
                {
                    // INSERT OR IGNORE makes SQLite skip any row that would violate a table
                    // constraint instead of failing the statement. Whether an existing row with
                    // the same parameter is skipped therefore depends on the constraints defined
                    // on MeasurementParameters.
                    query = new ScriptQuery("INSERT OR IGNORE INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES (@parameter, @quantity, @interval, @supportInstant, @supportFetchingMethod, @fetchDataMethodFlag, @fetchingPeriod, @resolution_2, @resolution_3, @supportChannelType, @fenrobexType, '');");
                    List<ScriptQuery> queries = new List<ScriptQuery>() { query };

                    // Bindings mirror the SQL Server path one for one, including the res1 to
                    // resolution_2 and res2 to resolution_3 pairing.
                    query.AddMultiValueParameter("parameter", DBDataType.String, 0, prms);
                    query.AddMultiValueParameter("quantity", DBDataType.Byte, 0, quantity);
                    query.AddMultiValueParameter("interval", DBDataType.String, 0, interval);
                    query.AddMultiValueParameter("supportChannelType", DBDataType.Byte, 0, supportChannelType);
                    query.AddMultiValueParameter("supportInstant", DBDataType.Byte, 0, supportInstant);
                    query.AddMultiValueParameter("fetchDataMethodFlag", DBDataType.Byte, 0, fetchDataFlag);
                    query.AddMultiValueParameter("supportFetchingMethod", DBDataType.Byte, 0, supportFetching);
                    query.AddMultiValueParameter("fetchingPeriod", DBDataType.Float, 0, fetchPeriod);
                    query.AddMultiValueParameter("resolution_2", DBDataType.Boolean, 0, res1);
                    query.AddMultiValueParameter("resolution_3", DBDataType.Boolean, 0, res2);
                    query.AddMultiValueParameter("fenrobexType", DBDataType.Byte, 0, fenrobexType);
                    // Runs the single insert query. If prms was empty, execution never reaches
                    // this point.
                    dataAgent.ExecuteNonQueryWithoutOpenConnection(queries);
                }
            }
        }

        /// <summary>
        /// Appends six parameters: UP1, UP2, UP3, UPDC, ACTPWR_UPDC and APPPWR_UPDC. Every block
        /// appends one value to each of the eleven lists, so every list grows by exactly six.
        /// </summary>
        private void AddGeneralPrms(List<string> prmList, List<byte> quantityList, List<string> intervalList, List<byte> supportChannelTypeList, List<byte> supportInstantList, List<byte> supportFetchingList, List<byte> fetchDataFlagList, List<float> fetchPeriodList, List<byte> fenrobexTypeList, List<bool> res1List, List<bool> res2List)
        {
            // The parameter name is appended first. The following lines must each add one value to
            // their lists so that every list keeps the same index.
            prmList.Add("STD_R_BCYC_UP1_FEEDER_#");
            CompositeQuantityEnum quantity;
            // The return value of TryParse is ignored. If a name here ever stopped matching an
            // enum member, the out value would be the enum's default (zero) and that would be
            // written without any error.
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            // Cast to byte for a Byte column, so these enum members are expected to have values
            // from 0 to 255.
            quantityList.Add((byte)quantity);
            IntervalSynchronized interval;
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            // Unlike the other enum columns, Interval receives text. ToString on the parsed member
            // gives its name, here IS1MIN, rather than its number.
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum supportChannelType;
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum supportInstant;
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum fetchingMethod;
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            // The FetchingMethodEnum value is stored in the list bound to the FetchDataMethodFlag
            // column.
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum supportFetchingMethod;
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            // The SupportFetchingMethodEnum value is stored in the list bound to the
            // SupportFetchingMethod column.
            supportFetchingList.Add((byte)supportFetchingMethod);
            // A fetching period of zero, together with both resolution flags set and FENROBEX type 9,
            // is used the same way for every parameter in this step.
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            // The same FENROBEX type value is used for all parameters added by every helper in this
            // file. Changing it in one block only would give rows of one step different types.
            fenrobexTypeList.Add(9);

            // Second general entry. It uses the same settings as UP1, with the out variables
            // declared in the first block reused.
            prmList.Add("STD_R_BCYC_UP2_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // Third general entry. UP3 is also the last name added by AddSELPrms.
            prmList.Add("STD_R_BCYC_UP3_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // UPDC entry. From here on the general set matches AddPureSinglePhasePrms, which adds
            // this name and the two power names that follow.
            prmList.Add("STD_R_BCYC_UPDC_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // Active-power entry with the same quantity, interval, channel type, fetch settings
            // and flags as the voltage entries above.
            prmList.Add("STD_ACTPWR_BCYC_UPDC_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // Apparent-power entry and the sixth and last row of the general set. After it, each
            // list holds six values.
            prmList.Add("STD_APPPWR_BCYC_UPDC_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);
        }
        /// <summary>
        /// Used for PQZinPhase and P3S3. It adds four parameters: UP1, UPDC, ACTPWR_UPDC and
        /// APPPWR_UPDC, skipping UP2 and UP3. The field values in each block are the same as in the
        /// general set.
        /// </summary>
        private void AddPureSinglePhasePrms(List<string> prmList, List<byte> quantityList, List<string> intervalList, List<byte> supportChannelTypeList, List<byte> supportInstantList, List<byte> supportFetchingList, List<byte> fetchDataFlagList, List<float> fetchPeriodList, List<byte> fenrobexTypeList, List<bool> res1List, List<bool> res2List)
        {
            // First block, which declares the local out variables that the later blocks reuse.
            prmList.Add("STD_R_BCYC_UP1_FEEDER_#");
            CompositeQuantityEnum quantity;
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized interval;
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum supportChannelType;
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum supportInstant;
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum fetchingMethod;
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum supportFetchingMethod;
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // UPDC entry. It directly follows UP1 because this set has no UP2 or UP3 rows.
            prmList.Add("STD_R_BCYC_UPDC_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // Active-power entry, the third of four rows in this set.
            prmList.Add("STD_ACTPWR_BCYC_UPDC_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // Apparent-power entry. After it, each of the eleven lists holds four values.
            prmList.Add("STD_APPPWR_BCYC_UPDC_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);
        }
        /// <summary>
        /// Used only for SELSingleIndividualPhase. It adds three parameters: UP1, UP2 and UP3, with
        /// no UPDC or power rows. Each block sets the same field values as the general set.
        /// </summary>
        private void AddSELPrms(List<string> prmList, List<byte> quantityList, List<string> intervalList, List<byte> supportChannelTypeList, List<byte> supportInstantList, List<byte> supportFetchingList, List<byte> fetchDataFlagList, List<float> fetchPeriodList, List<byte> fenrobexTypeList, List<bool> res1List, List<bool> res2List)
        {
            // First SEL block, which declares the out variables used by the two blocks below.
            prmList.Add("STD_R_BCYC_UP1_FEEDER_#");
            CompositeQuantityEnum quantity;
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized interval;
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum supportChannelType;
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum supportInstant;
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum fetchingMethod;
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum supportFetchingMethod;
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // UP2 entry, the second of the three SEL rows.
            prmList.Add("STD_R_BCYC_UP2_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);

            // UP3 entry. After it, each list holds three values, and the insert writes three rows
            // for this unit type.
            prmList.Add("STD_R_BCYC_UP3_FEEDER_#");
            CompositeQuantityEnum.TryParse("QSAMPLE_QMIN_QMAX_QAVG", out quantity);
            quantityList.Add((byte)quantity);
            IntervalSynchronized.TryParse("IS1MIN", out interval);
            intervalList.Add(interval.ToString());
            SupportChannelTypeEnum.TryParse("VoltageCurrent", out supportChannelType);
            supportChannelTypeList.Add((byte)supportChannelType);
            SupportInstantParameterEnum.TryParse("SupportOnlySampleQuantity", out supportInstant);
            supportInstantList.Add((byte)supportInstant);
            FetchingMethodEnum.TryParse("CALC_HISTORICAL", out fetchingMethod);
            fetchDataFlagList.Add((byte)fetchingMethod);
            SupportFetchingMethodEnum.TryParse("CALC", out supportFetchingMethod);
            supportFetchingList.Add((byte)supportFetchingMethod);
            fetchPeriodList.Add(0);
            res1List.Add(true);
            res2List.Add(true);
            fenrobexTypeList.Add(9);
        }
    }
}
