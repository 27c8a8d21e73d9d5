using Common.Logging;
using Npgsql;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Configurations.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// FENROBEXPostgreSQLComponentDAL
    /// </summary>
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {

        /// <summary>
        /// Get measurement parameters
        /// </summary>
        /// <param name="channels">a list of available channels</param>
        /// <param name="notEmptyFeeders">a list of not empty feeders</param>
        /// <param name="feederToTopology">feeders to topology dictionary. The topology type of the feeders' network that will be calculated</param>
        /// <param name="feederToNetworkMap">the key is the feeder index, value the correct network</param>
        /// <param name="fetchingMethodEnum">the matching fetching method</param>
        /// <param name="customPrmsString">the custom parameters that will be fetched. If this parameter is null, all parameters will be fetched</param>
        /// <returns>a list of measurement parameters</returns>
        public override HashSet<MeasurementParameterBase> GetMeasuerementPrm(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint,uint> feederToNetworkMap, FetchingMethodEnum fetchingMethodEnum, out string customPrmsString)
        {
            HashSet<MeasurementParameterBase> result = new HashSet<MeasurementParameterBase>();
            SelectQuery selectQuery = null;
            List<string> prefixesList, suffixesList, postfixesList, customPrmsPrefix;
            short fetchingMethod = (short)fetchingMethodEnum;

            // The counter goes down only on the success path; an exception leaves it raised.
            _connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                try
                {
                    //Open connection to DB
                    postgreSQLDataAgent.OpenConnection();
                    // we need to open transaction to guarantee that all the measuremnt parameteres will be fetched at the same resolution
                    postgreSQLDataAgent.BeginTransaction();

                    //iterate over each feeder to indentify the source netwotk feeders that we want to calculate the parameters for
                    foreach (KeyValuePair<uint, TopologyEnum> feederTopology in feederToTopology)
                    {
                        TopologyEnum topology = feederTopology.Value;
                        // A feeder missing from notEmptyFeeders counts as having no data, and the
                        // topology util then returns lists for that state.
                        bool hasEmptyData = !notEmptyFeeders.Contains(feederTopology.Key);
                        // The suffix, prefix and postfix lists decide which parameter names each
                        // of the following queries matches.
                        TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, hasEmptyData, out suffixesList, out prefixesList, out postfixesList,out customPrmsPrefix);
                        //construct the source network feeder inner query of the feeder's network parameters
                        String sourceNetworkFeederInnerQuery = PrepareSourceNetworkFeederInnerQuery(suffixesList, null, false);

                        //build the output query
                        selectQuery = new SelectQuery(@"SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod" +
                                                      @" FROM " + MEASUREMENT_PARAMS + " " +
                                                      @" WHERE (" + sourceNetworkFeederInnerQuery + @") AND FetchDataMethodFlag = " + fetchingMethod);

                        //read the result from the parameters from DB and iterate over them
                        using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                        {

                            //build the parameter from row and append it to the HashSet
                            BuildInstantElectricalParameters(dataReader, 1, ref result,"","");
                        }
                        // if the feeder's network has sorces that also needed take the parameters for them
                        if (feederToNetworkMap.TryGetValue(feederTopology.Key, out uint sourceNetworkIndex))
                        {
                            //construct the source network feeder innner query
                            String sourceNetworkFeederInnerQuery2 = PrepareSourceNetworkFeederInnerQuery(prefixesList, null, true);

                            //build the output query
                            selectQuery = new SelectQuery(@"SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod" +
                                                      @" FROM " + MEASUREMENT_PARAMS + " " +
                                                      @" WHERE (" + sourceNetworkFeederInnerQuery2 + @") AND FetchDataMethodFlag = " + fetchingMethod);

                            //read the result from the parameters from DB and iterate over them
                            using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                            {
                                //build the parameter from row and append it to the HashSet
                                BuildInstantElectricalParameters(dataReader, sourceNetworkIndex, ref result, "","");
                            }
                        }
                        //if the feeder hold at least one valid parameter
                        if (!hasEmptyData)
                        {

                            //construct the source network feeder inner query of the feeder's parameters
                            String sourceNetworkFeederInnerQuery3 = PrepareSourceNetworkFeederInnerQuery(postfixesList, customPrmsPrefix, true);
                            //construct the query
                            selectQuery = new SelectQuery(@"SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod" +
                                                  @" FROM " + MEASUREMENT_PARAMS + " " +
                                                  @" WHERE (" + sourceNetworkFeederInnerQuery3 + @") AND FetchDataMethodFlag = " + fetchingMethod);

                            //read the result from the parameters from DB and iterate over them
                            using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                            {
                                //build the parameter from row ad append it to the HashSet
                                BuildInstantElectricalParameters(dataReader, feederTopology.Key, ref result, "","");
                            }
                        }
                    }
                    //if there are channels 
                    if (channels.Count > 0)
                    {
                        //construct the inner query of all the channels
                        String channelInnerQuery = PrepareChannelInnerQuery();
                        //build the query
                        selectQuery = new SelectQuery(@"SELECT Parameter,Quantity,Interval,SupportInstant,SupportChannelType,FetchingPeriod" +
                                              @" FROM " + MEASUREMENT_PARAMS + " " +
                                              @" WHERE (" + channelInnerQuery + @") AND FetchDataMethodFlag = " + fetchingMethod);

                        //read the result from the parameters from DB and iterate over them
                        using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                        {
                            //build the parameter from row ad append it to the HashSet
                            BuildInstantChannelParameters(dataReader, channels, ref result);
                        }
                    }
                    //build the query 
                    selectQuery = new SelectQuery(PrepareCustomInnerQuery(fetchingMethod));
                    // Custom parameters are always queried, even with no feeders or channels, so
                    // customPrmsString is always set on success.
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                    {
                        //build the parameter from row ad append it to the HashSet
                        customPrmsString = BuildInstantCustomParameters(dataReader);
                    }

                    //release transaction
                    postgreSQLDataAgent.CommitTransaction();
                }
                finally
                {
                    //release connection
                    if (postgreSQLDataAgent != null)
                    {
                        // Dispose runs here and again at the end of the using block, so the agent
                        // must tolerate a second Dispose.
                        postgreSQLDataAgent.Dispose();
                    }
                }
            }
            _connectionCounter--;
            return result;
        }

        /// <summary>
        /// Get measurement parameters for this time interval - Performance 
        /// </summary>
        /// <param name="timeInterval">time interval to get parameters' for</param>
        /// <returns>measurement parameters for this time interval</returns>
        public override HashSet<MeasurementParameterBase> GetMeasuerementParamsForInterval(float timeInterval)
        {
            HashSet<MeasurementParameterBase> result = new HashSet<MeasurementParameterBase>();
            // The interval is put into the SQL with the invariant culture, so the match depends on
            // exact float equality.
            ScriptQuery query = new ScriptQuery(@"SELECT Parameter FROM MeasurementParameters WHERE FetchingInterval = " + timeInterval.ToString(CultureInfo.InvariantCulture));
            _connectionCounter++;
            PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString);
            postgreSQLDataAgent.OpenConnection();
            try
            {
                using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        // Each parameter is built from its name alone with a block size of 100; no
                        // quantity or interval columns are read.
                        MeasurementParameterBase b1 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit((string)dataReader.GetString(0), FENROBEXType.REAL4, null);
                        
                        result.Add(b1);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            finally
            {
                postgreSQLDataAgent.CloseConnection();
                postgreSQLDataAgent.Dispose();
                _connectionCounter--;
            }
            return result;
        }

        /// <summary>
        /// Gets the supported measurement parameters according to nodes states
        /// </summary>
        /// <param name="channels">a list of available channels</param>
        /// <param name="notEmptyFeeders">a list of not empty feeders</param>
        /// <param name="feederToTopology">feeders to topology dictionary. The topology type of the feeders' network that will be calculated</param>
        /// <param name="isInstant">true when getting the parameters for instnat operation</param>
        /// <param name="isIgnoreParameterCalculationStatus">when true we should return all parameters without taking into account the parameters calcuting status</param>
        /// <param name="feederToNetworkMap">the key is the feeder index, value the correct network</param>
        /// <param name="startTime">start time</param>
        /// <param name="endTime">end time</param>
        /// <param name="standardParameters">the result</param>
        /// <param name="customParameters">custom parameters the RHV can support</param>
        public override void GetSupportedMeasurementParameters(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint,uint> feederToNetworkMap, bool isInstant, long startTime, long endTime, bool isIgnoreParameterCalculationStatus, bool isRealTimeOperation, ref HashSet<string> standardParameters, out string customParameters)
        {
            List<string> prefixesList, suffixesList, postfixesList, customPrmsPrefix;
            HashSet<string> channelAutoCalcParameters = new HashSet<string>();
            String calculatingStatusCondition = String.Empty;
            //when perfoeming instant opertaion 
            if (!isIgnoreParameterCalculationStatus)
            {
                //filter out the perameter that are beeing calculated during this time
                if ((endTime - startTime) >= GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
                {
                    // For long ranges (at least BINARY_MAXIMUM_DURATION) parameters fetched on
                    // demand or online are excluded, unless the caller asked to ignore calculation
                    // status.
                    calculatingStatusCondition = "AND FetchDataMethodFlag != " + (short)FetchingMethodEnum.Binary_On_Demand + " AND FetchDataMethodFlag != " + (short)FetchingMethodEnum.OnLine;
                }

            }
            // Min might be EFC_B10MIN_x_y_MIN.
            if ((endTime - startTime) < GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
            {
                // For short ranges, on demand and online parameters are still allowed unless their
                // name contains _B10MIN_. This overrides the condition set above even when status
                // is ignored.
                calculatingStatusCondition = "AND ((FetchDataMethodFlag != " + (short)FetchingMethodEnum.Binary_On_Demand + " AND FetchDataMethodFlag != " + (short)FetchingMethodEnum.OnLine + ") OR (Parameter NOT LIKE '%_B10MIN_%'))";
            }

            //construct the outer query string
            List<string> stdOuterQueryString;
            List<string> customOuterQueryString;

            // Instant requests only keep rows with SupportInstant above 0 and ignore the time
            // based condition.
            if (isInstant)
            {
                stdOuterQueryString = new List<String>(new String[] { @"SELECT Parameter,Quantity, SupportInstant" +
                                                                  @" FROM  MeasurementParameters " + 
                                                                  @" WHERE (", ") AND SupportInstant > 0" });
                customOuterQueryString = new List<String>(new String[] { @"SELECT Parameter, Quantity, SupportChannelType, SupportInstant" +
                                                                  @" FROM  MeasurementParameters " + 
                                                                  @" WHERE (", ") AND SupportInstant > 0" });
            }
            else
            {
                stdOuterQueryString = new List<String>(new String[] { @"SELECT Parameter,Quantity, FetchDataMethodFlag" +
                                                                  @" FROM  MeasurementParameters " +
                                                                  @" WHERE (", ") " + calculatingStatusCondition });
                customOuterQueryString = new List<String>(new String[] { @"SELECT Parameter, Quantity, SupportChannelType, FetchDataMethodFlag" +
                                                                  @" FROM  MeasurementParameters " +
                                                                  @" WHERE (", ") " + calculatingStatusCondition });
            }


            SelectQuery selectQuery = null;
            this._connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // we need to open transaction to guarantee that all the measuremnt parameteres will be fetched at the same resolution
                postgreSQLDataAgent.OpenConnection();
                // All queries share one transaction so they read one consistent view of the
                // parameters table.
                postgreSQLDataAgent.BeginTransaction();
                //iterate over each feeder to discover the relevant sources
                foreach (KeyValuePair<uint, TopologyEnum> feederTopology in feederToTopology)
                {
                    // The tag configuration map is rebuilt for each feeder, so channel parameters
                    // are matched against that feeder's topology only.
                    Dictionary<Tuple<uint, uint>,Tuple<TagConfigEnum, string>> categoryToTagConfig1 = new Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>>();
                    TopologyEnum topology = feederTopology.Value;
                    bool hasEmptyData = !notEmptyFeeders.Contains(feederTopology.Key);
                    //get prefixes
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, hasEmptyData, out suffixesList, out prefixesList, out postfixesList,out customPrmsPrefix);
                    //construct the source network feeder innner query
                    String sourceNetworkFeederInnerQuery = PrepareSourceNetworkFeederInnerQuery(suffixesList, null, false);

                    //construct the query
                    selectQuery = new SelectQuery(stdOuterQueryString[0] + sourceNetworkFeederInnerQuery + stdOuterQueryString[1]);

                    //read the result from the parameters from DB and iterate over them
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                    {
                        //build the parameter from row and append it to the list
                        if (isInstant)
                        {
                            // Rows with no network or feeder prefix are tied to index 1.
                            BuildInstantElectricalParameters(dataReader, 1, ref standardParameters, isRealTimeOperation,"","");
                        }
                        else
                        {
                            BuildElectericalParameters(dataReader, 1, ref standardParameters, ref channelAutoCalcParameters,"","");
                        }
                    }
                    //if the feeder's network has sorces that also needed take the parameters for them
                    if (feederToNetworkMap.TryGetValue(feederTopology.Key, out uint sourceNetworkIndex))
                    {
                        //construct the source network feeder innner query
                        String sourceNetworkFeederInnerQuery2 = PrepareSourceNetworkFeederInnerQuery(prefixesList, null, true);
                        //constuct the query
                        selectQuery = new SelectQuery(stdOuterQueryString[0] + sourceNetworkFeederInnerQuery2 + stdOuterQueryString[1]);
                        //read the result from the parameters from DB and iterate over them
                        using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                        {
                            //build the parameter from row and append it to the list
                            if (isInstant)
                            {
                                // Parameters of the source network are named with the network and
                                // feeder labels, under the mapped network index.
                                BuildInstantElectricalParameters(dataReader, sourceNetworkIndex, ref standardParameters, isRealTimeOperation,NETWORK_STR,FEEDER_STR);
                            }
                            else
                            {
                                BuildElectericalParameters(dataReader, sourceNetworkIndex, ref standardParameters, ref channelAutoCalcParameters,NETWORK_STR,FEEDER_STR);
                            }
                        }
                    }
                    //if the feeder has at least one valid data
                    if (!hasEmptyData)
                    {
                        //construct the source network feeder innner query
                        String sourceNetworkFeederInnerQuery3 = PrepareSourceNetworkFeederInnerQuery(postfixesList,customPrmsPrefix, true);
                        //constuct the query
                        selectQuery = new SelectQuery(stdOuterQueryString[0] + sourceNetworkFeederInnerQuery3 + stdOuterQueryString[1]);
                        //read the result from the parameters from DB and iterate over them
                        using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                        {
                            //build the parameter from row and append it to the list
                            if (isInstant)
                            {
                                BuildInstantElectricalParameters(dataReader, feederTopology.Key, ref standardParameters, isRealTimeOperation,"","");
                            }
                            else
                            {
                                BuildElectericalParameters(dataReader, feederTopology.Key, ref standardParameters, ref channelAutoCalcParameters,"","");
                            }
                        }
                    }

                    // Channel parameters are queried once per feeder, using the feeder key and the
                    // source network index for the feeder.
                    if (channels.Count > 0)
                    {
                        //construct the channels innner query
                        String channelInnerQuery = PrepareChannelInnerQuery();
                        //constuct the query
                        selectQuery = new SelectQuery(customOuterQueryString[0] + channelInnerQuery + customOuterQueryString[1]);
                        //read the result from the parameters from DB and iterate over them
                        using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                        {
                            //build the parameter from row and append it to the list
                            if (isInstant)
                            {
                                // sourceNetworkIndex is 0 when the feeder has no mapped network,
                                // because TryGetValue then yields the default value.
                                BuildInstantChannelParameters(dataReader, channels, feederTopology.Key, sourceNetworkIndex, topology, isRealTimeOperation, ref categoryToTagConfig1, ref standardParameters);
                            }
                            else
                            {
                                BuildChannelParameters(dataReader, endTime, channels, feederTopology.Key, sourceNetworkIndex, topology, ref categoryToTagConfig1, ref standardParameters, ref channelAutoCalcParameters);
                            }
                        }
                    }
                }
                // With no feeders the loop never runs, so channel parameters are fetched once here
                // with feeder 0, network 0 and an empty topology.
                if (feederToTopology.Count == 0 && channels.Count > 0)
                {
                    Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>> categoryToTagConfig1 = new Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>>();
                    //construct the channels innner query
                    String channelInnerQuery = PrepareChannelInnerQuery();
                    //constuct the query
                    selectQuery = new SelectQuery(customOuterQueryString[0] + channelInnerQuery + customOuterQueryString[1]);
                    //read the result from the parameters from DB and iterate over them
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                    {
                        //build the parameter from row and append it to the list
                        if (isInstant)
                        {
                            BuildInstantChannelParameters(dataReader, channels, 0, 0, TopologyEnum.TOPOLOGY_EMPTY, isRealTimeOperation, ref categoryToTagConfig1, ref standardParameters);
                        }
                        else
                        {
                            BuildChannelParameters(dataReader, endTime, channels, 0, 0, TopologyEnum.TOPOLOGY_EMPTY, ref categoryToTagConfig1, ref standardParameters, ref channelAutoCalcParameters);
                        }

                    }
                }
                // Auto calculated channel parameters are dropped when their base parameters were
                // not found, which is why this runs only after all feeders and channels have been
                // collected.
                RemoveAutoCalcParametersIfBaseParametersDontExists(ref standardParameters, ref channelAutoCalcParameters);

                //constuct the query
                selectQuery = new SelectQuery(PrepareCustomInnerQuery(isInstant));
                using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                {
                    if (isInstant)
                    {
                        customParameters = BuildInstantCustomParameters(dataReader);
                    }
                    else
                    {
                        customParameters = BuildCustomParameters(dataReader);
                    }
                }

                //release transaction
                postgreSQLDataAgent.CommitTransaction();
                postgreSQLDataAgent.CloseConnection();
                postgreSQLDataAgent.Dispose();
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Gets all available  custom parameters reports possible with the given start and end time in the database
        /// </summary>
        /// <param name="startTime">start time</param>
        /// <param name="endTime">end time</param>
        /// <returns>a string that represents all relevant custom parameters</returns>

        public override string GetAllCustomParameters(long startTime, long endTime)
        {
            SelectQuery selectQuery = null;
            string customParameters = String.Empty;
            this._connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();
                // A transaction is opened around the single read, matching the other parameter
                // queries.
                postgreSQLDataAgent.BeginTransaction();
                //constuct the query
                selectQuery = new SelectQuery(PrepareCustomInnerQuery(false));

                using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                {
                    customParameters = BuildCustomParameters(dataReader);
                }
                postgreSQLDataAgent.CommitTransaction();
                postgreSQLDataAgent.CloseConnection();
                postgreSQLDataAgent.Dispose();
            }
            _connectionCounter--;
            return customParameters;
        }

        /// <summary>
        /// Gets all available parameters that have data in the database
        /// </summary>
        /// <returns>a list of string each one of them reprsenst an available report</returns>
        public override void GetAllMeasurementParametersThatHaveData(out List<string> standardParameters, out string customParameters)
        {
            // Parameters are grouped with Quantity set to Q_ALL and a GroupBy interval, so names
            // that differ only by quantity fall under one key and their quantities are gathered
            // into one set.
            Dictionary<MeasurementParameterBase, HashSet<QuantityEnum>> result = new Dictionary<MeasurementParameterBase, HashSet<QuantityEnum>>();
            this._connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    //Open connection to DB
                    postgreSQLDataAgent.OpenConnection();
                    // Only mapping rows whose name starts with STD are read, which keeps custom
                    // parameters out of this list.
                    SelectQuery selectQuery = new SelectQuery(@"SELECT ParameterName FROM Historicaly_DataMapping " +
                                                 @"WHERE ParameterName LIKE " + "'STD%'");
                    //read the result from the parameters from DB and iterate over them
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                    {
                        while (dataReader.Read())
                        {
                            //build the parameter
                            MeasurementParameterBase b1 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit((string)dataReader.GetString(0), FENROBEXType.REAL4, null);
                            // The real quantity is saved before the key is normalised, since the
                            // key's Quantity is overwritten with Q_ALL.
                            QuantityEnum quantity = b1.Quantity;
                            b1.SyncInterval = new SyncInterval(IntervalSynchronized.GroupBy);
                            b1.Quantity = QuantityEnum.Q_ALL;
                            HashSet<QuantityEnum> newQuantities;
                            if (!result.TryGetValue(b1, out newQuantities))
                            {
                                newQuantities = new HashSet<QuantityEnum>();
                                //add new value
                                result[b1] = newQuantities;
                            }
                            //paramter found add it
                            newQuantities.Add(quantity);
                        }
                    }

                    standardParameters = new List<string>();
                    foreach (var item in result)
                    {
                        string str = item.Key.BuildCodeStrWithoutQuantity();
                        foreach (QuantityEnum quantity in item.Value)
                        {
                            // If Q_ALL appears, the entry is reset to the fixed QMIN, QMAX and
                            // QAVG list and any quantities already added are discarded.
                            if (quantity == QuantityEnum.Q_ALL)
                            {
                                str = item.Key.BuildCodeStrWithoutQuantity() + "#QMIN#QMAX#QAVG";
                                break;
                            }
                            else
                            {
                                // Example: quantities QMIN and QAVG give name#QMIN#QAVG, in the
                                // set's enumeration order.
                                str = str + "#" + quantity.ToString();
                            }
                        }
                        standardParameters.Add(str);
                    }


                    //constuct the query
                    selectQuery = new SelectQuery(PrepareCustomInnerQuery(false));
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                    {
                        customParameters = BuildCustomParameters(dataReader);
                    }
                }
                finally
                {
                    //release connection
                    postgreSQLDataAgent.CloseConnection();
                    postgreSQLDataAgent.Dispose();
                }
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Get all the component paramaters
        /// </summary>
        /// <returns>all the component paramaters</returns>
        public override List<ParameterOfUnit> GetAllComponentParameters()
        {
            List<ParameterOfUnit> result = new List<ParameterOfUnit>();
            _connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    //Open connection to DB
                    postgreSQLDataAgent.OpenConnection();
                    //build the query string
                    SelectQuery selectQuery = new SelectQuery(@"SELECT Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details FROM " + MEASUREMENT_PARAMS);

                    //read the result from  data base
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                    {
                        while (dataReader.Read())
                        {
                            string paramStr = (string)dataReader.GetString(0);
                            // Every numeric column is read as byte or float, so the table columns
                            // must match those types or the reader throws.
                            byte quantity = dataReader.GetByte(1);
                            string interval = (string)dataReader.GetString(2);
                            byte supportInstant = (byte)dataReader.GetByte(3);
                            byte supportFetchMethod = (byte)dataReader.GetByte(4);
                            byte fetchDataMethdFlag = (byte)dataReader.GetByte(5);
                            float fetchingPeriod = (float)dataReader.GetFloat(6);
                            float fetchingHistoricalPeriod = (float)dataReader.GetFloat(7);
                            bool resolution_2 = (bool)dataReader.GetBoolean(8);
                            bool resolution_3 = (bool)dataReader.GetBoolean(9);
                            byte supportChannelType = (byte)dataReader.GetByte(10);
                            byte fenrobexType = (byte)dataReader.GetByte(11);
                            string details = (string)dataReader.GetString(12);
                            ParameterOfUnit pou = new ParameterOfUnit(paramStr, quantity, interval, (SupportInstantParameterEnum)supportInstant, (FetchingMethodEnum)fetchDataMethdFlag, (SupportFetchingMethodEnum)supportFetchMethod,
                                fetchingPeriod, fetchingHistoricalPeriod, resolution_2, resolution_3, (SupportChannelTypeEnum)supportChannelType, details, (FENROBEXType)fenrobexType);
                            result.Add(pou);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    //release connection
                    postgreSQLDataAgent.CloseConnection();
                    postgreSQLDataAgent.Dispose();
                }
            }
            _connectionCounter--;
            return result;
        }

        /// <summary>
        /// Get all param of specific group
        /// </summary>
        /// <param name="group">group</param>
        /// <returns>param of specific group</returns>
        public override List<ParameterOfUnit> GetParametersOfGroup(Group group)
        {
            List<ParameterOfUnit> result = new List<ParameterOfUnit>();
            _connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    //Open connection to DB
                    postgreSQLDataAgent.OpenConnection();
                    //build the query string
                    SelectQuery selectQuery = new SelectQuery(@"SELECT Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details FROM " + MEASUREMENT_PARAMS + " " +
                               @"Where Parameter LIKE '%STD_" + group.ToString() + "%'");

                    //read the result from  data base
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                    {
                        while (dataReader.Read())
                        {
                            string paramStr = (string)dataReader.GetString(0);
                            byte quantity = dataReader.GetByte(1);
                            string interval = (string)dataReader.GetString(2);
                            byte supportInstant = (byte)dataReader.GetByte(3);
                            byte supportFetchMethod = (byte)dataReader.GetByte(4);
                            byte fetchDataMethdFlag = (byte)dataReader.GetByte(5);
                            float fetchingPeriod = (float)dataReader.GetFloat(6);
                            float fetchingHistoricalPeriod = (float)dataReader.GetFloat(7);
                            bool resolution_2 = (bool)dataReader.GetBoolean(8);
                            bool resolution_3 = (bool)dataReader.GetBoolean(9);
                            byte supportChannelType = (byte)dataReader.GetByte(10);
                            byte fenrobexType = (byte)dataReader.GetByte(11);
                            string details = (string)dataReader.GetString(12);
                            ParameterOfUnit pou = new ParameterOfUnit(paramStr, quantity, interval, (SupportInstantParameterEnum)supportInstant, (FetchingMethodEnum)fetchDataMethdFlag,
                                (SupportFetchingMethodEnum)supportFetchMethod, fetchingPeriod, fetchingHistoricalPeriod, resolution_2, resolution_3, (SupportChannelTypeEnum)supportChannelType, details, (FENROBEXType)fenrobexType);
                            result.Add(pou);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    //release connection
                    postgreSQLDataAgent.CloseConnection();
                    postgreSQLDataAgent.Dispose();
                }
            }
            _connectionCounter--;
            return result;
        }

        /// <summary>
        /// Inserts a new event to the DB
        /// If Insert additional data is true it uses root event in order to get additional data
        /// </summary>
        /// <param name="eventBase">Event to inert</param>
        /// <param name="insertAdditionalData">Whether to insert additional data</param>        
        public override long InsertEvent(EventBase eventBase, bool insertAdditionalData)
        {
            // A null event is rejected before any connection is opened.
            if (eventBase == null)
            {
                throw new Exception("Event must not be NULL");
            }

            // Int64.MinValue is returned only when the batch produces no row to read, so callers
            // can tell that no id was obtained.
            long result = Int64.MinValue;

            // Inserts are serialized so the duplicate check and the insert cannot interleave with
            // another insert on this instance.
            lock (_insertEventLock)
            {

                SystemEvent sysEvent = null;
                PQEvent pqEvent = null;
                string strQuery;


                List<ScriptQuery> queries = new List<ScriptQuery>();

                PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString);
                //Open connection to DB
                postgreSQLDataAgent.OpenConnection();
                //we need to open transaction to guarantee that all the measuremnt parameteres will be fetched at the same resolution
                postgreSQLDataAgent.BeginTransaction();

                // A duplicate event is not inserted again; the id of the stored event comes back
                // through result and the open transaction is left uncommitted when the connection
                // is closed.
                if (IsEventAlreadyExist(eventBase, postgreSQLDataAgent, out result))
                {
                    postgreSQLDataAgent.CloseConnection();
                    postgreSQLDataAgent.Dispose();
                    return result;
                }

                // Insert to Ev_Events table
                strQuery = @"INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (" + eventBase.DeviceIndex.ToString() +
                                                                                                                    "," + (int)eventBase.Class +
                                                                                                                    ",@status,@generateBy,@note,@attachment,@filtered)";
                ScriptQuery query = new ScriptQuery(strQuery);
                query.AddParameter("status", (int)eventBase.Status);
                query.AddParameter("generateBy", eventBase.GeneratedBy);
                query.AddParameter("note", eventBase.Note);
                query.AddParameter("attachment", eventBase.Attachments);
                query.AddParameter("filtered", eventBase.IsMask);

                queries.Add(query);

                string additionalData = null;

                // Event In Event_Event or Event_Sytems
                if (eventBase is SystemEvent)
                {
                    sysEvent = eventBase as SystemEvent;
                    if (insertAdditionalData)
                        additionalData = FENROBEX.PQZxml.PQZxmlWriter.WriteEventAdditionalData(sysEvent, false);


                    // lastval() takes the identity generated by the Ev_Events insert earlier in
                    // the same batch and session, so this row must run after that insert and on
                    // the same connection.
                    strQuery = @"INSERT INTO Ev_SystemEvents VALUES (" +

                               @"lastval(), " +
                               sysEvent.StartTime.TicksTelroLor + ", " +
                               sysEvent.Severity + ", " +
                               @"@additionalData)";
                }
                else if (eventBase is PQEvent)
                {
                    pqEvent = eventBase as PQEvent;

                    HashSet<int> channels = pqEvent.Channels;
                    // Only the first four channels of the set are stored; extra channels are
                    // dropped, and unused slots stay 0.
                    int[] channelsArray = new int[4];
                    int counter = 0;

                    foreach (int index in channels)
                    {
                        if (counter < 4)
                        {
                            channelsArray[counter] = index;
                            counter++;
                        }
                    }

                    var nets = pqEvent.Networks;
                    // Only the first three networks are kept, and unused slots stay 0. Feeders
                    // below follow the same rule.
                    uint[] networksArray = new uint[3];
                    counter = 0;

                    foreach (uint net in nets)
                    {
                        if (counter < 3)
                        {
                            networksArray[counter] = net;
                            counter++;
                        }
                    }

                    var feeders = pqEvent.Feeders;
                    uint[] feedersArray = new uint[3];
                    counter = 0;

                    foreach (uint feed in feeders)
                    {
                        if (counter < 3)
                        {
                            feedersArray[counter] = feed;
                            counter++;
                        }
                    }

                    // NaN is written as the SQL literal null; any other value is written with
                    // float.ToString() using the invariant culture.
                    string activateThreshold = "null";
                    if (!Single.IsNaN(pqEvent.ActivateThreshold))
                    {
                        activateThreshold = pqEvent.ActivateThreshold.ToString(CultureInfo.InvariantCulture);
                    }

                    string deviation = "null";
                    if (!Single.IsNaN(pqEvent.Deviation))
                    {
                        deviation = pqEvent.Deviation.ToString(CultureInfo.InvariantCulture);
                    }

                    // The index set is stored as one comma joined list; a null set becomes the SQL
                    // literal null.
                    string idSet = "null";
                    if (pqEvent.SystemIndexSet != null)
                    {
                        idSet = "'" + String.Join(",", pqEvent.SystemIndexSet) + "'";
                    }

                    // Missing phase objects are stored as 0.
                    byte voltPhase = 0;
                    if (pqEvent.VoltagePhases != null)
                    {
                        voltPhase = pqEvent.VoltagePhases.BytePhases;
                    }

                    byte currPhase = 0;
                    if (pqEvent.CurrentPhases != null)
                    {
                        currPhase = pqEvent.CurrentPhases.BytePhases;
                    }

                    if (insertAdditionalData)
                        additionalData = pqEvent.AdditionalData;


                    StringBuilder strBuilder = new StringBuilder();

                    // The PQ event row takes the Ev_Events id through lastval(), so it depends on
                    // the Ev_Events insert being the first query in the batch.
                    strBuilder.Append("INSERT INTO ").Append(PQ_EVENT_TABLE).
                        Append("(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, " +
                               "CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (lastval(), ");

                    strBuilder.Append(pqEvent.StartTime.TicksTelroLor).Append(", ").Append(pqEvent.EndTime.TicksTelroLor).Append(", ");
                    strBuilder.Append(pqEvent.Duration.TicksTelroLor).Append(", ").Append(pqEvent.ConfigurationID).Append(", ").Append(pqEvent.UserTag);

                    strBuilder.Append(", ").Append(pqEvent.Severity).Append(", ").Append(pqEvent.Value.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(deviation).Append(",").Append(activateThreshold);
                    strBuilder.Append(", ").Append(channelsArray[0]).Append(", ").Append(channelsArray[1]).Append(", ").Append(channelsArray[2]).Append(", ").Append(channelsArray[3]);
                    strBuilder.Append(", ").Append(feedersArray[0]).Append(", ").Append(feedersArray[1]).Append(", ").Append(feedersArray[2]).Append(", ").Append(networksArray[0]);
                    strBuilder.Append(", ").Append(networksArray[1]).Append(", ").Append(networksArray[2]).Append(", ").Append(voltPhase).Append(", ").Append(currPhase);
                    strBuilder.Append(", ").Append(pqEvent.IsAggregated).Append(", ").Append(idSet).Append(", @additionalData);");

                    strQuery = strBuilder.ToString();
                }

                // Both SystemEvent and PQEvent paths set strQuery and a placeholder, and
                // additionalData stays null unless insertAdditionalData is true.
                query = new ScriptQuery(strQuery);
                query.AddParameter("additionalData", additionalData);

                queries.Add(query);
                // Only the last query of the batch opens a reader: it reads back the new event id.
                queries.Add(new ScriptQuery("SELECT lastval()"));

                _connectionCounter++;
                try
                {
                    // The Ev_Events insert and the detail insert run as one batch in one
                    // transaction, so a failure in the second insert leaves no orphan Ev_Events
                    // row once the transaction is rolled back.
                    using (DbDataReader dataReader = postgreSQLDataAgent.ExecuteReader(queries))
                    {
                        while (dataReader.Read())
                        {
                            // Only the value from the last row read is kept as the new event id.
                            result = dataReader.GetInt64(0);
                        }
                    }
                    //release transaction
                    postgreSQLDataAgent.CommitTransaction();
                }
                finally
                {
                    //release connection
                    postgreSQLDataAgent.CloseConnection();
                    postgreSQLDataAgent.Dispose();
                }
                _connectionCounter--;
            }
            return result;
        }

    }
}
