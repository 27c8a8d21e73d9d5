/*
 * Prunes a set of standard parameter names to the ones that fit the unit's configuration and
 * wiring, and writes time-stamped configuration values to the Conf_Configurations table. The
 * pruning methods edit the caller's HashSet in place, matching names by prefix, substring or
 * pattern. Several of them first look up configuration, topology or channels over a start/end tick
 * range. The writers keep one valid row per time stamp for each name and type: one overload
 * replaces a value from a time stamp onward, and the other sets a value over a range and lets the
 * older value resume at its end. Both invalidate and insert rows in one batch, then rebuild
 * channel or feeder configuration or update the configuration cache, with _connectionCounter
 * raised while the database is in use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using Regex = System.Text.RegularExpressions.Regex;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Events;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using TelroLor;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region Constants

        #endregion Constants

        #region Internal Members

        #endregion Internal Members

        /// <summary>
        /// Drops every name that contains "ENERGY" (case-sensitive substring). The set is changed
        /// in place, so the caller sees the removals.
        /// </summary>
        private void RemoveEnergyParameters(ref HashSet<string> standardParameters)
        {
            standardParameters.RemoveWhere(p => p.Contains("ENERGY"));
        }

        /// <summary>
        /// Scans the NetworkNominalFrequency configuration over the period. If any value in it is
        /// 400, names of the non-400 Hz calculation bases are removed. One 400 value anywhere in
        /// the range is enough.
        /// </summary>
        private void RemoveClassAParametersFor400HzNominal(long startTime, long endTime, ref HashSet<string> standardParameters)
        {
            ComponentConfigurationCache componentConfigurationCache = this._configurationCache as ComponentConfigurationCache;
            NetworkFeederMeasurementParameter tempNetworkFeederParameter = new NetworkFeederMeasurementParameter(1, 0, 0, PhaseMeasurementEnum.Not_PhaseMeasurement, Group.Net_400Hz, new SyncInterval(IntervalSynchronized.ISN), CalculationBase.StandardAvg, QuantityEnum.V, AvgCalculationType.Harmonic, null);
            bool networkNominalFreqIs400 = false;
            // A null or empty result leaves the set untouched.
            List<ConfigurationValueAndTimes<BaseValue>> res = this.GetConfigurationByTime(new StandardConfiguration(StandardConfigurationEnum.NetworkNominalFrequency, FENROBEXType.REAL8), startTime, endTime);
            if (res != null && res.Count > 0)
            {
                foreach (ConfigurationValueAndTimes<BaseValue> cfg in res)
                {
                    if (cfg != null && cfg.Value != null)
                    {
                        // Only values stored as FENROBEXValue<double> are tested; values of other
                        // types fall out of the as-cast as null and are skipped.
                        FENROBEXValue<double> val = cfg.Value as FENROBEXValue<double>;
                        // The comparison is exact, so 399.9 or 400.1 does not count as a 400 Hz
                        // network.
                        if (val != null && val.Value == 400)
                        {
                            networkNominalFreqIs400 = true;
                            break;
                        }
                    }
                }
                if (networkNominalFreqIs400)
                {
                    // Matching is by the enum member's name appearing anywhere in the parameter
                    // name, so the position of that text in the name does not matter.
                    standardParameters.RemoveWhere(p => p.Contains(CalculationBase.Harmonic_RMS.ToString()));
                    // StandardAvg names survive only under the 400 Hz group prefix. For example, a
                    // StandardAvg name starting "STD_" plus another group is removed, while one
                    // starting "STD_" plus Net_400Hz is kept.
                    standardParameters.RemoveWhere(p => p.Contains(CalculationBase.StandardAvg.ToString()) && !p.StartsWith("STD_" + Group.Net_400Hz.ToString()));
                    standardParameters.RemoveWhere(p => p.Contains(CalculationBase.BinaryAvg.ToString()));
                    standardParameters.RemoveWhere(p => p.Contains(CalculationBase.Harmonic_Power.ToString()));
                    standardParameters.RemoveWhere(p => p.Contains(CalculationBase.Harmonic_InterHarmonicRMS.ToString()));
                }
            }
        }
        /// <summary>
        /// Handles two event groups the same way. If every parameter of a group either uses
        /// StandardAvg or is fetched from binaries (Binaries or BinariesRegen), all standard names
        /// of that group are removed. A group with no parameters is left alone.
        /// </summary>
        private void RemoveParametersThatNeedToBeCalculateInBinary(ref HashSet<string> stdParams)
        {
            List<ParameterOfUnit> paramsOfGroup;
            // The flag starts true, and a single parameter that is neither StandardAvg nor
            // binary-fetched turns it false, so the group's names are kept.
            bool removeMergeParamsAndOriginalNotMergeGroupAsStd = true;
            Group group = Group.STD_EVENTS;

            paramsOfGroup = this.GetParametersOfGroup(group);
            string groupStr = null;
            CalculationBase calcBase = default(CalculationBase);
            if (paramsOfGroup.Count > 0)
            {
                foreach (ParameterOfUnit paramOfUnit in paramsOfGroup)
                {
                    paramOfUnit.GetGroupAndCalcBase(out groupStr, out calcBase);
                    // Both checks must fail to clear the flag. A StandardAvg parameter with a
                    // non-binary fetching method still counts as removable.
                    if (calcBase != CalculationBase.StandardAvg && paramOfUnit.FetchingMethod != FetchingMethodEnum.Binaries && paramOfUnit.FetchingMethod != FetchingMethodEnum.BinariesRegen)
                        removeMergeParamsAndOriginalNotMergeGroupAsStd = false;
                }
                if (removeMergeParamsAndOriginalNotMergeGroupAsStd)
                {
                    // RemoveWhere runs the lambda at once, so it sees STD_EVENTS even though group
                    // is reassigned below.
                    stdParams.RemoveWhere(p => p.StartsWith("STD_" + group.ToString()));
                }
            }
            // Resets the flag so the MERGE_EVENTS result does not inherit the outcome of the first
            // group.
            removeMergeParamsAndOriginalNotMergeGroupAsStd = true;
            group = Group.MERGE_EVENTS;
            paramsOfGroup = this.GetParametersOfGroup(group);

            if (paramsOfGroup.Count > 0)
            {
                foreach (ParameterOfUnit paramOfUnit in paramsOfGroup)
                {
                    paramOfUnit.GetGroupAndCalcBase(out groupStr, out calcBase);
                    if (calcBase != CalculationBase.StandardAvg && paramOfUnit.FetchingMethod != FetchingMethodEnum.Binaries && paramOfUnit.FetchingMethod != FetchingMethodEnum.BinariesRegen)
                        removeMergeParamsAndOriginalNotMergeGroupAsStd = false;
                }
                if (removeMergeParamsAndOriginalNotMergeGroupAsStd)
                {
                    // Merge-event names use the "MULTI_STD_" prefix rather than "STD_".
                    stdParams.RemoveWhere(p => p.StartsWith(string.Concat("MULTI_STD_", group.ToString())));
                }
            }
        }

        /// <summary>
        /// Makes three passes, for voltage (QVAVG), current (AMPRMS) and power (PQSALL) averages.
        /// In each pass, names carrying "#QAVG" are parsed as network-feeder parameters. When such
        /// a parameter has no channels in the period, a related family of names is removed, and
        /// each pass cuts the removal key differently.
        /// </summary>
        private void RemoveParametersWithMissingBaseChannels(long startTime, long endTime, ref HashSet<string> standardParameters)
        {
            // The feeder-number-to-topology lookup is shared by all three passes and handed to
            // GetChannelsForOneParameter, so each feeder's topologies are read from the database
            // at most once per call.
            Dictionary<uint, List<TopologyAndStartEndTime>> network2TopologyCache = new Dictionary<uint, List<TopologyAndStartEndTime>>();
            // The candidates are copied to a list first, because the loop removes from the set and
            // enumerating a HashSet while changing it throws.
            List<string> check4V_STDParams = new List<string>(standardParameters.Where(p => p.StartsWith("STD_" + Group.Net_Quantities_QVAVG.ToString() + "_") && p.Contains("#QAVG")));
            foreach (string stdCheckBase in check4V_STDParams)
            {
                // The filter guarantees a '#', so this keeps the text before the first '#'. For
                // example, "ABC#QAVG" becomes "ABC".
                string paramStrWithOuthQunaities = stdCheckBase.Remove(stdCheckBase.IndexOf("#"));
                NetworkFeederMeasurementParameter networkFeederV = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramStrWithOuthQunaities, FENROBEXType.REAL4) as NetworkFeederMeasurementParameter;
                if (networkFeederV == null)
                {
                    // Names that do not parse to a network-feeder parameter are kept as they are.
                    continue;
                }
                List<TopologyAndStartEndTime> topologytOfFeder;
                if (!network2TopologyCache.TryGetValue(networkFeederV.FeederNumber, out topologytOfFeder))
                {
                    topologytOfFeder = this.GetTopologiesListAcoordingToFeederID(networkFeederV.FeederNumber, startTime, endTime);
                    network2TopologyCache.Add(networkFeederV.FeederNumber, topologytOfFeder);
                }
                // Zero channels means there is nothing to measure this voltage from in the period.
                if (DataObjectBuilderUtils.GetChannelsForOneParameter(this, Guid.Empty, networkFeederV, startTime, endTime, network2TopologyCache).Count == 0)
                {
                    int nIndex = paramStrWithOuthQunaities.IndexOf("_UP");
                    // The removal key is the tail from the first "_UP" onward. For a base "X_UP_Y"
                    // the key is "_UP_Y", so every name containing "_UP_Y" goes, whatever its
                    // group.
                    string fetchBaseToremove = paramStrWithOuthQunaities.Remove(0, nIndex);
                    standardParameters.RemoveWhere(p => p.Contains(fetchBaseToremove));
                }
            }
            // Unlike the voltage filter, this prefix has no trailing "_".
            List<string> check4I_STDParams = new List<string>(standardParameters.Where(p => p.StartsWith("STD_" + Group.Net_Quantities_AMPRMS.ToString()) && p.Contains("#QAVG")));

            foreach (string stdCheckBase in check4I_STDParams)
            {
                string paramStrWithOuthQunaities = stdCheckBase.Remove(stdCheckBase.IndexOf("#"));
                NetworkFeederMeasurementParameter networkFeederI = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramStrWithOuthQunaities, FENROBEXType.REAL4) as NetworkFeederMeasurementParameter;
                if (networkFeederI == null)
                {
                    continue;
                }
                List<TopologyAndStartEndTime> topologytOfFeder;
                if (!network2TopologyCache.TryGetValue(networkFeederI.FeederNumber, out topologytOfFeder))
                {
                    topologytOfFeder = this.GetTopologiesListAcoordingToFeederID(networkFeederI.FeederNumber, startTime, endTime);
                    network2TopologyCache.Add(networkFeederI.FeederNumber, topologytOfFeder);
                }
                if (DataObjectBuilderUtils.GetChannelsForOneParameter(this, Guid.Empty, networkFeederI, startTime, endTime, network2TopologyCache).Count == 0)
                {
                    string phase = networkFeederI.Phase.ToString();
                    int nIndex = paramStrWithOuthQunaities.IndexOf(phase);
                    // The key starts at the first occurrence of the parameter's phase text. For a
                    // base "A_Ph_B" with phase text "Ph", the key is "Ph_B".
                    string fetchBaseToremove = paramStrWithOuthQunaities.Remove(0, nIndex);
                    standardParameters.RemoveWhere(p => p.Contains(fetchBaseToremove));
                }
            }
            // For power, the key is the whole base name, so only names containing all of it are
            // removed.
            List<string> checkP_STDParams = new List<string>(standardParameters.Where(p => p.StartsWith("STD_" + Group.Net_Quantities_PQSALL.ToString()) && p.Contains("#QAVG")));
            foreach (string stdCheckBase in checkP_STDParams)
            {
                string paramStrWithOuthQunaities = stdCheckBase.Remove(stdCheckBase.IndexOf("#"));
                NetworkFeederMeasurementParameter networkFeederP = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramStrWithOuthQunaities, FENROBEXType.REAL4) as NetworkFeederMeasurementParameter;
                if (networkFeederP == null)
                {
                    continue;
                }
                List<TopologyAndStartEndTime> topologytOfFeder;
                if (!network2TopologyCache.TryGetValue(networkFeederP.FeederNumber, out topologytOfFeder))
                {
                    topologytOfFeder = this.GetTopologiesListAcoordingToFeederID(networkFeederP.FeederNumber, startTime, endTime);
                    network2TopologyCache.Add(networkFeederP.FeederNumber, topologytOfFeder);
                }
                if (DataObjectBuilderUtils.GetChannelsForOneParameter(this, Guid.Empty, networkFeederP, startTime, endTime, network2TopologyCache).Count == 0)
                {
                    standardParameters.RemoveWhere(p => p.Contains(paramStrWithOuthQunaities));
                }
            }
        }

        /// <summary>
        /// The map goes from feeder to network and is inverted into networks with their feeders.
        /// Only networks with at least two feeders are checked. If at least one of their feeders
        /// has active current channels in the period, the names of the remaining feeders are
        /// removed. If none has active current channels, all are kept.
        /// </summary>
        private void RemoveParametersWithEmptyFeeders(long stratTime, long endTime, Dictionary<uint, uint> feederToNetwork, ref HashSet<string> stdParams)
        {
            ComponentConfigurationCache componentConfigurationCache = this._configurationCache as ComponentConfigurationCache;
            // Despite its name, this holds every feeder of each network, not only the ones without
            // valid current.
            Dictionary<uint, List<uint>> networkToFeedersWithInvalidCurrent = new Dictionary<uint, List<uint>>();
            foreach (KeyValuePair<uint, uint> stdFeeders in feederToNetwork)
            {
                List<uint> feedersPerNetwork;
                if (!networkToFeedersWithInvalidCurrent.TryGetValue(stdFeeders.Value, out feedersPerNetwork))
                {
                    feedersPerNetwork = new List<uint>();
                    networkToFeedersWithInvalidCurrent.Add(stdFeeders.Value, feedersPerNetwork);
                }
                feedersPerNetwork.Add(stdFeeders.Key);
            }
            foreach (KeyValuePair<uint, List<uint>> feedersPerNetwork in networkToFeedersWithInvalidCurrent)
            {
                if (feedersPerNetwork.Value.Count >= 2)// if more than one there is option to remove feeder
                {
                    List<uint> emptyFeders = new List<uint>();
                    bool findFeederWithValidCurrent = false;
                    foreach (uint feeder in feedersPerNetwork.Value)
                    {
                        // Every feeder of the network is tested, so the network's full split into
                        // feeders with and without active current is known before anything is
                        // removed.
                        if (componentConfigurationCache.IsFeederContainActiveCurrentChannels(stratTime, endTime, feeder))
                        {
                            findFeederWithValidCurrent = true;
                        }
                        else
                        {
                            emptyFeders.Add(feeder);
                        }
                    }
                    // For example, network 5 has feeders 1, 2 and 3, and only 2 has active
                    // current: names for feeders 1 and 3 are removed and names for feeder 2 are
                    // kept.
                    if (findFeederWithValidCurrent)// if one of then has a valid current remove all the other from list 
                    {
                        if (emptyFeders.Count > 0)
                        {
                            foreach (uint emptyFeeder in emptyFeders)
                            {
                                // The feeder number must not be followed by another digit, so
                                // feeder 1 does not match "_FEEDER_10" and similar names.
                                stdParams.RemoveWhere(p => Regex.IsMatch(p, Regex.Escape(FEEDER_STR + emptyFeeder.ToString()) + "(?!\\d)"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every Measure_NeutralFbInterruption name. If any of them is not a feeder or
        /// network variant, one of those is used as a template and re-added once for each physical
        /// channel active in the period.
        /// </summary>
        private void ReplaceToleranceParametersToPhysicalChannels(long startTime, long endTime, ref HashSet<string> standardParameters)
        {
            // Feeder and network variants are dropped outright and never used as a template.
            standardParameters.RemoveWhere(p => p.StartsWith("STD_" + Group.Measure_NeutralFbInterruption.ToString()) && (p.Contains(FEEDER_STR) || p.Contains("_NET")));

            // Copied before the next line empties the group from the set.
            List<string> check4StandardParams = new List<string>(standardParameters.Where(p => p.StartsWith("STD_" + Group.Measure_NeutralFbInterruption.ToString())));
            standardParameters.RemoveWhere(p => p.StartsWith("STD_" + Group.Measure_NeutralFbInterruption.ToString()));

            // With no template left, the group ends up with no names at all.
            if (check4StandardParams.Count == 0)
                return;

            // If several names remain, one is chosen by the set's enumeration order, which does
            // not depend on the names' content.
            string paramSTR = check4StandardParams.First();

            IEnumerable<uint> allPhyisicalChannelIDs = this.GetAllPhysicalChannels(startTime, endTime);
            int nIndexToInsert = paramSTR.IndexOf("_CH_");
            int nEndIndex = paramSTR.IndexOf("#");
            // The slice runs from "_CH_" up to the '#'. For example, "G_CH_7_X#Q" gives "_CH_7_X",
            // and channel 12 turns the template into "G_CH_12#Q".
            string randomID = paramSTR.Substring(nIndexToInsert, (nEndIndex - nIndexToInsert));
            foreach (uint phyChannelID in allPhyisicalChannelIDs)
            {
                string tempParam = paramSTR.Clone() as string;
                string mergeStr = "_CH_" + phyChannelID.ToString();
                tempParam = tempParam.Replace(randomID, mergeStr);
                // The set ignores duplicates. If no physical channels are returned, the group
                // stays empty.
                standardParameters.Add(tempParam);
            }
        }

        #region ISetValue

        /// <summary>
        /// Writes a value that holds from timeStamp onward. It writes only when the cache has no
        /// value, the time stamp is earlier than the cached one, or the value differs.
        /// isConfigurationChanged reports whether a write took place.
        /// </summary>
        public virtual void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, long timeStamp, out bool isConfigurationChanged)
        {
            long tempTimeStamp;
            BaseValue tempValue = null;
            List<ScriptQuery> insertConfigurationQueries = new List<ScriptQuery>();
            isConfigurationChanged = false;

            _configurationCache.TryGetConfiguration(confName, out tempValue, out tempTimeStamp);

            // For example, with 5 cached at tick 100, setting 5 at tick 200 does nothing, while
            // setting 5 at tick 50, or 6 at any time, writes.
            if ((tempValue == null) || timeStamp < tempTimeStamp || !tempValue.Equals(value))
            {

                // A null value is written only for STRING-typed configurations. For other types
                // nothing happens and isConfigurationChanged stays false.
                if (value == null && confName.ParameterType.ToString() != FENROBEXType.STRING.ToString() && confName.ParameterType.ToString() != FENROBEXType.STRING.ToString())
                {

                }
                else
                {
                    string name = confName.ToString();
                    string type = confName.ParameterType.ToString();

                    // Invalidates this row and every later valid row of the same name and type, so
                    // the new value takes over from timeStamp. For example, with rows at 100 and
                    // 300, a write at 200 hides the 300 row and keeps the 100 row.
                    ScriptQuery disableQuery = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @configName AND ConfType = @confType AND TimeStamp >= @timeStamp;");
                    disableQuery.AddParameter("configName", name);
                    disableQuery.AddParameter("confType", type);
                    disableQuery.AddParameter("timeStamp", timeStamp);
                    insertConfigurationQueries.Add(disableQuery);

                    if (value != null)
                    {
                        ScriptQuery insertQuery = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@configName, @confType, @val, @timeStamp, 1);");
                        insertQuery.AddParameter("configName", name);
                        insertQuery.AddParameter("confType", type);
                        insertQuery.AddParameter("val", value.ToString());
                        insertQuery.AddParameter("timeStamp", timeStamp);
                        insertConfigurationQueries.Add(insertQuery);
                    }
                    else
                    {
                        // A null string value is stored as empty text.
                        ScriptQuery insertQuery = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@configName,@confType, '', @timeStamp, 1);");
                        insertQuery.AddParameter("configName", name);
                        insertQuery.AddParameter("confType", type);
                        insertQuery.AddParameter("timeStamp", timeStamp);
                        insertConfigurationQueries.Add(insertQuery);
                    }

                    _connectionCounter++;

                    // Both statements go in one call, with the invalidation first. Run the other
                    // way round, the ">=" condition would also invalidate the row just inserted.
                    using (DataAgent dataAgent = GetDataAgent())
                    {
                        dataAgent.ExecuteNonQuery(insertConfigurationQueries);
                    }

                    _connectionCounter--;

                    // Channel and feeder settings are rebuilt as a whole from the database. Any
                    // other configuration only updates its cache entry.
                    if (confName is ChannelConfiguration)
                    {
                        BuildChannelConfiguration();
                    }
                    else if (confName is NetworkFeederConfiguration)
                    {
                        BuildNetworkFeederConfiguration();
                    }
                    else
                    {
                        _configurationCache.SetConfiguration(confName, value, timeStamp);
                    }
                    isConfigurationChanged = true;
                }
            }
        }

        public virtual void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, out bool isConfigurationChanged)
        {
            // Uses the current UTC time in ticks as the time stamp.
            SetConfiguration(confName, value, PQZDateTime.UtcNowTelroLor.TicksTelroLor, out isConfigurationChanged);

        }
        /// <summary>
        /// Makes value hold from startTimeStamp until endTimeStamp, after which the value that was
        /// in force at endTimeStamp resumes. Equal start and end are accepted. Rows are read, the
        /// changes are planned in memory, and all of them are then written in one batch.
        /// </summary>
        public virtual void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, long startTimeStamp, long endTimeStamp)
        {
            if (startTimeStamp > endTimeStamp)
            {
                throw new Exception("End time must be bigger than start time");
            }

            List<ConfigurationValueAndTimes<BaseValue>> allRelevantValues = new List<ConfigurationValueAndTimes<BaseValue>>();
            List<ConfigurationValueAndTimes<BaseValue>> toAdd = new List<ConfigurationValueAndTimes<BaseValue>>();
            List<ConfigurationValueAndTimes<BaseValue>> toDelete = new List<ConfigurationValueAndTimes<BaseValue>>();

            string getAllRelevantValuesStatement = "SELECT ConfValue, timeStamp FROM Conf_Configurations WHERE confName = @confName AND confType = @confType AND IsValid = 1; ";
            DataAgent dataAgent = null;
            SelectQuery selectQuery = new SelectQuery(getAllRelevantValuesStatement);
            selectQuery.AddParameter("confName", confName.ToString());
            selectQuery.AddParameter("confType", confName.ParameterType.ToString());

            _connectionCounter++;
            List<ScriptQuery> queries = new List<ScriptQuery>();
            using (dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        string tempConfigValue = string.Empty;
                        long tempTimeStamp;
                        // A NULL ConfValue is parsed as empty text for the configuration's type.
                        if (!System.DBNull.Value.Equals(reader[0]))
                        {
                            tempConfigValue = reader.GetString(0);
                        }
                        tempTimeStamp = reader.GetInt64(1);
                        ConfigurationValueAndTimes<BaseValue> valueTime = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, tempConfigValue), tempTimeStamp);
                        allRelevantValues.Add(valueTime);
                    }
                }
            }
            if (allRelevantValues.Count > 0)
            {
                // The loop below treats the list as ordered by ascending start time, with each row
                // in force until the next row starts.
                allRelevantValues.Sort();

                int i;
                int length = allRelevantValues.Count;
                bool isFirst = true;
                bool toAddValueState = true;
                ConfigurationValueAndTimes<BaseValue> current;

                // Worked example: rows A@100, C@250 and D@400, setting B over [200,350]. A lies
                // before the start and is not the last row, so it is skipped. C lies inside the
                // range and its predecessor A differs from B, so C is deleted. D is past the end,
                // and its predecessor C differs from B, so C is restored at 350. The result is
                // A@100, B@200, C@350, D@400.
                for (i = 0; i < length; i++)
                {
                    current = allRelevantValues[i];
                    if (current.StartTime >= endTimeStamp)// all relevant values are after the range to update
                    {
                        if (i == 0) //all relevant values are after the range to update
                        {
                            if (!current.Value.Equals(value)) //if the first Configuration value is different than value to set - break because there is nothing to update (insert the new value and break)  
                            {
                                break;
                            }
                            else //if the first Configuration value is the same as the value to set, we need to delete it because the new value range is contains it 
                            {
                                toDelete.Add(current);
                                break; //nothing to change in DB we just need to update all relevant configurations (and there is no more)
                            }
                        }
                        else //i > 0
                        {
                            // The previous row is the last one starting before endTimeStamp, so
                            // its value is the one in force when the range ends.
                            ConfigurationValueAndTimes<BaseValue> last = allRelevantValues[i - 1];
                            if (last.StartTime <= startTimeStamp) //previous configuration end time after value to update start time 
                            {
                                //[startTimeStamp - if endTimeStamp - endTimeStamp] => [--------------]                   [----------------]
                                //[startTimeStamp - --------------------------- endTimeStamp]      ,        [1][-----]
                                //                [-----previousConfiguration---] [configuration]
                                if (last.Value.Equals(value))
                                {
                                    toAddValueState = false;//in case configuration before and after the value to set have the same value, we don't need to add a new configuration value 
                                    break;                 //nothing to change in DB we just need to change all relevant configurations (and there is no more)
                                }
                                else
                                {
                                    // Here current already starts at or after the end, so this
                                    // means exactly at endTimeStamp. The next row then takes over
                                    // at the end and nothing needs restoring.
                                    if (current.StartTime <= endTimeStamp) // the new value range is within the next value range   
                                    {
                                        //nothing to do exit
                                        break;
                                    }
                                    else // the new confugration range is between the next configuration and the last configuration 
                                    { //update the next configuration start time to be endTimeStamp 
                                        // Restores the previous value at endTimeStamp so that the
                                        // new value covers only the range.
                                        current = new ConfigurationValueAndTimes<BaseValue>(last.Value, endTimeStamp);
                                        toAdd.Add(current);
                                        break;//no more configurations need to check
                                    }
                                }
                            }
                            else // last.StartTime > startTimeStamp
                            {

                                // The previous row lies inside the range and was handled earlier.
                                // If it carries the same value, restoring it at the end would
                                // change nothing.
                                if (last.Value.Equals(value)) //the value to set is equeal to the next configuration, so we don't need to do any thing 
                                {
                                    break;
                                }
                                else
                                {
                                    // As above, this is a row starting exactly at endTimeStamp,
                                    // which already ends the new value.
                                    if (current.StartTime <= endTimeStamp) // the new value range is within the next value range   
                                    {
                                        //nothing to do exit
                                        break;
                                    }
                                    else // the new confugration range is between the next configuration and the last configuration 
                                    { //update the next configuration start time to be endTimeStamp
                                        current = new ConfigurationValueAndTimes<BaseValue>(last.Value, endTimeStamp);
                                        toAdd.Add(current);
                                        break;//no more configurations need to check
                                    }
                                }
                            }
                        }
                    }
                    else if (current.StartTime >= startTimeStamp)// if the configuration start time is within the range (the end and start of configuration within the range)
                    {
                        if (isFirst) //in case this is the first configuration, max one configuration can be start with startTimeStamp 
                        {
                            // Only the first in-range row can sit exactly at startTimeStamp. If
                            // its value matches, that row serves and no insert is needed.
                            // Otherwise it is invalidated and the new row replaces it at the same
                            // time stamp.
                            if (current.StartTime == startTimeStamp)
                            {
                                if (current.Value.Equals(value))
                                {
                                    toAddValueState = false;
                                }
                                else
                                {
                                    toDelete.Add(current);
                                }

                            }
                            else //(current.StartTime > startTime
                            {
                                //[--------]                            [-------]
                                //  [----------------]        ------>     [---]
                                //[-----]
                                //--------------

                                //[-------]                            
                                //       [----------------]       ------>     
                                //[-----]
                                //------

                                //[--------]      [----------]      ------>          
                                //         [----------------]       
                                //[-----]         [-----]     
                                //    [----]


                                if (i > 0) //this case should be always true because if the current.StartTime > startTimeMs then i > 0 
                                {
                                    ConfigurationValueAndTimes<BaseValue> last = allRelevantValues[i - 1];
                                    // If the row before the range already carries the value, it
                                    // stays in force from startTimeStamp, so no new row is needed.
                                    if (last.Value.Equals(value)) //the last Configuration value is equals to value to set
                                    {
                                        toAddValueState = false;
                                    }
                                    // Either way the in-range row would interrupt the new value,
                                    // so it is invalidated.
                                    toDelete.Add(current);
                                }
                                else if (i == 0) // this case should never happen 
                                {
                                    //[-------]      ------>               [---------]
                                    //    [-------]                        [----------------] 
                                    toDelete.Add(current);
                                }
                            }
                            // Any later in-range rows fall to the else branch and are all
                            // invalidated.
                            isFirst = false;
                        }
                        else //if we in this else, region current.StartTime is between start and end times, so we delete it
                        {
                            //[--------]                            [-------]
                            //    [---]   [1][----]      ------>    
                            toDelete.Add(current);
                        }
                    }
                    else if (i == length - 1)//end of the list
                    {
                        // Rows before the start matter only when they are the last row. If the
                        // value in force is already the one being set, no row is inserted.
                        if (current.Value.Equals(value))
                        {
                            //    [--][2][--------]
                            //[--------------------]   ---->
                            toAddValueState = false;
                        }
                    }
                }

                if (i == length)// this case is only when we stop the loop because we in the last iteration
                {
                    // An end at PQZDateTime.MaxValue marks an open-ended range, so nothing is
                    // restored.
                    long endOfTimes = PQZDateTime.MaxValue.TicksTelroLor;

                    current = allRelevantValues[i - 1];

                    // The loop ran to the end without a break, so the last row starts before
                    // endTimeStamp. Example: a single row A@100, setting B over [200,300], adds
                    // A@300.
                    if (current.StartTime < endTimeStamp)
                    {
                        if (current.Value.Equals(value))
                        {
                            if (current.StartTime < startTimeStamp)
                            {
                                // If the matching row starts before the range, it already covers
                                // it. If it starts inside the range, the decision was made in the
                                // loop.
                                toAddValueState = false;
                            }
                        }
                        else if (endTimeStamp != endOfTimes)
                        {
                            current = new ConfigurationValueAndTimes<BaseValue>(current.Value, endTimeStamp);
                            toAdd.Add(current);
                        }
                    }
                }

                // delete values 
                foreach (ConfigurationValueAndTimes<BaseValue> config in toDelete)
                {
                    // Rows are matched by exact time stamp, so every valid row of this name and
                    // type at that tick is hidden.
                    ScriptQuery deleteQuery = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = 0 WHERE confName = @confName AND confType = @confType AND TimeStamp = @timestamp; ");
                    deleteQuery.AddParameter("confName", confName.ToString());
                    deleteQuery.AddParameter("confType", confName.ParameterType.ToString());
                    deleteQuery.AddParameter("timestamp", config.StartTime);
                    queries.Add(deleteQuery);
                }
                // add values 
                if (toAddValueState)
                {
                    // The new value starts at startTimeStamp. The invalidations above precede it
                    // in the batch, so a row invalidated at the same tick does not hide this one.
                    ScriptQuery addQuery = new ScriptQuery("INSERT INTO Conf_Configurations(confName, confType, confValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @startTimeStamp, 1); ");
                    addQuery.AddParameter("confName", confName.ToString());
                    addQuery.AddParameter("confType", confName.ParameterType.ToString());
                    addQuery.AddParameter("val", value.ToString());
                    addQuery.AddParameter("startTimeStamp", startTimeStamp);
                    queries.Add(addQuery);
                }
                if (toAdd.Count > 0)
                {
                    // toAdd holds at most one restore row, because each add in the loop is
                    // followed by a break and the add after the loop only runs when no break
                    // happened.
                    current = toAdd[0];
                    ScriptQuery addQuery = new ScriptQuery("INSERT INTO Conf_Configurations(confName, confType, confValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @startTimeStamp, 1); ");
                    addQuery.AddParameter("confName", confName.ToString());
                    addQuery.AddParameter("confType", confName.ParameterType.ToString());
                    addQuery.AddParameter("val", current.Value.ToString());
                    addQuery.AddParameter("startTimeStamp", current.StartTime);
                    queries.Add(addQuery);

                }

            }
            else// in case there no value, we just need to insert a new configruation value 
            {
                // With no valid rows, the value runs from startTimeStamp with no row at the end,
                // so endTimeStamp has no effect.
                ScriptQuery addQuery = new ScriptQuery("INSERT INTO Conf_Configurations(confName, confType, confValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @startTimeStamp, 1); ");
                addQuery.AddParameter("confName", confName.ToString());
                addQuery.AddParameter("confType", confName.ParameterType.ToString());
                addQuery.AddParameter("val", value.ToString());
                addQuery.AddParameter("startTimeStamp", startTimeStamp);
                queries.Add(addQuery);
            }

            //submit all changes 
            using (dataAgent = GetDataAgent())
            {
                // Uses a fresh data agent. Invalidations come before inserts in the list, and the
                // order matters when both use the same time stamp.
                dataAgent.ExecuteNonQuery(queries);
            }
            _connectionCounter--;

            if (confName is ChannelConfiguration) //if need to update channels configuration we need to build all channels from scratch 
            {
                BaseValue tempVal;
                // Only Basic, Mapping and Merge channels, or channels whose type cannot be read,
                // trigger a rebuild. Other channel types get neither a rebuild nor a cache update.
                if (this.TryGetChannelConfiguration(((ChannelConfiguration)confName).Channel, StandardConfigurationEnum.CHANNEL_TYPE, out tempVal))
                {
                    ChannelTypeEnum type = (ChannelTypeEnum)(tempVal as FENROBEXValue<byte>).Value;
                    if (type == ChannelTypeEnum.Basic || type == ChannelTypeEnum.Mapping
                                || type == ChannelTypeEnum.Merge)
                    {
                        BuildChannelConfiguration();
                    }
                }
                else
                    BuildChannelConfiguration();

            }
            else if (confName is NetworkFeederConfiguration)
            {
                BuildNetworkFeederConfiguration();
            }
            // Otherwise the cache takes the value in force after the last row: the previous value
            // restarted at the end, or the new value, unless a later row stays the last one.
            else if (toAdd.Count > 0 && allRelevantValues[allRelevantValues.Count - 1].StartTime < endTimeStamp)
            {
                // Example: row A@100, setting B over [200,300], gives toAdd A@300. The last row
                // (100) is before 300, so the cache holds A at 300.
                _configurationCache.SetConfiguration(confName, toAdd[0].Value, toAdd[0].StartTime);
            }
            else if (allRelevantValues.Count == 0 || allRelevantValues[allRelevantValues.Count - 1].StartTime < endTimeStamp)
            {//otherwise we just need to update the _configurationCache 
                // Example: with no rows, or row A@100 and setting B over [200, MaxValue], the
                // cache takes B at 200. When a row starts at or after the end, neither branch runs
                // and the cache keeps its entry.
                _configurationCache.SetConfiguration(confName, value, startTimeStamp);
            }


        }


        #endregion ISetValue

    }

}
