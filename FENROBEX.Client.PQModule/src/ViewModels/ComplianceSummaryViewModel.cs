/*
 * Presents one compliance evaluation as a list of parameter view models, each with a strip of
 * sliding-window results, and builds a table or chart workspace for the selected parameter and
 * display option. The full constructor reads a ComplianceContainer, fills ComplianceParameters and
 * _parameterMap, and selects the first parameter. The SelectedParameter setter then rebuilds
 * DisplayOptionsList and picks a display, and BuildRulesSummary creates
 * SelectedComplianceParameterVM from the two. Chart data is either built from percentile data
 * already in the summary or requested through IPQService, whose callback fills the data source
 * under _lock. A SelectTimeRangeEvent subscription reloads compliance results for a new range, and
 * responses are dropped when the server key, component, network or feeder changed while they were
 * awaited.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.PQModule.Controllers;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.Enums;
using FENROBEX.Client.PQModule.Events;
using FENROBEX.Client.PQModule.Services;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.Client.PQModule.ViewModels.Sections.Compliance;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PowerQuality.CommonHelpers;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// Holds the selection state shared by the summary view: the selected parameter, the selected
    /// display option and the workspace built from both. Most setters here call BuildRulesSummary,
    /// so changing either selection rebuilds SelectedComplianceParameterVM.
    /// </summary>
    public class ComplianceSummaryViewModel : BaseComplianceViewModel
    {
        /// <summary>
        /// Backing field of SelectedParameter; the setter clears the previous parameter's
        /// SelectedWindow before replacing it.
        /// </summary>
        private ComplianceParameterSummaryViewModel _selectedParameter;
        /// <summary>
        /// Backing field of DispalyMode. It is null while the SelectedParameter setter rebuilds the
        /// option list, and BuildRulesSummary does nothing while it is null.
        /// </summary>
        private DisplayOptionViewModel _selectedDisplay;

        /// <summary>
        /// Set only when the container carries an overall result. Its presence decides whether
        /// BuildRulesSummary builds a workspace and which time range and network/feeder
        /// GenerateReport uses.
        /// </summary>
        private ComplianceSummary _overallCompliance;
        /// <summary>
        /// Maps ParamCode to its parameter view model so MeasurementParameterCallback can find the
        /// parameter named in a service response. If two summaries share a code, the later one
        /// replaces the earlier entry.
        /// </summary>
        private Dictionary<string, ComplianceParameterSummaryViewModel> _parameterMap;
        private IPQService _service;
        private IPQController _pqcontroller;
        private IEventAggregator _eventAggregator;

        private string _code;

        /// <summary>
        /// Task code and version copied from the container and handed on to GenerateReport.
        /// </summary>
        private string _reportCode;
        private string _reportVersion;

        private PQZStatus _complianceSummaryRequestStatus;
        private ObservableCollection<DisplayOptionViewModel> _displayOptionsList;

        /// <summary>
        /// Kept for GetNetwork/GetFeeder when there is no overall result, and for the
        /// FlaggedEventsIDs sent with measurement queries.
        /// </summary>
        private ComplianceContainer _container;

        /// <summary>
        /// Upper bound on sliding windows per parameter before AggregateSlidingWindows merges
        /// neighbouring windows.
        /// </summary>
        private const int MAX_NUMBER_OF_SLIDING_WINDOW_TO_SHOW = 96;

        /// <summary>
        /// Requested range converted to UTC by the full constructor; used when there is no overall
        /// result to take times from.
        /// </summary>
        private DateTime _start;
        private DateTime _end;

        public ComplianceSummaryViewModel(string complianceCode) : base(complianceCode)
        {
            // Default shown until a container with an overall result replaces it.
            ComplianceStatus = ComplianceResultEnum.COMPLIANT;

            _displayOptionsList = new ObservableCollection<DisplayOptionViewModel>();

            ComplianceParameters = new ObservableCollection<ComplianceParameterSummaryViewModel>();
            // SelectedParameter is still null here, so the setter's BuildRulesSummary call returns
            // at once. This only seeds _selectedDisplay with a table option, which makes the first
            // parameter selection choose the table branch in the SelectedParameter setter.
            DispalyMode = new DisplayOptionViewModel(EnumHelper.Description(DisplayOptions.Table), true);
            _parameterMap = new Dictionary<string, ComplianceParameterSummaryViewModel>();
            var serviceLocator = ServiceLocator.Current;
            _service = serviceLocator.GetInstance<IPQService>();
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
            _code = complianceCode;
            _pqcontroller = serviceLocator.GetInstance<IPQController>();

            // Selecting a sliding window is handed straight to the controller, which receives the
            // SlidingWindowViewModule passed as the command parameter.
            SelectComplianceSlidingWindow = new DelegateCommand<SlidingWindowViewModule>(_pqcontroller.OpenListOfSlidingWindow);

            GenerateReportCommand = new DelegateCommand(GenerateReport);
            // Every instance listens for range changes; OnSelectedTimeRangeChanged ignores events
            // not flagged for sliding windows.
            _eventAggregator.GetEvent<SelectTimeRangeEvent>().Subscribe(OnSelectedTimeRangeChanged);
        }

        /// <summary>
        /// Builds the view from a container in one of two shapes. If it has an overall result, each
        /// parameter uses the overall start and end times. If it has only sliding-window summaries,
        /// parameters are marked HasNoDataForRule and use the requested range. With neither, the
        /// list stays empty and nothing is selected.
        /// </summary>
        public ComplianceSummaryViewModel(string complianceCode, ComplianceContainer container, ServerCompositeKey serverKey, Guid component, DateTime start, DateTime end, bool timeRangeIsLongeThanEvaluationWindow) : this(complianceCode)
        {
            // Incoming times are converted with the configured UTC offset, so _start and _end are
            // always stored in UTC.
            _start = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(start);
            _end = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(end);
            Component = component;
            ServerKey = serverKey;
            _container = container;
            TimeRangeIsLongeThanEvaluationWindow = timeRangeIsLongeThanEvaluationWindow;

            if (container != null && container.OverallCompliance != null)
            {
                ComplianceStatus = container.OverallCompliance.Result;
                // Must be set before the loop below:
                // CreateSlidingWindowsForSingleComplianceParameter reads _overallCompliance when
                // the container has no sliding-window summaries.
                _overallCompliance = container.OverallCompliance;
                _reportCode = container.TaskCode;
                _reportVersion = container.TaskVersion;
                // The translation key is the compliance name template followed by the compliance
                // code; when no translation exists, the container's ComplianceName is shown.
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault(FENROBEXClientGlobals.COMPLIANCE_NAME_TEMPLATE + complianceCode, container.ComplianceName);

                foreach (ComplianceBaseParamSummary paramSummary in container.OverallCompliance.ParamsSummaryList)
                {
                    // NotApplicable and Ignored parameters get no view model and no map entry, so
                    // they never appear in the list and callbacks naming them are dropped.
                    if (paramSummary.ComplianceResultType != ComplianceResultEnum.NotApplicable && paramSummary.ComplianceResultType != ComplianceResultEnum.Ignored)
                    {
                        List<SlidingWindowViewModule> windows = CreateSlidingWindowsForSingleComplianceParameter(container, paramSummary);
                        ComplianceParameterSummaryViewModel parameterVM = new ComplianceParameterSummaryViewModel(paramSummary, windows, serverKey, component, _overallCompliance.StartComplianceTime, _overallCompliance.EndComplianceTime, container.OverallCompliance);
                        ComplianceParameters.Add(parameterVM);
                        _parameterMap[paramSummary.ParamCode] = parameterVM;
                    }
                }

                // Selecting through the property runs the full setter, which builds the display
                // options and the first workspace.
                if (ComplianceParameters.Count > 0)
                {
                    SelectedParameter = ComplianceParameters[0];
                    SelectedParameter.IsSelected = true;
                    this.RaisePropertyChanged("SelectedComplianceParameterVM");
                    this.RaisePropertyChanged("SelectedParameter");
                }
            }
            else if (container != null && container.SlidingWindowSummaries != null)
            {
                _reportCode = container.TaskCode;
                _reportVersion = container.TaskVersion;
                // No overall result exists in this branch, so the requested UTC range stands in as
                // each parameter's compliance range.
                PQZDateTime startTime = new PQZDateTime(_start);
                PQZDateTime endTime = new PQZDateTime(_end);

                // Parameters are taken from the first sliding-window summary only, so a code that
                // appears only in later windows gets no entry.
                if (container.SlidingWindowSummaries.Count() > 0)
                {
                    foreach (ComplianceBaseParamSummary paramSummary in container.SlidingWindowSummaries.First().ParamsSummaryList)
                    {
                        if (paramSummary.ComplianceResultType != ComplianceResultEnum.NotApplicable && paramSummary.ComplianceResultType != ComplianceResultEnum.Ignored)
                        {
                            List<SlidingWindowViewModule> windows = CreateSlidingWindowsForSingleComplianceParameter(container, paramSummary);
                            // HasNoDataForRule makes the SelectedParameter setter show a
                            // NoRuleDataViewModel instead of building display options.
                            ComplianceParameterSummaryViewModel parameterVM = new ComplianceParameterSummaryViewModel(paramSummary, windows, serverKey, component, startTime, endTime, container.OverallCompliance)
                            {
                                HasNoDataForRule = true
                            };
                            ComplianceParameters.Add(parameterVM);
                            _parameterMap[paramSummary.ParamCode] = parameterVM;
                        }
                    }

                    if (ComplianceParameters.Count > 0)
                    {
                        SelectedParameter = ComplianceParameters[0];
                        SelectedParameter.IsSelected = true;
                        this.RaisePropertyChanged("SelectedComplianceParameterVM");
                        this.RaisePropertyChanged("SelectedParameter");
                    }
                }
            }
        }

        /// <summary>
        /// Creates the sliding windows of a single compliance parameter.
        /// </summary>
        private List<SlidingWindowViewModule> CreateSlidingWindowsForSingleComplianceParameter(ComplianceContainer container, ComplianceBaseParamSummary parameter)
        {
            // With summaries, one window is made per sliding-window summary; without them, a
            // single window spans the whole overall evaluation.
            List<SlidingWindowViewModule> windows = new List<SlidingWindowViewModule>();
            if (container.SlidingWindowSummaries != null)
            {
                ComplianceBaseParamSummary windowParameter = null;
                foreach (ComplianceSummary summary in container.SlidingWindowSummaries)
                {
                    // A window whose summary lacks this parameter code is shown as NoData rather
                    // than being skipped, so every parameter has one entry per summary and the
                    // strips stay aligned.
                    ComplianceResultEnum status = summary.TryGetParameter(parameter.ParamCode, out windowParameter)
                        ? windowParameter.ComplianceResultType
                        : ComplianceResultEnum.NoData;
                    windows.Add(new SlidingWindowViewModule(null, summary.StartComplianceTime, summary.EndComplianceTime, status));
                }

                // The flag marks a strip that consists of one window, whichever branch created it.
                if (windows.Count == 1)
                {
                    windows[0].IsSingleSlidingWindow = true;
                }

                // Example: 365 daily windows exceed 96, so they are merged in groups of 4 into 92
                // windows.
                if (windows.Count > MAX_NUMBER_OF_SLIDING_WINDOW_TO_SHOW)
                {
                    windows = AggregateSlidingWindows(windows);
                }
            }
            else
            {
                // Reached only when the container has no sliding-window summaries, which the
                // constructor allows only when _overallCompliance is set.
                SlidingWindowViewModule window = new SlidingWindowViewModule(null, _overallCompliance.StartComplianceTime, _overallCompliance.EndComplianceTime, parameter.ComplianceResultType);
                window.IsSingleSlidingWindow = true;
                windows.Add(window);
            }
            return windows;
        }

        /// <summary>
        /// Groups consecutive sliding windows so that not more than the maximum number of windows is shown.
        /// </summary>
        private List<SlidingWindowViewModule> AggregateSlidingWindows(List<SlidingWindowViewModule> slidingWindows)
        {
            // Windows are cut into consecutive runs of groupSize; the last run may be shorter.
            // Each merged window keeps its source windows and spans from the first start to the
            // last end.
            List<SlidingWindowViewModule> aggregated = new List<SlidingWindowViewModule>();
            // Example: 200 windows give a group size of 4, producing 50 merged windows.
            int groupSize = CalculateNumberOfAggregatedSlidingWindows(slidingWindows.Count);
            for (int index = 0; index < slidingWindows.Count; index += groupSize)
            {
                List<SlidingWindowViewModule> group = slidingWindows.Skip(index).Take(groupSize).ToList();
                aggregated.Add(new SlidingWindowViewModule(group, GetStartTime(group), GetEndTime(group), GetStatus(group)));
            }
            return aggregated;
        }

        /// <summary>
        /// Returns the status of the first window in the group that is not COMPLIANT, not the most
        /// severe one. Example: COMPLIANT, COMPLIANT, NoData, COMPLIANT yields NoData. An
        /// all-compliant or empty group yields COMPLIANT.
        /// </summary>
        private ComplianceResultEnum GetStatus(List<SlidingWindowViewModule> aggrWindows)
        {
            foreach (SlidingWindowViewModule window in aggrWindows)
            {
                if (window.ComplianceStatus != ComplianceResultEnum.COMPLIANT)
                {
                    return window.ComplianceStatus;
                }
            }
            return ComplianceResultEnum.COMPLIANT;
        }

        /// <summary>
        /// Assumes a non-empty group; AggregateSlidingWindows never makes an empty one.
        /// </summary>
        private PQZDateTime GetEndTime(List<SlidingWindowViewModule> aggrWindows)
        {
            return aggrWindows[aggrWindows.Count - 1].EndTime;
        }

        private PQZDateTime GetStartTime(List<SlidingWindowViewModule> aggrWindows)
        {
            return aggrWindows[0].StartTime;
        }

        /// <summary>
        /// Doubles the group size until the integer quotient of the window count by the size is 96
        /// or less. Example: 365 → 365/1 = 365, 365/2 = 182, 365/4 = 91, so the result is 4. A
        /// count of 96 or less returns 1.
        /// </summary>
        private int CalculateNumberOfAggregatedSlidingWindows(int totalNumberOfWindows)
        {
            int groupSize = 1;
            while (totalNumberOfWindows / groupSize > MAX_NUMBER_OF_SLIDING_WINDOW_TO_SHOW)
            {
                groupSize *= 2;
            }
            return groupSize;
        }

        /// <summary>
        /// Occurs when selected time range is changed.
        /// </summary>
        private void OnSelectedTimeRangeChanged(SelectTimeRangeArgs args)
        {
            //this logic is only for sliding window.
            if (args.ParametersForSlidingWindow)
            {
                // Without a selected parameter, range changes are ignored.
                if (SelectedParameter != null)
                {
                    // If the parameter already holds results for the new range, only its range and
                    // workspace are updated and no request is sent.
                    if (SelectedParameter.HasComplianceData(args.StartTime, args.EndTime))
                    {
                        SelectedParameter.SetNewTimeRange(args.StartTime, args.EndTime);
                        BuildRulesSummary(SelectedParameter);
                    }
                    else
                    {
                        // With no display or a table display, only the compliance summary is
                        // requested; a chart display also requests the chart's measurement
                        // parameters in the same call.
                        if (_selectedDisplay == null || _selectedDisplay.IsTable)
                        {
                            LoadOnlyComplianceData(args);
                        }
                        else
                        {
                            LoadComplianceAndChartData(args);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the network from the overall result, else from the first sliding-window summary,
        /// else returns 0. ValidateRequest calls it again after each await to detect a change.
        /// </summary>
        private uint GetNetwork()
        {
            if (_overallCompliance != null)
            {
                return _overallCompliance.Network;
            }
            else if (_container != null)
            {
                // SlidingWindowSummaries may be null when the container has no summaries at all.
                if (_container.SlidingWindowSummaries != null && _container.SlidingWindowSummaries.Count() > 0)
                {
                    return _container.SlidingWindowSummaries.First().Network;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same lookup order as GetNetwork, applied to the feeder.
        /// </summary>
        private uint GetFeeder()
        {
            if (_overallCompliance != null)
            {
                return _overallCompliance.Feeder;
            }
            else if (_container != null)
            {
                if (_container.SlidingWindowSummaries != null && _container.SlidingWindowSummaries.Count() > 0)
                {
                    return _container.SlidingWindowSummaries.First().Feeder;
                }
            }
            return 0;
        }

        /// <summary>
        /// async void: callers cannot await it, and exceptions after the await are caught and
        /// logged here. The key, component, network, feeder and selected parameter are captured
        /// before the await so ValidateRequest and HasRebuildWorkspace can compare them with the
        /// state once the response arrives.
        /// </summary>
        private async void LoadOnlyComplianceData(SelectTimeRangeArgs args)
        {
            if (SelectedComplianceParameterVM != null)
            {
                SelectedComplianceParameterVM.IsDataLoading = true;
            }
            try
            {
                ServerCompositeKey sck = this.ServerKey;
                Guid component = Component;
                uint network = GetNetwork();
                uint feeder = GetFeeder();
                ComplianceParameterSummaryViewModel selectedParam = SelectedParameter;

                // The range is set before the request is sent. A later range change during the
                // await changes CurrentTimeRange, so HasRebuildWorkspace then refuses to rebuild
                // from this older response.
                SelectedParameter.SetNewTimeRange(args.StartTime, args.EndTime);
                FENROBEXResultStatusPair<ComplianceSummary> result = await _service.GetComplianceSummary(sck, component, _code, args.StartTime, args.EndTime, network, feeder);

                // A response for a different server key, component, network or feeder is discarded
                // without touching any parameter.
                if (!ValidateRequest(sck, component, network, feeder))
                {
                    //the request is not still valid. One of the following parameters has changed: Substation, Component, Network or Feeder
                    return;
                }


                if (result.ResponseStatus == PQZStatus.OK)
                {

                    // The new summary is applied to every parameter, not only the selected one.
                    // The workspace is rebuilt only if the selection and its range are still the
                    // ones requested.
                    SetCompliance(args, result.Response);
                    if (HasRebuildWorkspace(args, selectedParam))
                    {
                        BuildRulesSummary(SelectedParameter);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown, so a failed request leaves the previous
                // results in place.
                UILoggerUtils.LogException(exc, false);
            }
            finally
            {
                // The loading flag is cleared on whichever workspace is current when the request
                // ends.
                if (SelectedComplianceParameterVM != null)
                {
                    SelectedComplianceParameterVM.IsDataLoading = false;
                }

            }
        }

        /// <summary>
        /// Each parameter view model takes the range and the summary and updates its own result for
        /// that range.
        /// </summary>
        private void SetCompliance(SelectTimeRangeArgs args, ComplianceSummary result)
        {
            for (int i = 0; i < ComplianceParameters.Count; i++)
            {
                ComplianceParameters[i].SetComplianceSummary(args.StartTime, args.EndTime, result);
            }
        }

        /// <summary>
        /// Works like LoadOnlyComplianceData, but the parameters requested for the selected chart
        /// option are sent along in one combined service call.
        /// </summary>
        private async void LoadComplianceAndChartData(SelectTimeRangeArgs args)
        {
            if (SelectedComplianceParameterVM != null)
            {
                SelectedComplianceParameterVM.IsDataLoading = true;
            }
            try
            {
                ServerCompositeKey sck = this.ServerKey;
                Guid component = Component;
                uint network = GetNetwork();
                uint feeder = GetFeeder();

                SelectedParameter.SetNewTimeRange(args.StartTime, args.EndTime);

                int couter = 0;
                // The out counter from GetParametersToRequest is passed unchanged to the service
                // call below.
                List<MeasurementParameterBase> param = SelectedParameter.GetParametersToRequest(out couter, args.StartTime, args.EndTime, this._selectedDisplay.ChartOption);

                FENROBEXResultStatusPair<Tuple<ObjectConfigurationContainer<Guid, FENROBEX.PowerQuality.Results.ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>> _res = await _service.GetComplianceSummaryAndParameterData(sck, component, _code, args.StartTime, args.EndTime, network, feeder, param, couter);

                if (!ValidateRequest(sck, component, network, feeder))
                {
                    //the request is not still valid. One of the following parameters has changed: Substation, Component, Network or Feeder
                    return;
                }
                // Compliance results are applied only when both the overall response status and
                // the compliance part's own status are OK.
                if (_res.ResponseStatus == PQZStatus.OK)
                {
                    if (_res.Response.Item1.Status == PQZStatus.OK)
                    {
                        SetCompliance(args, _res.Response.Item1.Configuration);
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }
            finally
            {
                if (SelectedComplianceParameterVM != null)
                {
                    SelectedComplianceParameterVM.IsDataLoading = false;
                }
            }
        }

        /// <summary>
        /// Selects the first parameter whose ParameterCode equals the given code. With no match the
        /// selection stays unchanged, and any exception thrown by the setter is swallowed.
        /// </summary>
        internal void SelectedComplianceParameter(string selectedComplianceParameter)
        {
            try
            {
                foreach (ComplianceParameterSummaryViewModel item in ComplianceParameters)
                {
                    if (item.ParameterCode == selectedComplianceParameter)
                    {
                        SelectedParameter = item;
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                // nothing to do
            }
        }

        /// <summary>
        /// Determines whether it has rebuild workspace for the specified parameters.
        /// </summary>
        private bool HasRebuildWorkspace(SelectTimeRangeArgs args, ComplianceParameterSummaryViewModel selectedParam)
        {
            // True only when the selected parameter is still the one captured before the request
            // and its current range equals the requested range, so a response that arrives after
            // the user moved on does not replace the workspace.
            return SelectedParameter == selectedParam && SelectedParameter.CurrentTimeRange.Equals(new PQZDateTimeRange(args.StartTime, args.EndTime));
        }

        /// <summary>
        /// Validates the request.
        /// </summary>
        private bool ValidateRequest(ServerCompositeKey sck, Guid component, uint network, uint feeder)
        {
            // Compares the captured values with the current ones; GetNetwork and GetFeeder are
            // recomputed, so a changed container or overall result also makes the request stale.
            return sck.Equals(ServerKey) && component == Component && network == GetNetwork() && feeder == GetFeeder();
        }

        public PQZStatus ComplianceRequestStatus
        {
            get
            {
                return _complianceSummaryRequestStatus;
            }
            set
            {
                // Raises a change notification on every set, even when the value is unchanged.
                _complianceSummaryRequestStatus = value;
                this.RaisePropertyChanged("ComplianceRequestStatus");
            }
        }

        /// <summary>
        /// Gets the compliance parameters.
        /// </summary>
        /// <value>
        /// The compliance parameters.
        /// </value>
        public ObservableCollection<ComplianceParameterSummaryViewModel> ComplianceParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the selected parameter.
        /// </summary>
        /// <value>
        /// The selected parameter.
        /// </value>
        public ComplianceParameterSummaryViewModel SelectedParameter
        {
            get
            {
                return this._selectedParameter;
            }
            set
            {
                // When switching to a different parameter, the old parameter's selected window is
                // cleared so it does not stay highlighted.
                if (value != null && value != _selectedParameter)
                {
                    if (_selectedParameter != null)
                    {
                        _selectedParameter.SelectedWindow = null;
                    }
                }

                _selectedParameter = value;
                // A parameter without rule data gets a placeholder workspace; the display options
                // and _selectedDisplay are left as they were.
                if (_selectedParameter.HasNoDataForRule)
                {
                    SelectedComplianceParameterVM = new NoRuleDataViewModel();
                    this.RaisePropertyChanged("SelectedComplianceParameterVM");
                    this.RaisePropertyChanged("SelectedParameter");
                    return;
                }
                if (_selectedParameter != null)
                {
                    // ChangeCurrentTimeRangeToDefault works as a one-shot skip: if it is false,
                    // this selection keeps the parameter's current range and the flag is set back
                    // to true, so the next selection resets it to the default range.
                    if (value.ChangeCurrentTimeRangeToDefault)
                    {
                        value.SetDefaultDateTimeRange();
                    }
                    else
                    {
                        value.ChangeCurrentTimeRangeToDefault = true;
                    }
                }


                // The previous display is kept so an equivalent option can be chosen in the new
                // list; _selectedDisplay is cleared so the null checks below can tell whether a
                // match was found.
                DisplayOptionViewModel selectedDispla = _selectedDisplay;
                _selectedDisplay = null;
                _displayOptionsList.Clear();
                // A statistic parameter always offers a table first, then one chart option per
                // statistic chart type in InfoForChartList.
                if (_selectedParameter.ComplianceParameter is ComplianceStatisticParamSummary)
                {
                    _displayOptionsList.Add(new DisplayOptionViewModel(EnumHelper.Description(DisplayOptions.Table), true));
                    ComplianceStatisticParamSummary c = _selectedParameter.ComplianceParameter as ComplianceStatisticParamSummary;
                    if (c.InfoForChartList != null)
                    {
                        foreach (UIElementSummaryInfo item in c.InfoForChartList)
                        {
                            if (ParameterQueryUtils.IsStatisticChartType(item))
                            {
                                _displayOptionsList.Add(new DisplayOptionViewModel(false, item as ChartSummaryInfo));
                            }
                        }
                    }

                }
                else if (_selectedParameter.ComplianceParameter is ComplianceEventParamSummary)
                {
                    // For event parameters each ChartSummaryInfo becomes an option. Histogram,
                    // cumulative histogram, line, profile histogram and profile box histogram are
                    // offered as table options that carry the chart; other types become chart
                    // options.
                    ComplianceEventParamSummary evP = _selectedParameter.ComplianceParameter as ComplianceEventParamSummary;
                    foreach (UIElementSummaryInfo item in evP.ChartSummaryList)
                    {
                        if (item is ChartSummaryInfo)
                        {
                            ChartSummaryInfo cd = item as ChartSummaryInfo;
                            if (cd.ChartType == ChartTypeEnum.Histogram || cd.ChartType == ChartTypeEnum.CumulativeHistogram || cd.ChartType == ChartTypeEnum.Line || cd.ChartType == ChartTypeEnum.ProfileHistogram || cd.ChartType == ChartTypeEnum.ProfileBoxHistogram)
                            {
                                DisplayOptionViewModel table = new DisplayOptionViewModel(EnumHelper.Description(DisplayOptions.Table), true);
                                table.ChartOption = cd;
                                _displayOptionsList.Add(table);
                            }
                            else
                            {
                                _displayOptionsList.Add(new DisplayOptionViewModel(false, cd));
                            }
                        }
                    }

                    // A single event chart gets an extra option. Example: one Histogram entry
                    // first yields a table option carrying it, then a chart option below, so the
                    // list is [Table, Chart]. A single Matrix entry adds a second table option.
                    if (evP.ChartSummaryList.Count > 0 && evP.ChartSummaryList.First() is ChartSummaryInfo)
                    {
                        ChartSummaryInfo firstCharSummaryInfo = evP.ChartSummaryList.First() as ChartSummaryInfo;
                        if (evP.ChartSummaryList.Count == 1 && ParameterQueryUtils.IsEventChartType(evP.ChartSummaryList[0]) && firstCharSummaryInfo.ChartType == ChartTypeEnum.Histogram)
                        {
                            DisplayOptionViewModel graph = new DisplayOptionViewModel(EnumHelper.Description(DisplayOptions.Chart), false)
                            {
                                ChartOption = firstCharSummaryInfo
                            };
                            _displayOptionsList.Add(graph);
                        }
                        if (evP.ChartSummaryList.Count == 1 && ParameterQueryUtils.IsEventChartType(evP.ChartSummaryList[0]) && firstCharSummaryInfo.ChartType == ChartTypeEnum.Matrix)
                        {
                            DisplayOptionViewModel table = new DisplayOptionViewModel(EnumHelper.Description(DisplayOptions.Table), true)
                            {
                                ChartOption = firstCharSummaryInfo
                            };
                            _displayOptionsList.Add(table);
                        }

                    }
                }

                // No previous display: the first option is taken.
                if (selectedDispla == null)
                {
                    // An event parameter with no ChartSummaryInfo entries leaves the list empty,
                    // and then no display is selected.
                    _selectedDisplay = _displayOptionsList.FirstOrDefault();
                }
                else
                {
                    // A previous table display selects the first table option in the new list, or
                    // else the first option.
                    if (selectedDispla.IsTable)
                    {
                        foreach (DisplayOptionViewModel ds in _displayOptionsList)
                        {
                            if (ds.IsTable)
                            {
                                _selectedDisplay = ds;
                                break;
                            }
                        }
                        if (_selectedDisplay == null)
                        {
                            _selectedDisplay = _displayOptionsList.FirstOrDefault();
                        }
                    }
                    else if (_displayOptionsList.Count >= 2)
                    {
                        foreach (DisplayOptionViewModel ds in _displayOptionsList)
                        {
                            if (!ds.IsTable)
                            {
                                _selectedDisplay = ds;
                                break;
                            }
                        }
                        if (_selectedDisplay == null)
                        {
                            _selectedDisplay = _displayOptionsList[0];
                        }
                    }
                    else
                    {
                        foreach (DisplayOptionViewModel ds in _displayOptionsList)
                        {
                            if (!ds.IsTable && ds.ChartOption.ChartType == selectedDispla.ChartOption.ChartType)
                            {
                                _selectedDisplay = ds;
                                break;
                            }
                        }
                        if (_selectedDisplay == null)
                        {
                            _selectedDisplay = _displayOptionsList.FirstOrDefault();
                        }
                    }

                    this.RaisePropertyChanged("DispalyMode");
                }
                this.RaisePropertyChanged("DispalyMode");
                // Builds the workspace for the new parameter with the display chosen above.
                BuildRulesSummary(value);
            }
        }

        /// <summary>
        ///     Gets or sets the selected compliance parameter.
        /// </summary>
        /// <value>
        ///     The selected compliance parameter.
        /// </value>
        public ComplianceParameterWorkspaceBase SelectedComplianceParameterVM { get; set; }

        /// <summary>
        /// Filled only by the SelectedParameter setter, which clears and refills the same
        /// collection instance on each selection.
        /// </summary>
        public ObservableCollection<DisplayOptionViewModel> DisplayOptionsList
        {
            get
            {
                return this._displayOptionsList;
            }
        }

        /// <summary>
        /// Setting a display rebuilds the workspace for the current parameter; BuildRulesSummary
        /// raises the change notifications, this setter raises none itself.
        /// </summary>
        public DisplayOptionViewModel DispalyMode
        {
            get
            {
                return this._selectedDisplay;
            }
            set
            {
                _selectedDisplay = value;
                BuildRulesSummary(this.SelectedParameter);
            }
        }

        public ICommand GenerateReportCommand { get; set; }

        public ServerCompositeKey ServerKey { get; set; }

        public Guid Component { get; set; }

        public ICommand SelectComplianceSlidingWindow { get; set; }

        public bool TimeRangeIsLongeThanEvaluationWindow { get; set; }

        public string ComplianceCode
        {
            get
            {
                return this._code;
            }
        }

        /// <summary>
        /// Uses the overall result's network, feeder and evaluation times when there is one;
        /// otherwise uses GetNetwork/GetFeeder and the requested UTC range from the constructor.
        /// Both branches pass the task code and version taken from the container.
        /// </summary>
        private void GenerateReport()
        {
            GenerateReportParameterSettings data = null;
            if (_overallCompliance != null)
            {

                data = new GenerateReportParameterSettings(
                ServerKey, Component, _overallCompliance.Network, _overallCompliance.Feeder, _overallCompliance.StartComplianceTime.DateTime,
                _overallCompliance.EndComplianceTime.DateTime, this._code, TimeRangeIsLongeThanEvaluationWindow);

                data.TaskCode = this._reportCode;
                data.TaskVersion = this._reportVersion;
                this._pqcontroller.GenerateReport(data);

            }
            else
            {
                data = new GenerateReportParameterSettings(ServerKey, Component, GetNetwork(), GetFeeder(), this._start, this._end, this._code, TimeRangeIsLongeThanEvaluationWindow);

                data.TaskCode = this._reportCode;
                data.TaskVersion = this._reportVersion;
                this._pqcontroller.GenerateReport(data);
            }
        }


        /// <summary>
        /// Serializes MeasurementParameterCallback so data from one response is stored and pushed
        /// to the chart before another response is handled.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Builds or updates SelectedComplianceParameterVM for a parameter and the current display.
        /// Without an overall result no workspace is built, but the change notifications are still
        /// raised. Exceptions are swallowed, leaving the previous workspace.
        /// </summary>
        private void BuildRulesSummary(ComplianceParameterSummaryViewModel parameter)
        {
            if (parameter == null)
            {
                return;
            }

            if (_selectedDisplay == null)
            {
                return;
            }

            try
            {
                if (_overallCompliance != null)
                {
                    // Table displays always get a new workspace from the factory.
                    if (_selectedDisplay.IsTable)
                    {
                        SelectedComplianceParameterVM = ViewModelFactory.CreateTableViewModel(parameter.ComplianceParameter, _overallCompliance, _selectedDisplay);
                    }
                    else if (SelectedComplianceParameterVM is ComplianceRulesChartViewModel)
                    {
                        ComplianceRulesChartViewModel cha = SelectedComplianceParameterVM as ComplianceRulesChartViewModel;
                        // The grid is shown only for normalized histograms.
                        if (_selectedDisplay.ChartOption.ChartType == ChartTypeEnum.NormalizedHistogram)
                        {
                            cha.ShowGrid = true;
                        }
                        else
                        {
                            cha.ShowGrid = false;
                        }
                        cha.Notify();
                        ComplianceParameterDatasource data;
                        if (parameter.TryGetDataSource(_selectedDisplay.ChartOption.ChartSummaryID, out data))
                        {
                            // The check runs before Update so percentile data filled in locally is
                            // already in the data source when the chart is redrawn.
                            if (HasToQueryParametersAndTryToFillDSWithExistingData(parameter, _selectedDisplay.ChartOption.ChartSummaryID, _overallCompliance.StartComplianceTime, _overallCompliance.EndComplianceTime))
                            {
                                StartToSendQuery(parameter);
                            }
                            cha.Update(data);
                        }
                    }
                    else
                    {
                        // No chart workspace exists yet, so one is created on the data source for
                        // the selected chart. If the parameter has no such data source, the
                        // previous workspace stays in place.
                        ComplianceParameterDatasource col;
                        if (parameter.TryGetDataSource(_selectedDisplay.ChartOption.ChartSummaryID, out col))
                        {
                            bool showGrid = _selectedDisplay.ChartOption.ChartType == ChartTypeEnum.NormalizedHistogram;
                            var chartWorkSpace = new ComplianceRulesChartViewModel(col)
                            {
                                ShowGrid = showGrid
                            };

                            // The query is started before the new workspace is published; its
                            // callback updates the chart only once SelectedComplianceParameterVM
                            // refers to a chart bound to that data source.
                            if (HasToQueryParametersAndTryToFillDSWithExistingData(parameter, _selectedDisplay.ChartOption.ChartSummaryID, _overallCompliance.StartComplianceTime, _overallCompliance.EndComplianceTime))
                            {
                                StartToSendQuery(parameter);
                            }

                            SelectedComplianceParameterVM = chartWorkSpace;

                        }
                    }
                }
                this.RaisePropertyChanged("SelectedComplianceParameterVM");
                this.RaisePropertyChanged("SelectedParameter");
            }
            catch (Exception e)
            {
                // nothing to do
            }
        }

        /// <summary>
        /// Only statistic parameters are queried. The data source is marked WaitForData before the
        /// request, so HasToQueryParametersAndTryToFillDSWithExistingData returns false for it and
        /// the same chart is not requested again while the answer is pending.
        /// </summary>
        private void StartToSendQuery(ComplianceParameterSummaryViewModel parameter)
        {
            if (parameter.ComplianceParameter is ComplianceStatisticParamSummary)
            {
                int counter = 0;
                List<MeasurementParameterBase> param = parameter.GetParametersToRequest(_selectedDisplay.ChartOption, out counter);
                if (param != null && param.Count > 0)
                {
                    ComplianceParameterDatasource location;
                    if (parameter.TryGetDataSource(_selectedDisplay.ChartOption.ChartSummaryID, out location))
                    {
                        location.State = ComplianceDataSourceState.WaitForData;
                        // The chart option is captured in a local so the callback receives the
                        // option the query was sent for, not the one selected when the answer
                        // arrives.
                        ChartSummaryInfo chartOption = _selectedDisplay.ChartOption;
                        _service.GetMeasurementParameters(parameter.ServerKey, parameter.CompositeID, param, _overallCompliance.StartComplianceTime, _overallCompliance.EndComplianceTime, parameter.ComplianceParameter.ParamCode, chartOption, (k, c, s, n, r) => MeasurementParameterCallback(k, c, s, n, r, chartOption), counter, _container.FlaggedEventsIDs);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a measurement response: finds the parameter by name in _parameterMap, marks its
        /// data source Failed on a non-OK status, otherwise stores the record and marks it Loaded.
        /// Responses for unknown parameters or missing data sources are ignored.
        /// </summary>
        private void MeasurementParameterCallback(ServerCompositeKey key, Guid component, PQZStatus status, string commplianceParameterName, FENROBEXRecordBase record, ChartSummaryInfo chartOption)
        {
            ComplianceParameterSummaryViewModel parameter;
            if (_parameterMap.TryGetValue(commplianceParameterName, out parameter))
            {
                ComplianceParameterDatasource location;
                // The datasource is looked up with the chart option the query was sent for, even
                // if the user switched displays meanwhile.
                if (!parameter.TryGetDataSource(chartOption.ChartSummaryID, out location))
                {
                    return;
                }
                if (status != PQZStatus.OK)
                {
                    location.State = ComplianceDataSourceState.Failed;
                    return;
                }
                lock (_lock)
                {
                    parameter.SetMeasurementParameters(record, chartOption);
                    location.State = ComplianceDataSourceState.Loaded;
                    ComplianceRulesChartViewModel chart = SelectedComplianceParameterVM as ComplianceRulesChartViewModel;
                    // The chart is redrawn only if the workspace currently shown is bound to this
                    // data source; otherwise the data stays stored for later display.
                    if (chart != null && chart.Datasource == location)
                    {
                        chart.Update(chart.Datasource);
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when the chart's data source is empty and must be requested from the
        /// server. Data sources in any other state return false. For a statistic chart of Max
        /// harmonic type with rule summaries, the data is built locally from percentile results,
        /// the source is marked Loaded and false is returned.
        /// </summary>
        private static bool HasToQueryParametersAndTryToFillDSWithExistingData(ComplianceParameterSummaryViewModel parameter, string chartCode, PQZDateTime startTime, PQZDateTime endTime)
        {
            ComplianceParameterDatasource location;
            if (!parameter.TryGetDataSource(chartCode, out location))
            {
                return false;
            }
            if (location.State == ComplianceDataSourceState.IsEmpty)
            {
                StatisticChartSummaryInfo data = location.ChartSummary as StatisticChartSummaryInfo;
                if (data != null && data.HarmonicChartMinMaxType == HarmonicChartMinMaxEnum.Max)
                {
                    try
                    {
                        ComplianceStatisticParamSummary cond = parameter.ComplianceParameter as ComplianceStatisticParamSummary;
                        if (cond != null)
                        {

                            if (cond.StatisticRulesSummaryList != null && cond.StatisticRulesSummaryList.Count > 0)
                            {
                                // Keys of the dictionary are percentile limits; each value holds
                                // the harmonic measurements for that limit.
                                Dictionary<float, List<MeasurementParameterAndValues>> dic = HarmonicChartHelper.GetPercentileDataForChart(cond.StatisticRulesSummaryList);
                                if (dic != null)
                                {
                                    if (dic.Values != null && dic.Values.Count > 0)
                                    {
                                        foreach (var item in dic)
                                        {
                                            List<MeasurementParameterAndValues> harmonics = item.Value;
                                            float percentLimit = item.Key;
                                            MeasurementParameterAndValuesContainer measurementParametersData = new MeasurementParameterAndValuesContainer();
                                            foreach (var h in harmonics)
                                            {
                                                // Only magnitude entries are copied, each with its
                                                // first value, into a fresh container for this
                                                // percentile.
                                                if (h != null && h.MeasurementParameter != null && h.MeasurementParameter.Quantity == QuantityEnum.Magnitude)
                                                {
                                                    MeasurementParameterBase par = h.MeasurementParameter.Clone() as MeasurementParameterBase;
                                                    par.Quantity = QuantityEnum.Magnitude;
                                                    MeasurementParameterAndValues parValPair = new MeasurementParameterAndValues(par, new List<BaseValue> { h.MeasurementValues.First() }, PQZStatus.OK);
                                                    measurementParametersData.Add(parValPair);
                                                }
                                            }
                                            // Harmonics are grouped by phase, and each phase gets
                                            // its own data source ordered by harmonic number.
                                            foreach (var grupp in measurementParametersData.GetAllMeasurementsParameter().GroupBy((MeasurementParameterBase n) => { return (n as NetworkFeederMeasurementParameter).Phase; }))
                                            {
                                                List<MeasurementParameterBase> harmoics = new List<MeasurementParameterBase>(grupp);
                                                if (harmoics.Count > 0)
                                                {
                                                    // Sorting assumes every parameter in the group has a
                                                    // HarmonicNum value.
                                                    harmoics.Sort((s1, s2) => s1.HarmonicNum.Value.CompareTo(s2.HarmonicNum.Value));
                                                    MeasurementParameterDataSource par = CreateHarmonicsDataSource(measurementParametersData, harmoics, startTime, endTime, location, parameter, percentLimit);
                                                    location.AddParameter(par);
                                                }

                                            }
                                        }
                                    }
                                }
                                // Set even when the percentile data was empty, so such a data
                                // source is not queried again.
                                location.State = ComplianceDataSourceState.Loaded;
                                return false;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any failure while building local data falls back to a server query.
                        return true;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Create a datasources for harmonics
        /// </summary>
        private static MeasurementParameterDataSource CreateHarmonicsDataSource(MeasurementParameterAndValuesContainer measurementParametersData, List<MeasurementParameterBase> harmonics, PQZDateTime start, PQZDateTime end, ComplianceParameterDatasource cds, ComplianceParameterSummaryViewModel complianceParameter, float? TimePercentLimit = null)
        {
            // A clone of the first harmonic, with IsHarmonicParameter cleared, identifies the
            // whole series in the data source.
            var x = harmonics.First().Clone() as MeasurementParameterBase;
            x.IsHarmonicParameter = false;
            MeasurementParameterDataSource point = new MeasurementParameterDataSource(complianceParameter.ServerKey.RootURL, complianceParameter.CompositeID, x, QuantityType.Magnitude, null, null, true);

            List<FENROBEX.CommonUI.Data.Point> angleData = new List<FENROBEX.CommonUI.Data.Point>();
            List<FENROBEX.CommonUI.Data.Point> magData = new List<FENROBEX.CommonUI.Data.Point>();

            // Both series start with two NaN placeholder points ahead of the per-harmonic points.
            magData.Add(new FENROBEX.CommonUI.Data.Point(float.NaN, DataValueStatus.UNINITIALIZED));
            magData.Add(new FENROBEX.CommonUI.Data.Point(float.NaN, DataValueStatus.UNINITIALIZED));

            angleData.Add(new FENROBEX.CommonUI.Data.Point(float.NaN, DataValueStatus.UNINITIALIZED));
            angleData.Add(new FENROBEX.CommonUI.Data.Point(float.NaN, DataValueStatus.UNINITIALIZED));
            Tuple<List<FENROBEX.CommonUI.Data.Point>, List<FENROBEX.CommonUI.Data.Point>> pointsData = null;

            foreach (var harmonic in harmonics)
            {
                // The same clone is used to look up magnitude and then angle by switching its
                // Quantity.
                var magntudePar = harmonic.Clone() as MeasurementParameterBase;
                magntudePar.Quantity = QuantityEnum.Magnitude;

                var magnitude = measurementParametersData.GetMeasurementValues<float>(magntudePar);

                magntudePar.Quantity = QuantityEnum.Angle;
                var angle = measurementParametersData.GetMeasurementValues<float>(magntudePar);
                // A missing value list gives a point of 0; a null, infinite or NoData first value
                // gives NaN, which leaves a gap instead of a zero bar.
                if (magnitude == null || magnitude.Count == 0)
                {
                    magData.Add(new FENROBEX.CommonUI.Data.Point(0, DataValueStatus.UNINITIALIZED));
                }
                else
                {
                    if (magnitude[0] == null || float.IsInfinity(magnitude[0].Value) || magnitude[0].Status == DataValueStatus.NoData)
                    {
                        magData.Add(new FENROBEX.CommonUI.Data.Point(float.NaN, DataValueStatus.UNINITIALIZED));
                    }
                    else
                    {
                        magData.Add(new FENROBEX.CommonUI.Data.Point(magnitude[0].Value, DataValueStatus.UNINITIALIZED));
                    }
                }


                if (angle == null || angle.Count == 0)
                {
                    angleData.Add(new FENROBEX.CommonUI.Data.Point(0, DataValueStatus.UNINITIALIZED));
                }
                else
                {
                    if (angle[0] == null || float.IsInfinity(angle[0].Value) || angle[0].Status == DataValueStatus.NoData)
                    {
                        angleData.Add(new FENROBEX.CommonUI.Data.Point(float.NaN, DataValueStatus.UNINITIALIZED));
                    }
                    else
                    {
                        angleData.Add(new FENROBEX.CommonUI.Data.Point(angle[0].Value, DataValueStatus.UNINITIALIZED));
                    }
                }
            }

            // Both lists start with two entries and gain one per harmonic, so with 5 harmonics
            // each holds 7 points and the first branch pairs angle data with magnitude data.
            if (magData.Count == angleData.Count)
            {
                pointsData = new Tuple<List<FENROBEX.CommonUI.Data.Point>, List<FENROBEX.CommonUI.Data.Point>>(angleData, magData);
            }
            else if (angleData.Count == 2)
            {
                pointsData = new Tuple<List<FENROBEX.CommonUI.Data.Point>, List<FENROBEX.CommonUI.Data.Point>>(magData, null);
            }
            else if (magData.Count == 2)
            {
                pointsData = new Tuple<List<FENROBEX.CommonUI.Data.Point>, List<FENROBEX.CommonUI.Data.Point>>(angleData, null);
            }
            SeriesData sData = new SeriesData(GalleryType.Bar);
            sData.AssignData(pointsData.Item1, pointsData.Item2, false, 2000, null);
            sData.Gallery = GalleryType.Bar;
            point.Data = sData;

            // The percentile limit this series belongs to; null when none is given.
            point.TimePercentLimit = TimePercentLimit;
            return point;
        }

        public void SetComplianceData(Dictionary<string, MeasurementParametersData> dictionary, PQZStatus pQZStatus)
        {
        }
    }
}
