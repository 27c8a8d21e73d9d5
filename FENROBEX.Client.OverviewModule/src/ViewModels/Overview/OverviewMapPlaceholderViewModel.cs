using DevExpress.Mvvm;
using GMap.NET;
using GMap.NET.MapProviders;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace.Overview;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.OverviewModule.Services;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.G3;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.List;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Security;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Data.Permissions.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public class OverviewMapPlaceholderViewModel : NotificationObject, ISelectable
    {
        private void CompensationSystemOnLineDiagramSelected(ChangeLineDiagramFromCompensationSystemEventArgs ea)
        {
            if (ea != null && _ldVM != null)
            {
                BaseNamedViewModel ldItemSel = null;
                if (_ldVM.Items != null && _ldVM.Items.Count > 0)
                {
                    ldItemSel = _ldVM.Items.FirstOrDefault(x =>
                    {
                        LineDiagramItemViewModel<ElectricalDiagram> ldItem = x as LineDiagramItemViewModel<ElectricalDiagram>;
                        if (ldItem != null)
                        {
                            if (ldItem.Diagram != null)
                            {
                                if (ldItem.Diagram.ID.ToString().Equals(ea.LineDiagramID.ToString()))
                                {
                                    return true;
                                }
                            }

                            return false;
                        }

                        return false;
                    });
                }

                if (ldItemSel != null)
                {
                    LineDiagramItemViewModel<ElectricalDiagram> lineDiagramToSelect = ldItemSel as LineDiagramItemViewModel<ElectricalDiagram>;
                    if (lineDiagramToSelect != null)
                    {
                        _ldVM.SelectedLineDiagram = lineDiagramToSelect;
                        SelectedElement = _ldVM;
                    }
                }
            }
        }

        public Guid ID { get; private set; }

        public OverviewMapPlaceholderViewModel(ServerCompositeKey? server, IDataService service, IEventAggregator eventAggregator, IMapProviderService mapProviderService, IOverviewService overviewService,
            string source, OverviewMainContainerViewModel mainCotainer, OverviewWindowGeoMapLocation geoMapLocation = null,
            OverviewWindowImageDiagram defaultImageDiagram = null, bool supportDrop = true, bool addTableView = false, OverviewElementType? selectedEl = null, double zoom = 0)
        {
            ID = Guid.NewGuid();
            _overviewService = overviewService;
            Container = mainCotainer;
            ISecurityService sService = ServiceLocator.Current.GetInstance<ISecurityService>();

            DoesSupportDrop = supportDrop;
            _dataService = service;

            _eventAggregator = eventAggregator;
            _isSelected = false;
            _addTable = addTableView;
            _source = source;

            _mapProviderService = mapProviderService;

            InitCommands();
            _defaultImageDiagramID = defaultImageDiagram;
            InitOverviewElements(geoMapLocation, defaultImageDiagram, addTableView, sService, selectedEl, zoom);
            _sService = sService;
            eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Subscribe(OnLicenseChanged);
            eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerDataChanged);
            eventAggregator.GetEvent<ChangeLineDiagramFromCompensationSystemEvent>().Subscribe(CompensationSystemOnLineDiagramSelected);
            this._dispatcher = Dispatcher.CurrentDispatcher;
            _eventAggregator.GetEvent<EnableSplitEvent>().Subscribe((o) =>
            {
                _dispatcher.Invoke(() =>
                {
                    try
                    {

                        _enableSplit = true;
                        RefreshSplitCommands();
                    }
                    catch (Exception)
                    {
                    }
                });
            });
            _dataSource = new OverviewDataSource();
            ShowCreateFlowWindowButton = true;
            IsCloningMapsAllowed = true;
            _showCloseOption = true;
            _firstselectedEl = selectedEl;
        }

        public OverviewDataSource DataSource
        {
            get { return _dataSource; }
        }

        public ObservableCollection<IOverviewElement> Elements { get; set; }

        public bool ShowSeachBox { get; set; }
        private bool _enableSplit = true;
        public bool EnableSplit
        {
            get { return _enableSplit; }
            set
            {
                _enableSplit = value;
                RaisePropertyChanged("EnableSplit");
            }
        }
        private bool _showCloseOption;
        public bool ShowCloseOption
        {
            get { return _showCloseOption; }
            set
            {
                _showCloseOption = value;
                RaisePropertyChanged("ShowCloseOption");
            }
        }
        private IOverviewElement _element;
        public IOverviewElement SelectedElement
        {
            get { return _element; }
            set
            {
                try
                {
                    IOverviewElement oldVal = _element;
                    if (oldVal != null && oldVal != value)
                    {
                        if (value is CompensationSystemViewModel)
                        {

                            (value as CompensationSystemViewModel).IsSelected = true;
                        }
                        else if (oldVal is CompensationSystemViewModel)
                        {
                            (oldVal as CompensationSystemViewModel).IsSelected = false;
                        }
                        if (oldVal.HasChanges())
                        {
                            //in this case we show the question only the first time someone tries to switch the element
                            AlertSaveChangesArgs ea = new AlertSaveChangesArgs(oldVal.ElementType, oldVal);
                            _eventAggregator.GetEvent<AlertSaveChangesEvent>().Publish(ea);
                            //cancel the switching
                            if (ea.Canceled)
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    _element = oldVal;
                                    RaisePropertyChanged("SelectedElement");
                                    RaisePropertyChanged("SelectedWorkspace");
                                    RaisePropertyChanged("ShowSeachBox");
                                }), DispatcherPriority.ContextIdle);

                                return;
                            }
                        }
                    }

                    _element = value;
                    _workspace = value;
                    if (_element is GeographicMapViewModel)
                    {
                        ShowSeachBox = true;
                    }
                    else
                    {
                        ShowSeachBox = false;
                    }

                    var geoMap = SelectedElement as GeographicMapViewModel;
                    if (geoMap != null)
                    {
                        if (DataSource != null)
                            DataSource.setOverviewData(OverviewDataType.geoMap);
                        geoMap.RefreshComponentsLocations();
                    }
                    else
                    {
                        var lineDiag = SelectedElement as LineDiagramViewModel;
                        if (lineDiag != null)
                        {
                            if (lineDiag.Workspace != null)
                            {
                                if (lineDiag.Workspace.WorkspaceType == FileExtensionType.ELD_LINE_DIAGRAM)
                                {
                                    DataSource.setOverviewData(OverviewDataType.LineDiagram);
                                }
                                else
                                {
                                    DataSource.setOverviewData(OverviewDataType.stream);
                                }
                            }
                            else
                            {
                                DataSource.setOverviewData(OverviewDataType.stream);
                                DataSource.setOverviewData(OverviewDataType.LineDiagram);
                            }
                        }
                    }

                    RaisePropertyChanged("SelectedElement");
                    RaisePropertyChanged("SelectedWorkspace");
                    RaisePropertyChanged("ShowSeachBox");
                    if (CreateFloatingWindowCommand != null)
                    {
                        var commandBase = CreateFloatingWindowCommand as DelegateCommand;
                        if (commandBase != null) commandBase.RaiseCanExecuteChanged();
                    }
                }
                catch (Exception ex)
                {
#if DEBUG
                    Debug.WriteLine(ex.Message);
                    Debug.WriteLine(ex.StackTrace);
#endif
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        private IOverviewElement _workspace;
        public IOverviewElement SelectedWorkspace
        {
            get
            {
                return _workspace;
            }
            set
            {

            }
        }

        public bool ShowCreateFlowWindowButton { get; set; }
        public bool IsCloningMapsAllowed { get; set; }
        public bool DoesSupportDrop { get; set; }
        public bool ShowSplitAllOption
        {
            get { return ColumnSpan == 2 && RowSpan == 2 && this.IsCloningMapsAllowed; }
        }

        public bool ShowSplitMapVerticalOption
        {
            get { return ColumnSpan == 2 && IsCloningMapsAllowed; }
        }
        public bool ShowSplitMapHorizontalOption
        {
            get { return RowSpan == 2 && IsCloningMapsAllowed; }
        }
        public bool SupportSearch { get; set; }

        public OverviewMainContainerViewModel Container { get; private set; }

        public int GridRow { get; set; }
        public int GridColumn { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        public RelayCommand SplitAllCommand { get; set; }
        public RelayCommand SplitVerticallyCommand { get; set; }
        public RelayCommand SplitHorizontallyCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand CreateFloatingWindowCommand { get; set; }
        public bool CanAddLeft
        {
            get { return ColumnSpan > 0 && IsCloningMapsAllowed; }
        }
        public bool CanAddRight
        {
            get { return ColumnSpan > 0 && IsCloningMapsAllowed; }
        }
        public bool CanAddTop
        {
            get { return RowSpan > 0 && IsCloningMapsAllowed; }
        }
        public bool CanAddBottom
        {
            get { return RowSpan > 0 && IsCloningMapsAllowed; }
        }
        public PlaceholderDirection HorizontalLocation
        {
            get
            {
                if (GridColumn == 0) return PlaceholderDirection.Left;
                return PlaceholderDirection.Right;
            }
        }
        public PlaceholderDirection VericalLocation
        {
            get
            {
                if (GridRow == 0) return PlaceholderDirection.Top;
                return PlaceholderDirection.Bottom;
            }
        }
        private OverviewLocationType _location;
        public OverviewLocationType ViewType
        {
            get { return _location; }
            set { _location = value; }
        }

        public event EventHandler<OverviewSelectionChangedArgs> SelectionChanged;
        public event EventHandler Selected;

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    if (_isSelected)
                    {
                        if (Selected != null)
                        {
                            Selected(this, null);
                        }
                    }
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        private string _searchCriteria;
        public string SearchCriteria
        {
            get { return _searchCriteria; }
            set
            {
                _searchCriteria = value;

                for (int i = 0; i < Elements.Count; i++)
                {
                    Elements[i].TrySearch(_searchCriteria);
                }
            }
        }

        public void UpdateLocation()
        {
            base.RaisePropertyChanged(new string[] { "GridRow", "GridColumn", "RowSpan", "ColumnSpan", "CanAddLeft", "CanAddRight", "CanAddTop", "CanAddBottom", "ShowSplitAllOption", "ShowSplitMapVerticalOption", "ShowSplitMapHorizontalOption" });
        }

        public OverviewMapPlaceholderViewModel Clone(OverviewMainContainerViewModel container, bool supportDrop, bool centerComponents = true)
        {

            OverviewMapPlaceholderViewModel res = new OverviewMapPlaceholderViewModel(null, _dataService, _eventAggregator, _mapProviderService, _overviewService,
            _source, container, GetGeoPozition(), _defaultImageDiagramID, supportDrop, _addTable);
            res.CopyElementDefinitions(this, centerComponents);
            res.SetSelecteElement(this);
            res.EnableSplit = this.EnableSplit;
            return res;
        }

        public OverviewMapPlaceholderViewModel Clone(OverviewMainContainerViewModel container,
            IEnumerable<OverviewComponentViewModel> componentsToAdd, bool supportDrop, bool centerComponents = true)
        {

            OverviewMapPlaceholderViewModel res = new OverviewMapPlaceholderViewModel(null, _dataService, _eventAggregator, _mapProviderService, _overviewService,
            _source, container, GetGeoPozition(), _defaultImageDiagramID, supportDrop, _addTable);
            res.EnableSplit = this.EnableSplit;
            var ldComps = new List<OverviewComponentViewModel>();
            var geoComps = new List<OverviewComponentViewModel>();

            foreach (OverviewComponentViewModel ocvm in componentsToAdd)
            {
                if (!ocvm.Location.IsEmpty)
                {
                    geoComps.Add(ocvm);
                }
                if (ocvm.LineDiagramLocations.Count > 0)
                {
                    ldComps.Add(ocvm);
                }
            }
            if (ldComps.Count > 0)
            {
                res.AddComponents(OverviewElementType.LineDiagram, new List<OverviewComponentViewModel>(ldComps), false);
            }
            if (geoComps.Count > 0)
            {
                res.AddComponents(OverviewElementType.Geographic, new List<OverviewComponentViewModel>(geoComps), false);
            }
            res.CopyElementDefinitions(this, centerComponents, false);
            res.SetSelecteElement(this);
            return res;
        }

        public void CleanUp()
        {
            foreach (IOverviewElement element in Elements)
            {
                element.CleanUp();
                //unregister the events that were registered
                var map = element as MapViewModel;
                if (map != null)
                {
                    this.SelectionChanged -= map.OnComponentSelectionChanged;
                }
            }
        }

        private IOverviewService _overviewService;
        private OverviewDataSource _dataSource;

        public void ApplyNewComponentSelection(OverviewSelectionChangedArgs args)
        {
            //if my place holder is selected I call the SelectionChanged event
            if (this.IsSelected)
            {
                if (SelectionChanged != null)
                {
                    this.SelectionChanged(this, args);
                }
            }
        }

        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;

        protected virtual void OnLicenseChanged(ServerDataUpdatedEventArgs args)
        {
            CheckLicense();
        }


        protected async void OnServerDataChanged(BaseDataUpdatedEventArgs args)
        {
            if (args is ServerRemovedEventArgs || args is ServerAddedEventArgs)
            {
                CheckLicense();
            }
            ServerDataUpdatedEventArgs ssargs = args as ServerDataUpdatedEventArgs;
            if (ssargs != null)
            {
                if (this._ldVM != null)
                {
                    if (ssargs.ServerConnectionState == ConnectionState.Updated)
                    {
                        await _ldVM.LoadDiagramsAsync(ssargs.ServerKey);
                    }
                }

            }
        }

        private readonly string _source;
        private IMapProviderService _mapProviderService;
        private GeographicMapViewModel _geoMapVM;

        private LineDiagramViewModel _ldVM;

        private IOverviewElement _list;
        private bool _addTable;

        private ISecurityService _sService;

        private void CheckLicense()
        {
            bool geoMapLicenciesChanged = false;
            if (this._geoMapVM != null) geoMapLicenciesChanged = this._geoMapVM.IsAllowedByLicense;
            foreach (IOverviewElement element in Elements)
            {
                SecurityActions action = SecurityActions.None;
                switch (element.ElementType)
                {
                    case OverviewElementType.LineDiagram:
                    case OverviewElementType.ElectricalSchema:
                        action = SecurityActions.CreateOVLineDiagrams;
                        break;
                    case OverviewElementType.Geographic:
                        action = SecurityActions.CreateOVGeoMaps;
                        break;
                    case OverviewElementType.ListOfComponents:
                        action = SecurityActions.CreateOVListOfComponents;
                        break;
                    case OverviewElementType.CompensationSystem:
                        action = SecurityActions.CreateOVCompensationSystems;
                        break;
                }
                element.IsAllowedByLicense = _sService.Validate(action) == SecurityState.Allowed;

            }
            try
            {
                if (!SelectedElement.IsAllowedByLicense)
                {

                    foreach (IOverviewElement element in Elements)
                    {
                        if (element.IsAllowedByLicense)
                        {
                            SelectedElement = element;
                            break;
                        }
                    }
                    return;
                }
                else
                {
                    if (_firstselectedEl == null)
                    {
                        if (!geoMapLicenciesChanged && this._geoMapVM.IsAllowedByLicense)
                        {
                            SelectedElement = this._geoMapVM;
                        }
                        return;
                    }
                    foreach (IOverviewElement element in Elements)
                    {
                        if (element.ElementType == _firstselectedEl.Value)
                        {
                            SelectedElement = element;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }


        }

        private void AddFloatingWindow()
        {
            this._enableSplit = false;
            RefreshSplitCommands();
            _eventAggregator.GetEvent<CreateFloatingWindowEvent>().Publish(new CreateFloatingWindowEventArgs(this));
        }

        private Dispatcher _dispatcher;

        private void RefreshSplitCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        private void InitCommands()
        {
            CloseCommand = new RelayCommand(() =>
            {
                IOverviewElement oldVal = _element;
                if (_element.HasChanges())
                {
                    //in this case we show the question only the first time someone tries to add a new element
                    AlertSaveChangesArgs ea = new AlertSaveChangesArgs(oldVal.ElementType, oldVal);
                    _eventAggregator.GetEvent<AlertSaveChangesEvent>().Publish(ea);
                    //cancel the switching
                    if (ea.Canceled)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _element = oldVal;
                            RaisePropertyChanged("SelectedElement");
                            RaisePropertyChanged("SelectedWorkspace");
                            RaisePropertyChanged("ShowSeachBox");
                        }), DispatcherPriority.ContextIdle);

                        return;
                    }
                }
                Container.ClosePlaceholder(this);
            });
            SplitAllCommand = new RelayCommand(() =>
            {
                Container.AddPlaceHolder(this, PlaceholderDirection.All);
            }, () =>
            {
                return _enableSplit;
            });
            SplitVerticallyCommand = new RelayCommand(() =>
            {
                if (GridColumn == 0)
                {
                    Container.AddPlaceHolder(this, PlaceholderDirection.Right);
                }
                else
                {
                    Container.AddPlaceHolder(this, PlaceholderDirection.Left);
                }
            }, () =>
            {
                return _enableSplit;
            });
            SplitHorizontallyCommand = new RelayCommand(() =>
            {
                if (GridRow != 0)
                {
                    Container.AddPlaceHolder(this, PlaceholderDirection.Top);
                }
                else
                {
                    Container.AddPlaceHolder(this, PlaceholderDirection.Bottom);
                }
            }, () =>
            {
                return _enableSplit;
            });
            CreateFloatingWindowCommand = new DelegateCommand(AddFloatingWindow);
        }

        OverviewWindowImageDiagram _defaultImageDiagramID;

        private OverviewElementType? _firstselectedEl;
        private void InitOverviewElements(OverviewWindowGeoMapLocation mapLocation, OverviewWindowImageDiagram defaultImageDiagramID, bool addTableView, ISecurityService sservice,
            OverviewElementType? selectedEl = null, double zoom = 0)
        {
            PointLatLng center;
            if (mapLocation == null)
            {
                center = IfrastructuresUtils.GetDefaultGeographicLocation();

            }
            else
            {
                center = new PointLatLng(mapLocation.Latitude, mapLocation.Longitude);
            }
            Guid selectedImageDiagram = Guid.Empty;
            if (defaultImageDiagramID != null && defaultImageDiagramID.ImageDiagramID != null)
            {
                selectedImageDiagram = Guid.Parse(defaultImageDiagramID.ImageDiagramID);
            }
            Elements = new ObservableCollection<IOverviewElement>();
            GeographicMapViewModel gmvm = new GeographicMapViewModel(Container, ToolBarLocation.Map
            , null, _dataService, _eventAggregator, _overviewService, _mapProviderService.GetCurrentGMapProvider(), _source, this);
            gmvm.Init();
            gmvm.Position = center;
            gmvm.CanDragMap = true;


            gmvm.AccessMode = AccessMode.ServerAndCache;
            gmvm.AllowDrop = this.DoesSupportDrop;
            if (zoom > 0)
                gmvm.Zoom = zoom;
            this._geoMapVM = gmvm;
            gmvm.IsAllowedByLicense = sservice.Validate(SecurityActions.CreateOVGeoMaps) == SecurityState.Allowed;
            gmvm.CancelCentreOfComponents = true;
            Elements.Add(gmvm);

            LineDiagramViewModel ldvm = new LineDiagramViewModel(Container, ToolBarLocation.Graphics
            , null, _dataService, _eventAggregator, _overviewService, _source, this);
            ldvm.IsAllowedByLicense = sservice.Validate(SecurityActions.CreateOVLineDiagrams) == SecurityState.Allowed;
            this._ldVM = ldvm;
            Elements.Add(ldvm);

            ListOfComponentsViewModel list = new ListOfComponentsViewModel(ToolBarLocation.Graphics);
            if (addTableView)
            {
                Elements.Add(list);
            }

            this._list = list;
            CompensationSystemViewModel compSys = new CompensationSystemViewModel(ToolBarLocation.Map2);
            compSys.IsAllowedByLicense = sservice.Validate(SecurityActions.CreateOVCompensationSystems) == SecurityState.Allowed;
            if (!EnableSplit)
            {
                compSys.IsAllowedByLicense = false;
            }
            Elements.Add(compSys);
            foreach (IOverviewElement oelement in Elements)
            {
                if (oelement is MapViewModel)
                {
                    var omap = oelement as MapViewModel;
                    this.SelectionChanged += omap.OnComponentSelectionChanged;
                }
            }
            if (selectedEl == null)
            {
                if (!gmvm.IsAllowedByLicense)
                {
                    SelectedElement = list;
                    return;
                }
                SelectedElement = gmvm;
            }
            else
                switch (selectedEl)
                {
                    case OverviewElementType.LineDiagram:
                        if (!ldvm.IsAllowedByLicense)
                        {
                            SelectedElement = list;
                            return;
                        }
                        SelectedElement = ldvm;
                        break;
                    case OverviewElementType.Geographic:
                        if (!gmvm.IsAllowedByLicense)
                        {
                            SelectedElement = list;
                            return;
                        }
                        SelectedElement = gmvm;
                        break;
                    case OverviewElementType.ListOfComponents:
                        SelectedElement = list;
                        break;

                    default:
                        break;
                }

        }
        private GMapProvider GetProvider()
        {
            return GMapProviders.GoogleMap;
        }
        private void SetSelecteElement(OverviewMapPlaceholderViewModel other)
        {
            if (other == null || other.SelectedElement == null)
            {
                return;
            }
            int index = other.Elements.IndexOf(other.SelectedElement);
            if (index >= 0)
            {
                this.SelectedElement = this.Elements[index];
            }
            else
            {
                this.SelectedElement = this.Elements.First();
            }
        }

        private void CopyElementDefinitions(OverviewMapPlaceholderViewModel other, bool centerComponents = false, bool provideShadowCopyOfComponents = true)
        {
            for (int i = 0; i < other.Elements.Count; i++)
            {
                this.Elements[i].CopyDefinitions(other.Elements[i], centerComponents, provideShadowCopyOfComponents);
            }
        }

        public void SetSelection(bool selectFlag)
        {
            this.IsSelected = selectFlag;
        }

        public void AddComponents(OverviewElementType elementType, List<OverviewComponentViewModel> list, bool onDrop = false)
        {
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < Elements.Count; i++)
                {
                    if (Elements[i].ElementType == elementType)
                    {
                        Elements[i].AddComponents(list, onDrop);
                    }
                }
            }
        }

        public void AddComponentsOnLineDiagram(List<OverviewComponentViewModel> list, bool onDrop = false)
        {
            if (list != null && list.Count > 0)
            {

                IOverviewElement myLineDiagram = Elements.Where(img => img.ElementType == OverviewElementType.LineDiagram).FirstOrDefault();
                if (myLineDiagram != null)
                {
                    (myLineDiagram as LineDiagramViewModel).AddComponents(list, onDrop);
                }
            }
        }

        public void RemoveComponents(OverviewElementType elementType, IEnumerable<Guid> componentsToRemove)
        {
            if (componentsToRemove != null && componentsToRemove.Count() > 0)
            {
                for (int i = 0; i < Elements.Count; i++)
                {
                    if (elementType == Elements[i].ElementType)
                    {
                        Elements[i].RemoveComponents(componentsToRemove);
                    }
                }
            }
        }


        public double OffsetX { get; set; }
        public double OffsetY { get; set; }

        internal void CleanPlaceHolderFromComponents()
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].CleanMapFromComponents();
            }
        }

        public OverviewWindowGeoMapLocation GetGeoPozition()
        {
            return new OverviewWindowGeoMapLocation(_geoMapVM.Position.Lng, _geoMapVM.Position.Lat);
        }

        public bool IsSelectedFromUserControl { get; set; }
    }
}
