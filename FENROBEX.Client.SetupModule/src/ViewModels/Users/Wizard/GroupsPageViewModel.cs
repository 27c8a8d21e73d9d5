/*
 * Wizard page with two lists for picking a new user's groups: the available groups, fetched
 * through the data source, and the groups the user will belong to. The page never writes the data
 * source's group list directly. It listens to CollectionChanged on the destination list and
 * mirrors each added or removed item's display name into the data source. CleanUp empties the data
 * source's group list.
 */
using FENROBEX.Translator;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    class GroupsPageViewModel : WizardPageBase
    {
        AddUserWizardDataSource _addUserWizardDataSource;

        public string SourceName { get; set; }
        public string DestinationName { get; set; }
        
        public ObservableCollection<ISelectableItem> SourceItemsCollection { get; set; }
        public ObservableCollection<ISelectableItem> DestinationItemsCollection { get; set; }

        public GroupsPageViewModel(AddUserWizardDataSource addUserWizardDataSource)
            :base(TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserWizard_GroupsPageCaption", "Groups"))
        {
            this._addUserWizardDataSource = addUserWizardDataSource;
            InitData();
        }

        void InitData()
        {
            this.SourceName = TranslationManager.Instance.TranslateOrSetDefault("Setup_UserGeneralConfig_AvailableGroupsCaption", "Available Groups");
            this.DestinationName = TranslationManager.Instance.TranslateOrSetDefault("Setup_UserGeneralConfig_UserGroupsCaption", "Member of");

            // ?. keeps a null service result from throwing. Names for which
            // Utils.IsDomainUserGroup is true are left out of the available list.
            var groupsNames = _addUserWizardDataSource.GetGroupsNames()?.Where(g => !Utils.IsDomainUserGroup(g)).ToList();

            SourceItemsCollection = new ObservableCollection<ISelectableItem>();
            
            if (groupsNames != null)
            {
                foreach (var group in groupsNames)
                {
                    SourceItemsCollection.Add(new SelectableItem(group, true, false));
                }
            }
            
            DestinationItemsCollection = new ObservableCollection<ISelectableItem>();
            // The handler is subscribed while the destination list is still empty, so only later
            // changes reach the data source.
            DestinationItemsCollection.CollectionChanged += OnCollectionChanged;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace carries both NewItems and OldItems, so the new name is added before the
            // old one is removed. A Reset carries neither, so clearing the destination list
            // changes nothing in the data source.
            if (e.NewItems != null)
            {
                // Every item in the change must be a SelectableItem; any other ISelectableItem
                // throws InvalidCastException here.
                foreach(SelectableItem item in e.NewItems)
                {
                    _addUserWizardDataSource.AddUserGroup(item.DisplayName);
                }
            }

            if (e.OldItems != null)
            {
                foreach (SelectableItem item in e.OldItems)
                {
                    _addUserWizardDataSource.RemoveUserGroup(item.DisplayName);
                }
            }
        }

        public override void CleanUp()
        {
            if(_addUserWizardDataSource != null)
            {
                // Clears only the data source's names; the page's destination list keeps its
                // items.
                _addUserWizardDataSource.ClearUserGroups();
            }
            base.CleanUp();
        }
    }
}
