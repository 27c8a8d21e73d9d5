/*
 * Lists a server's line diagrams (electrical diagrams and image maps), builds a workspace for the
 * selected one, keeps the components tree in step with it, and saves layout changes back to the
 * server. A login or server change runs LoadDiagramsAsync, which fetches both diagram lists and
 * rebuilds Items on the dispatcher. Picking an item first offers to save pending changes, then
 * CreateWorkspace builds the workspace and RefreshTreeOnChangeWorkspace pushes its settings to
 * every tree component. SaveChanges runs a save that depends on the workspace type through a
 * confirmation dialog. On success it clears the shared line-diagram and stream overview data held
 * by DataSource and fires their change notifications.
 */
using DevExpress.Utils;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.OverviewModule.Services;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps.LineDiagram;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Diagram;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Data.ImageMap;
using FENROBEX.Data.LineDiagram;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using RemoveComponentFromMapArgs = FENROBEX.Client.OverviewModule.Events.RemoveComponentFromMapArgs;
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps
{
    /// <summary>
    /// Line diagram view model.
    /// </summary>
    public class LineDiagramViewModel : MapViewModel
    {
        #region Fields

        /// <summary>
        /// Resolved from the service locator in the constructor and used for server lookup, both
        /// diagram lists and workspace construction.
        /// </summary>
        private IConfigurationService _confService;

        /// <summary>
        /// Backing field for SelectedLineDiagram; the argument builders read it directly to tell
        /// electrical diagrams from image maps.
        /// </summary>
        private BaseNamedViewModel _selectedLineDiagram;
        /// <summary>
        /// -1 when nothing is selected, the same convention GetSelectedIndex uses; CopyMapSettings
        /// copies it from another map.
        /// </summary>
        protected int SelectedIndex { get; set; } = -1;

        /// <summary>
        /// Backing field for Workspace; SaveChanges and its save delegate read it directly and
        /// switch on its WorkspaceType, so a workspace must exist when saving.
        /// </summary>
        private LineDiagramWorkspace _currentWorkspace;

        private StreamOverviewData _streamOverviewData;

        /// <summary>
        /// Created once in the constructor and handed to LineDiagramDataSource whenever an image
        /// map workspace is created.
        /// </summary>
        private LineDiagramOverviewData _lineDiagramOverviewData;
        private bool _isErrorMessageVisible;

        #endregion Fields

        #region Properties

        /// <summary>
        /// LoadDiagramsAsync sets this to true when the reloaded list is empty and to false
        /// otherwise.
        /// </summary>
        public bool IsErrorMessageVisible
        {
            get { return _isErrorMessageVisible; }
            set
            {
                _isErrorMessageVisible = value;
                base.RaisePropertyChanged("IsErrorMessageVisible");
            }
        }

        /// <summary>
        /// Diagrams of the current server, with electrical diagrams and image maps together.
        /// LoadDiagramsAsync rebuilds it on the dispatcher and skips items that Equals an existing
        /// one.
        /// </summary>
        public ObservableCollection<BaseNamedViewModel> Items { get; set; }

        /// <summary>
        /// Choosing a diagram replaces the workspace. If either the line-diagram or the stream
        /// overview data has unsaved changes, the save prompt runs first. Cancelling it reverts the
        /// selection.
        /// </summary>
        public BaseNamedViewModel SelectedLineDiagram
        {
            get { return _selectedLineDiagram; }
            set
            {
                // Kept so a cancelled save prompt can put the previous selection back.
                var oldValue = _selectedLineDiagram;

                if (value == _selectedLineDiagram)
                    return;

                _selectedLineDiagram = value;

                // Setting null only clears the field and leaves the current workspace in place;
                // LoadDiagramsAsync clears Workspace itself when the list becomes empty.
                if (value != null)
                {
                    var lineDiagramData = DataSource.getOverviewData(OverviewDataType.LineDiagram) as LineDiagramOverviewData;
                    var streamData = DataSource.getOverviewData(OverviewDataType.stream) as StreamOverviewData;
                    if ((lineDiagramData != null && lineDiagramData.HasChanges()) || (streamData != null && streamData.HasChanges()))
                    {
                        // The command runs the save prompt and reports the user's choice through
                        // e.Canceled, which is read right after it returns.
                        var e = new AlertSaveChangesArgs(ElementType, this);
                        this.SaveChangesCommand.Execute(e);

                        if (e.Canceled)
                        {
                            // The revert is queued at ContextIdle so it runs after the current
                            // selection change has been processed. The raised notification then
                            // makes the view show the old item again.
                            Application.Current.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    _selectedLineDiagram = oldValue;
                                    RaisePropertyChanged("SelectedLineDiagram");
                                }), DispatcherPriority.ContextIdle, null);
                            // Until the queued revert runs, the field holds the new value but no
                            // workspace was built for it.
                            return;
                        }
                    }
                    try
                    {
                        // The workspace must be assigned first because the tree refresh builds its
                        // arguments from Workspace and the selected item.
                        Workspace = CreateWorkspace(value);
                        RefreshTreeOnChangeWorkspace();
                    }
                    catch(Exception ex)
                    {
                        // A failure is only logged; the new selection stays while the previous
                        // workspace may remain.
                        UILoggerUtils.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Called before server is changed.
        /// </summary>
        /// <param name="isCanceled">Indicates that user canceled saving a server.</param>
        protected override void BeforeServerChanged(out bool isCanceled)
        {
            // When the flag is set, the server change goes ahead without calling the base
            // implementation or prompting to save.
            if (_isSelectionCanceled)
            {
                isCanceled = false;
                return;
            }

            // The base implementation sets isCanceled first. Only the line-diagram data is checked
            // here, not the stream data the selection setter also checks.
            base.BeforeServerChanged(out isCanceled);

            var lineDiagramData = DataSource.getOverviewData(OverviewDataType.LineDiagram) as LineDiagramOverviewData;
            if (lineDiagramData != null && lineDiagramData.HasChanges())
            {
                try
                {
                    //Saving on override could not be executed in 'SaveChanges(...)'method because return type is void.
                    AlertSaveChangesArgs e = new AlertSaveChangesArgs(ElementType, this);
                    this.SaveChangesCommand.Execute(e);
                    // If the save throws, isCanceled keeps the value the base implementation gave
                    // it.
                    isCanceled = e.Canceled;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Gets and sets current workspace.
        /// </summary>
        public LineDiagramWorkspace Workspace
        {
            get { return _currentWorkspace; }
            set
            {
                _currentWorkspace = value;

                // The new workspace is flagged as changed before StartLoad runs; a null workspace
                // skips both steps.
                if (_currentWorkspace != null)
                {
                    // Startup changes trigger
                    _currentWorkspace.IsChanged = true;
                    _currentWorkspace.StartLoad();
                }

                RaisePropertyChanged("Workspace");

                // In this class the override is empty, so the tree is synced for a new workspace
                // through RefreshTreeOnChangeWorkspace instead.
                RefreshTreeOnServerChange();
            }
        }

        /// <summary>
        /// Looked up in DataSource on every read. It is null when no stored data exists or the
        /// stored data is not a LineDiagramOverviewData.
        /// </summary>
        public LineDiagramOverviewData LineDiagramDataSource 
        { 
            get
            {
                return DataSource.getOverviewData(OverviewDataType.LineDiagram) as LineDiagramOverviewData;
            }
            private set
            {
                DataSource.getOverviewData(OverviewDataType.LineDiagram);
            }
        }

        #endregion Properties

        #region .ctor

        /// <summary>
        /// Items is created before the event subscriptions, because both handlers end up reading or
        /// rebuilding it.
        /// </summary>
        public LineDiagramViewModel(OverviewMainContainerViewModel container, ToolBarLocation location,
            ServerCompositeKey? serverKey, IDataService service, IEventAggregator eventAggregator, IOverviewService overviewService, string source, OverviewMapPlaceholderViewModel placeholder)
            : base(container, OverviewElementType.LineDiagram, location, serverKey, service, eventAggregator, overviewService, source, placeholder)
        {
            Items = new ObservableCollection<BaseNamedViewModel>();

            _confService = ServiceLocator.Current.GetInstance<IConfigurationService>();

            eventAggregator.GetEvent<RefreshLineDiagramsListEvent>().Subscribe(OnRefreshLineDiagramsList);

            // The tree allows one selected item at a time for this map.
            ComponentsTree.SupportMultiSelection = false;

            EventAggregator.GetEvent<ComponentsLineDiagramLocationsChangedEvent>().Subscribe(
                OnComponentLineDiagramLocationChanged);

            IsErrorMessageVisible = false;

            _streamOverviewData = new StreamOverviewData();
            _lineDiagramOverviewData = new LineDiagramOverviewData();
        }

        #endregion .ctor

        #region Overrides

        /// <summary>
        /// A login reloads the diagram list. Any other connection state drops the workspace and
        /// empties the list on the dispatcher.
        /// </summary>
        protected async override void OnServerStateChanges(ServerCompositeKey serverKey, ConnectionState serverConnectionState)
        {
            try
            {
                if (serverConnectionState == ConnectionState.LoggedIn)
                {
                    await LoadDiagramsAsync(serverKey);
                }
                else
                {
                    // Errors inside the dispatched action are swallowed; only failures outside it
                    // reach the log.
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Only workspaces implementing IOvervieLineDiagramWorkspace are
                            // dropped, and an image workspace has its components cleared first.
                            if (Workspace is IOvervieLineDiagramWorkspace)
                            {
                                if (Workspace.WorkspaceType == FileExtensionType.Image)
                                {
                                    (Workspace as OverviewImageWorkspaceViewModel).Components.Clear();
                                }

                                Workspace = null;
                            }

                            Items.Clear();
                        }
                        catch (Exception)
                        {
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Only an image workspace accepts components. Each one is added through a blocking
        /// Dispatcher.Invoke, so the method returns after all are in the collection. Other
        /// workspace types ignore the call.
        /// </summary>
        public override void AddComponents(IEnumerable<OverviewComponentViewModel> componentsToAdd, bool onDrop = false)
        {
            if (Workspace != null && Workspace.WorkspaceType == FileExtensionType.Image)
            {
                var vm = Workspace as OverviewImageWorkspaceViewModel;
                foreach (OverviewComponentViewModel item in componentsToAdd)
                {
                    Dispatcher.Invoke(() => vm.Components.Add(item));
                }
            }
        }

        /// <summary>
        /// Expects a workspace. It reverts that workspace and then re-syncs the tree with the
        /// reverted state.
        /// </summary>
        protected override void CancelChanges()
        {
            Workspace.CancelChanges();
            RefreshTreeOnChangeWorkspace();
        }

        /// <summary>
        /// Copies the other map's selected index, then selects the tree root whose server key
        /// equals the other map's. If none matches, the first root is selected, and with no roots
        /// the tree is untouched.
        /// </summary>
        public override void CopyMapSettings(MapViewModel otherMap, bool provideShadowCopyOfComponents)
        {
            var other = (otherMap as LineDiagramViewModel);

            SelectedIndex = other.GetSelectedIndex();

            bool serverSet = false;
            if (ComponentsTree.RootServers.Count > 0)
            {
                foreach (TreeItemViewModel root in ComponentsTree.RootServers)
                {
                    if (root.RootServerKey.Equals(otherMap.ServerKey))
                    {
                        ComponentsTree.SelectTreeItemFromVMSide(root);
                        serverSet = true;
                        break;
                    }
                }

                if (!serverSet)
                {
                    ComponentsTree.SelectTreeItemFromVMSide(ComponentsTree.RootServers[0]);
                }
            }
        }

        /// <summary>
        /// Returns -1 when the list is empty or nothing is selected; otherwise IndexOf, which also
        /// gives -1 if the selected item is no longer in Items.
        /// </summary>
        private int GetSelectedIndex()
        {
            if (Items.Count > 0 && SelectedLineDiagram != null)
            {
                return Items.IndexOf(SelectedLineDiagram);
            }

            return -1;
        }

        /// <summary>
        /// With no key nothing happens. Otherwise IsEditable follows the server's admin flag when
        /// the server is known, and the diagram list is reloaded either way.
        /// </summary>
        protected override async void OnServerChanged(ServerCompositeKey? serverKey = null)
        {
            if (serverKey.HasValue)
            {
                try
                {
                    Server serv = _confService.GetServer(serverKey.Value);

                    if (serv != null)
                    {
                        IsEditable = serv.IsAdmin();
                    }

                    await LoadDiagramsAsync(serverKey);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Loads line diagrams.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        public async Task LoadDiagramsAsync(ServerCompositeKey? serverKey)
        {
            // serverKey must have a value, since .Value is read unconditionally. A communication
            // error on the electrical diagrams stops the load before Items is touched, so the old
            // list stays.
            var respAutocad = await _confService.GetElectricalDiagramsAsync(serverKey.Value);

            if (respAutocad.ResponseStatus == PQZStatus.CommunicationError)
            {
                return;
            }

            // Image maps are fetched whatever the electrical response status was, apart from the
            // communication error handled above.
            var images = await _confService.GetImagelDiagramsAsync(serverKey.Value);

            

            // A response whose status is not OK contributes no items, so the list may hold only
            // one kind of diagram.
            Action action = () =>
            {
                try
                {
                    Items.Clear();

                    if (respAutocad.ResponseStatus == PQZStatus.OK)
                    {
                        foreach (ElectricalDiagram vec in respAutocad.Response)
                        {
                            AddItemToItems<ElectricalDiagram>(new LineDiagramItemViewModel<ElectricalDiagram>(vec.DiagramName, vec, FileExtensionType.StreamFile));
                        }
                    }

                    if (images.ResponseStatus == PQZStatus.OK)
                    {
                        foreach (ImageMap image in images.Response)
                        {
                            AddItemToItems<ImageMap>(new LineDiagramItemViewModel<ImageMap>(image.Name, image, FileExtensionType.Image));
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            };

            // Awaiting the dispatcher operation makes the emptiness check below run only after the
            // list rebuild has finished.
            await Dispatcher.BeginInvoke(action);

            // An empty list shows the error message and clears both selection and workspace. A
            // non-empty list leaves selection as it is, per the note below.
            var action1 = new Action(() =>
            {
                try
                {
                    if (Items.Count > 0)
                    {
                        IsErrorMessageVisible = false;
                    }
                    else
                    {
                        IsErrorMessageVisible = true;
                        SelectedLineDiagram = null;
                        Workspace = null;
                    }

                    // Do not select anything!!!
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
            );

            await Dispatcher.BeginInvoke(action1);
        }

        /// <summary>
        /// An item is added only if no existing item Equals it, so reloads do not duplicate entries
        /// within one rebuild.
        /// </summary>
        private void AddItemToItems<T>(LineDiagramItemViewModel<T> item) where T : IDiagramComponent
        {
            var it = Items.FirstOrDefault(x => x.Equals(item));

            if (it == null)
            {
                Items.Add(item);
            }
        }

        /// <summary>
        /// Called when remove request is emitted.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected override void OnRemoveComponentFromMap(RemoveComponentFromMapArgs args)
        {
            // Handles only requests for this map's element type, and only when the workspace is an
            // image workspace implementing IOvervieLineDiagramWorkspace.
            try
            {
                if (args.OverviewType != this.ElementType)
                {
                    return;
                }

                IOvervieLineDiagramWorkspace ws = Workspace as IOvervieLineDiagramWorkspace;

                if (ws != null && Workspace.WorkspaceType == FileExtensionType.Image)
                {
                    if (this.LineDiagramDataSource != null)
                    {
                        // The stored location is removed from the data source before the component
                        // leaves the workspace; a null data source skips this step.
                        this.LineDiagramDataSource.RemoveComponent(args.LineDiagramID, args.ServerKey, args.ComponentID);
                    }

                    ws.RemoveComponents(new List<Guid>() { args.ComponentID });
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Gets his map tool tip.
        /// </summary>
        public override string ToolTip
        {
            // Picks a translated text by license state, with an English fallback for each. The
            // setter ignores assigned values.
            get
            {
                if (IsAllowedByLicense)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_OverviewMap_ImageMap", "Line diagram");
                }
                else
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_OverviewMap_ImageMap_NoLicense", "Line diagram: No license");
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// Removes components from the map.
        /// </summary>
        /// <param name="componentsToRemove">Components to remove.</param>
        /// <param name="args">Event arguments.</param>
        public override void RemoveComponents(IEnumerable<Guid> componentsToRemove, EventArgs args = null)
        {
            // With no workspace nothing happens, not even the tree refresh event.
            if (Workspace == null)
            {
                return;
            }

            IOvervieLineDiagramWorkspace ws = Workspace as IOvervieLineDiagramWorkspace;

            // Only image workspaces drop components. For an electrical diagram the refresh event
            // is still published, carrying an empty component set.
            if (Workspace.WorkspaceType == FileExtensionType.Image)
            {
                ws.RemoveComponents(componentsToRemove);
            }

            RefreshLineDiagramTreeEventArgs e = CreateRefreshTreeLineDiagramArgsFromCurrentDiagram();

            this.EventAggregator.GetEvent<RefreshLineDiagramTreeEvent>().Publish(e);


        }

        /// <summary>
        /// Tries to refresh LineDiagram tree items.
        /// </summary>
        public void RefreshTreeOnChangeWorkspace()
        {
            // Builds the change and refresh arguments from the current selection and workspace,
            // then applies them to every tree component. Errors are logged rather than thrown.
            try
            {
                if (Workspace != null)
                {
                    var arg = CreateLineDiagramArgsFromCurrentDiagram();
                    RefreshLineDiagramTreeEventArgs refreshArg = CreateRefreshTreeLineDiagramArgsFromCurrentDiagram();
                    UpdateTreeOnLineDiagramChange(arg, refreshArg);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void UpdateTreeOnLineDiagramChange(LineDiagramChangedArgs args, RefreshLineDiagramTreeEventArgs rargs)
        {
            // Roots that are not OverviewServerTreeItemViewModel are skipped. For each component,
            // ApplySettings runs before the refresh handler.
            foreach (TreeItemViewModel item in this.ComponentsTree.RootServers)
            {
                OverviewServerTreeItemViewModel server = item as OverviewServerTreeItemViewModel;
                if (server != null)
                {
                    foreach (OverviewComponentTreeItemViewModel component in server.GelAllComponents())
                    {
                        component.ApplySettings(args);
                        component.OnLineDiagramTreeComponentsRefreshed(rargs);
                    }
                }
            }
        }

        /// <summary>
        /// Initial load
        /// </summary>
        protected override void RefreshTreeOnServerChange()
        {
            // Do not implement this
        }
        #endregion Overrides

        #region Private Methods

        private void OnComponentLineDiagramLocationChanged(ComponentsLineDiagramLocationChangedArgs args)
        {
            // Re-syncs the tree on the dispatcher whenever component locations on line diagrams
            // change, logging any failure.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    RefreshTreeOnChangeWorkspace();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }));
        }

        /// <summary>
        /// Reloads only when this map has a server and it equals the server in the event; any
        /// exception is swallowed.
        /// </summary>
        private async void OnRefreshLineDiagramsList(RefreshLineDiagramEventsArgs args)
        {
            try
            {
                if (ServerKey != null)
                {
                    ServerCompositeKey key = args.ServerKey;
                    if (key.Equals(ServerKey.Value) == true)
                    {
                        await LoadDiagramsAsync(ServerKey.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
     
        /// <summary>
        /// Returns null when there is no server or when the item is neither an electrical diagram
        /// nor an image map.
        /// </summary>
        private LineDiagramWorkspace CreateWorkspace(BaseNamedViewModel value)
        {
            LineDiagramWorkspace newWorkspace = null;
            if (ServerKey == null)
            {
                return newWorkspace;
            }
            if (value is LineDiagramItemViewModel<ElectricalDiagram>)
            {
                // An electrical diagram gets a workspace typed StreamFile that is built with the
                // event aggregator, data service, container and this map.
                newWorkspace = new OverviewElectricalDiagramWorkspaceViewModel(
           (value as LineDiagramItemViewModel<ElectricalDiagram>).Diagram, ServerKey.Value, _confService, EventAggregator, DataService, Container, this);
                newWorkspace.WorkspaceType = FileExtensionType.StreamFile;

                DataSource.getOverviewData(OverviewDataType.stream);

            }
            else if (value is LineDiagramItemViewModel<ImageMap>)
            {
                // An image map gets an image workspace whose Parent is this map, typed Image.
                newWorkspace = new OverviewImageWorkspaceViewModel((value as LineDiagramItemViewModel<ImageMap>).Diagram, ServerKey.Value, _confService, Container)
                {
                    Parent = this
                };
                newWorkspace.WorkspaceType = FileExtensionType.Image;

                this.LineDiagramDataSource = this._lineDiagramOverviewData;
            }
            return newWorkspace;
        }

        /// <summary>
        /// For an image workspace the set holds its current component IDs. For a selected
        /// electrical diagram the set is empty, and otherwise the result is null. Both branches
        /// read Workspace.ID, so a workspace must exist.
        /// </summary>
        private RefreshLineDiagramTreeEventArgs CreateRefreshTreeLineDiagramArgsFromCurrentDiagram()
        {
            RefreshLineDiagramTreeEventArgs refreshArg = null;
            if (Workspace is OverviewImageWorkspaceViewModel)
            {
                OverviewImageWorkspaceViewModel vm = Workspace as OverviewImageWorkspaceViewModel;
                refreshArg = new RefreshLineDiagramTreeEventArgs(ComponentsTree,
                   new HashSet<Guid>(vm.GetComponents()), FileExtensionType.Image, Workspace.ID);
            }
           else if (_selectedLineDiagram is LineDiagramItemViewModel<ElectricalDiagram>)
            {
                refreshArg = new RefreshLineDiagramTreeEventArgs(ComponentsTree,
                    new HashSet<Guid>(), FileExtensionType.StreamFile, Workspace.ID);
            }
            return refreshArg;
        }

        /// <summary>
        /// Carries the selected diagram's ID and type, with false as the last argument in both
        /// cases; it is null when nothing suitable is selected.
        /// </summary>
        private LineDiagramChangedArgs CreateLineDiagramArgsFromCurrentDiagram()
        {
            LineDiagramChangedArgs refreshArg = null;
            if(_selectedLineDiagram is LineDiagramItemViewModel<ElectricalDiagram>)
            {
                LineDiagramItemViewModel<ElectricalDiagram> e = _selectedLineDiagram as LineDiagramItemViewModel<ElectricalDiagram>;
                refreshArg = new LineDiagramChangedArgs(ComponentsTree,
                    e.Diagram.ID, FileExtensionType.StreamFile, false);
            }
            else if (_selectedLineDiagram is LineDiagramItemViewModel<ImageMap>)
            {
                LineDiagramItemViewModel<ImageMap> e = _selectedLineDiagram as LineDiagramItemViewModel<ImageMap>;
                refreshArg = new LineDiagramChangedArgs(ComponentsTree,
                    e.Diagram.ID, FileExtensionType.Image, false);
            }
            return refreshArg;

        }

        /// <summary>
        /// Saves changes on server.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected override void SaveChanges(AlertSaveChangesArgs args = null)
        {
            // The dialog runs the save delegate and returns a result state that drives the
            // IsChanged update below.
            var confirmation = this._overviewController.SaveMapConfigurationDialog(
                new Func<Task<PQZStatus>>(
                async () =>
                {
                    // Starts as OK, so a stream workspace with no electrical diagram changes
                    // counts as a successful save.
                    PQZStatus status = PQZStatus.OK;

                    try
                    {
                        var streamData = DataSource.getOverviewData(OverviewDataType.stream) as StreamOverviewData;

                        switch (_currentWorkspace.WorkspaceType)
                        {
                            case FileExtensionType.Image:
                                // For image maps all stored coordinates are saved off the UI
                                // thread. An event with one drop argument per stored location is
                                // then published whatever the save status was.
                                status = await Task.Run(() => this._overviewService.SaveLineDiagramComponentsCoordinates(this.LineDiagramDataSource?.ComponentLocationsOnLineDiagrams));
                                List<ComponentDropArgs> args1 = new List<ComponentDropArgs>();
                                // The nested dictionaries go from server key, to the Guid passed
                                // as the component ID, to a Guid per diagram whose value is the
                                // location.
                                foreach (KeyValuePair<Infrastructers.Data.ServerCompositeKey, Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>> serverData in this.LineDiagramDataSource?.ComponentLocationsOnLineDiagrams)
                                {
                                    foreach (KeyValuePair<Guid, Dictionary<Guid, LineDiagramLocation>> cData in serverData.Value)
                                    {
                                        foreach (KeyValuePair<Guid, LineDiagramLocation> lineDiagram in cData.Value)
                                        {
                                            // Each argument gets an empty ComponentLocation and a
                                            // fresh LineDiagramLocation copied from the stored
                                            // one. For example, 2 components each on 1 diagram
                                            // give 2 arguments.
                                            args1.Add(new ComponentDropArgs(Container, this, OverviewElementType.LineDiagram, cData.Key, new ComponentLocation(), serverData.Key, lineDiagram.Value.LineDiagramID, new LineDiagramLocation(lineDiagram.Value.LineDiagramID, lineDiagram.Value.LocationX, lineDiagram.Value.LocationY)));
                                        }
                                    }
                                }
                                if (args1.Count != 0)
                                {
                                    // The published event names only the first argument's
                                    // LineDiagramID and the map's ServerKey, which must have a
                                    // value here.
                                    this.EventAggregator.GetEvent<ComponentLocationsUpdatedAndSavedEvent>().Publish(new ComponentsImageLocationChangedAndSavedEventArgs(this.ElementType, args1, this.ServerKey.Value, args1.First().LineDiagramID));
                                }
                                break;
                            case FileExtensionType.StreamFile:
                                bool success = false;
                                // Stream files are saved only when the electrical diagram has
                                // changes. A failed save, or a workspace of another class, yields
                                // CannotConnectToDB.
                                if (streamData.ElectricalDiagramHasChanges)
                                {
                                    OverviewElectricalDiagramWorkspaceViewModel currWorkspace = _currentWorkspace as OverviewElectricalDiagramWorkspaceViewModel;
                                    if (currWorkspace != null)
                                    {
                                        success = await currWorkspace.SaveChangesOnServer();
                                    }

                                    if (success)
                                    {
                                        _currentWorkspace.IsChanged = true;
                                        status = PQZStatus.OK;

                                        // After a successful save the workspace is flagged and
                                        // CadChangedArgs with its ID are published.
                                        this.EventAggregator.GetEvent<ComponentLocationsUpdatedAndSavedEvent>().Publish(
                                            new CadChangedArgs(this, _currentWorkspace.ID));
                                    }
                                    else
                                    {
                                        status = PQZStatus.CannotConnectToDB;
                                    }
                                }
                                break;
                        }

                        // Only a fully OK status clears both change sets and fires both change
                        // notifications; any failure keeps the pending changes.
                        if (status == PQZStatus.OK)
                        {
                            this.LineDiagramDataSource?.ClearChanges();
                            streamData?.ClearChanges();

                            DataSource.FireLineDiagChanges();
                            DataSource.FireStreamChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during saving is reported to the dialog as
                        // CannotConnectToDB.
                        status = PQZStatus.CannotConnectToDB;
                        UILoggerUtils.LogException(ex);
                    }

                    return status;
                }));

            // Success clears the workspace's changed flag, and failure or lost network sets it.
            // Any other result leaves it untouched.
            switch (confirmation)
            {
                case SaveConfigurationResultState.Success:
                    _currentWorkspace.IsChanged = false;
                    break;

                case SaveConfigurationResultState.Failure:
                case SaveConfigurationResultState.CantCommunicateWithNetwork:
                    _currentWorkspace.IsChanged = true;
                    break;
            }

            // Runs after IsChanged is settled; the caller's args and the dialog result go to the
            // base class check.
            this.CheckCanceledOrDontSaveOption(args, confirmation);
        }

        protected override void DropComponents(ComponentDropArgs args, Server server)
        {
            // Drops are handled only by an image workspace; other workspace types ignore them.
            var ws = Workspace as OverviewImageWorkspaceViewModel;

            if (ws != null)
            {
                ws.AddComponentOnDrop(args);
            }
        }

        #endregion
    }
}
