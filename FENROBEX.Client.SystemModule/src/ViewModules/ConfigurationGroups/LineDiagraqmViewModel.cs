/*
 * Shows a server's line diagrams as one list that mixes SVG electrical diagrams and image maps,
 * and opens a workspace for the selected entry. LoadConfigurationImpl fills Items from two
 * separate service calls. Every add or delete command reloads the list through it, but only after
 * the controller reports OK. Selecting an entry builds a workspace with CreateWorkspace, starts
 * its load and announces the new Workspace. The server key from Configuration is shared by the
 * controller calls, both fetches and each workspace.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Data.ImageMap;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class LineDiagraqmViewModel : DynamicLoadedConfigurationGroupBase
    {
        /// <summary>
        /// Resolved once in the constructor and used by all four add and delete actions below.
        /// </summary>
        private ISystemController _controller;

        public LineDiagraqmViewModel(
            BaseDataSourceConfiguration configuration,
            System.Windows.Threading.Dispatcher dispatcher)
            : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_ImageMap_Title", "Line diagram"), dispatcher)
        {
            this.Items = new ObservableCollection<BaseNamedViewModel>();

            _controller = ServiceLocator.Current.GetInstance<ISystemController>();
            // Adds a diagram on the server. The list is reloaded only when the status is OK, so a
            // failed add leaves Items as they were.
            this.AddLineDiagramCommand = new DelegateCommand(async () =>
                    {
                        var resp = this._controller.AddLineDiagram(this.Configuration.ServerKey);
                        if (resp == FENROBEX.Data.Common.PQZStatus.OK)
                        {
                            await this.LoadConfigurationImpl(this.Configuration);
                        }
                    }
                );

            // Deletes the diagram passed as the command parameter, not SelectedLineDiagram.
            // Exceptions are logged rather than left to escape the async lambda.
            this.DeleteLineDiagramCommand = new DelegateCommand<BaseNamedViewModel>(
                async (d) =>
                {
                    try
                    {
                        var resp = this._controller.DeleteLineDiagram(d, this.Configuration.ServerKey);
                        if (resp == FENROBEX.Data.Common.PQZStatus.OK)
                        {
                            await this.LoadConfigurationImpl(this.Configuration);
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                });

            // Toolbar versions of the add and delete actions. The create button's CanExecute is
            // always true; the delete button's is true only while an entry is selected.
            this.DiagramCommands =  new List<ICommand>
            {
                new ToolbarCommand(
                    async () =>
                    {
                        var resp = this._controller.AddLineDiagram(this.Configuration.ServerKey);
                        if (resp == FENROBEX.Data.Common.PQZStatus.OK)
                        {
                            await this.LoadConfigurationImpl(this.Configuration);
                        }
                    },
                    () =>
                    {
                        return true;
                    },
                    Infrastructers.Commands.ToolbarButtonType.CreateNewGroup),
                new ToolbarCommand(
                    async () =>
                    {
                        // Deletes whatever is selected when the button runs. The reload that
                        // follows rebuilds Items with new objects, so the old selection is no
                        // longer among them.
                        var resp = this._controller.DeleteLineDiagram(this.SelectedLineDiagram, this.Configuration.ServerKey);
                        if (resp == FENROBEX.Data.Common.PQZStatus.OK)
                        {
                            await this.LoadConfigurationImpl(this.Configuration);
                        }
                    },
                    () =>
                    {
                        return this.SelectedLineDiagram != null;
                    },
                    Infrastructers.Commands.ToolbarButtonType.DeleteCategory),
            };
        }

        public ObservableCollection<BaseNamedViewModel> Items { get; set; }

        public IEnumerable<ICommand> DiagramCommands { get; set; }

        /// <summary>
        /// Current image map
        /// </summary>
        private BaseNamedViewModel _selectedImage;
        /// <summary>
        /// Setting the selection always replaces the workspace, even when the same entry is set
        /// again.
        /// </summary>
        public BaseNamedViewModel SelectedLineDiagram
        {
            get
            {
                return (BaseNamedViewModel)this._selectedImage;
            }
            set
            {
                this._selectedImage = value;
                // CreateWorkspace returns null for a null value or for an entry of neither diagram
                // type. The null check then skips StartLoad, and the view receives a null
                // Workspace.
                this.Workspace = this.CreateWorkspace(value);
                this.Workspace?.StartLoad();
                // Workspace is a plain auto-property, so its change has to be announced here for
                // bindings to see it.
                this.RaisePropertyChanged(nameof(this.Workspace));
            }
        }

        public DelegateCommand AddLineDiagramCommand { get; set; }

        public DelegateCommand<BaseNamedViewModel> DeleteLineDiagramCommand { get; set; }

        public LineDiagramWorkspace Workspace { get; set; }

        #region Overrides - DynamicLoadedConfigurationGroupBaseode
        /// <summary>
        /// Rebuilds Items from scratch: clear, then electrical diagrams, then image maps. A non-OK
        /// status or an exception in either fetch just leaves that kind missing from the list.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            // Clear all items
            this.Dispatcher.Invoke(() =>
            {
                // Cleared synchronously on the dispatcher thread before fetching, so the list
                // stays empty while the requests run.
                this.Items.Clear();

            });

            try
            {
                // Electrical diagrams are fetched first and listed as SVG entries named by
                // DiagramName.
                var lines = await this.ConfigurationService.GetElectricalDiagramsAsync(dsConf.ServerKey);

                var response = lines;
                this.Dispatcher.Invoke(() =>
                {
                    if (response.ResponseStatus == FENROBEX.Data.Common.PQZStatus.OK)
                    {
                        foreach (var item in response.Response)
                        {
                            this.Items.Add(new LineDiagramItemViewModel<ElectricalDiagram>(item.DiagramName, item, Infrastructers.Enums.Overview.FileExtensionType.Svg));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            // A separate try block, so a failure fetching electrical diagrams doesn't stop image
            // maps from loading, and the reverse.
            try
            {
                var maps = await this.ConfigurationService.GetImagelDiagramsAsync(dsConf.ServerKey);
                var response2 = maps;
                this.Dispatcher.Invoke(() =>
                {
                    if (response2.ResponseStatus == FENROBEX.Data.Common.PQZStatus.OK)
                    {
                        foreach (var item in response2.Response)
                        {
                            // Image maps are appended after the diagrams, named by Name, with the
                            // Image file type.
                            this.Items.Add(new LineDiagramItemViewModel<ImageMap>(item.Name, item, Infrastructers.Enums.Overview.FileExtensionType.Image));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }


     

        protected override async Task StartRefresh(System.Threading.CancellationToken ct)
        {
           

            // This group has no periodic refresh; the returned task completes at once.
            await Task.Delay(0);
        } 
        #endregion

        #region Internal logic
        /// <summary>
        /// Picks the workspace from the entry's generic type argument. ElectricalDiagram entries
        /// get a CadWorkspaceViewModel and ImageMap entries get an ImageWorkspaceViewModel.
        /// Anything else yields null.
        /// </summary>
        private LineDiagramWorkspace CreateWorkspace(BaseNamedViewModel value)
        {
            LineDiagramWorkspace ws = null;
            if (value is LineDiagramItemViewModel<ElectricalDiagram>)
            {
                var item = value as LineDiagramItemViewModel<ElectricalDiagram>;
                // The data service is resolved again on each selection, and only the CAD workspace
                // receives it.
                var dataService = ServiceLocator.Current.GetInstance<IDataService>();
                ws = new CadWorkspaceViewModel(
                    item.Diagram,
                    this.Configuration.ServerKey,
                    this.ConfigurationService,
                    dataService);
            }
            else if (value is LineDiagramItemViewModel<ImageMap>)
            {
                ws = new ImageWorkspaceViewModel(
                    (value as LineDiagramItemViewModel<ImageMap>).Diagram,
                    this.Configuration.ServerKey,
                    this.ConfigurationService);
            }

            return ws;
        }
        #endregion
    }
}
