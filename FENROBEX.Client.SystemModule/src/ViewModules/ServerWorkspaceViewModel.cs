/*
 * Holds a server workspace: the constructor keeps the tree item and configuration service it
 * receives in private fields and starts an empty Groups collection of child workspace view models.
 */
using System.Collections.ObjectModel;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    /// <summary>
    /// Server workspace view model
    /// </summary>
    public class ServerWorkspaceViewModel : BaseWorkspaceViewModel
    {
        public ServerWorkspaceViewModel(ServerTreeItemViewModel serverTreeItemViewModel, IConfigurationService _configurationService)
        {
            this.serverTreeItemViewModel = serverTreeItemViewModel;
            this._configurationService = _configurationService;
            Groups = new ObservableCollection<BaseWorkspaceViewModel>();
        }

        /// <summary>
        /// The setter is private, so the collection created in the constructor stays the instance
        /// that bindings see, while its contents can still change.
        /// </summary>
        public ObservableCollection<BaseWorkspaceViewModel> Groups { get; private set; }

        ServerTreeItemViewModel serverTreeItemViewModel;
        IConfigurationService _configurationService;
    }
}
