/*
 * Runs a step-by-step wizard that adds a user group on one server. The first page picks an
 * authentication provider, later pages are built on demand, and `_wizardState` records which step
 * the next Next press completes. For PQSCADA the pages become provider, security level, group
 * configuration and users. For Active Directory or Kerberos the server is first asked for its
 * domain groups, and the pages become provider, security level and domain group choice. Every page
 * shares one `AddGroupWizardDataSource`, server replies are marshalled onto the dispatcher
 * captured at construction, and a successful add starts a background refresh that ends by
 * publishing the new group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.SetupModule.ViewModels.Users.Enums;
using FENROBEX.Client.SetupModule.ViewModels.Users.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;
namespace FENROBEX.Client.SetupModule.ViewModels.Users
{

    /// <summary>
    /// The page list, current page, visual state and navigation commands come from
    /// `WizardViewModel`; this class only decides which pages exist and what each Next or Back
    /// press does, keyed on `_wizardState`.
    /// </summary>
    public class AddGroupWizardViewModel : WizardViewModel
    {
        /// <summary>
        /// `MoveToPrevoiusPage` maps page positions back to wizard states: index 0 is the provider
        /// page, and index 1 is the page built by `CreateSelectSecurityLevelTypePage`, for every
        /// provider.
        /// </summary>
        private const int SELECT_AUTHENTICATION_PROVIDER_PAGE_INDEX = 0;
        private const int SELECT_USER_PAGE_INDEX = 1;


        readonly IUsersAndGroupsService _usersAndGroupsService = null;
        readonly ServerCompositeKey _serverKey = default;
        /// <summary>
        /// Read by `MoveToNextPage` and `IsOnLastPage`. Navigation methods set it, and
        /// `MoveToPrevoiusPage` derives it again from the page index.
        /// </summary>
        AddGroupWizardState _wizardState = AddGroupWizardState.SelectAuthenticationProvider;
        /// <summary>
        /// This one instance is handed to every page and read by the service calls. It collects the
        /// provider, security level, fetched domain groups and, after a successful add, the new
        /// group id.
        /// </summary>
        AddGroupWizardDataSource _addGroupWizardDataSource = null;
        /// <summary>
        /// Reused for the refresh after an add. Its handlers are attached in `AddGroupCallback` and
        /// detached when the work completes, so a later run does not stack duplicate handlers.
        /// </summary>
        BackgroundWorker _worker = new BackgroundWorker();
        /// <summary>
        /// The dispatcher of the thread that built the view model; service callbacks are invoked
        /// through it before they touch bound properties.
        /// </summary>
        readonly Dispatcher _dispatcher = null;

        readonly IEventAggregator _eventAggregator = null;

        public AddGroupWizardViewModel(ServerCompositeKey serverKey, IUsersAndGroupsService usersAndGroupsService, IEventAggregator eventAggregator)
        {
            _serverKey = serverKey;
            _usersAndGroupsService = usersAndGroupsService;
            WizardName = TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_AddGroupWizardCaption", "Add group");

            // Must exist before `InitFirstPage`, because the first page is constructed with it.
            this._addGroupWizardDataSource = new AddGroupWizardDataSource(_serverKey, _usersAndGroupsService);
            // Captured on the constructing thread, normally the UI thread, so callbacks from other
            // threads can be sent back to it.
            this._dispatcher = Dispatcher.CurrentDispatcher;

            this._eventAggregator = eventAggregator;
            InitFirstPage();
        }

        #region Override Methods

        public override bool IsOnLastPage
        {
            get
            {
                // The provider step and `DefineGroup` never count as final, even when the current
                // page is the only one. Right after construction `Pages.Count` is 1 and index 0
                // would otherwise report as last.
                switch (_wizardState)
                {
                    case AddGroupWizardState.SelectAuthenticationProvider:
                    case AddGroupWizardState.DefineGroup:
                        return false;
                }

                // Example: PQSCADA builds 4 pages, so index 3 is last; Active Directory builds 3,
                // so index 2 is last and Next there submits the group.
                return CurrentPageIndex == base.Pages.Count - 1;
            }
        }

        public override void CleanUp()
        {

        }

        public override string ModuleName
        {
            get
            {
                return "SetupModule";
            }
        }

        protected override void MoveToNextPage()
        {
            // Clears any Failed or Succeeded banner left by an earlier attempt before the step
            // runs.
            VisualState = WizardVisualState.NoVisualState;
            try
            {
                switch (_wizardState)
                {
                    case AddGroupWizardState.SelectAuthenticationProvider:
                        CreateWizardPagesAccordingAuthenticationProviderSelection();
                        break;
                    case AddGroupWizardState.SelectSecurityLevelType:
                        CreateWizardPagesAccordingGroupSecurityLevelTypeSelection();
                        break;
                    case AddGroupWizardState.DefineGroup:
                        CreateWizardPagesAfterDefiningGroup();
                        break;
                    case AddGroupWizardState.GroupConfiguration:
                        // Below the last index Next only moves forward. On the last page it
                        // submits the group instead.
                        if (CanMoveToNextPage)
                        {
                            if (CurrentPageIndex < Pages.Count - 1)
                            {
                                // `SetEnabledUsers` is called each time the users page is about to
                                // be entered, not only when it is built.
                                if (Pages[(CurrentPageIndex + 1)] is UsersPageViewModel)
                                {
                                    (Pages[(CurrentPageIndex + 1)] as UsersPageViewModel).SetEnabledUsers();
                                }

                                CurrentPage.PageLocation = WizardPageLocation.Previous;
                                CurrentPage = Pages[(CurrentPageIndex + 1)];
                                CurrentPage.PageLocation = WizardPageLocation.Current;
                            }
                            else
                            {
                                // Returns at once. The result arrives through
                                // `AddGroupCallback_ThreadSave`, which advances the state on
                                // success.
                                AddGroupAsync();
                            }
                        }
                        break;
                    // After a successful add, the Next button closes the wizard.
                    case AddGroupWizardState.GroupAdded:
                        OnWizardClose();
                        break;
                }
            }
            catch { }
        }

        protected override void MoveToPrevoiusPage()
        {
            if (CanMoveToPrevoiusPage)
            {
                VisualState = WizardVisualState.NoVisualState;
                // The provider page at index 0 has no previous page, so Back does nothing there.
                if (CurrentPageIndex > 0)
                {
                    CurrentPage.PageLocation = WizardPageLocation.Next;
                    CurrentPage = Pages[(CurrentPageIndex - 1)];
                    CurrentPage.PageLocation = WizardPageLocation.Current;

                    // The state follows from the new index. Example: going back from the Active
                    // Directory group page (index 2) to index 1 gives `SelectSecurityLevelType`.
                    // The next Next then runs
                    // `CreateWizardPagesAccordingGroupSecurityLevelTypeSelection` again and
                    // reapplies the default priority.
                    if (CurrentPageIndex == SELECT_AUTHENTICATION_PROVIDER_PAGE_INDEX)
                    {
                        _wizardState = AddGroupWizardState.SelectAuthenticationProvider;
                    }
                    else if (CurrentPageIndex == SELECT_USER_PAGE_INDEX)
                    {
                        _wizardState = AddGroupWizardState.SelectSecurityLevelType;
                    }
                    else
                    {
                        _wizardState = AddGroupWizardState.GroupConfiguration;
                    }
                }
            }
        }

        protected override void OnWizardClose()
        {
            CloseWizard();
        }
        #endregion

        private void InitFirstPage()
        {
            // The provider page is the only page that always exists. Every later page is appended
            // after it according to the chosen provider.
            SelectAuthenticationProviderPageViewModel selectAuthenticationTypeVM = new SelectAuthenticationProviderPageViewModel(_addGroupWizardDataSource);
            Pages.Add(selectAuthenticationTypeVM);
            selectAuthenticationTypeVM.PageLocation = WizardPageLocation.Current;
            selectAuthenticationTypeVM.PageType = PageStepType.Step_1_3;
            CurrentPage = selectAuthenticationTypeVM;
            _wizardState = AddGroupWizardState.SelectAuthenticationProvider;
        }

        private void CreateWizardPagesAccordingAuthenticationProviderSelection()
        {
            var vm = CurrentPage as SelectPageViewModel<AuthenticationProviderType>;
            if (vm != null)
            {
                // Pages are rebuilt when the provider changed, or when nothing beyond the first
                // page exists yet. Otherwise the security level page already at index 1 is reused.
                // A failed domain-group fetch resets the provider to `NotDefined`, so picking the
                // same provider again still rebuilds.
                if ((vm.GetValue().Value != _addGroupWizardDataSource.AuthenticationProvider) || Pages.Count <= 1)
                {
                    _addGroupWizardDataSource.AuthenticationProvider = vm.GetValue().Value;
                    // Called before any new page is appended. `CreateSelectSecurityLevelTypePage`
                    // builds its page only when `Pages.Count` is 1 and otherwise just advances.
                    ClearOldWizardPages(SELECT_AUTHENTICATION_PROVIDER_PAGE_INDEX);

                    switch (_addGroupWizardDataSource.AuthenticationProvider)
                    {
                        case AuthenticationProviderType.PQSCADA:
                            CreateWizardPagesAccordingAuthenticationProviderPQSCADA();
                            break;
                        case AuthenticationProviderType.ActiveDirectory:
                        case AuthenticationProviderType.Kerberos:
                            // Domain providers get their pages only after the server has returned
                            // its groups, in
                            // `GetGroupsAccordingActiveDirecoryProviderTypeCallback`.
                            GetGroupsAccordingActiveDirecoryProviderType();
                            break;
                        // Any other provider builds no pages, and the wizard stays on the provider
                        // page.
                        default:
                            break;
                    }
                }
                else
                {
                    CurrentPage.PageLocation = WizardPageLocation.Previous;
                    CurrentPage = Pages[SELECT_USER_PAGE_INDEX];
                    CurrentPage.PageLocation = WizardPageLocation.Current;
                    _wizardState = AddGroupWizardState.SelectSecurityLevelType;
                }
            }
        }

        private void CreateWizardPagesAccordingAuthenticationProviderPQSCADA()
        {
            // PQSCADA pages are built at once. The security level page becomes current at index 1,
            // and the configuration page waits at index 2.
            CreateSelectSecurityLevelTypePage();

            ConfigPqscadaGroupPageViewModel groupVM = new ConfigPqscadaGroupPageViewModel(_addGroupWizardDataSource);
            groupVM.PageLocation = WizardPageLocation.Next;
            groupVM.PageType = PageStepType.Step_3_3;
            Pages.Add(groupVM);
        }

        private void CreateSelectSecurityLevelTypePage()
        {
            // Builds the page only when just the provider page exists, and makes it current. In
            // any other case it moves one page forward through `MoveNextPage`.
            if (Pages.Count == 1)
            {

                var vm = new SelectSecurityLevelTypePageViewModel(_addGroupWizardDataSource);
                // Each selection on this page is copied into the data source as it happens, not
                // when Next is pressed.
                vm.SelectionChanged += new SelectionChangeDelegate<SecurityLevelType>(SaveToSourcGroupSecurityLevel);
                vm.PageLocation = WizardPageLocation.Current;
                vm.PageType = PageStepType.Step_3_3;
                Pages.Add(vm);

                CurrentPage.PageLocation = WizardPageLocation.Previous;
                CurrentPage = vm;
                _wizardState = AddGroupWizardState.SelectSecurityLevelType;
            }
            else
            {
                MoveNextPage();
            }
        }

        private void SaveToSourcGroupSecurityLevel(SecurityLevelType securityLevelType)
        {
            // Ignores selection events once the group has been added, so the stored level that
            // `worker_RunWorkerCompletedUpdateUsersAndGroups` reads is not changed afterwards.
            if (_wizardState == AddGroupWizardState.GroupAdded)
                return;

            _addGroupWizardDataSource.SecurityLevelType = securityLevelType;
        }

        private void CreateWizardPagesAccordingGroupSecurityLevelTypeSelection()
        {
            if (_addGroupWizardDataSource.AuthenticationProvider == AuthenticationProviderType.PQSCADA)
            {
                // Four pages (provider, level, configuration, users) mean the users page survives
                // from an earlier forward pass, so the code only moves forward. With exactly three
                // pages the users page is built now.
                if (Pages.Count > 3)
                {
                    MoveNextPage();
                    _wizardState = AddGroupWizardState.GroupConfiguration;
                }
                else
                {
                    // Appends the users page at index 3. Because the state is still
                    // `SelectSecurityLevelType`, it also moves to the configuration page at index
                    // 2.
                    CreateWizardPagesAfterDefiningGroupPqscadaAuthenticationProvider();
                    CurrentPage.PageType = PageStepType.Step_3_3;
                }
            }
            else
            {
                // For domain providers this moves from the level page at index 1 to the domain
                // group page at index 2.
                MoveNextPage();
                CurrentPage.PageType = PageStepType.Step_2_3;
            }

            _wizardState = AddGroupWizardState.GroupConfiguration;

            // Must run after the move, because it only acts when `CurrentPage` is the
            // configuration or domain group page.
            SetDefaultPriorityAccordingUserType();

            // Bindings are refreshed so the Next caption, command state and last-page flag reflect
            // the new state.
            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
            RaisePropertyChanged("IsOnLastPage");
        }

        private void AddGroupAsync()
        {
            // Busy stays set until `AddGroupCallback` or the refresh worker replaces it.
            VisualState = WizardVisualState.Busy;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            // Every value the pages stored in the data source is sent as one configuration set.
            _usersAndGroupsService.AddGroupAsync(_serverKey,
                                                 _addGroupWizardDataSource.GetConfigurations(),
                                                 AddGroupCallback_ThreadSave);
        }

        private void AddGroupCallback_ThreadSave(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
        {
            // `Invoke` is synchronous, so the calling thread waits until `AddGroupCallback` has
            // finished on the dispatcher thread.
            _dispatcher.Invoke(new Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>(AddGroupCallback), result);
        }

        private void AddGroupCallback(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
        {
            try
            {
                switch (result.ResponseStatus)
                {
                    case PQZStatus.OperationSucceeded:
                        if (result.Response != null)
                        {
                            // The reply may carry the new group id as a string. A malformed string
                            // makes `Guid.Parse` throw, the catch below logs it, and the refresh
                            // is not started.
                            var idSt = result.Response.GetConfigurationValue<string>(StandardConfigurationEnum.GroupID);
                            if (idSt != null)
                            {
                                var id = Guid.Parse(idSt);
                                _addGroupWizardDataSource.GroupID = id;
                            }
                        }
                        // `RunWorkerAsync` is called here on the dispatcher thread.
                        // `BackgroundWorker` therefore raises `RunWorkerCompleted` back on this
                        // thread, where bound properties can be set.
                        _worker.DoWork += new DoWorkEventHandler(worker_DoWorkUpdateUsersAndGroups);
                        _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedUpdateUsersAndGroups);
                        _worker.RunWorkerAsync();
                        break;
                    // A permission refusal shows a generic failure text, while every other failing
                    // status shows its enum description.
                    case PQZStatus.InsufficientPermission:
                        VisualState = WizardVisualState.Failed;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_OperationFailed", "Operation failed.");
                        break;
                    default:
                        VisualState = WizardVisualState.Failed;
                        NotificationMessage = EnumHelper.Description(result.ResponseStatus);
                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void GetGroupsAccordingActiveDirecoryProviderType()
        {
            // The request is tied to the selected provider, which the callback reads again to pick
            // its configuration keys.
            VisualState = WizardVisualState.Busy;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            _usersAndGroupsService.GetGroupsAccordingActiveDirecoryProviderTypeAsync(_serverKey,
                                                                            _addGroupWizardDataSource.AuthenticationProvider,
                                                                            GetGroupsAccordingActiveDirecoryProviderTypeCallback_ThreadSave);
        }

        void GetGroupsAccordingActiveDirecoryProviderTypeCallback_ThreadSave(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
        {
            _dispatcher.Invoke(new Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>(GetGroupsAccordingActiveDirecoryProviderTypeCallback), result);
        }

        private void GetGroupsAccordingActiveDirecoryProviderTypeCallback(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> operationResult)
        {
            try
            {
                // On failure the provider is reset to `NotDefined`, so the next Next on the
                // provider page rebuilds even if the same provider is still selected.
                if (operationResult.ResponseStatus != PQZStatus.OperationSucceeded)
                {
                    VisualState = WizardVisualState.Failed;
                    NotificationMessage = EnumHelper.Description(operationResult.ResponseStatus);

                    _addGroupWizardDataSource.AuthenticationProvider = AuthenticationProviderType.NotDefined;
                    RaisePropertyChanged("NextButtonCaption");
                    MoveNextCommand.Refresh();
                    return;
                }

                ConfigurationParameterBase configAuthenticationProviderNameKey = null;
                ConfigurationParameterBase configAuthenticationProviderGroupsKey = null;

                // Only `ActiveDirectory` and `Kerberos` send this request, so one of these
                // branches sets the name and groups keys.
                switch (_addGroupWizardDataSource.AuthenticationProvider)
                {
                    case AuthenticationProviderType.ActiveDirectory:

                        configAuthenticationProviderNameKey = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ActiveDirectorySetting_Authentication_provider_name);
                        configAuthenticationProviderGroupsKey = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ActiveDirectorySetting_Authentication_provider_groups);
                        break;
                    case AuthenticationProviderType.Kerberos:
                        configAuthenticationProviderNameKey = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.KerberosSetting_Authentication_provider_name);
                        configAuthenticationProviderGroupsKey = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.KerberosSetting_Authentication_provider_groups);

                        break;
                }

                _addGroupWizardDataSource.ActiveDirectoryAuthenticationProviderName = operationResult.Response.GetConfigurationValue<string>(configAuthenticationProviderNameKey);
                // The groups are copied into a list and sorted with the default culture-aware
                // string comparer. Example: "Users", "admins", "Backup" become admins, Backup,
                // Users. When the reply has no list, the data source keeps its previous groups.
                var groupsArray = operationResult.Response.GetConfigurationValue<ListValuesContainer<string>>(configAuthenticationProviderGroupsKey);
                if (groupsArray != null)
                {
                    var sortedGroups = new List<string>();
                    foreach (string item in groupsArray)
                    {
                        sortedGroups.Add(item);
                    }
                    sortedGroups.Sort();
                    _addGroupWizardDataSource.ActiveDirectoryAuthenticationProviderGroups = sortedGroups;
                }

                // After the provider change only the provider page remains, so this builds the
                // level page at index 1 and makes it current. The domain group page is then
                // appended at index 2.
                CreateSelectSecurityLevelTypePage();

                SelectActiveDirectoryGroupPageViewModel groupConfigVM = new SelectActiveDirectoryGroupPageViewModel(_addGroupWizardDataSource);
                Pages.Add(groupConfigVM);
                groupConfigVM.PageLocation = WizardPageLocation.Next;
                groupConfigVM.PageType = PageStepType.Step_2_3;

                // Clears the Busy state set in `GetGroupsAccordingActiveDirecoryProviderType`, now
                // that the pages exist.
                VisualState = WizardVisualState.NoVisualState;
                RaisePropertyChanged("NextButtonCaption");
                MoveNextCommand.Refresh();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
    

        private void CreateWizardPagesAfterDefiningGroup()
        {
            // Handles the `DefineGroup` step. PQSCADA goes through the level page builder, while
            // domain providers only switch to `GroupConfiguration`.
            switch (_addGroupWizardDataSource.AuthenticationProvider)
            {
                case AuthenticationProviderType.PQSCADA:
                    CreateSelectSecurityLevelTypePage();
                    break;
                case AuthenticationProviderType.ActiveDirectory:
                case AuthenticationProviderType.Kerberos:
                    CreateWizardPagesAfterDefiningGroupDomainAuthenticationProvider();
                    break;
                default:
                    break;
            }
        }

        private void CreateWizardPagesAfterDefiningGroupPqscadaAuthenticationProvider()
        {
            // The users page gets the service and server key as well as the data source, so it can
            // load users by itself.
            UsersPageViewModel usersVM = new UsersPageViewModel(_addGroupWizardDataSource, _usersAndGroupsService, _serverKey);
            usersVM.PageLocation = WizardPageLocation.Next;
            usersVM.PageType = PageStepType.Step_2_3;
            Pages.Add(usersVM);

            // Advances only when called from the level page. The new users page is not entered
            // here; the configuration page at index 2 becomes current.
            if (_wizardState == AddGroupWizardState.SelectSecurityLevelType)
            {
                MoveNextPage();
            }

            VisualState = WizardVisualState.NoVisualState;
            _wizardState = AddGroupWizardState.GroupConfiguration;

            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        private void MoveNextPage()
        {
            // Makes no move when `CanMoveToNextPage` is false or the last page is already current.
            // It never changes `_wizardState`, so each caller sets the state itself.
            if (CanMoveToNextPage)
            {
                if (CurrentPageIndex < Pages.Count - 1)
                {
                    CurrentPage.PageLocation = WizardPageLocation.Previous;
                    CurrentPage = Pages[CurrentPageIndex + 1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;
                }
            }
        }

        private void CreateWizardPagesAfterDefiningGroupDomainAuthenticationProvider()
        {
            // No pages are added here. Only the state and the Next button bindings change.
            VisualState = WizardVisualState.NoVisualState;
            _wizardState = AddGroupWizardState.GroupConfiguration;
            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        private void SetDefaultPriorityAccordingUserType()
        {
            switch (_addGroupWizardDataSource.AuthenticationProvider)
            {
                case AuthenticationProviderType.PQSCADA:
                    var pqscadaGroupVM = CurrentPage as ConfigPqscadaGroupPageViewModel;
                    if (pqscadaGroupVM != null)
                    {
                        // `Striped` and `FullVisibility` take the last entry of the page's
                        // `Priorities`, and every other level takes the first.
                        if (_addGroupWizardDataSource.SecurityLevelType == SecurityLevelType.Striped ||
                                           _addGroupWizardDataSource.SecurityLevelType == SecurityLevelType.FullVisibility)
                        {
                            pqscadaGroupVM.Priority = pqscadaGroupVM.Priorities.Last();
                        }
                        else
                        {
                            pqscadaGroupVM.Priority = pqscadaGroupVM.Priorities.First();
                        }
                    }
                    break;
                case AuthenticationProviderType.ActiveDirectory:
                case AuthenticationProviderType.Kerberos:
                    // The same rule applies to the domain group page. If `CurrentPage` is of
                    // another type, nothing is set.
                    var groupVM = CurrentPage as SelectActiveDirectoryGroupPageViewModel;
                    if (groupVM != null)
                    {
                        if (_addGroupWizardDataSource.SecurityLevelType == SecurityLevelType.Striped ||
                                           _addGroupWizardDataSource.SecurityLevelType == SecurityLevelType.FullVisibility)
                        {
                            groupVM.Priority = groupVM.Priorities.Last();
                        }
                        else
                        {
                            groupVM.Priority = groupVM.Priorities.First();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        void worker_DoWorkUpdateUsersAndGroups(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so a slow refresh of users and groups does not block
            // the UI.
            _usersAndGroupsService.InvokeUsersAndGroupsRefresh(_serverKey);
        }

        void worker_RunWorkerCompletedUpdateUsersAndGroups(object sender, RunWorkerCompletedEventArgs e)
        {
            // Removing works with new delegate instances because delegate equality compares the
            // target and the method.
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWorkUpdateUsersAndGroups);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedUpdateUsersAndGroups);
            if (_addGroupWizardDataSource.GroupID.HasValue)
            {
                // Only `FullVisibility` marks the group as supervisor. `Striped` and `Customized`
                // do not.
                bool isSupervisor = (_addGroupWizardDataSource.SecurityLevelType == SecurityLevelType.FullVisibility) ? true : false;
                SelectGroupEventArgs args = new SelectGroupEventArgs(_serverKey, _addGroupWizardDataSource.GroupID.Value, isSupervisor);
                // Published only when the server reply carried a parsable group id.
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);
            }

            if (_addGroupWizardDataSource.SecurityLevelType == SecurityLevelType.Customized)
            {
                // A `Customized` level leaves permissions for the user to set up, so a reminder is
                // shown next to the success message.
                AdditionalMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserGroupWizard_Msg_DoNotForgetToConfigurePermissions", "Do not forget to configure permissions");
            }

            VisualState = WizardVisualState.Succeeded;
            // `GroupAdded` turns the next Next press into a close and makes
            // `SaveToSourcGroupSecurityLevel` ignore further selections.
            _wizardState = AddGroupWizardState.GroupAdded;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");

            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }
    }
}
