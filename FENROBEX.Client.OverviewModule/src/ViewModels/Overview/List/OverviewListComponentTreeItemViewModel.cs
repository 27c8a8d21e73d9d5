/*
 * Keeps one component row of the overview list up to date with live measurement values, compliance
 * results and a context menu. The item subscribes to real-time and parameter-removal events when
 * it is constructed. Each handler filters on ComponentKey and runs its work on the dispatcher
 * captured in the constructor, where _parameterMap and Parameters are kept in step with one view
 * model per parameter. SetComplianceStatuses does the same for compliance codes through
 * _compliancesMap and Compliances. CreateContextMenuItems adds an Add/Remove parameters entry that
 * passes the tree's selected components, grouped by parent server, to the overview controller, and
 * OpenPQModuleCommand publishes a switch to PQModule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using DevExpress.Xpf.Grid;


using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.List
{
    public class OverviewListComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        private SystemFaultStatusType _systemStatus;
        private readonly IEventAggregator _eventAggregator;
        private readonly Dispatcher _dispatcher;
        private Dictionary<MeasurementParameterBase, RealTimeValueViewModel> _parameterMap;
        private Dictionary<string, OverviewListComponentTreeItemCompliance> _compliancesMap;
        private TreeViewModel _treeView;

        protected IOverviewController _overviewController;

        private object _lock;

        public OverviewListComponentTreeItemViewModel(Guid guid, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, IEnumerable<FENROBEX.Data.Configurations.ConfigurationParameterAndValue> configurations,
            IDataService dataservice, TreeViewModel treeView)
            : base(guid, serverKey, rootServerKey, configurations, dataservice)
        {
            // Captures the dispatcher of the constructing thread. Every later change to
            // Parameters, Compliances and the two maps is invoked on it, because the handlers may
            // run on other threads.
            _dispatcher = Dispatcher.CurrentDispatcher;

            this.SystemStatus = SystemFaultStatusType.NORMAL;
            var ioc = ServiceLocator.Current;

            _eventAggregator = ioc.GetInstance<IEventAggregator>();
            _parameterMap = new Dictionary<MeasurementParameterBase, RealTimeValueViewModel>();
            Parameters = new ObservableCollection<RealTimeValueViewModel>();

            // Every item subscribes to all events of these types, so each handler checks
            // ComponentKey itself.
            _eventAggregator.GetEvent<RTParameterRemovedEvent>().Subscribe(OnRTParameterRemoved);
            _eventAggregator.GetEvent<RealtimeEvent>().Subscribe(OnRealTimeDataArrived);

            _lock = new object();

            Compliances = new ObservableCollection<OverviewListComponentTreeItemCompliance>();
            _compliancesMap = new Dictionary<string, OverviewListComponentTreeItemCompliance>();

            _treeView = treeView;

            _overviewController = ioc.GetInstance<IOverviewController>();

            // The command argument supplies the component, network, feeder, compliance code and
            // UTC start and end. The switch uses the composite key of the looked-up server's root,
            // not of that server itself. Any exception, including one from the server lookup, is
            // logged and no switch is published.
            OpenPQModuleCommand = new DelegateCommand<ComplianceRealTimeStatus>(ser =>
            {
                try
                {
                    Server rootServer = _dataservice.GetServer(ser.ServerKey);

                    SwitchToPQModuleEventArgs args = new SwitchToPQModuleEventArgs(ser.ComponentID, rootServer.RootServer.GetServerCompositeKey(), ser.Network, ser.Feeder, ser.ComplianceCode);
                    args.Start = ser.UTCStartDateTime;
                    args.End = ser.UTCEndDateTime;

                    SwitchModulesEventsArgs switchArgs = new SwitchModulesEventsArgs("PQModule", args, null);

                    _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(switchArgs);
                }
                catch (Exception ex)
                {
                    FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                }
            });
        }


        /// <summary>
        /// Starts as NORMAL; the setter raises a notification on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public SystemFaultStatusType SystemStatus
        {
            get { return _systemStatus; }
            set
            {
                _systemStatus = value;
                RaisePropertyChanged("SystemStatus");
            }
        }

        public ObservableCollection<RealTimeValueViewModel> Parameters { get; set; }

        public ObservableCollection<OverviewListComponentTreeItemCompliance> Compliances { get; set; }


        protected virtual void OnRealTimeDataArrived(RealtimeEventArgs args)
        {

            // The arguments carry values for many components, and only the entry whose key equals
            // this item's ComponentKey is processed. For example, with values for components A and
            // B, item A applies only A's container.
            foreach (var pair in args.RealTimeParametersByComponent)
            {
                if (this.ComponentKey == pair.Key)
                {
                    // look over all parameters
                    try
                    {
                        // Invoke is synchronous, so the event thread waits until every value in
                        // the container has been applied on the item's dispatcher. The container
                        // is passed in as the delegate's argument.
                        _dispatcher.Invoke(new Action<MeasurementParameterAndValueContainer>((c) =>
                    {
                        try
                        {

                            foreach (MeasurementParameterAndValue mpv in c.GetAllMeasurementsParameterAndValues())
                                SetRealTimeValueThreadSafe(mpv.MeasurementParameter, mpv.MeasurementValue, mpv.Status);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }), pair.Value);
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }
            }
        }

        internal void SetComplianceStatuses(IEnumerable<ComplianceRealTimeStatus> s)
        {
            try
            {
                // Codes held in the map but missing from the new list are the ones to drop. For
                // example, map {X, Y} with incoming {Y, Z} removes X, updates Y and adds Z.
                var currntCompliances = s.Select(c => c.ComplianceCode).ToList();
                // The keys are copied into a list first, so removing map entries inside the loop
                // below does not disturb the enumeration of the deferred Except result.
                var textCompliances = _compliancesMap.Keys.ToList();
                var removedCompliances = textCompliances.Except(currntCompliances);

                _dispatcher.Invoke(new Action(() =>
                {
                    try
                    {

                        foreach (var removedCompliance in removedCompliances)
                        {
                            OverviewListComponentTreeItemCompliance match;
                            if (this._compliancesMap.TryGetValue(removedCompliance, out match))
                            {
                                this.Compliances.Remove(match);
                                this._compliancesMap.Remove(removedCompliance);
                            }
                        }

                        // If the input repeats a code, the first occurrence creates the entry and
                        // later ones update it, because the map is filled during this loop.
                        foreach (var compliance in s)
                        {
                            OverviewListComponentTreeItemCompliance match;
                            if (_compliancesMap.TryGetValue(compliance.ComplianceCode, out match))// This compliance exists in our current map, so just update it.
                            {
                                match.Status = compliance.Result;
                                match.ComplianceData = compliance;
                            }
                            else
                            {
                                // this compliance type hasn't been added to our compliances collection, so add it now.
                                match = new OverviewListComponentTreeItemCompliance(Translator.TranslationManager.Instance.TranslateOrSetDefault(Infrastructers.Globals.FENROBEXClientGlobals.COMPLIANCE_NAME_TEMPLATE + compliance.ComplianceCode,
                                    compliance.ComplianceCode), compliance.Result, compliance);
                                // A new entry's display name is translated from the template key
                                // plus the code, falling back to the raw code. The entry goes into
                                // both the collection and the map so that later calls update it
                                // instead of adding it again.
                                this.Compliances.Add(match);
                                _compliancesMap[compliance.ComplianceCode] = match; // add this compliance to the map.
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected void SetRealTimeValueThreadSafe(MeasurementParameterBase param, BaseValue value, PQZStatus valueStatus)
        {
            try
            {
                // The value is dropped without notice when the root server or this component
                // cannot be found.
                var server = _dataservice.GetServer(this.RootServerKey);

                Component component;
                if (server != null && server.TryGetComponent(this.ComponentKey, out component))
                {
                    RealTimeValueViewModel vm;
                    // find the real time vm
                    string parameterName = OverviewUtils.GetParameterNameIncludingFeeder(param, server, this.ComponentKey);
                    // A value view model is created the first time a parameter reports a value,
                    // and it is kept in both the map and Parameters. After that only its value is
                    // updated, so each parameter appears once.
                    if (!_parameterMap.TryGetValue(param, out vm))
                    {
                        vm = new RealTimeValueViewModel(param, parameterName);
                        _parameterMap[param] = vm;
                        this.Parameters.Add(vm);
                    }

                    OverviewUtils.UpdateRealTimeValue(param, value, valueStatus, vm, component, parameterName);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Builds the translated parameter name and, for network-feeder parameters, appends the
        /// feeder name read from the component's networks mapping configuration. The suffix is
        /// added only when the mapping lists more than one feeder and contains this feeder's
        /// number. For example, "Voltage" with feeders {1, 2}, where 2 maps to "F2", becomes
        /// "Voltage F2", but with a single feeder it stays "Voltage".
        /// </summary>
        private string GetParameterNameIncludingFeeder(MeasurementParameterBase param)
        {
            var server = _dataservice.GetServer(this.RootServerKey);
            FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter NtwkFeederparam = param as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
            string parameterName = CommonUI.Utils.MeasurementParameterTranslationExtentsion.GetParameterTranslatedName(param);
            if (NtwkFeederparam == null)
                return parameterName;

            Component parameterComponent;
            if (server != null && server.TryGetComponent(this.ComponentKey, out parameterComponent))
            {
                string systemMappingFileContent;
                if (parameterComponent.TryGetConfigurationValue<string>(StandardConfigurationEnum.NetworksMappingFileContent, out systemMappingFileContent))
                {
                    Dictionary<uint, Tuple<string, uint>> feedersNames = new Dictionary<uint, Tuple<string, uint>>();
                    FENROBEX.Data.Configurations.Utilities.XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(systemMappingFileContent, out feedersNames);

                    Tuple<string, uint> feederNetMap;

                    if (feedersNames.Count > 1 && feedersNames.TryGetValue(NtwkFeederparam.FeederNumber, out feederNetMap))
                    {
                        return parameterName + ' ' + feederNetMap.Item1;
                    }
                }
            }

            return parameterName;
        }

        protected void OnRTParameterRemoved(RTParameterRemovedArgs args)
        {
            if (this.ComponentKey == args.ComponentID) // only relevant for my component.
            {
                _dispatcher.Invoke(new Action<IEnumerable<MeasurementParameterBase>>((prms) =>
                {
                    // A null parameter list removes nothing. Each removal is caught on its own, so
                    // one failure does not stop the rest.
                    if (prms == null)
                        return;

                    foreach (MeasurementParameterBase param in prms)
                    {
                        try
                        {
                            RealTimeValueViewModel vm;
                            // Parameters that never received a value here have no view model and
                            // are skipped.
                            if (_parameterMap.TryGetValue(param, out vm))
                            {
                                this.Parameters.Remove(vm);
                                _parameterMap.Remove(param);
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                }), args.Parameters);


            }
        }


        /// <summary>
        /// False when the root server or the component is missing; otherwise the component's own
        /// SupportRealtimeParametersOverview flag.
        /// </summary>
        private bool SupportRealTimeParameters()
        {
            var rootServer = _dataservice.GetServer(this.RootServerKey);

            if (rootServer == null)
                return false;

            Component comp;

            return rootServer.TryGetComponent(this.ComponentKey, out comp) && comp.SupportRealtimeParametersOverview;
        }

        protected override void CreateContextMenuItems()
        {
            try
            {
                if (_treeView == null)
                    return;

                // The menu is cleared on the tree's dispatcher first, so a component that no
                // longer supports real-time parameters ends up with an empty menu.
                _treeView.Dispatcher.Invoke(new Action(() => MenuItems.Clear()));

                if (SupportRealTimeParameters())
                {
                    // the overview contains a tree structure so that the menu will be build once
                    // when there is a selection in the menu it will be applied to all of the grid elements in the tree view

                    // show/hides the real time values dialog.
                    BaseMenuItemViewModel addRemoveParamatersMenuItem = new BaseMenuItemViewModel(Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_AddRemoveRTParameters_CommandCaption",
                        "Add/Remove parameters"), new DelegateCommand(() =>
                        {
                            try
                            {
                                List<Guid> componentsToModify = new List<Guid>();
                                Dictionary<ServerCompositeKey, IEnumerable<Guid>> selection = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
                                // get all the components in the selection
                                if (_treeView == null) // no tree so just add the current item
                                {
                                    componentsToModify.Add(this.ComponentKey);
                                }
                                else
                                {
                                    // Selected components under this item's parent server go into
                                    // componentsToModify; the others are grouped by their own
                                    // parent server. For example, with parent P and a selection of
                                    // A (P), B (Q) and C (Q), componentsToModify is [A] and
                                    // selection becomes {Q: [B, C]}, and P: [A] is added below.
                                    foreach (TreeItemViewModel item in _treeView.GetSelectedTreeItems())
                                    {
                                        ComponentTreeItemViewModel comp = item as ComponentTreeItemViewModel;
                                        if (comp != null)
                                        {
                                            if (comp.ParentServerKey.Equals(this.ParentServerKey))
                                            {
                                                componentsToModify.Add(comp.ComponentKey);
                                            }
                                            else
                                            {
                                                IEnumerable<Guid> otherKeys;
                                                if (!selection.TryGetValue(comp.ParentServerKey, out otherKeys))
                                                {
                                                    otherKeys = new List<Guid>();
                                                    selection[comp.ParentServerKey] = otherKeys;
                                                }
                                                ((List<Guid>)otherKeys).Add(comp.ComponentKey);
                                            }
                                        }
                                    }

                                    // With nothing selected, the command acts on this item alone.
                                    // A selection that holds only non-component items leaves both
                                    // collections empty, so this parent server is then mapped to
                                    // an empty list.
                                    if (_treeView.GetSelectedTreeItems().Count() == 0)
                                        componentsToModify.Add(this.ComponentKey);
                                }

                                // Each selected component is filed under its own parent server.
                                if (componentsToModify.Count > 0 || selection.Count == 0)
                                    selection[this.ParentServerKey] = componentsToModify;

                                // The condition above leaves this parent server out only when
                                // componentsToModify is empty and other servers are present, for
                                // example when only components under Q are selected.
                                _overviewController.AddRemoveRTParameters(selection);
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }
                        }));

                    // The item is added directly when the code is already on the tree's dispatcher
                    // thread; otherwise it is marshalled there synchronously.
                    if (_treeView.Dispatcher.CheckAccess())
                        MenuItems.Add(addRemoveParamatersMenuItem);
                    else
                        _treeView.Dispatcher.Invoke(new Action<BaseMenuItemViewModel>((a) =>
                        {
                            try
                            {
                                MenuItems.Add(a);
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }
                        }), addRemoveParamatersMenuItem);
                }

                // This is raised whether or not an entry was added. Any exception while building
                // the menu is swallowed without logging.
                this.RaisePropertyChanged("IsMenuAvailable");
            }
            catch (Exception)
            {

            }
        }

        public DelegateCommand<ComplianceRealTimeStatus> OpenPQModuleCommand { get; set; }

    }
}
