/*
 * One row in a list of server actions with a permission check box. It shows the action's enum
 * description. Every change to the permitted flag is written straight into the shared user/group
 * data source, and the row is marked as modified for the view.
 */
using System.Runtime;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class ServerActionItem : NotificationObject
    {
        private bool _isActionPermitted;
        private UserGroupDataSourceBase _userGroupDataSource;

        public ServerActionsEnum ServerAction { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsActionPermitted
        {
            get { return _isActionPermitted; }
            set
            {
                // An equal value is ignored, so setting the same value again neither marks the row
                // as modified nor touches the data source. IsActionPermitted itself raises no
                // property-change notification.
                if (_isActionPermitted != value)
                {
                    _isActionPermitted = value;
                    this.VisualState = ItemVisualState.DataModified;
                    _userGroupDataSource.SetServerActionPermission(ServerAction, _isActionPermitted);
                }
            }
        }
        /// <summary>
        /// Starts as Unpermitted whatever the initial permission is; only a change through
        /// IsActionPermitted moves it to DataModified.
        /// </summary>
        private ItemVisualState _itemVisualState = ItemVisualState.Unpermitted;
        public ItemVisualState VisualState
        {
            get
            {
                return _itemVisualState;
            }
            set
            {
                _itemVisualState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        public ServerActionItem(ServerActionsEnum serverAction, bool isActionPermitted, UserGroupDataSourceBase userGroupDataSource)
        {
            this.ServerAction = serverAction;
            DisplayName = EnumHelper.Description(ServerAction);
            // Assigned to the field, bypassing the setter, so construction neither marks the row
            // as modified nor writes to the data source.
            _isActionPermitted = isActionPermitted;
            _userGroupDataSource = userGroupDataSource;
        }
    }
}
