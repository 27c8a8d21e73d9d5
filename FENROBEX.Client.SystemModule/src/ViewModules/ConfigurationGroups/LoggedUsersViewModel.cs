/*
 * Lists the users logged in to a server and keeps the list current by polling every five seconds.
 * LoadConfigurationImpl stops any running refresh, fetches once and sets the visual state from the
 * result. It restarts the refresh only when IsSelected is true. Both the one-off load and the
 * StartRefresh loop go through SetUsers, which replaces LoggedUsers on the dispatcher thread. Each
 * user is wrapped in LoggedUserViewModel, which fixes the display name and local login time when
 * it is built.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class LoggedUsersViewModel : DynamicLoadedConfigurationGroupBase
    {
        private ISystemController _systemController;

        public LoggedUsersViewModel(
            BaseDataSourceConfiguration configuration,
            System.Windows.Threading.Dispatcher dispatcher)
            : base(
                configuration,
                TranslationManager.Instance.TranslateOrSetDefault("System_LoggedUsers_Title", "Logged users"),
                dispatcher)
        {
            this.LoggedUsers = new ObservableCollection<LoggedUserViewModel>();

            this.IsEditable = configuration.IsEditable;
            this.SupportRefreshOnSelection = true;

            _systemController = ServiceLocator.Current.GetInstance<ISystemController>();

            // Only a true result from the controller triggers StopRefresh then StartRefresh. A
            // false result leaves the list as is, and exceptions are logged.
            this.DeleteUserCommand = new DelegateCommand<LoggedUserViewModel>(
                (u) =>
                {
                    try
                    {
                        if (_systemController.DeleteLoggedUser(
                            u.User,
                            this.Configuration.ServerKey))
                        {
                            this.StopRefresh();
                            this.StartRefresh();
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                });
        }

        #region Properties
        public ObservableCollection<LoggedUserViewModel> LoggedUsers { get; set; }

        public DelegateCommand<LoggedUserViewModel> DeleteUserCommand { get; set; }
        #endregion

        #region Privates

        /// <summary>
        /// Replaces the whole list in response order. The work runs on the dispatcher thread
        /// because the UI reads the observable collection.
        /// </summary>
        private void SetUsers(IEnumerable<LoggedUser> response)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.LoggedUsers.Clear();
                foreach (var user in response)
                {
                    this.LoggedUsers.Add(new LoggedUserViewModel(user));
                }
            });
        }

        #endregion

        #region Overrides
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            // Any running refresh is stopped before the one-off fetch and restarted below only
            // while the group is selected.
            this.StopRefresh();

            FENROBEXResultStatusPair<IEnumerable<LoggedUser>> response =
                await this.ConfigurationService.GetLoggedUsers(this.Configuration.ServerKey);

            // On a non-OK status, SetUsers is skipped, so the previous list stays visible under
            // the error state with the status description.
            if (response.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
            {
                this.VisualState = CommonUI.Enums.WizardVisualState.Error;
                this.NotificationMessage = response.ResponseStatus.Description();
            }
            else
            {
                SetUsers(response.Response);
                this.VisualState = CommonUI.Enums.WizardVisualState.Clear;
            }

            if (this.IsSelected)
            {
                this.StartRefresh();
            }
        }

        /// <summary>
        /// Polls until cancelled. The first fetch happens only after a full 5000 ms wait.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // The delay doesn't take the token, so a cancel is noticed only after the wait and
                // the fetch finish.
                await Task.Delay(5000);

                var response = await this.ConfigurationService.GetLoggedUsers(this.Configuration.ServerKey);

                // Checked after the fetch so a result that arrives after cancellation is dropped
                // instead of overwriting the list.
                if (ct.IsCancellationRequested)
                {
                    break;
                }
                if (response.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
                {
                    // A failed poll is ignored and the last good list stays; the loop keeps going.
                    continue;
                }
                SetUsers(response.Response);
            }
        }
        #endregion
    }

    public class LoggedUserViewModel
    {
        private LoggedUser _lu;

        public LoggedUserViewModel(LoggedUser lu)
        {
            this._lu = lu;

            // The own session gets a translated "me" suffix, for example "admin (me)". Otherwise a
            // Terminal source gets its description as a suffix. IsMe wins when both apply.
            if (lu.IsMe)
            {
                var userMe =
                    TranslationManager.Instance.TranslateOrSetDefault("System_Logged_Users_me", "me");
                this.UserName = lu.UserName + " (" + userMe + ")";
            }
            else if (lu.SourceType == LoggedUserSourceType.Terminal)
            {
                this.UserName = lu.UserName + " (" + lu.SourceType.Description() + ")";
            }
            else
            {
                this.UserName = lu.UserName;
            }
            // Converted once here using the current UTC offset setting. Later changes to that
            // setting don't affect an existing instance.
            this.LoggedFrom = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(lu.UTCLoggedFrom);                
        }

        public bool CanBeRemoved
        {
            // The current user's own session can't be removed; every other entry can.
            get { return !this._lu.IsMe; }
        }

        public string UserName { get; set; }

        public DateTime LoggedFrom { get; private set; }

        public string Source { get { return this._lu.Source; } }

        public string URL { get { return this._lu.URL; } }

        public string UserType { get { return this._lu.SourceType.Description(); } }

        public LoggedUser User { get { return this._lu;} }
    }
}
