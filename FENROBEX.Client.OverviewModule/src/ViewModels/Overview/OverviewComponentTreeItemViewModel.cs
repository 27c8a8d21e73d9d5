/*
 * Tracks whether one component in an overview tree has a position on the geographic map, the
 * selected line diagram or the electrical schema, and builds the component's context menu from
 * that. The position flag HasLocation comes from two kinds of input. One is GPS configuration
 * values, read at construction and on configuration updates. The other is aggregator events and
 * refresh calls that carry location maps or per-component lists. Handlers filter by component key,
 * root or parent server key, element type and, for line diagrams, SelectedLineDiagramID, and most
 * then call BuildMenuHierarchicly and raise the HasLocation change through the tree view's
 * dispatcher. The removal command publishes RemoveComponentFromMapEvent, which subscribed items,
 * this one included, receive in OnRemoveCoordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    /// <summary>
    /// The element type given at construction is fixed and decides which events change HasLocation,
    /// which menu entries appear and which configuration-service call removes a position.
    /// </summary>
    public class OverviewComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        private readonly ISetupDialogController _setupDialogController;
        protected readonly IRealTimeDataService _rtService;
        protected readonly IOverviewController _overviewController;
        private readonly TreeViewModel _treeView;
        private readonly IConfigurationService _configService;
        private readonly IEventAggregator _eventAgregator;

        private ISecurityService _secService;
        private OverviewElementType _elementType;
        /// <summary>
        /// True while the connecting line entry offers the hide action; it starts true and
        /// SwitchHideShowTitle flips it, so a rebuilt menu keeps the current wording.
        /// </summary>
        private bool _isHideConnLine;
        /// <summary>
        /// Both titles are translated once in the constructor and then serve both as menu text and
        /// as the key by which SwitchHideShowTitle finds the connecting line entry among MenuItems.
        /// </summary>
        private readonly String HIDE_CONNECTING_LINE_TITLE;
        private readonly String SHOW_CONNECTING_LINE_TITLE;
        /// <summary>
        /// Set from the selected diagram's file type in ApplySettings.
        /// </summary>
        private FileExtensionType _diagramType;


        public OverviewComponentTreeItemViewModel(Guid guid,
                                                  ServerCompositeKey serverKey,
                                                  ServerCompositeKey rootServerKey,
                                                  IEnumerable<ConfigurationParameterAndValue> configurations,
                                                  IDataService dataservice,
                                                  ISetupDialogController setupDialogController,
                                                  IConfigurationService configService,
                                                  IEventAggregator eventAgregator,
                                                  IRealTimeDataService rtService,
                                                  IOverviewController overviewController,
                                                  TreeViewModel treeView,
                                                  OverviewElementType type,
                                                  Guid placeHolderId)
            : base(guid, serverKey, rootServerKey, configurations, dataservice)
        {

            HIDE_CONNECTING_LINE_TITLE = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_MenuItemTitle_HideConnectingLine", "Hide connecting line");
            SHOW_CONNECTING_LINE_TITLE = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_MenuItemTitle_ShowConnectingLine", "Show connecting line");

            this._setupDialogController = setupDialogController;
            this._rtService = rtService;
            this._overviewController = overviewController;
            this._treeView = treeView;
            this._configService = configService;
            this._eventAgregator = eventAgregator;
            _treeView = treeView;
            // The security service comes from the service locator rather than a constructor
            // argument; CreateContextMenuItems uses it to decide whether the removal entries are
            // offered.
            this._secService = ServiceLocator.Current.GetInstance<ISecurityService>();
            _elementType = type;
            _isHideConnLine = true;
            PlaceHolderId = placeHolderId;

            // The menu is built before UpdateLocations runs, so HasLocation still has its default
            // false here and no removal entry is added at this point.
            this.CreateContextMenuItems();

            UpdateLocations(configurations);
            // These subscriptions let the item react to positions saved, removed or added
            // elsewhere, including removals this item publishes itself.
            _eventAgregator.GetEvent<ComponentLocationsUpdatedAndSavedEvent>().Subscribe(OnCoordinatesChanged);
            _eventAgregator.GetEvent<RemoveComponentFromMapEvent>().Subscribe(OnRemoveCoordinates);
            _eventAgregator.GetEvent<ComponentAddedToLineDiagramEvent>().Subscribe(OnComponentAdded);
        }

        /// <summary>
        /// Handles a component dropped onto a map or diagram. For ElectricalSchema the flag is left
        /// as is, but the menu call and notification still run. Example: a line diagram item with
        /// SelectedLineDiagramID D1 ignores a drop of its component onto diagram D2. The
        /// notification is raised on the tree view's dispatcher thread, whatever thread published
        /// the event.
        /// </summary>
        private void OnComponentAdded(ComponentDropArgs args)
        {
            try
            {
                // Both the geographic and the line diagram cases check the component. Only the
                // line diagram case also checks the diagram.
                switch (_elementType)
                {
                    case OverviewElementType.Geographic:
                        if (args.ComponentID != ComponentKey) { return; }
                        // An empty Location counts as no position, so a drop that carries an empty
                        // location clears the flag.
                        HasLocation = !args.Location.IsEmpty;
                        break;

                    case OverviewElementType.LineDiagram:
                        if (args.ComponentID != ComponentKey) { return; }
                        if (args.LineDiagramID != SelectedLineDiagramID) { return; }
                        HasLocation = !args.Location.IsEmpty;
                        break;

                    case OverviewElementType.ElectricalSchema:
                        break;
                }
                BuildMenuHierarchicly();
                _treeView.Dispatcher.Invoke(delegate { RaisePropertyChanged(() => HasLocation); });
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }
        }

        /// <summary>
        /// Sets HasLocation from a line diagram refresh. The flag is true only when the file type
        /// is Txt, the refreshed diagram is the selected one and its component set contains this
        /// key; any other file type clears it. A null argument is ignored. Unlike the event
        /// handlers, it does not call BuildMenuHierarchicly and raises the change on the calling
        /// thread.
        /// </summary>
        public void OnLineDiagramTreeComponentsRefreshed(RefreshLineDiagramTreeEventArgs args)
        {
            if (args != null)
            {
                if (args.FileType == FileExtensionType.Txt)
                    HasLocation = args.Diagram == SelectedLineDiagramID && args.Components.Contains(this.ComponentKey);
                else
                    HasLocation = false;

                RaisePropertyChanged(() => HasLocation);
            }
        }

        /// <summary>
        /// Handles a bulk refresh whose map is keyed first by root server and then by component.
        /// Nothing happens unless both keys are present, even for line diagram and electrical
        /// schema items, whose flag comes from ListOfComponets rather than from the map. The change
        /// is raised on the calling thread, not through the dispatcher.
        /// </summary>
        public void OnTreeComponentsRefreshed(RefreshTreeComponentsHasLocationArgs args)
        {
            if (args.LocationMap.ContainsKey(RootServerKey))
            {
                if (args.LocationMap[RootServerKey].ContainsKey(ComponentKey))
                {
                    var location = args.LocationMap[RootServerKey][ComponentKey];

                    try
                    {
                        switch (_elementType)
                        {
                            case OverviewElementType.Geographic:
                                HasLocation = !location.IsEmpty;
                                break;

                            case OverviewElementType.LineDiagram:
                                // The first entry for this component wins. If it belongs to
                                // another line diagram, the method returns before the menu call
                                // and notification; with no entry at all the flag keeps its value.
                                var singleArgs = args.ListOfComponets.Where(x => x.ComponentID == ComponentKey).FirstOrDefault();
                                if (singleArgs != null && singleArgs.LineDiagramID != SelectedLineDiagramID) { return; }
                                if (singleArgs != null)
                                {
                                    HasLocation = !singleArgs.Location.IsEmpty;
                                }
                                break;

                            case OverviewElementType.ElectricalSchema:
                                // Electrical schema entries are matched by component only, with no
                                // diagram check.
                                var singleImageArgs = args.ListOfComponets.Where(x => x.ComponentID == ComponentKey).FirstOrDefault();
                                if (singleImageArgs != null)
                                {
                                    HasLocation = !singleImageArgs.Location.IsEmpty;
                                }
                                break;
                        }
                        BuildMenuHierarchicly();
                        RaisePropertyChanged(() => HasLocation);
                    }
                    catch (Exception exception)
                    {
                        UILoggerUtils.LogException(exception, false);
                    }
                }
            }
        }

        /// <summary>
        /// One event type carries both saved geographic locations and saved image locations, and
        /// the element type decides which argument class is expected. An argument of the other
        /// class or a missing key leaves the flag unchanged, yet the menu call and notification
        /// still run.
        /// </summary>
        private void OnCoordinatesChanged(EventArgs args)
        {
            try
            {
                switch (_elementType)
                {
                    case OverviewElementType.Geographic:
                        var geoArgs = args as ComponentsLocationChangedAndSavedEventArgs;
                        if (geoArgs != null)
                        {
                            Dictionary<Guid, ComponentLocation> dictionary;
                            ComponentLocation loc;
                            // TryGetValue on both levels means a map that lacks the server or the
                            // component leaves the flag unchanged instead of throwing.
                            if (geoArgs.LocationMap.TryGetValue(RootServerKey, out dictionary) 
                                && dictionary.TryGetValue(ComponentKey, out loc))
                            {
                                HasLocation = !loc.IsEmpty;
                            }
                        }
                        break;

                    case OverviewElementType.LineDiagram:
                        var lineArgs = args as ComponentsImageLocationChangedAndSavedEventArgs;
                        if (lineArgs != null)
                        {
                            var singleArgs = lineArgs.ListOfComponets.Where(x => x.ComponentID == ComponentKey).FirstOrDefault();
                            // Example: with SelectedLineDiagramID D1 and a saved entry for this
                            // component on D2, the handler returns without touching the flag or
                            // the menu.
                            if (singleArgs != null && singleArgs.LineDiagramID != SelectedLineDiagramID) { return; }
                            if (singleArgs != null)
                            {
                                HasLocation = !singleArgs.Location.IsEmpty;
                            }
                        }
                        break;

                    case OverviewElementType.ElectricalSchema:
                        break;
                }
                BuildMenuHierarchicly();
                _treeView.Dispatcher.Invoke(delegate { RaisePropertyChanged(() => HasLocation); });
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }
        }

        /// <summary>
        /// Clears HasLocation when a removal matches this component, its parent server (not the
        /// root server), its element type and, for line diagrams, the selected diagram. It acts
        /// only while the flag is set, so a second matching removal does nothing. The removal
        /// command below publishes this event, so the item that issued it also passes through here.
        /// </summary>
        private void OnRemoveCoordinates(RemoveComponentFromMapArgs args)
        {
            try
            {
                if (ComponentKey == args.ComponentID)
                {
                    if (ParentServerKey.Equals(args.ServerKey))
                    {
                        if (args.OverviewType == _elementType) // если сервер и оборудование совпадают, то важно проверить совпадение вида логической схемы
                        {
                            if (HasLocation)
                            {
                                if (_elementType == OverviewElementType.LineDiagram)
                                {
                                    if (args.LineDiagramID != SelectedLineDiagramID) { return; } // проверяем, как правило, для линейных схем нескольких
                                }
                                HasLocation = false;
                                _treeView.Dispatcher.Invoke(delegate { RaisePropertyChanged(() => HasLocation); });
                                BuildMenuHierarchicly();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }
        }
       

        /// <summary>
        /// Rebuilds MenuItems from scratch. Clearing goes through the dispatcher. Each new entry is
        /// added directly when the caller has dispatcher access and through Invoke otherwise. The
        /// entries, in order, are: add/remove real-time parameters (component supports them and the
        /// item is not a line diagram); then, only if the user may write the component and it has a
        /// position, the removal entry and, for the electrical schema, the connecting line toggle.
        /// Any exception is logged and the menu stays as built so far.
        /// </summary>
        protected override void CreateContextMenuItems()
        {
            try
            {
                // Without a tree view there is no dispatcher to reach, so no menu is built.
                if (_treeView == null) { return; }

                _treeView.Dispatcher.Invoke(delegate
                {
                    MenuItems.Clear();
                });


                {
                    if (SupportRealTimeParameters() && _elementType != OverviewElementType.LineDiagram)// Добавка/ удаление параметров
                    {
                        // The command collects the keys of the selected tree items when it is
                        // clicked, not when the menu is built.
                        var addRemoveParametersMenuItem = new BaseMenuItemViewModel(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_AddRemoveRTParameters_CommandCaption", "Add/Remove parameters"),
                            new DelegateCommand(delegate
                            {
                                try
                                {
                                    var selectedComponentKeys = new List<Guid>();
                                    Dictionary<ServerCompositeKey, IEnumerable<Guid>> d = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
                                    if (_treeView == null)
                                    {
                                        selectedComponentKeys.Add(ComponentKey);
                                    }
                                    else
                                    {
                                        // The command applies to every selected component, not
                                        // just this entry. Keys are grouped under the root
                                        // server of each selected item.
                                        foreach (var item in _treeView.GetSelectedTreeItems())
                                        {
                                            var selectedItemAsComponent = item as ComponentTreeItemViewModel;
                                            if (selectedItemAsComponent != null)
                                            {
                                                if (selectedItemAsComponent.RootServerKey.Equals(RootServerKey))
                                                {
                                                    selectedComponentKeys.Add(selectedItemAsComponent.ComponentKey);
                                                }
                                                else
                                                {
                                                    IEnumerable<Guid> otherKeys;
                                                    if (!d.TryGetValue(selectedItemAsComponent.RootServerKey, out otherKeys))
                                                    {
                                                        otherKeys = new List<Guid>();
                                                        d[selectedItemAsComponent.RootServerKey] = otherKeys;
                                                    }
                                                    ((List<Guid>)otherKeys).Add(selectedItemAsComponent.ComponentKey);
                                                }
                                            }
                                        }
                                    }

                                    // This item's root server gets an entry only when some of its
                                    // components were selected, or when nothing at all was
                                    // selected, in which case an empty list is sent. Example: with
                                    // root A, k1 selected on A and k3 on B, the controller gets
                                    // {B: [k3], A: [k1]}; with only k3 selected it gets {B: [k3]}
                                    // alone.
                                    if (selectedComponentKeys.Count > 0 || d.Count == 0)
                                        d[RootServerKey] = selectedComponentKeys;
                                    _overviewController.AddRemoveRTParameters(d);
                                }
                                catch (Exception exception)
                                {
                                    UILoggerUtils.LogException(exception, false);
                                }
                            }), null);

                        // CheckAccess is true on the dispatcher's own thread; from any other
                        // thread the add is marshalled with Invoke, which blocks until it has run.
                        if (_treeView.Dispatcher.CheckAccess())
                        {
                            MenuItems.Add(addRemoveParametersMenuItem);
                        }
                        else
                        {
                            _treeView.Dispatcher.Invoke(new Action<BaseMenuItemViewModel>(a =>
                            {
                                try
                                {
                                    MenuItems.Add(a);
                                }
                                catch (Exception exception)
                                {
                                    UILoggerUtils.LogException(exception, false);
                                }

                            }), addRemoveParametersMenuItem);
                        }
                    }

                    // Remove Component from Map
                    if (_secService.IsComponentWritable(ParentServerKey, ComponentKey))
                    {
                        // The removal and connecting line entries need a current position, so
                        // HasLocation must already be set when this method runs for them to
                        // appear.
                        if (HasLocation)
                        {
                            string title = string.Empty;

                            switch (_elementType)
                            {
                                case OverviewElementType.Geographic:
                                    title = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_MenuItemTitle_RemoveComponentFromMap", "Remove component from map");
                                    break;

                                case OverviewElementType.LineDiagram:
                                    title = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_MenuItemTitle_RemoveComponentFromLineDiagram", "Remove component from line diagram");
                                    break;

                                case OverviewElementType.ElectricalSchema:
                                    title = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_MenuItemTitle_RemoveComponentFromElectricalSchema", "Remove component from electrical schema");
                                    break;
                                default:
                                    // An unknown element type throws here. The outer catch logs
                                    // it, and the rest of the menu, including the IsMenuAvailable
                                    // notification, is skipped.
                                    throw new NotSupportedException();
                            }


                            var removeComponentMenuItem = new BaseMenuItemViewModel(title,
                                new DelegateCommand(delegate
                                {
                                    try
                                    {
                                        PQZStatus result;

                                        // Only the line diagram call takes the selected diagram,
                                        // so that removal affects that diagram alone.
                                        switch (_elementType)
                                        {
                                            case OverviewElementType.Geographic:
                                                result = _configService.RemoveComponetGeographicCoordinates(ParentServerKey, ComponentKey);
                                                break;
                                            case OverviewElementType.LineDiagram:
                                                result = _configService.RemoveComponetLineDiagramCoordinates(ParentServerKey, ComponentKey, SelectedLineDiagramID);
                                                break;
                                            case OverviewElementType.ElectricalSchema:
                                                result = _configService.RemoveComponentElectricDiagram(ParentServerKey, ComponentKey);
                                                break;
                                            default:
                                                throw new NotSupportedException();
                                        }
                                        // Any status other than OK leaves the flag, the menu and
                                        // the other items unchanged.
                                        if (result == PQZStatus.OK)
                                        {
                                            RemoveComponentFromMapArgs args = new RemoveComponentFromMapArgs(ParentServerKey, ComponentKey, this, _elementType);
                                            // Removals for other element types carry Guid.Empty as
                                            // the diagram id, which OnRemoveCoordinates does not
                                            // check for those types.
                                            if (_elementType == OverviewElementType.LineDiagram)
                                                args.LineDiagramID = SelectedLineDiagramID;
                                            else
                                                args.LineDiagramID = Guid.Empty;

                                            // Publishing first lets other subscribed items with
                                            // the same component, parent server, type and diagram
                                            // clear their flags; this item then clears its own
                                            // flag and calls BuildMenuHierarchicly.
                                            _eventAgregator.GetEvent<RemoveComponentFromMapEvent>().Publish(args);
                                            HasLocation = false;
                                            RaisePropertyChanged(() => HasLocation);

                                            BuildMenuHierarchicly();
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        UILoggerUtils.LogException(exception, false);
                                    }
                                }),
                                null);

                            if (_treeView.Dispatcher.CheckAccess())
                            {
                                MenuItems.Add(removeComponentMenuItem);
                            }
                            else
                            {
                                _treeView.Dispatcher.Invoke(new Action<BaseMenuItemViewModel>(a =>
                                {
                                    try
                                    {
                                        MenuItems.Add(a);
                                        // Only this off-thread path raises MenuItems and
                                        // IsMenuAvailable right after adding.
                                        RaisePropertyChanged("MenuItems", "IsMenuAvailable");
                                    }
                                    catch (Exception exception)
                                    {
                                        UILoggerUtils.LogException(exception, false);
                                    }

                                }), removeComponentMenuItem);
                            }



                            // Manage connecting line
                            try
                            {
                                // The toggle exists only for electrical schema items. Its own try
                                // keeps a failure here from skipping the IsMenuAvailable
                                // notification at the end.
                                if (_elementType == OverviewElementType.ElectricalSchema)
                                {
                                    // Example: on the first build _isHideConnLine is true, so the
                                    // entry reads "Hide connecting line"; after one click it reads
                                    // "Show connecting line", and a rebuild keeps that wording.
                                    string hideLineConToolTip = _isHideConnLine ? HIDE_CONNECTING_LINE_TITLE : SHOW_CONNECTING_LINE_TITLE;

                                    var hideConnectingLineMenuItem = new BaseMenuItemViewModel(hideLineConToolTip,
                                        new DelegateCommand(delegate
                                        {
                                            try
                                            {
                                                var eventArgs = new ShowHideConnectingLineEventArgs(ParentServerKey, ComponentKey, this);
                                                // The event carries the parent server, the component
                                                // and this item. The title is switched after
                                                // publishing, whatever the subscribers did.
                                                _eventAgregator.GetEvent<ShowHideConnectingLineEvent>().Publish(eventArgs);

                                                SwitchHideShowTitle();
                                            }
                                            catch (Exception exception)
                                            {
                                                UILoggerUtils.LogException(exception, false);
                                            }
                                        }),
                                        null);

                                    if (_treeView.Dispatcher.CheckAccess())
                                    {
                                        MenuItems.Add(hideConnectingLineMenuItem);
                                    }
                                    else
                                    {
                                        _treeView.Dispatcher.Invoke(new Action<BaseMenuItemViewModel>(a =>
                                        {
                                            try
                                            {
                                                MenuItems.Add(a);
                                            }
                                            catch (Exception exception)
                                            {
                                                UILoggerUtils.LogException(exception, false);
                                            }

                                        }), hideConnectingLineMenuItem);
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                UILoggerUtils.LogException(exception, false);
                            }

                        }
                    }
                    // Raised at the end whatever entries were added, so the view re-reads
                    // IsMenuAvailable after each rebuild.
                    _treeView.Dispatcher.Invoke(delegate { RaisePropertyChanged(() => IsMenuAvailable); });
                }
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }
        }




        #region Properties

        /// <summary>
        /// Runs the base update and the location update synchronously on the dispatcher thread, so
        /// the location flag and tooltip change together with the rest of the configuration. Only
        /// the parameter-value half of each tuple is passed on; the update status is not used for
        /// locations.
        /// </summary>
        public override void UpdateConfiguration(List<Tuple<ConfigurationParameterAndValue, Infrastructers.Enums.DataUpdatedStatus>> values)
        {
            try
            {
                _treeView.Dispatcher.Invoke(delegate
                {
                    base.UpdateConfiguration(values);
                    var conValues = values.Select(v => v.Item1);
                    UpdateLocations(conValues);
                });
            }
            catch (Exception exception)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(exception, false);
            }

        }

        /// <summary>
        /// Looks only at the GPS coordinates parameter. Other parameters are skipped, and if none
        /// is present HasLocation keeps its value. A GPS value sets the flag only for geographic
        /// items with at least two values, neither of them NaN; anything else, including a value of
        /// another container type, clears the flag.
        /// </summary>
        public void UpdateLocations(IEnumerable<ConfigurationParameterAndValue> values)
        {
            try
            {
                foreach (var value in values)
                {
                    if (value.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GPSCoordinates)))
                    {
                        var container = value.ConfigurationValue as FENROBEXValue<ListValuesContainer<double>>;
                        if (container != null)
                        {
                            var cc = new List<double>(container.Value);
                            // Example: [55.123456, 37.5] on a geographic item sets HasLocation and
                            // a tooltip with latitude 55.12346 and longitude 37.5, while [NaN,
                            // 37.5] or [55.1] clears the flag.
                            if (cc.Count > 1 && !(double.IsNaN(cc[0]) || double.IsNaN(cc[1]))
                                && _elementType == OverviewElementType.Geographic)
                            {
                                HasLocation = true;
                                SetToolTip(cc[0], cc[1]);
                                RaisePropertyChanged(() => ComponentToolTip);
                            }
                            else
                            {
                                HasLocation = false;
                            }
                        }
                        else
                        {
                            HasLocation = false;
                        }
                        _treeView.Dispatcher.Invoke(delegate { RaisePropertyChanged(() => HasLocation); });
                    }
                }
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }
        }

        /// <summary>
        /// Both coordinates are rounded to five decimal places with Math.Round's default
        /// round-half-to-even rule before being placed into the translated pattern.
        /// </summary>
        private void SetToolTip(double latitude, double longitude)
        {
            string newTooltip = string.Format(
                    FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Overview_ComponentToolTipPattern", "A component is located on map : latitude {0},longitude {1}"),
                    Math.Round(latitude, 5),
                    Math.Round(longitude, 5));

            ComponentToolTip = newTooltip;
        }
        /// <summary>
        /// Plain auto-properties raise nothing when set, so each caller raises the change itself.
        /// </summary>
        public bool HasLocation { get; set; }
        /// <summary>
        /// The line diagram this item reflects; line diagram events for any other diagram are
        /// ignored.
        /// </summary>
        public Guid SelectedLineDiagramID { get; set; }
        /// <summary>
        /// Set once, from the constructor argument.
        /// </summary>
        public Guid PlaceHolderId { get; private set; }
        public string ComponentToolTip { get; set; }

        #endregion

        public OverviewElementType GetElementType()
        {
            return _elementType;
        }

        /// <summary>
        /// Moves the item to another selected line diagram and clears HasLocation, because the old
        /// flag belonged to the previous diagram. No change notification or menu call happens here.
        /// </summary>
        internal void ApplySettings(LineDiagramChangedArgs curSelectedLineDiagramArgs)
        {
            SelectedLineDiagramID = curSelectedLineDiagramArgs.LineDiagramID;
            _diagramType = curSelectedLineDiagramArgs.Type;
            HasLocation = false;
        }

        #region Кнопки

        /// <summary>
        /// Flips the first menu entry whose title equals either connecting line title and toggles
        /// _isHideConnLine with it, which keeps the two in step. If no entry matches, the flag
        /// stays as it is.
        /// </summary>
        private void SwitchHideShowTitle()
        {
            foreach (BaseMenuItemViewModel item in MenuItems)
            {
                if (item.Title == HIDE_CONNECTING_LINE_TITLE)
                {
                    item.Title = SHOW_CONNECTING_LINE_TITLE;
                    item.ToolTip = SHOW_CONNECTING_LINE_TITLE;
                    _isHideConnLine = !_isHideConnLine;
                    break;
                }
                else if (item.Title == SHOW_CONNECTING_LINE_TITLE)
                {
                    item.Title = HIDE_CONNECTING_LINE_TITLE;
                    item.ToolTip = HIDE_CONNECTING_LINE_TITLE;
                    _isHideConnLine = !_isHideConnLine;
                    break;
                }
            }

            _treeView.Dispatcher.Invoke(delegate { RaisePropertyChanged(() => IsMenuAvailable); });
        }

        /// <summary>
        /// False when the data service has no root server for the key or that server does not hold
        /// this component; otherwise the component's own real-time overview setting decides.
        /// </summary>
        private bool SupportRealTimeParameters()
        {
            var rootServer = _dataservice.GetServer(RootServerKey);
            if (rootServer == null) { return false; }
            Component comp;
            if (rootServer.TryGetComponent(ComponentKey, out comp))
            {
                return comp.SupportRealtimeParametersOverview;
            }
            return false;
        }
        #endregion
    }
}
