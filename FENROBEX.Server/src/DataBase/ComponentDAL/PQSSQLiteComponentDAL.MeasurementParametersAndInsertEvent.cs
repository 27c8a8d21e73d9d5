/*
 * Reads the measurement-parameter catalogue from the local SQLite database and writes events into
 * it. The parameter readers build SELECT statements over MeasurementParameters and
 * Historicaly_DataMapping and hand each reader to Build* helpers. Those helpers fill the caller's
 * collections or return the custom-parameter string. Each public method opens its own
 * SQLiteDataAgent on ConnectionString, and raises _connectionCounter before that and lowers it
 * after the work returns. InsertEvent runs under _insertEventLock: it first checks for an existing
 * event, then sends one batch. The batch inserts the Ev_Events row, reads back its row id, and
 * inserts a subtype row that reuses that id.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.Configurations.Utils;
using TelroLor;
using System.Text;
using FENROBEX.Server.Managers;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.ParameterOfUnit;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// this class is responsible for selecting all data from SQLite local database that we work on
    /// </summary>
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Fills standardParameters through the Build* helpers and sets customParameters. For each
        /// feeder in feederToTopology it queries, in order: feeder-level rows, network-level rows
        /// if the feeder maps to a network, support rows if the feeder is not empty, and channel
        /// rows if any channels are given. When there are no feeders but there are channels, one
        /// channel query runs with RF topology. After that, auto-calculated entries are pruned and
        /// the custom parameters are read. All queries share one connection and one transaction.
        /// </summary>
        public override void GetSupportedMeasurementParameters(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, 
            Dictionary<uint, uint> feederToNetworkMap, bool isInstant, long startTime, long endTime, bool isIgnoreParameterCalculationStatus, bool isRealTimeOperation,
            ref HashSet<string> standardParameters, out string customParameters)
        {
            // Only the non-instant builders add to this set. It is later passed to
            // RemoveAutoCalcParametersIfBaseParametersDontExists, so in instant mode that call
            // gets an empty set.
            HashSet<string> instantParams = new HashSet<string>();

            // An extra WHERE clause appended only to the non-instant queries, chosen by the span
            // endTime - startTime against BINARY_MAXIMUM_DURATION.
            string _binaryLimit = string.Empty;
            // For a span at or above the limit, rows with FetchDataMethodFlag 0 or 7 are dropped,
            // unless the calculation status is ignored; then no clause is added. For a span below
            // the limit, such rows stay unless the name contains '_B10MIN_'. For example, a flag-0
            // row named without '_B10MIN_' is kept, but the same row with '_B10MIN_' in its name
            // is dropped.
            if (!isIgnoreParameterCalculationStatus && (endTime - startTime) >= GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
                _binaryLimit = "AND FetchDataMethodFlag != 0 AND FetchDataMethodFlag != 7";
            else if ((endTime - startTime) < GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
                _binaryLimit = "AND ((FetchDataMethodFlag != 0 AND FetchDataMethodFlag != 7) OR (Parameter NOT LIKE '%_B10MIN_%'))";

            // Each list is a prefix and a suffix that wrap an inner WHERE condition: the query is
            // element 0, then the condition, then element 1. The channel variant also selects
            // SupportChannelType.
            List<string> instantQueryFromatForStd;
            List<string> instantQueryFromatForChs;
            // Instant queries filter on SupportInstant > 0 and never use the FetchDataMethodFlag
            // clause built above.
            if (isInstant)
            {
                instantQueryFromatForStd = new List<string>() { "SELECT Parameter,Quantity, SupportInstant FROM  MeasurementParameters  WHERE (", ") AND SupportInstant > 0" };
                instantQueryFromatForChs = new List<string>() { "SELECT Parameter, Quantity, SupportChannelType, SupportInstant FROM  MeasurementParameters  WHERE (", ") AND SupportInstant > 0" };
            }
            else
            {
                instantQueryFromatForStd = new List<string>() { "SELECT Parameter,Quantity, FetchDataMethodFlag FROM  MeasurementParameters  WHERE (", ") " + _binaryLimit };
                instantQueryFromatForChs = new List<string>() { "SELECT Parameter, Quantity, SupportChannelType, FetchDataMethodFlag FROM  MeasurementParameters  WHERE (", ") " + _binaryLimit };
            }
            SelectQuery _query = null;
            _connectionCounter++;
            // One connection and one transaction cover every read below, and the transaction is
            // committed once at the end.
            using (SQLiteDataAgent _da = new SQLiteDataAgent(ConnectionString))
            {
                _da.OpenConnection();
                _da.BeginTransaction();

                foreach (KeyValuePair<uint, TopologyEnum> kv in feederToTopology)
                {
                    // The map is passed by ref to the channel builders. It is recreated for each
                    // feeder, so entries never carry over from one feeder to the next.
                    Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>> _m = new Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>>();

                    TopologyEnum _topology = kv.Value;
                    // A feeder missing from notEmptyFeeders is treated as empty. This changes the
                    // name lists chosen for its topology, and its support query is skipped.
                    bool _isFakeFeeder = !notEmptyFeeders.Contains(kv.Key);
                    List<string> _feederTypeTech, _NetworkTypeTech, _feederTypeSupport, _networkTypeSupport;
                    // Produces the four name lists that the feeder, network and support inner
                    // queries are built from.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(_topology, _isFakeFeeder, out _feederTypeTech, out _NetworkTypeTech, out _feederTypeSupport, out _networkTypeSupport);
                    //fix parameter for feeder and fix network for feeder
                    String _innerQuery1 = PrepareSourceNetworkFeederInnerQuery(_feederTypeTech, null, false);
                    // The feeder-level rows are passed to the builders with the fixed index 1u
                    // rather than the feeder key.
                    _query = new SelectQuery(instantQueryFromatForStd[0] + _innerQuery1 + instantQueryFromatForStd[1]);
                    using (DbDataReader _reader = _da.ExecuteReader(_query))
                    {
                        if (isInstant)
                            BuildInstantElectricalParameters(_reader, 1u, ref standardParameters, isRealTimeOperation);
                        else
                            BuildElectericalParameters(_reader, 1u, ref standardParameters, ref instantParams);
                    }

                    // This stays 0 when the feeder has no network mapping. The channel builders
                    // below then receive 0 as the network index.
                    uint _realNetworkIndex = 0;
                    if (feederToNetworkMap.TryGetValue(kv.Key, out _realNetworkIndex))
                    {
                        String _innerQuery2 = PrepareSourceNetworkFeederInnerQuery(_NetworkTypeTech, null, true);
                        _query = new SelectQuery(instantQueryFromatForStd[0] + _innerQuery2 + instantQueryFromatForStd[1]);
                        using (DbDataReader _reader = _da.ExecuteReader(_query))
                        {
                            if (isInstant)
                                BuildInstantElectricalParameters(_reader, _realNetworkIndex, ref standardParameters, isRealTimeOperation, NETWORK_STR, FEEDER_STR);
                            else
                                BuildElectericalParameters(_reader, _realNetworkIndex, ref standardParameters, ref instantParams, NETWORK_STR, FEEDER_STR);
                        }
                    }

                    // Only feeders listed in notEmptyFeeders get this query. It combines the
                    // feeder and network support lists, and its rows are indexed by the feeder key
                    // itself.
                    if (!_isFakeFeeder)
                    {
                        String _inner3 = PrepareSourceNetworkFeederInnerQuery(_feederTypeSupport, _networkTypeSupport, true);

                        _query = new SelectQuery(instantQueryFromatForStd[0] + _inner3 + instantQueryFromatForStd[1]);
                        using (DbDataReader _reader = _da.ExecuteReader(_query))
                        {
                            if (isInstant)
                                BuildInstantElectricalParameters(_reader, kv.Key, ref standardParameters, isRealTimeOperation);
                            else
                                BuildElectericalParameters(_reader, kv.Key, ref standardParameters, ref instantParams);
                        }
                    }

                    // The channel SQL is the same for every feeder. It is re-run for each one
                    // because the builders attach the feeder key, network index and topology to
                    // the rows they read.
                    if (channels.Count > 0)
                    {
                        var _innerQuery3 = PrepareChannelInnerQuery();

                        _query = new SelectQuery(instantQueryFromatForChs[0] + _innerQuery3 + instantQueryFromatForChs[1]);
                        using (DbDataReader _reader = _da.ExecuteReader(_query))
                        {
                            if (isInstant)
                                BuildInstantChannelParameters(_reader, channels, kv.Key, _realNetworkIndex, _topology, isRealTimeOperation, ref _m, ref standardParameters);
                            else
                                BuildChannelParameters(_reader, endTime, channels, kv.Key, _realNetworkIndex, _topology, ref _m, ref standardParameters, ref instantParams);
                        }
                    }
                }

                //for RF fix parameter type (PHASE, L1-L2, ...) and source (CH)
                if (feederToTopology.Count == 0 && channels.Count > 0)
                {
                    // A fresh map for the single feeder-less pass.
                    Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>> _m = new Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>>();

                    String _innerQuery = PrepareChannelInnerQuery();
                    // With no feeders, the channel rows are built with feeder 0, network 0 and RF
                    // topology.
                    _query = new SelectQuery(instantQueryFromatForChs[0] + _innerQuery + instantQueryFromatForChs[1]);

                    using (DbDataReader _reader = _da.ExecuteReader(_query))
                    {
                        if (isInstant)
                            BuildInstantChannelParameters(_reader, channels, 0, 0, TopologyEnum.RF, isRealTimeOperation, ref _m, ref standardParameters);
                        else
                            BuildChannelParameters(_reader, endTime, channels, 0, 0, TopologyEnum.RF, ref _m, ref standardParameters, ref instantParams);
                    }
                }

                // This has to run after every standard and channel builder has filled both sets,
                // and before the custom query. It works on the completed standardParameters and
                // instantParams.
                RemoveAutoCalcParametersIfBaseParametersDontExists(ref standardParameters, ref instantParams);

                // Custom parameters do not depend on feeders or channels, so one query outside the
                // loop is enough.
                _query = new SelectQuery(PrepareCustomInnerQuery(isInstant));
                using (DbDataReader _reader = _da.ExecuteReader(_query))
                {
                    if (isInstant)
                        customParameters = BuildInstantCustomParameters(_reader);
                    else
                        customParameters = BuildCustomParameters(_reader);
                }

                // The transaction held only reads, so committing simply ends it before the
                // connection closes.
                _da.CommitTransaction();
                _da.CloseConnection();

                _da.Dispose();
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Runs only the non-instant custom-parameter query on its own connection and transaction,
        /// and returns the string that BuildCustomParameters produces.
        /// </summary>
        public override string GetAllCustomParameters(long startTime, long endTime)
        {
            SelectQuery _query = null;
            String _customParameters = string.Empty;
            _connectionCounter++;
            using (SQLiteDataAgent _da = new SQLiteDataAgent(ConnectionString))
            {
                _da.OpenConnection();
                _da.BeginTransaction();

                _query = new SelectQuery(PrepareCustomInnerQuery(false));
                using (DbDataReader _reader = _da.ExecuteReader(_query))
                {
                    _customParameters = BuildCustomParameters(_reader);
                }

                _da.CommitTransaction();
                _da.CloseConnection();

                _da.Dispose();
            }
            _connectionCounter--;
            return _customParameters;
        }          

        /// <summary>
        /// Lists every 'STD'-prefixed name in Historicaly_DataMapping. Names that differ only in
        /// quantity are collapsed into one string, the code without quantity followed by '#'-joined
        /// quantities. customParameters is then read with the non-instant custom query. No
        /// transaction is opened here. The connection is closed in the finally block even when a
        /// read throws.
        /// </summary>
        public override void GetAllMeasurementParametersThatHaveData(out List<string> standardParameters, out string customParameters)
        {
            // Keys are parsed parameters normalized to a 10-minute interval and QMAX. Values are
            // the quantities seen for that key.
            Dictionary<MeasurementParameterBase, HashSet<QuantityEnum>> _allParameters = new Dictionary<MeasurementParameterBase, HashSet<QuantityEnum>> { };           

            _connectionCounter++;
            using (SQLiteDataAgent _da = new SQLiteDataAgent(ConnectionString))
            {
                try
                {
                    _da.OpenConnection();                    

                    #region Std
                    SelectQuery _query = new SelectQuery( "SELECT ParameterName FROM Historicaly_DataMapping WHERE ParameterName LIKE 'STD%'");
                    using (DbDataReader _reader = _da.ExecuteReader(_query))
                    {
                        while (_reader.Read())
                        {
                            // Each name is parsed whole with type REAL4. Only its quantity is used
                            // after parsing, before the key is normalized.
                            MeasurementParameterBase _paramSet = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(
                                _reader.GetString(0),FENROBEXType.REAL4);

                            // The quantity is saved before it is overwritten, so the set records
                            // the real quantity while the key carries QMAX.
                            QuantityEnum _qunatityFromSet = _paramSet.Quantity;                            

                            // Setting a fixed interval and quantity on the key lets names that
                            // differ only in quantity map to the same dictionary entry.
                            _paramSet.SyncInterval = new SyncInterval(IntervalSynchronized.IS10MIN);
                            _paramSet.Quantity = QuantityEnum.QMAX;
                            HashSet<QuantityEnum> _quantitiesSetForParam;
                            if (!_allParameters.TryGetValue(_paramSet, out _quantitiesSetForParam))
                            {
                                _quantitiesSetForParam = new HashSet<QuantityEnum>();
                                _allParameters[_paramSet] = _quantitiesSetForParam;                                
                            }
                            _quantitiesSetForParam.Add(_qunatityFromSet);
                        }
                    }
                    standardParameters = new List<string> { };
                    foreach (KeyValuePair<MeasurementParameterBase, HashSet<QuantityEnum>> _pair in _allParameters)
                    {
                        String _stdString = _pair.Key.BuildCodeStrWithoutQuantity();
                        // Quantities are appended in set order. For example, {QMIN, QAVG} gives
                        // "code#QMIN#QAVG".
                        foreach (QuantityEnum _q in _pair.Value)
                        {
                            // Once QMAX appears, the whole string is rebuilt as the full
                            // QMIN/QMAX/QAVG trio and the loop stops. The result is then the same
                            // whatever order the set yields.
                            if (_q == QuantityEnum.QMAX)
                            {
                                _stdString = _pair.Key.BuildCodeStrWithoutQuantity() + "#QMIN#QMAX#QAVG";
                                break;
                            }
                            else
                                _stdString += "#" + _q.ToString();
                        }
                        standardParameters.Add(_stdString);
                    }
                    

                    // Uses the same non-instant custom query and builder as
                    // GetAllCustomParameters, on the connection that is already open.
                    _query = new SelectQuery(PrepareCustomInnerQuery(false));
                    using (DbDataReader _reader = _da.ExecuteReader(_query))
                    {
                        customParameters = BuildCustomParameters(_reader);
                    }
                    #endregion
                }
                catch
                {
                    throw;
                }
                finally
                {
                    _da.CloseConnection();
                    _da.Dispose();
                }
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Reads every row of MeasurementParameters into a ParameterOfUnit. Columns are read by
        /// ordinal, so the SELECT list order must match the getter indexes. Byte columns are cast
        /// straight to their enums without range checks.
        /// </summary>
        public override List<ParameterOfUnit> GetAllComponentParameters()
        {
            List<ParameterOfUnit> _result = new List<ParameterOfUnit>();
            _connectionCounter++;
            using (SQLiteDataAgent _da = new SQLiteDataAgent(ConnectionString))
            {
                try
                {
                    _da.OpenConnection();
                   
                    SelectQuery _query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details FROM MeasurementParameters");
                    using (DbDataReader _reader = _da.ExecuteReader(_query))
                    {
                        while (_reader.Read())
                        {
                            string _Parameter = _reader.GetString(0);
                            byte _Quantity = _reader.GetByte(1);
                            string _Interval = _reader.GetString(2);
                            byte _SupportInstant = _reader.GetByte(3);
                            byte _SupportFetchingMethod = _reader.GetByte(4);
                            byte _FetchDataMethodFlag = _reader.GetByte(5);
                            float _FetchingPeriod = _reader.GetFloat(6);
                            float _FetchingHistoricalPeriod = _reader.GetFloat(7);
                            bool _Resolution_2 = _reader.GetBoolean(8);
                            bool _Resolution_3 = _reader.GetBoolean(9);
                            byte _SupportChannelType = _reader.GetByte(10);
                            byte _fenrobexType = _reader.GetByte(11);
                            string Details = _reader.GetString(12);
                            
                            // The constructor takes the fetch flag (column 5) before the supported
                            // fetching method (column 4), which is the reverse of the column
                            // order.
                            ParameterOfUnit _currentComponentParameter = new ParameterOfUnit(_Parameter, _Quantity, _Interval, (SupportInstantParameterEnum)_SupportInstant, (FetchingMethodEnum)_FetchDataMethodFlag, (SupportFetchingMethodEnum)_SupportFetchingMethod
                                , _FetchingPeriod, _FetchingHistoricalPeriod, _Resolution_2, _Resolution_3, (SupportChannelTypeEnum)_SupportChannelType, Details, (FENROBEXType)_fenrobexType);                                                    

                            _result.Add(_currentComponentParameter);
                        }
                    }
                }
                catch (Exception )
                {                   
                    throw;
                }
                finally
                {

                    _da.CloseConnection();
                    _da.Dispose();
                }
            }
            _connectionCounter--;
            return _result;
        }

        #region Events
        /// <summary>
        /// insert event in SQLite database
        /// </summary> 
        /// <param name="eventBase">event base in system</param>
        /// <returns>ID of event inserted</returns>
        public override long InsertEvent(EventBase eventBase,bool insertAdditionalData)
        {
            // Returns the new or existing event ID, or Int64.MinValue if the batch reader yields
            // no row.
            if (eventBase == null)
                throw new Exception("Event must not be NULL");
            long _result = Int64.MinValue;
            // The existence check and the insert both happen inside this lock. Callers sharing the
            // lock cannot interleave between them.
            lock (_insertEventLock)
            {
                SystemEvent _systemEvent = null;
                PQEvent _pqEvent = null;

                List<ScriptQuery> _queryList = new List<ScriptQuery>();
                ScriptQuery _query;
                String _additionalData = null;

                // Not wrapped in using. Each exit path below closes and disposes the agent itself.
                SQLiteDataAgent _da = new SQLiteDataAgent(ConnectionString);
                _da.OpenConnection();
                _da.BeginTransaction();

                // For a duplicate, the existing ID comes back through _result. The transaction is
                // left uncommitted and nothing is written.
                if (IsEventAlreadyExist(eventBase, _da, out _result))
                {
                    _da.CloseConnection();
                    _da.Dispose();
                    return _result;
                }

                // The base row common to all event types. The subtype rows below take its row id
                // as their own key.
                _query = new ScriptQuery("INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@index,@class,@status,@generateBy,@note,@attachment,@filtered)");
                _query.AddParameter("index", eventBase.DeviceIndex);
                _query.AddParameter("class", (int)eventBase.Class);
                _query.AddParameter("status", (int)eventBase.Status);
                _query.AddParameter("generateBy", eventBase.GeneratedBy);
                _query.AddParameter("note", eventBase.Note);
                _query.AddParameter("attachment", eventBase.Attachments);
                _query.AddParameter("filtered", eventBase.IsMask);

                _queryList.Add(_query);

                // This comes right after the base insert, so the value read back is the Ev_Events
                // row id. The SELECT inserts nothing, so the subtype insert's last_insert_rowid()
                // still refers to that same row.
                _query = new ScriptQuery("SELECT last_insert_rowid()");
                _queryList.Add(_query);

                // An event that is neither SystemEvent nor PQEvent gets only the base row.
                if (eventBase is SystemEvent)
                {
                    _systemEvent = eventBase as SystemEvent;
                    // _additionalData stays null unless insertAdditionalData is set, so the column
                    // receives a null value.
                    if (insertAdditionalData)
                        _additionalData = PQZxmlWriter.WriteEventAdditionalData(_systemEvent, false);

                    _query = new ScriptQuery("INSERT INTO Ev_SystemEvents VALUES (last_insert_rowid(), @startTime, @severity, @additionalData)");
                    _query.AddParameter("startTime", _systemEvent.StartTime.TicksTelroLor);
                    _query.AddParameter("severity", (int)_systemEvent.Severity);
                    _query.AddParameter("additionalData", _additionalData);

                    _queryList.Add(_query);
                }
                else if (eventBase is PQEvent)
                {
                    _pqEvent = eventBase as PQEvent;
                    HashSet<int> _pqEventInstances = _pqEvent.Channels;
                    // Four fixed channel slots, filled in set enumeration order. Unused slots stay
                    // 0 and any channels past the fourth are dropped. For example, {2, 5} becomes
                    // 2, 5, 0, 0.
                    int[] _chSet = new int[4] { 0, 0, 0, 0 };
                    int i = 0;
                    foreach (int ch in _pqEventInstances)
                    {
                        if (i < 4)
                        {
                            _chSet[i] = ch;
                            i++;
                        }
                    }

                    HashSet<uint> _networkInstances = _pqEvent.Networks;
                    // The same slotting with three slots for networks. A fourth network and any
                    // later ones are not stored.
                    uint[] _networkSet = new uint[3] { 0, 0, 0 };
                    i = 0;
                    foreach (uint network in _networkInstances)
                    {
                        if (i < 3)
                        {
                            _networkSet[i] = network;

                            i++;
                        }
                    }

                    HashSet<uint> _feederInstances = _pqEvent.Feeders;
                    // The same three-slot scheme for feeders.
                    uint[] _feederSet = new uint[3] { 0, 0, 0 };
                    i = 0;
                    foreach (uint feeder in _feederInstances)
                    {
                        if (i < 3)
                        {
                            _feederSet[i] = feeder;
                            i++;
                        }
                    }

                    // A NaN deviation is bound as a database NULL (a null double is bound as NaN,
                    // which SQLite stores as NULL); any other value is bound as a number.
                    double? _deviation = null;
                    if (!float.IsNaN(_pqEvent.Deviation))
                        _deviation = _pqEvent.Deviation;

                    double? _activatethreshold = null;
                    if (!float.IsNaN(_pqEvent.ActivateThreshold))
                        _activatethreshold = _pqEvent.ActivateThreshold;

                    // When SystemIndexSet is null, the column gets the four-letter text "null",
                    // not a database NULL. Otherwise it gets the IDs joined by commas, e.g. {4, 9}
                    // gives "4,9".
                    String _idset = "null";
                    if (_pqEvent.SystemIndexSet != null)
                    {
                        _idset = string.Join(",", _pqEvent.SystemIndexSet);
                    }

                    // Missing phase objects are stored as 0.
                    byte _volPhases = 0, _currentPhases = 0;

                    if (_pqEvent.VoltagePhases != null)
                        _volPhases = _pqEvent.VoltagePhases.BytePhases;
                    if (_pqEvent.CurrentPhases != null)
                        _currentPhases = _pqEvent.CurrentPhases.BytePhases;

                    if (insertAdditionalData)
                        _additionalData = _pqEvent.AdditionalData;

                    StringBuilder _queryStr = new StringBuilder();
                    // ID is set from last_insert_rowid(), so the row in PQ_EVENT_TABLE shares the
                    // Ev_Events ID read back earlier.
                    _queryStr.Append("INSERT INTO ").Append(PQ_EVENT_TABLE).Append("(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (last_insert_rowid(), ");
                    _queryStr.Append("@startTime, @endTime, @duration, @confID, @userTag, @severity, @val, @deviation, @activateThreshold, @ch1, @ch2, @ch3, @ch4, @feeder1, @feeder2, @feeder3, @net1, @net2, @net3, @voltPhase, @currentPhase, @isAgg, @idSet, @additionalData);");

                    _query = new ScriptQuery(_queryStr.ToString());
                    _query.AddParameter("startTime", _pqEvent.StartTime.TicksTelroLor);
                    _query.AddParameter("endTime", _pqEvent.EndTime.TicksTelroLor);
                    _query.AddParameter("duration", _pqEvent.Duration.TicksTelroLor);
                    _query.AddParameter("confID", _pqEvent.ConfigurationID);
                    _query.AddParameter("userTag", (int)_pqEvent.UserTag);
                    _query.AddParameter("severity", (int)_pqEvent.Severity);
                    _query.AddParameter("val", _pqEvent.Value);
                    _query.AddParameter("deviation", _deviation);
                    _query.AddParameter("activateThreshold", _activatethreshold);
                    _query.AddParameter("ch1", _chSet[0]);
                    _query.AddParameter("ch2", _chSet[1]);
                    _query.AddParameter("ch3", _chSet[2]);
                    _query.AddParameter("ch4", _chSet[3]);
                    _query.AddParameter("feeder1", _feederSet[0]);
                    _query.AddParameter("feeder2", _feederSet[1]);
                    _query.AddParameter("feeder3", _feederSet[2]);
                    _query.AddParameter("net1", _networkSet[0]);
                    _query.AddParameter("net2", _networkSet[1]);
                    _query.AddParameter("net3", _networkSet[2]);
                    _query.AddParameter("voltPhase", _volPhases);
                    _query.AddParameter("currentPhase", _currentPhases);
                    _query.AddParameter("isAgg", _pqEvent.IsAggregated);
                    _query.AddParameter("idSet", _idset);
                    _query.AddParameter("additionalData", _additionalData);
                   
                    _queryList.Add(_query);
                }

                // Raised here because this method's own path counts the connection from this
                // point, not from where it was opened above.
                _connectionCounter++;
                try
                {
                    // All queued statements run as one batch inside the open transaction. The loop
                    // keeps the last value read, which is the row id returned by the SELECT.
                    using (DbDataReader _reader = _da.ExecuteReaderInMiddle(_queryList))
                    {
                        while (_reader.Read())
                            _result = _reader.GetInt64(0);
                    }
                    // The commit happens only after the reader has been drained. If execution
                    // throws, it is skipped and the connection is still closed in finally.
                    _da.CommitTransaction();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    _da.CloseConnection();
                    _da.Dispose();
                }

                _connectionCounter--;
            }
            return _result;
        }
        #endregion
    }
}
