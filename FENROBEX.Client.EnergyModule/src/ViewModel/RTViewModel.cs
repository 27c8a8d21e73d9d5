/*
 * Polls real-time energy data in the background and exposes the latest totals, series and limits
 * for a chart. LoadData reads the intervals and selected components once, then loops until
 * cancelled, requesting data at the shortest component interval. Each successful response is
 * copied into the scalar properties and the per-aggregation value and limit maps. DataChanged is
 * raised after every such response and whenever AggregateBy changes, and Values and
 * CurrentEnergyLimit then pick the entry for the current aggregation.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class RTViewModel : NotificationObject, IRTDataSource
    {
        IEnergyDataSource _dataSource;
        IEnergyService _energyService;

        CancellationTokenSource _source;

        /// <summary>
        /// Each call cancels the previous source, so the earlier loop stops at its next
        /// cancellation check. Components and intervals are captured now and are not re-read while
        /// the loop runs.
        /// </summary>
        internal void LoadData()
        {
            if (_source != null)
                _source.Cancel();

            _source = new CancellationTokenSource();
            CancellationTokenSource source = new CancellationTokenSource();
            // The loop checks this token, taken from the local source, so cancelling the stored
            // source on the next call stops this loop.
            CancellationToken token = source.Token;
            _source = source;

            var radioData = _dataSource.GetData();
            var componentIntervals = radioData.EnergyIntervals;
            var components = _dataSource.GetSelectedComponents();
            Task.Run(async () =>
            {
                try
                {
                    if (token.IsCancellationRequested)
                        return;

                    // Computed once, so the delay stays fixed until LoadData runs again.
                    var refreshTime = GetRefreshTime(componentIntervals);
                    while (!token.IsCancellationRequested)
                    {
                        try
                        {
                            var result = await _energyService.GetRTData(components, componentIntervals, _dataSource.SelectionResolution, AggregateBy);
                            if (result.Status == FENROBEX.Data.Common.PQZStatus.OK)
                            {
                                SetValidTRResponse(result);
                            }
                            else
                            {
                                SetInvalidesponse(result);
                            }
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e);
                        }
     
                        await Task.Delay(refreshTime);
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            });
        }

        void SetInvalidesponse(RTResponse resp)
        {
          
        }

        /// <summary>
        /// Each scalar is copied only when its own status is OK, so a missing or failed part keeps
        /// the previous value instead of resetting it. The time vector, values and limits are
        /// replaced unconditionally.
        /// </summary>
        void SetValidTRResponse(RTResponse resp)
        {
            if(resp.TotalConsumption != null && 
               resp.TotalConsumption.Item1 == FENROBEX.Data.Common.PQZStatus.OK)
            {
                TotalConsumption = resp.TotalConsumption.Item2;
            }

            if(resp.CurrentConsumption != null && 
               resp.CurrentConsumption.Item1 == FENROBEX.Data.Common.PQZStatus.OK)
            {
                CurrentConsumption = resp.CurrentConsumption.Item2;
            }

            if(resp.Demand != null && 
               resp.Demand.Item1 == FENROBEX.Data.Common.PQZStatus.OK)
            {
                Demand = resp.Demand.Item2;
            }

            if (resp.PeakDemand != null &&
                           resp.PeakDemand.Item1 == FENROBEX.Data.Common.PQZStatus.OK)
            {
                PeakDemand = resp.PeakDemand.Item2;
            }

            UTCTimeVector = resp.UTCTimeVector;

            // This runs on the polling task, so these notifications and DataChanged are raised off
            // the UI thread.
            RaisePropertyChanged("TotalConsumption", "PeakDemand", "Demand", "CurrentConsumption");               
            _values = resp.Values;
            _limits = resp.Limits;
            ReloadChart();
        }

        void ReloadChart()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);         
        }

        Dispatcher _dispatcher;

        RTAggregationType _aggregateBy;
        public RTViewModel(IEnergyDataSource homeDashboardViewModel, IEnergyService _energyService)
        {                  
            this._dataSource = homeDashboardViewModel;
            this._energyService = _energyService;
            _source = null;
            _dispatcher = Dispatcher.CurrentDispatcher;
            this.RTValues = new List<double>();
            _aggregateBy = RTAggregationType.ActiveEnergyIn;
        }

        /// <summary>
        /// Starts from 15 minutes and lowers it to the shortest interval among the components. For
        /// example, intervals converting to 5 and 30 minutes give 5 minutes, and an empty
        /// dictionary keeps 15 minutes.
        /// </summary>
        TimeSpan GetRefreshTime(Dictionary<Tuple<ServerCompositeKey, Guid>, EnergyIntervalEnum> componentIntervals)
        {
            var ts = TimeSpan.FromMinutes(15);
            foreach(var i in componentIntervals.Values)
            {
                var t = EnergyDateTimeUtils.ConvertIntervalEnumToTimeSpan(i);
                if(ts > t)
                {
                    ts = t;
                }
            }
            return ts;
        }

        public event EventHandler DataChanged;
        Dictionary<RTAggregationType, List<double>> _values;
        public Dictionary<RTAggregationType, EnergyLimit> _limits;

        /// <summary>
        /// Converts the UTC timestamp at the index to local time using the configured offset.
        /// Returns an empty string when there is no vector or the index is past its end.
        /// </summary>
        public string GetTimeStamp(int index)
        {
            if (UTCTimeVector != null &&
                UTCTimeVector.Count > index)
                return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(UTCTimeVector[index]).ToString();

            return string.Empty;
        }

        public double TotalConsumption { get; set; }
        public double CurrentConsumption { get; set; }

        public double Demand { get; set; }
        public double PeakDemand { get; set; }

        public List<double> RTValues { get; set; }

        /// <summary>
        /// Returns the series for the current aggregation, or an empty list when it is absent.
        /// Before the first successful response _values is null, so the lookup throws and the catch
        /// logs the exception and returns an empty list.
        /// </summary>
        public IEnumerable<double> Values
        {
            get
            {
                List<double> res = null;
                try
                {
                    if (!_values.TryGetValue(_aggregateBy, out res))
                        res = new List<double>();
                }
                catch(Exception e)
                {
                    res = new List<double>();
                    UILoggerUtils.LogException(e);
                }
                return res;
            }
        }

        public IEnumerable<ValueAndDescription> AggregateOptions => EnumHelper.GetAllValuesAndDescriptions<RTAggregationType>();
        /// <summary>
        /// Setting only raises DataChanged, so the chart re-reads Values for the new key from the
        /// last response. No request is made here.
        /// </summary>
        public RTAggregationType AggregateBy
        {
            get
            {
                return _aggregateBy;
            }
            set
            {
                _aggregateBy = value;
                ReloadChart();
            }
        }


        /// <summary>
        /// Null when no limits have arrived yet or the current aggregation has no limit entry.
        /// </summary>
        public EnergyLimit CurrentEnergyLimit 
        {
            get
            {
                EnergyLimit limit = null;
                if (_limits == null)
                    return null;
                _limits.TryGetValue(_aggregateBy, out limit);

                return limit;
            }
        }

        public List<TelroLor.PQZDateTime> UTCTimeVector { get; set; }

    }

    /// <summary>
    /// Describes one chart series: its points as value-and-time pairs or as value-and-string pairs
    /// in ValuesByShifts, plus a name, a colour and unit text that defaults to empty.
    /// </summary>
    class SeriesData
    {
        public string Name { get; internal set; }
        public List<Tuple<double, DateTime>> Values { get; internal set; }
        public List<Tuple<double, string>> ValuesByShifts { get; set; }

        public string Color { get; internal set; }

        public string Units { get; set; } = "";
    }
}
