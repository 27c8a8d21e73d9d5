/*
 * Defines data carriers for the server's database layer and a configuration cache that can be used
 * from several threads. ParameterDataContainer keeps a list of positions, and each position holds
 * a dictionary from a quantity (sample, average, min, max) to that quantity's parameter data. The
 * Add methods append positions, AddDictionaryInIndex overwrites or appends them, and the getters
 * read them back by position. PrmsDataPercentage collects group sizes and durations, then turns
 * them into a weighted data-availability percentage for a time range. ConfigurationCacheBase keeps
 * one value and start time per configuration parameter in two dictionaries, one for standard
 * parameters keyed by enum and one for custom parameters keyed by the parameter object, and each
 * dictionary has its own reader-writer lock.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// Each list entry is one position, and its dictionary holds only the quantities that were
    /// recorded for it. The enumerator is non-generic, so a foreach over the container yields each
    /// position's dictionary typed as object.
    /// </summary>
    public class ParameterDataContainer<T> : IEnumerable
    {
        /// <summary>
        /// The list index is the position number used by every getter. The property has no setter,
        /// but the list itself can be changed, and RemoveAt and RemoveRange renumber all later
        /// positions.
        /// </summary>
        public List<Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>>> ParameterDataAndTimeRangeListMap { get; }
        
        public List<MeasurementParameterBase> MsrPrmsList { get; set; }

        /// <summary>
        /// Starting with an empty list lets the Add methods append without a null check.
        /// GetNumOfPrms then reports 0.
        /// </summary>
        public ParameterDataContainer()
        {
            ParameterDataAndTimeRangeListMap = new List<Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>>>();
        }

        /// <summary>
        /// Appends a position whose only key is QSAMPLE, so asking GetQuantityPrmDataInPosition for
        /// QAVG at that position returns false.
        /// </summary>
        public void AddSamplePrm(ParameterDataAndTimeRange<T> prmDataSAMPLE)
        {
            var quantityToPrmDataMap = new Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>>();
            quantityToPrmDataMap.Add(QuantityEnum.QSAMPLE, prmDataSAMPLE);
            ParameterDataAndTimeRangeListMap.Add(quantityToPrmDataMap);
        }

        /// <summary>
        /// Appends a position whose only key is QAVG.
        /// </summary>
        public void AddAvgPrm(ParameterDataAndTimeRange<T> prmDataAVG)
        {
            var quantityToPrmDataMap = new Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>>
            {
                {QuantityEnum.QAVG, prmDataAVG}
            };
            ParameterDataAndTimeRangeListMap.Add(quantityToPrmDataMap);
        }

        /// <summary>
        /// Pairs the two lists by index, and prmDataList.Count sets the number of pairs. A shorter
        /// quantityList throws ArgumentOutOfRangeException, and a repeated quantity makes
        /// Dictionary.Add throw ArgumentException. In both cases nothing is appended. An empty
        /// prmDataList appends an empty dictionary, which IsDataExist reports as having no data.
        /// </summary>
        public void AddPrmListWithQuantity(List<ParameterDataAndTimeRange<T>> prmDataList, List<QuantityEnum> quantityList)
        {
            var quantityToPrmDataMap = new Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>>();
            for (int i = 0; i < prmDataList.Count; ++i)
            {
                quantityToPrmDataMap.Add(quantityList[i], prmDataList[i]);
            }
            ParameterDataAndTimeRangeListMap.Add(quantityToPrmDataMap);
        }

        /// <summary>
        /// Appends one position that holds both QMAX and QMIN. Null arguments are stored as null
        /// values and are not skipped.
        /// </summary>
        public void AddMinMaxPrm(ParameterDataAndTimeRange<T> prmDataMIN, ParameterDataAndTimeRange<T> prmDataMAX)
        {
            var quantityToPrmDataMap = new Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>>
            {
                {QuantityEnum.QMAX, prmDataMAX},
                {QuantityEnum.QMIN, prmDataMIN}
            };
            ParameterDataAndTimeRangeListMap.Add(quantityToPrmDataMap);
        }

        /// <summary>
        /// Appends one position holding QAVG, QMAX and QMIN together, so one position index reaches
        /// all three.
        /// </summary>
        public void AddMinMaxAvgPrm(ParameterDataAndTimeRange<T> prmDataMIN, ParameterDataAndTimeRange<T> prmDataMAX, ParameterDataAndTimeRange<T> prmDataAVG)
        {
            var quantityToPrmDataMap = new Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>>
            {
                {QuantityEnum.QAVG, prmDataAVG},
                {QuantityEnum.QMAX, prmDataMAX},
                {QuantityEnum.QMIN, prmDataMIN}
            };
            ParameterDataAndTimeRangeListMap.Add(quantityToPrmDataMap);
        }

        /// <summary>
        /// The position is not checked, so a value outside 0..Count-1 throws
        /// ArgumentOutOfRangeException from the list indexer. A valid position without the quantity
        /// returns false and gives the default value.
        /// </summary>
        public bool GetQuantityPrmDataInPosition(QuantityEnum quantity, int position, out ParameterDataAndTimeRange<T> prmData)
        {
            prmData = null;
            return ParameterDataAndTimeRangeListMap[position].TryGetValue(quantity, out prmData);
        }

        /// <summary>
        /// Counts positions, not quantities: after AddMinMaxAvgPrm on an empty container this
        /// returns 1.
        /// </summary>
        public int GetNumOfPrms()
        {
            return ParameterDataAndTimeRangeListMap.Count;
        }

        /// <summary>
        /// An index at or past the end appends at the end instead of leaving a gap. For example,
        /// with 2 positions, index 5 stores the dictionary at position 2. A lower index replaces
        /// the whole dictionary at that position. A negative index fails the first test and reaches
        /// the indexer, which throws.
        /// </summary>
        public void AddDictionaryInIndex(int index, Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>> quantityToPrmDataMap)
        {
            if (ParameterDataAndTimeRangeListMap.Count <= index)
            {
                ParameterDataAndTimeRangeListMap.Add(quantityToPrmDataMap);
            }
            else
            {
                ParameterDataAndTimeRangeListMap[index] = quantityToPrmDataMap;
            }
        }

        /// <summary>
        /// Only the upper bound is checked, so a negative index passes the test and the list
        /// indexer throws instead of returning false. The dictionary comes back by reference, so
        /// changing it changes the container.
        /// </summary>
        public bool TryGetDictionaryIndex(int index, out Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>> quantityToPrmDataMap)
        {
            quantityToPrmDataMap = null;

            if (index < ParameterDataAndTimeRangeListMap.Count)
            {
                quantityToPrmDataMap = ParameterDataAndTimeRangeListMap[index];
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the position exists, its dictionary is not empty, and the first
        /// entry the dictionary enumerates has a non-null value with at least one item in
        /// HistoricalDataList. Other quantities at that position are not examined.
        /// </summary>
        public bool IsDataExist(int index)
        {
            Dictionary<QuantityEnum, ParameterDataAndTimeRange<T>> quantityToPrmDataMap = null;

            if (index < ParameterDataAndTimeRangeListMap.Count)
            {
                quantityToPrmDataMap = ParameterDataAndTimeRangeListMap[index];
                if (quantityToPrmDataMap.Count > 0)
                {
                    var par = quantityToPrmDataMap.First().Value;
                    if (par != null)
                    {
                        // Reads First() again rather than reusing par. Both calls enumerate the
                        // same unchanged dictionary.
                        if (quantityToPrmDataMap.First().Value.HistoricalDataList.Count > 0)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Later positions shift down by one, so any index a caller saved for them now points one
        /// entry further along.
        /// </summary>
        public void RemoveAt(int index)
        {
            ParameterDataAndTimeRangeListMap.RemoveAt(index);
        }

        /// <summary>
        /// Throws if start or count is negative, or if start plus count goes past the end.
        /// </summary>
        public void RemoveRange(int start, int count)
        {
            ParameterDataAndTimeRangeListMap.RemoveRange(start, count);
        }

        /// <summary>
        /// Yields each position's dictionary in list order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ParameterDataAndTimeRangeListMap.GetEnumerator();
        }
    }






    /// <summary>
    /// Two parallel lists that callers fill side by side. The private setters fix which list
    /// objects are used, but the class does not keep the two lengths equal.
    /// </summary>
    public class ParamsAndValues
    {
        public ParamsAndValues()
        {
            ParamList = new List<MeasurementParameterBase>();
            ValueList = new List<float>();
        }
        public List<MeasurementParameterBase> ParamList { get; private set; }
        public List<float> ValueList { get; private set; }
    }
    /// <summary>
    /// One time range together with the value recorded for each measurement parameter inside it.
    /// </summary>
    public class ParamsAndValuesInTimeRange
    {
        long _StartTime;
        long _EndTime;
        Dictionary<MeasurementParameterBase, float> _ParamToValueMap;
       
        /// <summary>
        /// Leaves both times at 0 and starts with an empty map.
        /// </summary>
        public ParamsAndValuesInTimeRange()
        {
            _ParamToValueMap = new Dictionary<MeasurementParameterBase, float>();
        }
        /// <summary>
        /// Keeps the caller's dictionary reference itself, so later changes the caller makes to it
        /// show through ParamToValueMap.
        /// </summary>
        public ParamsAndValuesInTimeRange(long startTime, long endTime, Dictionary<MeasurementParameterBase, float> paramToValueMap)
        {
            _StartTime = startTime;
            _EndTime = endTime;
            _ParamToValueMap = paramToValueMap;
        }
        public long StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }
        public long EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }
        public Dictionary<MeasurementParameterBase, float> ParamToValueMap
        {
            get { return _ParamToValueMap; }
            set { _ParamToValueMap = value; }
        }
    }

    /// <summary>
    /// Two parallel lists, where entry i is one group's parameter count and its covered duration in
    /// seconds. AddMsrPrmNumAndDuration is the only method that adds to them, so both grow
    /// together.
    /// </summary>
    public class PrmsDataPercentage
    {
        private List<int> _numOfMsrPrmInGroupList;
        private List<double> _durationOfGroupInSecList;

        public PrmsDataPercentage()
        {
            _numOfMsrPrmInGroupList = new List<int>();
            _durationOfGroupInSecList = new List<double>();
        }

        /// <summary>
        /// Appends one group. A count of 0 adds nothing to either sum in the percentage
        /// calculation.
        /// </summary>
        public void AddMsrPrmNumAndDuration(int numOfMsrPrmInGroup, double durationOfGroupInSec)
        {
            _numOfMsrPrmInGroupList.Add(numOfMsrPrmInGroup);
            _durationOfGroupInSecList.Add(durationOfGroupInSec);
        }

        /// <summary>
        /// Returns sum(count_i * duration_i / rangeSeconds) / sum(count_i) * 100, which is a
        /// count-weighted share of the range covered by data. For example, with a 3600 s range and
        /// groups (4 parameters, 1800 s) and (6 parameters, 3600 s), the weighted sum is 4*0.5 +
        /// 6*1 = 8, the count sum is 10, and the result is 80. No clamping is applied, so durations
        /// longer than the range give more than 100.
        /// </summary>
        public double CalculateDataAvailablePercentInTimeRange(PQZDateTime startTimeDate, PQZDateTime endTimeDate)
        {
            // The range length comes from TotalSeconds of the difference between the two
            // PQZDateTime values.
            double totalDurationInSec = (endTimeDate - startTimeDate).TotalSeconds;
            double msrPrmCountSum = 0;
            int actualMsrPrmCountSum = 0;
            for (int i = 0; i < _durationOfGroupInSecList.Count; i++)
            {
                double percentOfThisGroup = _durationOfGroupInSecList[i] / totalDurationInSec;
                double msrPrmCountInThisGroupWithPercent = _numOfMsrPrmInGroupList[i] * percentOfThisGroup;

                msrPrmCountSum += msrPrmCountInThisGroupWithPercent;
                actualMsrPrmCountSum += _numOfMsrPrmInGroupList[i];
            }
            // Dividing by the count sum needs this guard. With no groups, or with every count at
            // 0, the method returns 0.
            if (actualMsrPrmCountSum>0)
            {
                return msrPrmCountSum / actualMsrPrmCountSum * 100;

            }

            return 0;
        }
    }



    /// <summary>
    /// Parallel start and end lists, where entry i is one time range. AddTimeRange keeps them
    /// aligned. The two-list constructor keeps the caller's lists as they are, without checking
    /// their lengths.
    /// </summary>
    public class TimeRangeContainer
    {
        List<long> _StartTimeList;
        List<long> _EndTimeList;

        public TimeRangeContainer()
        {
            _StartTimeList = new List<long>();
            _EndTimeList = new List<long>();
        }

        /// <summary>
        /// Both lists are stored by reference, so later changes by the caller appear in
        /// StartTimeList and EndTimeList.
        /// </summary>
        public TimeRangeContainer(List<long> startTimeList, List<long> endTimeList)
        {
            _StartTimeList = startTimeList;
            _EndTimeList = endTimeList;
        }

        public void AddTimeRange(long startTime, long endTime)
        {
            _StartTimeList.Add(startTime);
            _EndTimeList.Add(endTime);
        }

        public List<long> StartTimeList
        {
            get { return _StartTimeList; }
        }
        public List<long> EndTimeList
        {
            get { return _EndTimeList; }
        }
    }





    /// <summary>
    /// Pairs a column name with its DBDataType. Both are set only in the constructor and cannot be
    /// changed afterwards.
    /// </summary>
    public class DataTableColumn
    {
        private DBDataType _DBType;
        private string _columnName;

        public DataTableColumn(string columnName, DBDataType DBType)
        {
            _DBType = DBType;
            _columnName = columnName;
        }

        public string ColumnName
        {
            get { return _columnName; }
        }
        public DBDataType DBType
        {
            get { return _DBType; }
        }

    }









    /// <summary>
    /// Holds one value per configuration parameter, together with the time from which that value
    /// applies. Standard parameters are keyed by ParameterEnum, so two StandardConfiguration
    /// objects with the same enum share one entry. Custom parameters are keyed by the object
    /// itself, so lookups depend on that type's equality. Reads take the matching read lock and
    /// writes take the write lock.
    /// </summary>
    public class ConfigurationCacheBase : IDisposable
    {
        #region exceptions

        /// <summary>
        /// Formats the parameter name, target type and value into the message. The callers in this
        /// class pass null for the value, so that part of the message prints empty.
        /// </summary>
        public class ConfigValueInvalidCastException : InvalidCastException
        {
            public ConfigValueInvalidCastException(string ParameterName, string ParameterValue, Type TargetType, Exception InnerException)
                 : base(string.Format("Could not convert configuration parameter '{0}' to type '{1}'. The parameter value is:{2}",
                                                                        ParameterName, TargetType.ToString(), ParameterValue), InnerException)
            { }
        }

        /// <summary>
        /// Only the generic standard lookups throw this when an entry is missing. Other
        /// missing-entry paths throw a plain Exception, so a handler that catches only this type
        /// misses them.
        /// </summary>
        public class ConfigurationfoNotFoundException : Exception
        {
            public ConfigurationfoNotFoundException(string Name)
                : base(string.Format("The configuration information named '{0}' could not be found", Name))
            {
            }
        }
        #endregion

        /// <summary>
        /// Custom parameters keyed by the parameter object. This dictionary is guarded by
        /// _customLock.
        /// </summary>
        Dictionary<ConfigurationParameterBase, ConfigurationValueAndTimes<BaseValue>> _configurationCacheCustom;
        /// <summary>
        /// Standard parameters keyed by their enum. This dictionary is guarded by _standardLock.
        /// </summary>
        Dictionary<StandardConfigurationEnum, ConfigurationValueAndTimes<BaseValue>> _configurationCacheStandard;

        /// <summary>
        /// Using two locks lets standard and custom reads and writes proceed without blocking each
        /// other. Each method takes only the lock for the dictionary it touches, and ClearCache
        /// takes them one after the other.
        /// </summary>
        System.Threading.ReaderWriterLockSlim _customLock;
        System.Threading.ReaderWriterLockSlim _standardLock;

        public ConfigurationCacheBase()
        {
            _configurationCacheCustom = new Dictionary<ConfigurationParameterBase, ConfigurationValueAndTimes<BaseValue>>();
            _configurationCacheStandard = new Dictionary<StandardConfigurationEnum, ConfigurationValueAndTimes<BaseValue>>();

            _customLock = new System.Threading.ReaderWriterLockSlim();
            _standardLock = new System.Threading.ReaderWriterLockSlim();
        }


        /// <summary>
        /// Chooses the dictionary by the parameter's runtime type: a StandardConfiguration is
        /// looked up by its enum, and any other parameter is looked up as a key in the custom
        /// dictionary.
        /// </summary>
        public T GetConfiguration<T>(ConfigurationParameterBase parameter)
        {
            if (parameter is StandardConfiguration)
            {
                var standardConfigurationParameter = ((StandardConfiguration)parameter).ParameterEnum;
                _standardLock.EnterReadLock();
                try
                {
                    if (_configurationCacheStandard.ContainsKey(standardConfigurationParameter))
                    {
                        try
                        {
                            // The stored value must be an FENROBEXValue of exactly T; any other
                            // stored type results in an exception instead of a conversion.
                            var value = _configurationCacheStandard[standardConfigurationParameter].Value as FENROBEXValue<T>;
                            if (value == null)
                            {
                                throw new Exception("type is wrong : " + typeof(T).ToString());
                            }

                            return value.Value;
                        }

                        catch (InvalidCastException invalidCast)
                        {
                            // The stored value is not passed, so the wrapped exception names only
                            // the parameter and the requested type.
                            throw new ConfigValueInvalidCastException(standardConfigurationParameter.ToString(),  null, typeof(T), invalidCast);
                        }
                    }
                    // Reached only when the enum has no entry. The finally block still releases
                    // the read lock.
                    throw new ConfigurationfoNotFoundException(standardConfigurationParameter.ToString());
                }
                finally
                {
                    _standardLock.ExitReadLock();
                }
            }
            else
            {
                _customLock.EnterReadLock();
                try
                {
                    if (_configurationCacheCustom.ContainsKey(parameter))
                    {
                        try
                        {
                            var value = _configurationCacheCustom[parameter].Value as FENROBEXValue<T>;
                            if (value == null)
                            {
                                throw new Exception("type is wrong : " + typeof(T).ToString());
                            }

                            return value.Value;
                        }

                        catch (InvalidCastException invalidCast)
                        {
                            throw new ConfigValueInvalidCastException(parameter.ToString(), null, typeof(T), invalidCast);
                        }
                    }

                    // A missing custom parameter throws a plain Exception here instead of
                    // ConfigurationfoNotFoundException.
                    throw new Exception("Parameter doe's not exist");
                }
                finally
                {
                    _customLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// The compiler picks this overload when the argument's static type is CustomConfiguration,
        /// so the standard check is skipped and only the custom dictionary is searched.
        /// </summary>
        public T GetConfiguration<T>(CustomConfiguration parameter)
        {
            _customLock.EnterReadLock();
            try
            {
                if (_configurationCacheCustom.ContainsKey(parameter))
                {
                    try
                    {
                        var value = _configurationCacheCustom[parameter].Value as FENROBEXValue<T>;
                        if (value == null)
                        {
                            throw new Exception("type is wrong : " + typeof(T).ToString());
                        }

                        return value.Value;
                    }
                    catch (InvalidCastException invalidCast)
                    {
                        throw new ConfigValueInvalidCastException(parameter.ToString(), null, typeof(T), invalidCast);
                    }
                }

                throw new Exception("Parameter doe's not exist");
            }
            finally
            {
                _customLock.ExitReadLock();
            }

        }

        /// <summary>
        /// Looks up by the enum directly, so no StandardConfiguration object is needed. A missing
        /// entry throws ConfigurationfoNotFoundException.
        /// </summary>
        public T GetConfiguration<T>(StandardConfigurationEnum standardConfig)
        {
            _standardLock.EnterReadLock();
            try
            {
                if (_configurationCacheStandard.ContainsKey(standardConfig))
                {
                    try
                    {
                        var value = _configurationCacheStandard[standardConfig].Value as FENROBEXValue<T>;
                        if (value == null)
                        {
                            throw new Exception("type is wrong : " + typeof(T).ToString());
                        }

                        return value.Value;
                    }
                    catch (InvalidCastException invalidCast)
                    {
                        throw new ConfigValueInvalidCastException(standardConfig.ToString(), null, typeof(T), invalidCast);
                    }
                }
                else
                {
                    throw new ConfigurationfoNotFoundException(standardConfig.ToString());
                }
            }
            finally
            {
                _standardLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the stored BaseValue without checking its type. Standard parameters are passed
        /// to the virtual StandardConfiguration overload before any lock is taken, so an override
        /// of that overload also applies here, and the read lock is never entered twice.
        /// </summary>
        public virtual BaseValue GetConfiguration(ConfigurationParameterBase parameter)
        {
            if (parameter is StandardConfiguration)
            {
                // The cast picks the StandardConfiguration overload of GetConfiguration, not this
                // one, so the call does not recurse.
                return GetConfiguration((StandardConfiguration)parameter);
            }

            _customLock.EnterReadLock();
            try
            {
                if (_configurationCacheCustom.ContainsKey(parameter))
                {
                    try
                    {
                        return _configurationCacheCustom[parameter].Value;
                    }

                    catch (InvalidCastException invalidCast)
                    {
                        throw new ConfigValueInvalidCastException(parameter.ToString(), null, null, invalidCast);
                    }
                }

                throw new Exception("Parameter doe's not exist");
            }
            finally
            {
                _customLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Like the ConfigurationParameterBase overload, but it only searches the custom
        /// dictionary.
        /// </summary>
        public BaseValue GetConfiguration(CustomConfiguration parameter)
        {
            _customLock.EnterReadLock();
            try
            {
                if (_configurationCacheCustom.ContainsKey(parameter))
                {
                    try
                    {
                        return _configurationCacheCustom[parameter].Value;
                    }

                    catch (InvalidCastException invalidCast)
                    {
                        throw new ConfigValueInvalidCastException(parameter.ToString(), null, null, invalidCast);
                    }
                }

                throw new Exception("Parameter doe's not exist");
            }
            finally
            {
                _customLock.ExitReadLock();
            }
        }

        /// <summary>
        /// A missing entry throws a plain Exception here, while the generic enum overload throws
        /// ConfigurationfoNotFoundException.
        /// </summary>
        public virtual BaseValue GetConfiguration(StandardConfiguration standardConfig)
        {
            _standardLock.EnterReadLock();
            try
            {
                if (_configurationCacheStandard.ContainsKey(standardConfig.ParameterEnum))
                {
                    try
                    {
                        return _configurationCacheStandard[standardConfig.ParameterEnum].Value;
                    }

                    catch (InvalidCastException invalidCast)
                    {
                        throw new ConfigValueInvalidCastException(standardConfig.ToString(), null, null, invalidCast);
                    }
                }

                throw new Exception("Parameter doe's not exist");
            }
            finally
            {
                _standardLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Reports the stored value and its start time. The outputs are reset to null and 0 first,
        /// so a false result always leaves them at those values.
        /// </summary>
        public virtual bool TryGetConfiguration(ConfigurationParameterBase parameter, out BaseValue value, out long startTime)
        {
            value = null;
            startTime = 0;

            if (parameter is StandardConfiguration)
            {
                var standardConfigurationParameter = ((StandardConfiguration)parameter).ParameterEnum;
                _standardLock.EnterReadLock();
                try
                {
                    if (_configurationCacheStandard.ContainsKey(standardConfigurationParameter))
                    {
                        try
                        {
                            value = _configurationCacheStandard[standardConfigurationParameter].Value;
                            startTime = _configurationCacheStandard[standardConfigurationParameter].StartTime;

                            return true;
                        }

                        catch (InvalidCastException invalidCast)
                        {
                            throw new ConfigValueInvalidCastException(parameter.ToString(), null, null, invalidCast);
                        }
                    }
                }
                finally
                {
                    _standardLock.ExitReadLock();
                }
                // Reached when the enum has no entry, after the finally block has released the
                // read lock.
                return false;
            }

            _customLock.EnterReadLock();
            try
            {
                if (_configurationCacheCustom.ContainsKey(parameter))
                {
                    try
                    {
                        value = _configurationCacheCustom[parameter].Value;
                        startTime = _configurationCacheCustom[parameter].StartTime;

                        return true;
                    }

                    catch (InvalidCastException invalidCast)
                    {
                        throw new ConfigValueInvalidCastException(parameter.ToString(), null, null, invalidCast);
                    }
                }
            }
            finally
            {
                _customLock.ExitReadLock();
            }

            return false;
        }

        /// <summary>
        /// Each parameter keeps only one value, so a timestamp before that value's StartTime gives
        /// false and no earlier value is looked up. For example, with StartTime 1000, timestamp 999
        /// returns false and timestamps 1000 or later return the value. A missing entry also
        /// returns false.
        /// </summary>
        public virtual bool TryGetConfiugrationByTime(ConfigurationParameterBase parameter, long timeStamp, out BaseValue value)
        {
            value = null;

            if (parameter is StandardConfiguration)
            {
                var standardConfigurationParameter = ((StandardConfiguration)parameter).ParameterEnum;
                _standardLock.EnterReadLock();
                try
                {
                    if (_configurationCacheStandard.ContainsKey(standardConfigurationParameter))
                    {
                        try
                        {
                            if (timeStamp < _configurationCacheStandard[standardConfigurationParameter].StartTime)
                            {
                                return false;
                            }

                            value = _configurationCacheStandard[standardConfigurationParameter].Value;
                            return true;
                        }

                        catch (InvalidCastException invalidCast)
                        {
                            throw new ConfigValueInvalidCastException(parameter.ToString(), null, null, invalidCast);
                        }
                    }
                }
                finally
                {
                    _standardLock.ExitReadLock();
                }
                return false;
            }

            _customLock.EnterReadLock();
            try
            {
                if (_configurationCacheCustom.ContainsKey(parameter))
                {
                    try
                    {
                        if (timeStamp < _configurationCacheCustom[parameter].StartTime)
                        {
                            return false;
                        }

                        value = _configurationCacheCustom[parameter].Value;
                        return true;
                    }

                    catch (InvalidCastException invalidCast)
                    {
                        throw new ConfigValueInvalidCastException(parameter.ToString(), null, null, invalidCast);
                    }
                }
            }
            finally
            {
                _customLock.ExitReadLock();
            }

            return false;
        }

        /// <summary>
        /// Any parameter that is not a StandardConfiguration is cast to CustomConfiguration, so a
        /// parameter of some other subtype throws InvalidCastException. When no exception is
        /// thrown, the result is true.
        /// </summary>
        public virtual bool SetConfiguration(ConfigurationParameterBase parameter, BaseValue value, long timestamp)
        {
            if (parameter is StandardConfiguration)
            {
                SetConfiguration((StandardConfiguration)parameter, value, timestamp);
            }
            else
            {
                SetConfiguration((CustomConfiguration)parameter, value, timestamp);
            }

            return true;
        }

        /// <summary>
        /// Inserts or updates under the write lock. An existing entry is changed in place, and its
        /// StartTime is replaced without comparison, so a write stamped 500 after one stamped 900
        /// leaves the entry at 500.
        /// </summary>
        public bool SetConfiguration(CustomConfiguration parameter, BaseValue value, long timestamp)
        {
            _customLock.EnterWriteLock();
            try
            {
                if (_configurationCacheCustom.TryGetValue(parameter, out ConfigurationValueAndTimes<BaseValue> cachedValue))
                {
                    cachedValue.Value = value;
                    cachedValue.StartTime = timestamp;
                }
                else
                {
                    cachedValue = new ConfigurationValueAndTimes<BaseValue>(value, timestamp);
                    _configurationCacheCustom.Add(parameter, cachedValue);
                }
            }
            finally
            {
                _customLock.ExitWriteLock();
            }
            return true;
        }

        /// <summary>
        /// Works like the custom setter but keys by ParameterEnum. It is virtual, so the
        /// ConfigurationParameterBase setter also uses any override.
        /// </summary>
        public virtual bool SetConfiguration(StandardConfiguration standardConfig, BaseValue value, long timestamp)
        {
            _standardLock.EnterWriteLock();
            try
            {
                if (_configurationCacheStandard.TryGetValue(standardConfig.ParameterEnum, out ConfigurationValueAndTimes<BaseValue> cachedValue))
                {
                    cachedValue.Value = value;
                    cachedValue.StartTime = timestamp;
                }
                else
                {
                    cachedValue = new ConfigurationValueAndTimes<BaseValue>(value, timestamp);
                    _configurationCacheStandard.Add(standardConfig.ParameterEnum, cachedValue);
                }
            }
            finally
            {
                _standardLock.ExitWriteLock();
            }
            return true;
        }

        /// <summary>
        /// Clears the standard dictionary and then the custom one, each under its own write lock.
        /// Between the two steps, a reader can find standard entries already gone while custom
        /// entries are still present.
        /// </summary>
        public virtual void ClearCache()
        {
            _standardLock.EnterWriteLock();
            try
            {
                _configurationCacheStandard.Clear();
            }
            finally
            {
                _standardLock.ExitWriteLock();
            }

            _customLock.EnterWriteLock();
            try
            {
                _configurationCacheCustom.Clear();
            }
            finally
            {
                _customLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Disposes both locks without clearing the dictionaries. Any later call that enters a lock
        /// throws ObjectDisposedException.
        /// </summary>
        public virtual void Dispose()
        {
            _customLock.Dispose();
            _standardLock.Dispose();
        }
    }
}
