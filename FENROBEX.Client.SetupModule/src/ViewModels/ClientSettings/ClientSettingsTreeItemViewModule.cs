/*
 * Tree node for the client settings navigation. Each node carries a fixed settings category, a
 * parent link and an observable list of child nodes. Its display name comes from the category's
 * description and raises change notification, so bound views refresh when it is replaced.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings
{
    /// <summary>
    /// Represents complicated tree with necessary children tree items.
    /// </summary>
    public class ClientSettingsTreeItemViewModule : NotificationObject
    {
        #region Public Properties

        public ClientSettingsTreeItemType TreeItemType { get; private set; }

        /// <summary>
        /// Not set by the constructor, so a node has no parent until a caller assigns one.
        /// </summary>
        public ClientSettingsTreeItemViewModule Parent { get; set; }

        public ObservableCollection<ClientSettingsTreeItemViewModule> Children { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Backing field for DisplayName. The setter writes it and then raises the notification.
        /// </summary>
        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Instance field, so the translation lookup runs once for every node created.
        /// </summary>
        public readonly string NOT_AVAILABLE_NAME = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
        public ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType treeItemType)
        {
            // Seeds the backing field with the translated not-available text, then the notifying
            // setter replaces it with the category description.
            _displayName = NOT_AVAILABLE_NAME;

            DisplayName = EnumHelper.Description(treeItemType);

            TreeItemType = treeItemType;
            // Starts empty. The public setter lets callers swap in a different collection.
            Children = new ObservableCollection<ClientSettingsTreeItemViewModule>();
        }
        #endregion Public Constructors
    }
}
