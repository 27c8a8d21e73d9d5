/*
 * Holds the state of one monitored component that is shown on a geographic map and on any number
 * of line diagrams. It keeps a geographic location plus one location per diagram, and raises
 * LocationChanged or LocationRefreshed so that map views can redraw. Real-time measurement values
 * can arrive on any thread and are marshalled through Dispatcher to the UI thread. There they are
 * stored in a parameter-to-row map that is mirrored by the bound RealTimeValues collection, and
 * the status machine (RTParametersStatus, InLoadingState) is re-evaluated after each add or
 * remove. Dispatcher has to be assigned before the value, location and system-status methods run,
 * because they use it without a null check.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Device;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public class OverviewComponentViewModel : BaseNamedViewModel, ISelectable
    {
        /// <summary>
        /// Serializes SetRealTimeValue callers; the lock stays held while Dispatcher.Invoke blocks
        /// until the UI thread has applied the value.
        /// </summary>
        private object _lock = new object();
        private ComponentLocation _location;
        private bool _isSelected;
        /// <summary>
        /// Maps each parameter to its row; RealTimeValues holds the same rows in arrival order, and
        /// both are changed together in SetRealTimeValueThreadSafe and RemoveRTValueImpl.
        /// </summary>
        private Dictionary<MeasurementParameterBase, RealTimeValueViewModel> _parameterMap;
        private bool _isHidden;
        private bool _isMovable;
        protected IOverviewController _overviewController;
        private IDataService _dataService;
        private RealTimeValueViewModel _selectedParameter;
        /// <summary>
        /// Last line-diagram location passed to SetImageLocation; it starts as the default value.
        /// </summary>
        private LineDiagramLocation _locationImage;
        private bool _isChartShown;
        public OverviewComponentViewModel(string componentName, ServerCompositeKey serverKey, Guid componentKey, bool supportRealTimeParameters, bool supportWebSite,
            List<LineDiagramLocation> lineDiagramLocations = null)
            : base(componentName)
        {
            this.ComponentID = componentKey;
            Server = serverKey;

            if (lineDiagramLocations != null)
            {
                // ToDictionary throws on a duplicate LineDiagramID, so the constructor fails when
                // two entries share one diagram.
                this.LineDiagramLocations = lineDiagramLocations.ToDictionary(g => g.LineDiagramID, g => g);
            }
            else
            {
                this.LineDiagramLocations = new Dictionary<Guid, LineDiagramLocation>();
            }

           

            this._parameterMap = new Dictionary<MeasurementParameterBase, RealTimeValueViewModel>();

            // Services come from ServiceLocator.Current, so the container must be configured
            // before any instance is built.
            this._overviewController = ServiceLocator.Current.GetInstance<IOverviewController>();
            this.RealTimeValues = new ObservableCollection<RealTimeValueViewModel>();
            // The component starts out waiting and loading; the first ValidateParametersStatus or
            // SetNoRTParametersStatus call ends the loading state.
            this.RTParametersStatus = ComponentRealTimeParametersStatus.WaitingForServerResponse;
            this.InLoadingState = true;
            this.SupportRealTimeParameters = supportRealTimeParameters;
            this.SupportWebSite = supportWebSite;

            this._dataService = ServiceLocator.Current.GetInstance<IDataService>();
            IEventAggregator _EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

            this.IsOnLineDiagram = false;

            // The setter raises LocationChanged, but no handler can be subscribed yet while the
            // constructor runs.
            this.Location = ComponentLocation.Empty;
            this._locationImage = default(LineDiagramLocation);
            // Sends the controller a one-entry dictionary keyed by RootServer, not Server, that
            // holds only this component's ID; RootServer is assigned only from outside.
            this.AddRemoveParametersCommand = new DelegateCommand(() =>
                {
                    try
                    {
                        List<Guid> componentIDs = new List<Guid>() { this.ComponentID };
                        Dictionary<ServerCompositeKey, IEnumerable<Guid>> dic = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
                        dic[this.RootServer] = componentIDs;
                        this._overviewController.AddRemoveRTParameters(dic);
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e, false);
                    }

                }
                 );

            // Moves the selection to the next value with wrap-around: with 3 values and index 2
            // selected, (2+1)%3 = 0 selects the first. A selection missing from the list gives
            // IndexOf -1, which selects index 0.
            this.MoveUpCommand = new DelegateCommand(() =>
            {
                try
                {
                    // With fewer than two values there is nothing to cycle through.
                    if (this.RealTimeValues.Count < 2)
                    {
                        return;
                    }

                    if (SelectedParameter != null)
                    {
                        int paramValueIndex = (this.RealTimeValues.IndexOf(SelectedParameter) + 1) % this.RealTimeValues.Count;
                        this.SelectedParameter = this.RealTimeValues[paramValueIndex];
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
            }
               );

            // Moves the selection to the previous value and wraps from index 0 to Count-1 (3
            // values: 0 → -1 → 2). A selection missing from the list gives -2, which also wraps to
            // the last value.
            this.MoveDownCommand = new DelegateCommand(() =>
            {
                try
                {
                    if (this.RealTimeValues.Count < 2)
                    {
                        return;
                    }

                    if (SelectedParameter != null)
                    {
                        int paramValueIndex = this.RealTimeValues.IndexOf(SelectedParameter) - 1;

                        if (paramValueIndex < 0)
                        {
                            paramValueIndex = this.RealTimeValues.Count - 1;
                        }

                        this.SelectedParameter = this.RealTimeValues[paramValueIndex];
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }

            }
              );

            this.IsExpanded = false;
            this.LastConnectionStatus = DeviceConnectionStatusEnum.Connect;
        }

        /// <summary>
        /// A stored but empty location counts as not being on that diagram.
        /// </summary>
        internal bool ContainsLocationOnImage(Guid iD)
        {
            LineDiagramLocation loc;
            return LineDiagramLocations.TryGetValue(iD, out loc) && !loc.IsEmpty;
        }
        public bool IsOnLineDiagram { get; set; }

        public bool IsJustLoaded { get; set; }
        public ServerCompositeKey Server { get; private set; }
        public ServerCompositeKey RootServer { get; set; }

        public Guid ComponentID { get; set; }
        public OverviewStatus ComplianceStatus
        {

            get;
            set;
        }
        public OverviewStatus SystemStatus
        {

            get;
            set;
        }
        public bool IsMovable
        {
            get { return _isMovable; }
            set
            {
                _isMovable = value;
                RaisePropertyChanged("IsMovable");
            }
        }
        public bool SupportRealTimeParameters { get; private set; }
        public bool SupportWebSite { get; private set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        /// <summary>
        /// The setter raises LocationChanged with EventArgs.Empty on every assignment, even when
        /// the value is unchanged. SetLocationWithoutNotification and SetGeoLocation write the
        /// field directly instead.
        /// </summary>
        public ComponentLocation Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                FireLocationChanged();
            }
        }

        /// <summary>
        /// Keyed by LineDiagramID. IsNotOnAnyMap counts any entry as placement, even an empty one,
        /// whereas ContainsLocationOnImage ignores empty entries.
        /// </summary>
        public Dictionary<Guid, LineDiagramLocation> LineDiagramLocations { get; set; }

        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                _isHidden = value;
                RaisePropertyChanged("IsHidden");
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        public System.IO.Stream ImageSource { get; set; }

        public string UnitType { get; set; }

        public ComponentRealTimeParametersStatus RTParametersStatus { get; set; }
        public event EventHandler<EventArgs> LocationChanged;

        public ObservableCollection<RealTimeValueViewModel> RealTimeValues { get; private set; }
        public RealTimeValueViewModel SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                _selectedParameter = value;

                RaisePropertyChanged("SelectedParameter");
            }
        }
        public Dispatcher Dispatcher { get; set; }
        public bool IsExpanded { get; set; }

        public ICommand RemoveFromMapCommnad { get; set; }

        public bool OnHideUnhide { get; set; }
        public DeviceConnectionStatusEnum LastConnectionStatus { get; set; }
        public event EventHandler<EventArgs> SelectionChanged;
        public event EventHandler<EventArgs> SelectionNotificationChanged;
        public event EventHandler<EventArgs> LocationRefreshed;

        /// <summary>
        /// SelectionNotificationChanged fires on every call, with centring off. SelectionChanged
        /// fires only when the component becomes selected, so a deselect sends just the
        /// notification.
        /// </summary>
        public void SetSelection(bool selectFlag)
        {
            this.IsSelected = selectFlag;
            this.ProvideSelectNotification();
            if (IsSelected && this.SelectionChanged != null)
            {
                this.SelectionChanged(this, null);
            }

        }

        /// <summary>
        /// Computed on each read: the three listed unit types always show the link, and any other
        /// type falls back to SupportWebSite.
        /// </summary>
        public bool IsShowWebLink
        {
            get
            {

                switch (this.UnitType)
                {
                    case "G4_Fix":
                    case "G4_Portable":
                    case "G5":
                        return true;
                    default:
                        return this.SupportWebSite;
                }
            }

        }

        public bool IsShowChart { get; set; }

        /// <summary>
        /// The setter raises no change notification itself; RemoveRTParameter raises it explicitly.
        /// Only rows that exist at the time of the call start or stop recording.
        /// </summary>
        public bool IsChartShown
        {
            get { return _isChartShown; }
            set
            {
                _isChartShown = value;

                foreach (var rtValue in this.RealTimeValues)
                {
                    rtValue.StartStopRecording(value);
                }
            }
        }

        /// <summary>
        /// Unlike SetSelection, this clears IsSelectedFromUserControl, passes the centring request
        /// on, and never raises SelectionChanged.
        /// </summary>
        public void SelectComponentFromVMSide(bool centerComponent = false)
        {
            this.IsSelected = true;
            this.IsSelectedFromUserControl = false;
            this.ProvideSelectNotification(centerComponent);

        }
        public bool IsRecording
        {
            get;
            set;
        }
        /// <summary>
        /// Handlers receive a SelectComponentArg that carries the centring flag.
        /// </summary>
        private void ProvideSelectNotification(bool centreComponent = false)
        {
            if (SelectionNotificationChanged != null)
            {
                SelectionNotificationChanged(this, new SelectComponentArg(centreComponent));
            }
        }
        /// <summary>
        /// Entry point for values from any thread. RealTimeValues is changed only on the UI thread
        /// through SetRealTimeValueThreadSafe. IsShowChart and the status are then recomputed on
        /// the calling thread. Failures are logged and not rethrown.
        /// </summary>
        public void SetRealTimeValue(MeasurementParameterBase param, BaseValue value, PQZStatus status, Component cmp)
        {
            try
            {
                lock (_lock)
                {
                    if (!this.Dispatcher.CheckAccess())
                    {
                        // Invoke is synchronous, so the collection already reflects the new value
                        // when Count is read below.
                        this.Dispatcher.Invoke(new Action<MeasurementParameterBase, BaseValue, PQZStatus, Component>(this.SetRealTimeValueThreadSafe), param, value, status, cmp);
                    }
                    else
                    {
                        this.SetRealTimeValueThreadSafe(param, value, status, cmp);
                    }
                }

                // The chart can be offered as soon as at least one value row exists.
                IsShowChart = RealTimeValues.Count > 0;

                this.ValidateParametersStatus();
                this.RaisePropertyChanged("IsShowChart");
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        public bool InLoadingState { get; set; }

        /// <summary>
        /// Waiting and NoParametersSelected move to HasParameters once a row exists, and
        /// HasParameters falls back to NoParametersSelected when no rows remain. In either branch
        /// loading ends on the first run. Example: the first value gives count 1, so Waiting
        /// becomes HasParameters and InLoadingState becomes false. Any other status is left as it
        /// is.
        /// </summary>
        private void ValidateParametersStatus()
        {
            switch (this.RTParametersStatus)
            {
                case ComponentRealTimeParametersStatus.WaitingForServerResponse:
                case ComponentRealTimeParametersStatus.NoParametersSelected:
                    {
                        if (this.RealTimeValues.Count > 0)
                        {
                            this.RTParametersStatus = ComponentRealTimeParametersStatus.HasParameters;
                            RaisePropertyChanged("RTParametersStatus");
                        }

                        if (InLoadingState)
                        {
                            InLoadingState = false;
                            RaisePropertyChanged("InLoadingState");
                        }
                    }
                    break;
                case ComponentRealTimeParametersStatus.HasParameters:
                    {
                        if (this.RealTimeValues.Count == 0)
                        {
                            this.RTParametersStatus = ComponentRealTimeParametersStatus.NoParametersSelected;
                            RaisePropertyChanged("RTParametersStatus");
                        }

                        if (InLoadingState)
                        {
                            InLoadingState = false;
                            RaisePropertyChanged("InLoadingState");
                        }
                    }
                    break;

            }
        }

        public event EventHandler RealTimeParameterUpdated;

        /// <summary>
        /// Stores the location, then raises LocationChanged on the caller's thread. The args carry
        /// only this component's ID and location, its Server, and the map, which may be null.
        /// </summary>
        public void ChangeLineDiagramLocation(LineDiagramLocation location, MapViewModel map = null)
        {
            this.LineDiagramLocations[location.LineDiagramID] = location;

            ComponentsLineDiagramLocationChangedArgs arg =
                      new ComponentsLineDiagramLocationChangedArgs(new Dictionary<Guid, LineDiagramLocation>()
                      { });
            arg.ComponentsWithChangedLocation.Add(this.ComponentID, location);
            arg.Server = this.Server;
            arg.Map = map;
            if (LocationChanged != null)
            {
                LocationChanged(this, arg);
            }
        }




        public void SetLocation(ComponentLocation componentLocation)
        {
            // The field is replaced only when latitude or longitude differ, and no LocationChanged
            // is raised here.
            if (_location.Latitude != componentLocation.Latitude
                || _location.Longitude != componentLocation.Longitude)
            {
                _location = componentLocation;
            }

                // LocationRefreshed is always raised, with null args and synchronously on the UI
                // thread, so handlers finish before SetLocation returns. Handler exceptions are
                // logged.
                Dispatcher.Invoke(new Action<ComponentLocation>((ComponentLocation a) =>
                    {
                        try
                        {
                            if (LocationRefreshed != null)
                            {
                                LocationRefreshed(this, null);
                            }
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e, false);
                        }
                    })
                             , componentLocation);
        }

        /// <summary>
        /// Records the new position for its diagram, then raises LocationRefreshed on the UI thread
        /// with args holding this single entry, unlike the null args of SetLocation.
        /// </summary>
        public void SetImageLocation(LineDiagramLocation componentLocation)
        {
            if (_locationImage.LocationX != componentLocation.LocationX
                 || _locationImage.LocationY != componentLocation.LocationY)
            {
                this._locationImage = componentLocation;
            }

            // The dictionary entry is replaced unconditionally, even when the coordinates are the
            // same.
            LineDiagramLocations[componentLocation.LineDiagramID] = componentLocation;

            ComponentsLineDiagramLocationChangedArgs tempArr = new ComponentsLineDiagramLocationChangedArgs(
                new Dictionary<Guid, LineDiagramLocation>()
            { { this.ComponentID, componentLocation } }
);
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (LocationRefreshed != null)
                    {
                        LocationRefreshed(this, tempArr);
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
            }));
        }

        /// <summary>
        /// Only re-raises LocationRefreshed on the UI thread with null args; no stored location
        /// changes.
        /// </summary>
        public void RefreshImageLocation()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (LocationRefreshed != null)
                    {
                        LocationRefreshed(this, null);
                    }

                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
            }));
        }

        /// <summary>
        /// Forces NoParametersSelected and ends loading. When that status is already set, nothing
        /// changes, including InLoadingState.
        /// </summary>
        internal void SetNoRTParametersStatus()
        {
            if (this.RTParametersStatus != ComponentRealTimeParametersStatus.NoParametersSelected)
            {
                this.RTParametersStatus = ComponentRealTimeParametersStatus.NoParametersSelected;
                this.InLoadingState = false;
                RaisePropertyChanged("RTParametersStatus", "InLoadingState");
            }

        }

        /// <summary>
        /// Removes the row on the UI thread, then recomputes IsShowChart and the status. It hides
        /// the chart whenever the chart was shown, even if the parameter was not found.
        /// </summary>
        public void RemoveRTParameter(MeasurementParameterBase param)
        {
            try
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action<MeasurementParameterBase>((MeasurementParameterBase a) =>
                        {
                            RmoveRTParamImpl(param);
                        }),
              param);
                }
                else
                {
                    RmoveRTParamImpl(param);
                }

                IsShowChart = RealTimeValues.Count > 0;
                this.ValidateParametersStatus();

                if (this.IsChartShown)
                {
                    // Setting this to false also stops recording on every remaining row.
                    this.IsChartShown = false;
                    RaisePropertyChanged("IsChartShown");
                }

                this.RaisePropertyChanged("IsShowChart");

            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }



        /// <summary>
        /// Looks the parameter up exactly first. If that fails and IsPFParameter() is true, a clone
        /// has its group converted by ConvertToSourcePF and is looked up again, so the caller's
        /// object stays unchanged. Example: SumActivePower missing from the map is retried as
        /// SumActivePowerFund.
        /// </summary>
        private void RmoveRTParamImpl(MeasurementParameterBase param)
        {
            try
            {
                RealTimeValueViewModel rtvm;
                if (this._parameterMap.TryGetValue(param, out rtvm))
                {
                    RemoveRTValueImpl(param, rtvm);
                }
                else if (param.IsPFParameter())
                {
                    StandardMeasurementParameter parfclone = param.Clone() as StandardMeasurementParameter;
                    // Parameters that are not StandardMeasurementParameter make the cast yield
                    // null, and then nothing is removed.
                    if (parfclone != null)
                    {
                        ConvertToSourcePF(parfclone);

                        if (this._parameterMap.TryGetValue(parfclone, out rtvm))
                        {
                            this.RemoveRTValueImpl(parfclone, rtvm);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Rewrites the group in place for four groups. Any other group stays the same, so the
        /// retried lookup uses the same group.
        /// </summary>
        private static void ConvertToSourcePF(StandardMeasurementParameter smp)
        {
            switch (smp.Group)
            {
                case Group.SumActivePower:
                    smp.Group = Group.SumActivePowerFund;
                    break;
                case Group.SumApparentPower:
                    smp.Group = Group.SumApparentPowerFund;
                    break;
                case Group.SumReactivePower:
                    smp.Group = Group.SumReactivePowerFund;
                    break;
                case Group.VoltMinRms:
                    smp.Group = Group.VoltMinRmsFund;
                    break;
            }
        }

        /// <summary>
        /// Removes the row from both collections. If the removed row was selected, the first
        /// remaining row becomes selected, or null when none remain.
        /// </summary>
        private void RemoveRTValueImpl(MeasurementParameterBase param, RealTimeValueViewModel rtvm)
        {
            RealTimeValues.Remove(rtvm);
            this._parameterMap.Remove(param);

            // The object casts compare references, not any overloaded equality.
            if ((object)this.SelectedParameter == (object)rtvm)
            {
                if (this.RealTimeValues.Count > 0)
                {
                    this.SelectedParameter = this.RealTimeValues[0];
                }
                else
                {
                    this.SelectedParameter = null;
                }
            }
        }
        /// <summary>
        /// Must run on the UI thread. The display name is resolved on every update, the row is
        /// created on first sight of a parameter, and the row is updated. RealTimeParameterUpdated
        /// fires, with the row as sender, only when that row is the selected one.
        /// </summary>
        protected void SetRealTimeValueThreadSafe(MeasurementParameterBase param, BaseValue value, PQZStatus status, Component cmp)
        {
            try
            {
                Server server = this._dataService.GetServer(this.Server);
                // The feeder-aware name is passed both to a new row and to UpdateRealTimeValue on
                // every update.
                string rParamName = OverviewUtils.GetParameterNameIncludingFeeder(param, server, this.ComponentID);
                RealTimeValueViewModel rtvm;
                if (!this._parameterMap.TryGetValue(param, out rtvm))
                {
                    rtvm = new RealTimeValueViewModel(param, rParamName);
                    this._parameterMap[param] = rtvm;
                    this.RealTimeValues.Add(rtvm);
                }

                // Whenever exactly one row exists it becomes selected, so the first value received
                // is selected automatically.
                if (this.RealTimeValues.Count == 1)
                {
                    this.SelectedParameter = this.RealTimeValues[0];
                }

                OverviewUtils.UpdateRealTimeValue(param, value, status, rtvm, cmp, rParamName);

                if ((object)rtvm == (object)this.SelectedParameter)
                {
                    if (this.RealTimeParameterUpdated != null)
                    {
                        this.RealTimeParameterUpdated(rtvm, EventArgs.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(e, false);
            }
        }

        private void FireLocationChanged()
        {
            if (LocationChanged != null)
                LocationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs on the UI thread. Traced through both branches, a hidden component is unhidden on
        /// any status update unless the workspace flag DisablePopupComponentOnChangingStatus is
        /// set, in which case IsHidden stays as it is. IsRecording is true only for the Recording
        /// status.
        /// </summary>
        internal void SetSystemStatus(OverviewStatus overviewStatus)
        {
            Dispatcher.Invoke(new Action<OverviewStatus>((OverviewStatus a) =>
            {
                try
                {
                    if (this.SystemStatus != OverviewStatus.Ok && a == OverviewStatus.Ok
                        && this.IsHidden)
                    {
                        if (!(FENROBEXClientWorkspace.Instance.DisablePopupComponentOnChangingStatus))
                        {
                            IsHidden = false;
                        }
                    }
                    else if (!(FENROBEXClientWorkspace.Instance.DisablePopupComponentOnChangingStatus))
                    {
                        if (this.IsHidden)
                        {
                            IsHidden = false;
                        }
                    }
                    this.SystemStatus = a;
                    IsRecording = a == OverviewStatus.Recording;

                    RaisePropertyChanged("SystemStatus");
                    RaisePropertyChanged("IsRecording");
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }

            }),
            overviewStatus);

        }

        /// <summary>
        /// Runs on the caller's thread without Dispatcher. Only an Ok status unhides the component,
        /// and the workspace flag is not consulted here.
        /// </summary>
        internal void SetComplianceStatus(OverviewStatus overviewStatus)
        {

            try
            {
                if (overviewStatus == OverviewStatus.Ok && IsHidden)
                {
                    IsHidden = false;
                }

                ComplianceStatus = overviewStatus;
                RaisePropertyChanged("ComplianceStatus");
            }
            catch (Exception e)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(e, false);
            }
        }

        public bool IsSelectedFromUserControl { get; set; }

        public ICommand AddRemoveParametersCommand { get; set; }
        public ICommand MoveUpCommand { get; set; }
        public ICommand MoveDownCommand { get; set; }

        /// <summary>
        /// True only when there is no geographic location and no diagram entry at all.
        /// </summary>
        internal bool IsNotOnAnyMap()
        {
            return this.Location.IsEmpty && this.LineDiagramLocations.Count == 0;
        }

        #region IComponentLocationStorage

        /// <summary>
        /// Writes the field without raising LocationChanged.
        /// </summary>
        public void SetLocationWithoutNotification(ComponentLocation location)
        {
            this._location = location;
        }

        /// <summary>
        /// Adds or replaces the entry for that diagram without raising any event.
        /// </summary>
        public void SetLineDiagramLocationWithoutNotification(LineDiagramLocation location)
        {
            LineDiagramLocations[location.LineDiagramID] = location;
        }

        #endregion



        /// <summary>
        /// Removing an ID that is not present changes nothing, but LocationRefreshed is still
        /// raised, on the calling thread rather than through Dispatcher.
        /// </summary>
        internal void RemoveFromLineDiagram(LineDiagramLocation loc)
        {
            this.LineDiagramLocations.Remove(loc.LineDiagramID);
            if (this.LocationRefreshed != null)
            {
                this.LocationRefreshed(this, null);
            }
        }

        /// <summary>
        /// Assigns the field directly, then raises LocationChanged with LocationChangeArgs carrying
        /// the map, instead of the EventArgs.Empty sent by the Location setter.
        /// </summary>
        internal void SetGeoLocation(ComponentLocation componentLocation, MapViewModel mvm)
        {
            this._location = componentLocation;
            FireLocationChanged(mvm);
        }
        private void FireLocationChanged(MapViewModel mvm)
        {
            if (LocationChanged != null)
                LocationChanged(this, new LocationChangeArgs(mvm));
        }
    }
}
