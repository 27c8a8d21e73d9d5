/*
 * Base node for the components tree: it holds the display name, parent link, child collection and
 * menu collections. Prism's NotificationObject supplies the RaisePropertyChanged that DisplayName
 * uses.
 */
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.CommonUI.ViewModels.ComponentsTree
{
    public class TreeItemViewModelCUI : NotificationObject
    {
        public const string NOT_AVAILABLE_NAME = "N/A";
        /// <summary>
        /// Starts as "N/A", the same text as NOT_AVAILABLE_NAME.
        /// </summary>
        private string _displayName = "N/A";
        /// <summary>
        /// Set by whoever inserts the node; the upward branch cleanup follows it.
        /// </summary>
        public TreeItemViewModelCUI Parent { get; set; }
        public ServerCompositeKeyCUI RootServerKey { get; protected set; }

        public ObservableCollection<TreeItemViewModelCUI> Children { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
        public ObservableCollection<BaseMenuItemViewModel> MenuItems { get; protected set; }

        public ObservableCollection<BaseMenuItemViewModel> TopPanelMenuItems { get; protected set; }

        public TreeItemViewModelCUI()
        {
            Children = new ObservableCollection<TreeItemViewModelCUI>();
            MenuItems = new ObservableCollection<BaseMenuItemViewModel>();
            TopPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
        }

        /// <summary>
        /// Hook for subclasses to fill MenuItems; ServerTreeItemViewModelCUI calls it from its
        /// constructor.
        /// </summary>
        protected virtual void CreateContextMenuItems()
        {
        }
    }
}
