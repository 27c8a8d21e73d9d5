/*
 * Holds a chart's measurement series grouped by component and fills them from server replies.
 * Parameters are registered per component through AddComponentParameters or AddDataSourceItem,
 * which also record the component under its server URL in the base class's server map; removal
 * undoes both maps once a component has no parameters left. UpdateData takes replies grouped by
 * server and routes each component's reply to its container. UpdateComponent then turns the values
 * into time-stamped points per quantity through GetPoints and GetNominal. SetParameterData creates
 * data objects lazily by chart type, and Clone deep-copies the component containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using TelroLor;

namespace FENROBEX.CommonUI.Data
{
    public class MeasurementParametersChartDataSource : ChartDataSourceBase
    {
        /// <summary>
        /// One container per component ID. Every key here should also appear in the HashSet for its
        /// server URL in _serversURLsAndComponentsIDsMap, and the add and remove methods below
        /// update both maps together.
        /// </summary>
        protected Dictionary<Guid, ComponentParametersContainer> _componentIDToParametersDataSourceMap;

        public MeasurementParametersChartDataSource(ChartDisplayType type) : base(type)
        {
            _componentIDToParametersDataSourceMap = new Dictionary<Guid, ComponentParametersContainer>();
        }

        /// <summary>
        /// The base constructor copies the shared state, and each container is cloned so that the
        /// copy and the original never share a container.
        /// </summary>
        protected MeasurementParametersChartDataSource(MeasurementParametersChartDataSource other) : base(other)
        {
            _componentIDToParametersDataSourceMap = new Dictionary<Guid, ComponentParametersContainer>();
            if (other._componentIDToParametersDataSourceMap != null && other._componentIDToParametersDataSourceMap.Count != 0)
            {
                foreach (Guid key in other._componentIDToParametersDataSourceMap.Keys)
                {
                    ComponentParametersContainer val = (ComponentParametersContainer)other._componentIDToParametersDataSourceMap[key].Clone();
                    _componentIDToParametersDataSourceMap.Add(key, val);
                }
            }
        }

        /// <summary>
        /// Unlike AddDataSourceItem, this replaces any existing container for compID rather than
        /// merging into it. parameters is read by Count, by the loop and by the container
        /// constructor, so it must yield the same items each time.
        /// </summary>
        public void AddComponentParameters(string serverURL, Guid compID, IEnumerable<MeasurementParameterDataSource> parameters)
        {
            // With no parameters the component is not registered in either map.
            if (parameters.Count() == 0)
            {
                return;
            }
            foreach (MeasurementParameterDataSource parameter in parameters)
            {
                // Data is created before the container takes the parameters, but only for
                // parameters whose Data is still null.
                SetParameterData(parameter);
            }
            _componentIDToParametersDataSourceMap[compID] = new ComponentParametersContainer(serverURL, compID, parameters);
            if (!_serversURLsAndComponentsIDsMap.ContainsKey(serverURL))
            {
                _serversURLsAndComponentsIDsMap[serverURL] = new HashSet<Guid> { compID };
            }
            else
            {
                // The set ignores a component ID that is already listed, so repeated calls for the
                // same server are harmless.
                _serversURLsAndComponentsIDsMap[serverURL].Add(compID);
            }
        }

        /// <summary>
        /// Items that are not MeasurementParameterDataSource are ignored. The item joins the
        /// existing container for its ComponentID, or starts a new one, and its ServerURL gets the
        /// component in the server map.
        /// </summary>
        public override void AddDataSourceItem(IDataSourceBase dataSourceItem)
        {
            if (!(dataSourceItem is MeasurementParameterDataSource val))
            {
                return;
            }
            SetParameterData(val);
            if (_componentIDToParametersDataSourceMap.TryGetValue(val.ComponentID, out ComponentParametersContainer value))
            {
                value.AddParameter(val);
            }
            else
            {
                List<MeasurementParameterDataSource> collection = new List<MeasurementParameterDataSource> { val };
                _componentIDToParametersDataSourceMap[val.ComponentID] = new ComponentParametersContainer(val.ServerURL, val.ComponentID, collection);
            }
            if (!_serversURLsAndComponentsIDsMap.ContainsKey(val.ServerURL))
            {
                _serversURLsAndComponentsIDsMap[val.ServerURL] = new HashSet<Guid> { val.ComponentID };
            }
            else
            {
                _serversURLsAndComponentsIDsMap[val.ServerURL].Add(val.ComponentID);
            }
        }

        /// <summary>
        /// The component and its server entry are dropped only when they become empty. For example,
        /// removing the last parameter of the only component on a server removes that server's key
        /// as well.
        /// </summary>
        public override void RemoveDataSourceItem(IDataSourceBase dataSourceItem)
        {
            if (!(dataSourceItem is MeasurementParameterDataSource val))
            {
                return;
            }
            if (_componentIDToParametersDataSourceMap.TryGetValue(val.ComponentID, out ComponentParametersContainer value))
            {
                value.RemoveParameterSeriesDataSource(val);
                if (value.Count() == 0)
                {
                    _componentIDToParametersDataSourceMap.Remove(val.ComponentID);
                    if (_serversURLsAndComponentsIDsMap.TryGetValue(val.ServerURL, out HashSet<Guid> value2))
                    {
                        value2.Remove(val.ComponentID);
                        if (value2.Count == 0)
                        {
                            _serversURLsAndComponentsIDsMap.Remove(val.ServerURL);
                        }
                    }
                }
            }
        }

        public bool TryGetParameterContainer(Guid compID, out ComponentParametersContainer paramContainer)
        {
            return _componentIDToParametersDataSourceMap.TryGetValue(compID, out paramContainer);
        }

        /// <summary>
        /// Starts from the list of all component IDs and then attaches each component's parameter
        /// list to it.
        /// </summary>
        public ComponentsWithSelectedParametersContainer GetComponentsWithSelectedParametersContainer()
        {
            ComponentsWithSelectedParametersContainer componentsWithSelectedParametersContainer = new ComponentsWithSelectedParametersContainer(_componentIDToParametersDataSourceMap.Keys.ToList());
            foreach (Guid key in _componentIDToParametersDataSourceMap.Keys)
            {
                IEnumerable<MeasurementParameterDataSource> parameterDataSourceList = _componentIDToParametersDataSourceMap[key].GetParameterDataSourceList();
                componentsWithSelectedParametersContainer.AddParametersToComponent(key, parameterDataSourceList);
            }
            return componentsWithSelectedParametersContainer;
        }

        /// <summary>
        /// The result is a deferred Concat chain over the per-component sequences, so they are read
        /// only when the caller enumerates it.
        /// </summary>
        public IEnumerable<MeasurementParameterDataSource> GetAllParameterSeriesDataSourceList()
        {
            IEnumerable<MeasurementParameterDataSource> enumerable = new List<MeasurementParameterDataSource>();
            foreach (Guid key in _componentIDToParametersDataSourceMap.Keys)
            {
                IEnumerable<MeasurementParameterDataSource> parameterDataSourceList = _componentIDToParametersDataSourceMap[key].GetParameterDataSourceList();
                if (parameterDataSourceList != null)
                {
                    enumerable = enumerable.Concat(parameterDataSourceList);
                }
            }
            return enumerable;
        }

        public IEnumerable<MeasurementParameterDataSource> GetAllPercentileParameterSeriesDataSourceList()
        {
            IEnumerable<MeasurementParameterDataSource> enumerable = new List<MeasurementParameterDataSource>();
            foreach (Guid key in _componentIDToParametersDataSourceMap.Keys)
            {
                // ToList copies each container's percentile values at call time, unlike the
                // deferred chain above.
                IEnumerable<MeasurementParameterDataSource> enumerable2 = _componentIDToParametersDataSourceMap[key].PercentileParams.Values.ToList();
                if (enumerable2 != null)
                {
                    enumerable = enumerable.Concat(enumerable2);
                }
            }
            return enumerable;
        }

        /// <summary>
        /// Returns each distinct Parameter.ToString() once across all components; the order follows
        /// the HashSet and is not defined.
        /// </summary>
        public string[] GetAllParameterNameList()
        {
            HashSet<string> hashSet = new HashSet<string>();
            foreach (Guid key in _componentIDToParametersDataSourceMap.Keys)
            {
                IEnumerable<MeasurementParameterDataSource> parameterDataSourceList = _componentIDToParametersDataSourceMap[key].GetParameterDataSourceList();
                if (parameterDataSourceList == null)
                {
                    continue;
                }
                foreach (MeasurementParameterDataSource item in parameterDataSourceList)
                {
                    hashSet.Add(item.Parameter.ToString());
                }
            }
            return hashSet.ToArray();
        }

        public override void SetResolution(SyncInterval resolution)
        {
            // Real-time phasor and spectrum charts keep their containers' resolution unchanged.
            if (ChartType != ChartDisplayType.RealTimePhasor && ChartType != ChartDisplayType.RealTimeSpectrum)
            {
                foreach (ComponentParametersContainer value in _componentIDToParametersDataSourceMap.Values)
                {
                    value.SetResolution(resolution);
                }
            }
        }

        public override bool IsEmpty()
        {
            return _componentIDToParametersDataSourceMap.Count == 0;
        }

        /// <summary>
        /// data holds one entry per server URL, each holding one entry per component. A non-zero
        /// server status marks every registered component of that server as failed. Otherwise each
        /// component reply is applied on its own, and replies for components not registered here
        /// are skipped.
        /// </summary>
        public override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> datum in data)
            {
                if (datum.Status != 0)
                {
                    if (!TryGetServerComponents(datum.Key, out HashSet<Guid> compIDs))
                    {
                        continue;
                    }
                    foreach (Guid compID in compIDs)
                    {
                        if (TryGetParameterContainer(compID, out ComponentParametersContainer paramContainer))
                        {
                            OnGetError(datum, paramContainer);
                        }
                    }
                    // The continue skips the per-component loop, because a failed server entry is
                    // not read for component data.
                    continue;
                }
                foreach (ObjectConfigurationContainer<Guid, IComponentData> configuration in datum.Configuration)
                {
                    if (TryGetParameterContainer(configuration.Key, out ComponentParametersContainer paramContainer2))
                    {
                        if (configuration.Status == PQZStatus.OK)
                        {
                            UpdateComponent(paramContainer2, configuration, powerFactorDisplay);
                        }
                        else
                        {
                            OnGetErrorPerComponent(paramContainer2, configuration);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridable hook: copies the server-level status onto every parameter of the component
        /// and clears its data, so the chart shows no stale points.
        /// </summary>
        protected virtual void OnGetError(ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> serverAndData, ComponentParametersContainer seriesContainer)
        {
            foreach (MeasurementParameterDataSource parameterDataSourceListItem in seriesContainer.GetParameterDataSourceList())
            {
                parameterDataSourceListItem.Status = serverAndData.Status;
                parameterDataSourceListItem.Data.Clear();
            }
        }

        /// <summary>
        /// Same as OnGetError, but the status comes from the component's own reply.
        /// </summary>
        protected virtual void OnGetErrorPerComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            foreach (MeasurementParameterDataSource parameterDataSourceListItem in seriesContainer.GetParameterDataSourceList())
            {
                parameterDataSourceListItem.Status = compData.Status;
                parameterDataSourceListItem.Data.Clear();
            }
        }

        /// <summary>
        /// After validation, each parameter's SeriesData is refilled for its quantity type. Items
        /// whose Data is not a SeriesData are skipped, which includes those SetParameterData left
        /// null. Quantity types with no case below are skipped too.
        /// </summary>
        protected virtual void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            if (!ValidateData(seriesContainer, compData, out ComponentMeasurementParametersData measurementData))
            {
                return;
            }
            foreach (MeasurementParameterDataSource parameterDataSourceListItem in seriesContainer.GetParameterDataSourceList())
            {
                if (!(parameterDataSourceListItem.Data is SeriesData serieData))
                {
                    continue;
                }
                QuantityType quantity = parameterDataSourceListItem.Quantity;
                switch (quantity)
                {
                    // Quantity types not listed here leave their series untouched.
                    default:
                        continue;
                    case QuantityType.MinMax:
                        {
                            Tuple<PQZStatus, List<Point>> points2 = GetPoints(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QMIN, powerFactorDisplay);
                            Tuple<PQZStatus, List<Point>> points3 = GetPoints(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QMAX, powerFactorDisplay);
                            List<Point> item15 = points2.Item2;
                            List<Point> item16 = points3.Item2;
                            // Min/max fallback: a missing side borrows the other side's points.
                            // For example, QMIN OK and QMAX NO_DATA makes both lists the QMIN
                            // points, and the status stays OK. If both fail, both lists are null
                            // and the status is QMAX's status.
                            parameterDataSourceListItem.Status = PQZStatus.OK;
                            if (points2.Item1 == PQZStatus.OK && points3.Item1 != 0)
                            {
                                item16 = points2.Item2;
                            }
                            if (points2.Item1 != 0 && points3.Item1 == PQZStatus.OK)
                            {
                                item15 = points3.Item2;
                            }
                            else if (points2.Item1 != 0 && points3.Item1 != 0)
                            {
                                parameterDataSourceListItem.Status = points3.Item1;
                            }
                            else
                            {
                                parameterDataSourceListItem.Status = PQZStatus.OK;
                            }
                            serieData.AssignData(item15, item16);
                            // The nominal is looked up under QMIN for the whole band.
                            serieData.Nominal = GetNominal(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QMIN);
                            continue;
                        }
                    case QuantityType.Avg:
                        {
                            Tuple<PQZStatus, List<Point>> points4 = GetPoints(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QAVG, powerFactorDisplay);
                            // A failed lookup gives a null point list together with the failing
                            // status.
                            parameterDataSourceListItem.Status = points4.Item1;
                            List<Point> item17 = points4.Item2;
                            serieData.AssignData(item17);
                            serieData.Nominal = GetNominal(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QAVG);
                            continue;
                        }
                    case QuantityType.Sum:
                        // break leaves the switch and reaches the QSUM code after it; every other
                        // case ends with continue.
                        break;
                    case QuantityType.MinMaxAvg:
                        {
                            Tuple<PQZStatus, List<Point>> points = GetPoints(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QMIN, powerFactorDisplay);
                            Tuple<PQZStatus, List<Point>> points2 = GetPoints(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QMAX, powerFactorDisplay);
                            Tuple<PQZStatus, List<Point>> points5 = GetPoints(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QAVG, powerFactorDisplay);
                            List<Point> item9 = points.Item2;
                            List<Point> item10 = points2.Item2;
                            List<Point> item11 = points5.Item2;
                            // Same min/max fallback as MinMax, but a status other than OK is set
                            // only when QMIN, QMAX and QAVG all fail. A failed QAVG alone leaves
                            // the status OK with a null average list.
                            parameterDataSourceListItem.Status = PQZStatus.OK;
                            if (points.Item1 == PQZStatus.OK && points2.Item1 != 0)
                            {
                                item10 = points.Item2;
                            }
                            if (points.Item1 != 0 && points2.Item1 == PQZStatus.OK)
                            {
                                item9 = points2.Item2;
                            }
                            else if (points.Item1 != 0 && points2.Item1 != 0 && points5.Item1 != 0)
                            {
                                parameterDataSourceListItem.Status = points2.Item1;
                            }
                            else
                            {
                                parameterDataSourceListItem.Status = PQZStatus.OK;
                            }
                            serieData.AssignData(item9, item10, false, 2000, item11);
                            serieData.Nominal = GetNominal(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QMIN);
                            continue;
                        }
                }
                // No display mode is passed here, so GetPoints uses its default of Load and does
                // not swap the power-factor group for sums.
                Tuple<PQZStatus, List<Point>> points6 = GetPoints(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QSUM);
                parameterDataSourceListItem.Status = points6.Item1;
                List<Point> item18 = points6.Item2;
                serieData.AssignData(item18);
                serieData.Nominal = GetNominal(measurementData, parameterDataSourceListItem.Parameter, QuantityEnum.QSUM);
            }
        }

        /// <summary>
        /// Returns false when the reply cannot be charted. Checks run in order and a later one does
        /// not overwrite the status of an earlier failure; any exception also yields false.
        /// </summary>
        protected bool ValidateData(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentMeasurementParametersData measurementData)
        {
            bool result = true;
            measurementData = null;
            try
            {
                IEnumerable<MeasurementParameterDataSource> parameterDataSourceList = seriesContainer.GetParameterDataSourceList();
                if (compData == null)
                {
                    foreach (MeasurementParameterDataSource item in parameterDataSourceList)
                    {
                        item.Status = PQZStatus.NO_DATA;
                        item.Data.Clear();
                    }
                    result = false;
                }
                if (compData.Status != 0)
                {
                    foreach (MeasurementParameterDataSource item2 in parameterDataSourceList)
                    {
                        item2.Status = compData.Status;
                        item2.Data.Clear();
                    }
                    result = false;
                }
                else if (compData.Configuration == null)
                {
                    foreach (MeasurementParameterDataSource item3 in parameterDataSourceList)
                    {
                        item3.Status = PQZStatus.NO_DATA;
                        item3.Data.Clear();
                    }
                    result = false;
                }
                // This runs even after an earlier failure, so measurementData can be non-null
                // while the method returns false.
                measurementData = compData.Configuration as ComponentMeasurementParametersData;
                if (measurementData == null)
                {
                    foreach (MeasurementParameterDataSource item4 in parameterDataSourceList)
                    {
                        if (result)
                        {
                            item4.Status = PQZStatus.ValidationInvalidData;
                        }
                        item4.Data.Clear();
                    }
                    result = false;
                }
                else if (measurementData.MeasurementContainer == null || (measurementData.MeasurementContainer.Count > 0 && measurementData.MeasurementContainer.GetAllMeasurementsParameterAndValues().All((MeasurementParameterAndValues x) => x.Status == PQZStatus.FAILED_TO_CONNECT)))
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Builds one point per time stamp for the parameter with the given quantity. It returns
        /// NO_DATA and null when the entry is missing or holds no values, and the entry's own
        /// status when that status is non-zero.
        /// </summary>
        protected virtual Tuple<PQZStatus, List<Point>> GetPoints(ComponentMeasurementParametersData measurementData, MeasurementParameterBase parameter, QuantityEnum quantity, PowerFactorDisplayModeEnum powerFactorDisplay = PowerFactorDisplayModeEnum.Load)
        {
            List<Point> dataPoints = new List<Point>();
            // The cloned parameter is given the requested quantity, so the caller's parameter
            // keeps its own Quantity.
            MeasurementParameterBase measurementParameterBase = parameter.Clone() as MeasurementParameterBase;
            if (powerFactorDisplay == PowerFactorDisplayModeEnum.Source)
            {
                // In Source mode the lookup key may be a different parameter returned by the
                // power-factor utility.
                measurementParameterBase = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(measurementParameterBase);
            }
            // If the clone or the swap yields null, nothing is looked up and the result is OK with
            // an empty list.
            if (measurementParameterBase != null)
            {
                measurementParameterBase.Quantity = quantity;
                if (measurementData.MeasurementContainer == null || !measurementData.MeasurementContainer.TryGetValue(measurementParameterBase, out MeasurementParameterAndValues value))
                {
                    return new Tuple<PQZStatus, List<Point>>(PQZStatus.NO_DATA, null);
                }
                if (value.Status != 0)
                {
                    return new Tuple<PQZStatus, List<Point>>(value.Status, null);
                }
                List<BaseDataValue<float>> list;
                // The value type comes from the parameter's group, with Group.DataQuality used
                // when the parameter is not a StandardMeasurementParameter. UINT1 values are
                // stored as bytes and are widened here to floats marked REAL4, keeping each
                // value's status.
                if (MeasurementParameterFactory.GetTypeFromGroup(!(measurementParameterBase is StandardMeasurementParameter standardMeasurementParameter) ? Group.DataQuality : standardMeasurementParameter.Group) == FENROBEXType.UINT1)
                {
                    List<BaseDataValue<byte>> measurementValues = measurementData.MeasurementContainer.GetMeasurementValues<byte>(measurementParameterBase);
                    list = new List<BaseDataValue<float>>();
                    for (int i = 0; i < measurementValues.Count; i++)
                    {
                        float value2 = measurementValues[i].Value;
                        list.Add(new BaseDataValue<float>(value2, FENROBEXType.REAL4, measurementValues[i].Status));
                    }
                }
                else
                {
                    list = measurementData.MeasurementContainer.GetMeasurementValues<float>(measurementParameterBase);
                }
                List<PQZDateTime> dataTimeStamps = measurementData.DataTimeStamps;
                if (list == null || list.Count == 0)
                {
                    return new Tuple<PQZStatus, List<Point>>(PQZStatus.NO_DATA, null);
                }
                // The loop runs over the time stamps and indexes the values by the same position,
                // so it needs at least as many values as time stamps.
                for (int j = 0; j < dataTimeStamps.Count; j++)
                {
                    // Null, infinite and HOLE values become NaN gap points. For example, values
                    // [1.5, +Inf, null] give points 1.5, NaN with the +Inf value's status, and NaN
                    // with HOLE.
                    if (list[j] == null || float.IsInfinity(list[j].Value) || list[j].Status == DataValueStatus.HOLE)
                    {
                        Point item = new Point(float.NaN, list[j]?.Status ?? DataValueStatus.HOLE)
                        {
                            UtcTimeStamp = dataTimeStamps[j]
                        };
                        dataPoints.Add(item);
                    }
                    else
                    {
                        Point item2 = new Point(list[j].Value, list[j].Status)
                        {
                            UtcTimeStamp = dataTimeStamps[j]
                        };
                        dataPoints.Add(item2);
                    }
                }
            }
            return new Tuple<PQZStatus, List<Point>>(PQZStatus.OK, dataPoints);
        }

        /// <summary>
        /// Defaults to 1. The stored nominal is used only when it is present, non-zero and not NaN,
        /// so a nominal of 230 gives 230 while 0 gives 1. No power-factor swap is applied here,
        /// unlike GetPoints.
        /// </summary>
        protected float GetNominal(ComponentMeasurementParametersData measurementData, MeasurementParameterBase parameter, QuantityEnum quantity)
        {
            MeasurementParameterBase measurementParameterBase = parameter.Clone() as MeasurementParameterBase;
            float result = 1f;
            if (measurementParameterBase != null)
            {
                measurementParameterBase.Quantity = quantity;
            }
            if (measurementData.MeasurementContainer != null && measurementData.MeasurementContainer.TryGetValue(measurementParameterBase, out MeasurementParameterAndValues value) && value.MeasurementParameter.Nominal.HasValue && value.MeasurementParameter.Nominal.Value != 0f && !float.IsNaN(value.MeasurementParameter.Nominal.Value))
            {
                result = value.MeasurementParameter.Nominal.Value;
            }
            return result;
        }

        /// <summary>
        /// Data that is already set is kept, so re-adding a parameter does not replace its data
        /// object or its type.
        /// </summary>
        protected void SetParameterData(MeasurementParameterDataSource parameter)
        {
            if (parameter.Data != null)
            {
                return;
            }
            switch (ChartType)
            {
                case ChartDisplayType.Trend:
                case ChartDisplayType.Grid:
                case ChartDisplayType.Phasor:
                case ChartDisplayType.Energy:
                case ChartDisplayType.RealTimeTrend:
                case ChartDisplayType.RealTimePhasor:
                case ChartDisplayType.RealTimeWaveform:
                    // Min/max bands on line-style charts are drawn as an area; every other
                    // quantity gets a default series.
                    if (parameter.Quantity == QuantityType.MinMax)
                    {
                        parameter.Data = new SeriesData(GalleryType.Area);
                    }
                    else
                    {
                        parameter.Data = new SeriesData();
                    }
                    break;
                case ChartDisplayType.Spectrum:
                case ChartDisplayType.RealTimeSpectrum:
                    parameter.Data = new SeriesData(GalleryType.Bar);
                    break;
                // Chart types with no case here leave Data null, and UpdateComponent then skips
                // the parameter.
                case ChartDisplayType.Statistics:
                    parameter.Data = new StatisticsData();
                    break;
                case ChartDisplayType.CyclicHistogram:
                    parameter.Data = new CyclicHistogramData();
                    break;
                case ChartDisplayType.Summary:
                    parameter.Data = new SummaryData();
                    break;
            }
        }

        /// <summary>
        /// The copy constructor clones each component container rather than sharing it.
        /// </summary>
        public override object Clone()
        {
            return new MeasurementParametersChartDataSource(this);
        }
    }
}
