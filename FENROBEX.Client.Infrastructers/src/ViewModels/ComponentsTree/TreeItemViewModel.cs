/*
 * Base node for the components tree. It holds a parent link, child nodes, a display name that
 * raises change notification, and context-menu collections. Subclasses fill the menus by
 * overriding CreateContextMenuItems, which the rebuild methods call.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class TreeItemViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private string _displayName;

        public TreeItemViewModel Parent { get; set; }
        public ServerCompositeKey RootServerKey { get; protected set; }
        public ObservableCollection<TreeItemViewModel> Children { get; set; }
        public string DisplayName 
        { 
            get 
            { 
                return _displayName;
            }
            set
            {
                _displayName = value;
                RaisePropertyChanged("DisplayName"); 
            } 
        }

        public ObservableCollection<BaseMenuItemViewModel> MenuItems { get; protected set; }
        public ObservableCollection<BaseMenuItemViewModel> TopPanelMenuItems { get; protected set; }
        /// <summary>
        /// This value is computed and raises no notification when MenuItems changes. Code that
        /// changes the menu must raise it itself, as CleanUpMenu does.
        /// </summary>
        public bool IsMenuAvailable { get { return MenuItems != null && MenuItems.Count > 0; } }
        /// <summary>
        /// Field initializers run before the constructor body, so this translated fallback is ready
        /// for the default display name below.
        /// </summary>
        public readonly string NOT_AVAILABLE_NAME = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");

        public TreeItemViewModel()
        {
            _displayName = NOT_AVAILABLE_NAME;
            Children = new ObservableCollection<TreeItemViewModel>();
            MenuItems = new ObservableCollection<BaseMenuItemViewModel>();
            TopPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
        }

        protected virtual void CreateContextMenuItems()
        {
        }

        public void RebuildContextMenu()
        {
            CreateContextMenuItems();
        }

        /// <summary>
        /// Builds menus depth-first, running each node's override before visiting its children.
        /// </summary>
        public void BuildMenuHierarchicly()
        {
            CreateContextMenuItems();
            foreach (TreeItemViewModel child in Children)
            {
                child.BuildMenuHierarchicly();
            }
        }

        public virtual void CleanUp()
        {

        }

        public void CleanUpMenu()
        {
            // Any exception from clearing or notifying is swallowed, so a failure skips the
            // notification silently.
            try
            {
                MenuItems.Clear();
                RaisePropertyChanged("IsMenuAvailable");
            }
            catch (Exception) { }
        }
    }
}
