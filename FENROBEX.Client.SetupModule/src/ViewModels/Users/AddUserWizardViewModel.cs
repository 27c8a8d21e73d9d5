/*
 * Drives a multi-page wizard that adds a user to a server. It builds the page list step by step
 * from the chosen authentication provider and security level. A state field tracks the current
 * step: MoveToNextPage and MoveToPrevoiusPage switch on it, append or remove pages, and set each
 * page's location and step type. All pages share one AddUserWizardDataSource, which collects the
 * choices. For PQSCADA the pages are created at once; for the two Active Directory providers the
 * user list is fetched from the server first and the pages are built in the callback. Submitting
 * sends the collected configurations through the users-and-groups service and handles the reply on
 * the dispatcher captured at construction. It then refreshes users on a BackgroundWorker and
 * publishes a ServerDataUpdatedEvent before showing success.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.SetupModule.ViewModels.Users.Enums;
using FENROBEX.Client.SetupModule.ViewModels.Users.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    /// <summary>
    /// Page order is fixed: index 0 picks the provider, 1 the security level, 2 the user details
    /// (name and password, or an Active Directory user), and an optional 3 the groups.
    /// MoveToPrevoiusPage relies on this order to recover the state from the index.
    /// </summary>
    public class AddUserWizardViewModel : WizardViewModel
    {
        #region Private Fields

        /// <summary>
        /// Index of the provider page, passed to ClearOldWizardPages when a new provider choice
        /// makes the later pages be rebuilt.
        /// </summary>
        private const int SELECT_AUTHENTICATION_PROVIDER_PAGE_INDEX = 0;
        private const int SELECT_USER_PAGE_INDEX = 1;

        private readonly IUsersAndGroupsService _usersAndGroupsService;
        private readonly ServerCompositeKey _serverKey;           
        /// <summary>
        /// Current step of the wizard. It selects the branch in MoveToNextPage and IsOnLastPage and
        /// is rewritten whenever pages are built or the user steps back.
        /// </summary>
        private AddUserWizardState _wizardState;
        /// <summary>
        /// Shared by every page view model, so values entered on one page are read by the submit
        /// request and by the completion handler.
        /// </summary>
        private AddUserWizardDataSource _addUserWizardDataSource;
        /// <summary>
        /// Dispatcher of the thread that constructed the view model; server callbacks are pushed
        /// onto it before they touch pages or bound properties.
        /// </summary>
        private readonly Dispatcher _dispatcher;        
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set when the PQSCADA path has appended the groups page, so changing the security level
        /// adds it once or removes it again. It is cleared whenever the provider pages are rebuilt.
        /// </summary>
        private bool _isGroupPageAdded;

        /// <summary>
        /// One worker serves each successful add. Its handlers are attached in AddUserCallback and
        /// detached when the run completes, so they do not pile up.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();
        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Must be constructed on the UI thread, because Dispatcher.CurrentDispatcher read below
        /// decides where every server callback runs.
        /// </summary>
        public AddUserWizardViewModel(ServerCompositeKey serverKey, IUsersAndGroupsService usersAndGroupsService, IEventAggregator eventAggregator)
        {
            _serverKey = serverKey;
            _usersAndGroupsService = usersAndGroupsService;

            // The caption is looked up by translation key, with "Add user" as the fallback text.
            WizardName = TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_AddUserWizardCaption", "Add user");

            _addUserWizardDataSource = new AddUserWizardDataSource(_serverKey, _usersAndGroupsService);

            _dispatcher = Dispatcher.CurrentDispatcher;
            _eventAggregator = eventAggregator;

            _isGroupPageAdded = false;

            // The wizard starts with only the provider page; all later pages are created as the
            // user advances.
            InitFirstPage();
        }

        #endregion

        #region Public Properties

        public override bool IsOnLastPage
        {
            get
            {
                // SelectAuthenticationProvider is never the last step, since the later pages do
                // not exist yet while it is shown.
                switch (_wizardState)
                {
                    case AddUserWizardState.SelectAuthenticationProvider:
                        return false;

                    case AddUserWizardState.DefineUser:
                        // An FenrobexUser gets no groups page, so the user details page is the
                        // final one and Next submits the request.
                        return _addUserWizardDataSource.SecurityLevelType == SecurityLevelType.FenrobexUser;

                    default:
                        // Otherwise last means the current index is the final one, e.g. index 3 of
                        // four pages when the groups page is shown.
                        return CurrentPageIndex == Pages.Count - 1;

                }
            }
        }

        #endregion

        #region Public Override Methods

        public override void CleanUp()
        {

        }

        public override string ModuleName
        {
            get { return "SetupModule"; }
        }

        #endregion

        #region Protected Override Methods

        /// <summary>
        /// Move to next page
        /// </summary>
        protected override void MoveToNextPage()
        {
            // Set wizard visual state
            VisualState = WizardVisualState.PageWorkflow;

            // Any exception thrown while advancing is swallowed here, leaving the wizard on
            // whichever page and state were reached before the throw.
            try
            {
                switch (_wizardState)
                {
                    case AddUserWizardState.SelectAuthenticationProvider:
                        // For PQSCADA this builds the next pages at once; for Active Directory it
                        // only starts a server request, and the pages appear in its callback.
                        CreateWizardPagesAccordingAuthenticationProviderSelection();
                        break;

                    case AddUserWizardState.SelectSecurityLevelType:
                        _wizardState = AddUserWizardState.DefineUser;
                        // The security level page is always followed by the user details page. The
                        // priority default has to be set after this move because it reads
                        // CurrentPage as that user details page.
                        NextPage();
                        SetDefaultPriorityAccordingUserType();
                        break;

                    case AddUserWizardState.DefineUser:

                        // Check if next should be group page
                        if (_addUserWizardDataSource.SecurityLevelType != SecurityLevelType.FenrobexUser)
                        {
                            // Any level other than FenrobexUser has a groups page next, which
                            // CreateWizardPagesAfterDefiningUser moves to.
                            CreateWizardPagesAfterDefiningUser();
                        }
                        else
                        {
                            // For a PQSCADA FenrobexUser the groups page was removed, so the user
                            // details page is last and NextPage submits the request.
                            NextPage();
                        }
                        break;

                    case AddUserWizardState.UserConfiguration:
                        // From the groups page NextPage finds no later page and submits through
                        // AddUserAsync.
                        NextPage();
                        break;

                    case AddUserWizardState.UserAdded:
                        // After a successful add the Next button closes the wizard.
                        OnWizardClose();
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set default priority according to user type
        /// </summary>
        private void SetDefaultPriorityAccordingUserType()
        {
            // If selected PQSCADA authentication type
            if (_addUserWizardDataSource.AuthenticationProvider == AuthenticationProviderType.PQSCADA)
            {
                // Administrator and SuperAdministrator get the last entry of Priorities; every
                // other level gets the first.
                UserNameAndPasswordPageViewModel userNameAndPasswordPageViewModel = CurrentPage as UserNameAndPasswordPageViewModel;

                if (userNameAndPasswordPageViewModel != null)
                {
                    if (_addUserWizardDataSource.SecurityLevelType == SecurityLevelType.SuperAdministrator || _addUserWizardDataSource.SecurityLevelType == SecurityLevelType.Administrator)
                    {
                        userNameAndPasswordPageViewModel.Priority = userNameAndPasswordPageViewModel.Priorities.Last();
                    }
                    else
                    {
                        userNameAndPasswordPageViewModel.Priority = userNameAndPasswordPageViewModel.Priorities.First();
                    }                      

                    // Change page default page type
                    if (_addUserWizardDataSource.SecurityLevelType != SecurityLevelType.FenrobexUser)
                    {
                        // Check if group page is added
                        if (!_isGroupPageAdded)
                        {
                            // Example: choosing Administrator appends the groups page at index 3
                            // and makes this page Middle. Going back and choosing FenrobexUser
                            // then removes index 3 and makes this page End, so it becomes the last
                            // step.
                            CreateGroupsPage();
                            _isGroupPageAdded = true;
                        }

                        Pages[CurrentPageIndex].PageType = PageStepType.Middle;
                    }
                    else
                    {
                        if (_isGroupPageAdded)
                        {
                            Pages.RemoveAt(CurrentPageIndex + 1);
                            _isGroupPageAdded = false;
                        }

                        Pages[CurrentPageIndex].PageType = PageStepType.End;
                    }
                }

                // PQSCADA never falls through to the Active Directory handling below.
                return;
            }

            // Providers other than PQSCADA and the two Active Directory variants leave priorities
            // untouched.
            if (_addUserWizardDataSource.AuthenticationProvider != AuthenticationProviderType.ActiveDirectory &&
                _addUserWizardDataSource.AuthenticationProvider != AuthenticationProviderType.ActiveDirectoryLDP)
            {
                return;
            }

            // Active Directory pages get the same priority rule, but their groups page was already
            // added in the user-list callback, so the page list is not changed here.
            SelectActiveDirectoryUserPageViewModel selectActiveDirectoryUserPageViewModel = CurrentPage as SelectActiveDirectoryUserPageViewModel;

            if (selectActiveDirectoryUserPageViewModel != null)
            {
                if (_addUserWizardDataSource.SecurityLevelType == SecurityLevelType.SuperAdministrator ||
                    _addUserWizardDataSource.SecurityLevelType == SecurityLevelType.Administrator)
                {                    
                    selectActiveDirectoryUserPageViewModel.Priority = selectActiveDirectoryUserPageViewModel.Priorities.Last();
                }
                else
                {                    
                    selectActiveDirectoryUserPageViewModel.Priority = selectActiveDirectoryUserPageViewModel.Priorities.First();
                }
            }
        }

        /// <summary>
        /// Move to next page
        /// </summary>
        private void NextPage()
        {
            // CanMoveToNextPage comes from the base wizard; when it is false nothing happens.
            if (CanMoveToNextPage)
            {
                // Advancing marks the old page BeforeCurrent and the following one Current,
                // whether or not the old page is the first. On the last page there is nothing to
                // move to, so the request is submitted instead.
                if (CurrentPageIndex < Pages.Count - 1)
                {
                    if (CurrentPageIndex == 0)
                    {
                        CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                        CurrentPage = Pages[CurrentPageIndex + 1];
                        CurrentPage.PageLocation = WizardPageLocation.Current;
                    }
                    else
                    {
                        CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                        CurrentPage = Pages[CurrentPageIndex + 1];
                        CurrentPage.PageLocation = WizardPageLocation.Current;
                    }
                }
                else
                {
                    // Add user async
                    AddUserAsync();
                }
            }
        }

        /// <summary>
        /// Move to previous page
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            // Move to previous
            if (CanMoveToPrevoiusPage)
            {
                // Send visual state
                VisualState = WizardVisualState.PageWorkflow;

                // Move to previous page
                int previousIndex = CurrentPageIndex - 1;

                // The state is recovered from the target index using the fixed page order. Going
                // back from the groups page at index 3 gives index 2 and DefineUser, and from
                // index 2 gives SelectSecurityLevelType. Any index above 2 maps to
                // UserConfiguration.
                if (previousIndex >= 0)
                {
                    // Set previous name                    
                    if (previousIndex == 0)
                    {
                        _wizardState = AddUserWizardState.SelectAuthenticationProvider;
                    }
                    else if (previousIndex == 1)
                    {
                        _wizardState = AddUserWizardState.SelectSecurityLevelType;
                    }
                    else if (previousIndex == 2)
                    {
                        _wizardState = AddUserWizardState.DefineUser;
                    }
                    else
                    {
                        _wizardState = AddUserWizardState.UserConfiguration;
                    }

                    // The page being left is marked AfterCurrent so it stays ahead of the new
                    // current page.
                    CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
                    CurrentPage = Pages[CurrentPageIndex - 1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;
                }
            }
        }

        /// <summary>
        /// On wizard close
        /// </summary>
        protected override void OnWizardClose()
        {
            // Delegates to the base CloseWizard with no extra steps of its own.
            base.CloseWizard();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize first page
        /// </summary>
        private void InitFirstPage()
        {
            // The provider page reads and writes the shared data source, like every later page.
            SelectAuthenticationProviderPageViewModel selectAuthenticationProviderPageViewModel = new SelectAuthenticationProviderPageViewModel(_addUserWizardDataSource);
            Pages.Add(selectAuthenticationProviderPageViewModel);

            selectAuthenticationProviderPageViewModel.PageLocation = WizardPageLocation.Current;
            // Start marks it as the first step.
            selectAuthenticationProviderPageViewModel.PageType = PageStepType.Start;

            CurrentPage = selectAuthenticationProviderPageViewModel;

            _wizardState = AddUserWizardState.SelectAuthenticationProvider;
        }

        /// <summary>
        /// Create wizard pages accourding authentication provider selection
        /// </summary>
        private void CreateWizardPagesAccordingAuthenticationProviderSelection()
        {
            SelectPageViewModel<AuthenticationProviderType> selectPageViewModel = CurrentPage as SelectPageViewModel<AuthenticationProviderType>;
            if (selectPageViewModel != null)
            {
                // Pages are rebuilt when the chosen provider differs from the stored one, or when
                // only this page exists. That second case covers the first Next, even if the
                // selection equals the stored default. Going back and keeping the same provider
                // instead jumps to the existing index 1 page, keeping what was entered on later
                // pages.
                if (selectPageViewModel.GetValue().Value != _addUserWizardDataSource.AuthenticationProvider || Pages.Count <= 1)
                {
                    _addUserWizardDataSource.AuthenticationProvider = selectPageViewModel.GetValue().Value;

                    ClearOldWizardPages(SELECT_AUTHENTICATION_PROVIDER_PAGE_INDEX);
                    // Rebuilding drops the earlier page set, so the groups flag is reset with it.
                    _isGroupPageAdded = false;

                    switch (_addUserWizardDataSource.AuthenticationProvider)
                    {
                        case AuthenticationProviderType.PQSCADA:
                            CreateWizardPagesAccordingAuthenticationProviderPQSCADA();
                            break;

                        case AuthenticationProviderType.ActiveDirectory:
                        case AuthenticationProviderType.ActiveDirectoryLDP:
                            // The Active Directory pages are built only once the user list
                            // arrives.
                            GetUsersAccordingActiveDirecoryProviderType();
                            break;
                    }
                }
                else
                {
                    CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                    CurrentPage = Pages[1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;
                    // Jumping straight to index 1 must also reset the state, since the state
                    // rather than the index drives MoveToNextPage.
                    _wizardState = AddUserWizardState.SelectSecurityLevelType;
                }
            }
        }

        /// <summary>
        /// Create wizard pages according authentocation provider PQSCADA
        /// </summary>
        private void CreateWizardPagesAccordingAuthenticationProviderPQSCADA()
        {
            // This appends the security level page and makes it current; the user details page is
            // then appended after it, still marked AfterCurrent.
            CreateSelectSecurityLevelTypePage();

            // Get user and user data
            UserNameAndPasswordPageViewModel userNameAndPasswordPageViewModel = new UserNameAndPasswordPageViewModel(_addUserWizardDataSource);

            userNameAndPasswordPageViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            // Middle until SetDefaultPriorityAccordingUserType decides whether a groups page
            // follows.
            userNameAndPasswordPageViewModel.PageType = PageStepType.Middle;
            Pages.Add(userNameAndPasswordPageViewModel);
        }

        /// <summary>
        /// Save user security level 
        /// </summary>
        /// <param name="securityLevelType"></param>
        private void SaveToSourceUserSecurityLevel(SecurityLevelType securityLevelType)
        {
            // Check if user has sucsessfuly added to the server
            if (_wizardState == AddUserWizardState.UserAdded)
            {
                // Once the user exists, later selection changes are ignored, so the stored level
                // stays as it was sent.
                return;
            }

            _addUserWizardDataSource.SecurityLevelType = securityLevelType;
        }

        /// <summary>
        /// Create select security level page
        /// </summary>
        private void CreateSelectSecurityLevelTypePage()
        {
            // Create select security level view model
            SelectSecurityLevelTypePageViewModel selectSecurityLevelTypePageViewModel = new SelectSecurityLevelTypePageViewModel(_addUserWizardDataSource);

            // Subscribe to selection changed event
            selectSecurityLevelTypePageViewModel.SelectionChanged += SaveToSourceUserSecurityLevel;

            // Set default capions
            selectSecurityLevelTypePageViewModel.PageLocation = WizardPageLocation.Current;
            selectSecurityLevelTypePageViewModel.PageType = PageStepType.Middle;

            // Add new page
            Pages.Add(selectSecurityLevelTypePageViewModel);
            // The page is appended and becomes current immediately, and the state moves to
            // SelectSecurityLevelType. Its SelectionChanged event, subscribed above, writes each
            // choice into the data source through SaveToSourceUserSecurityLevel.
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = selectSecurityLevelTypePageViewModel;

            // Set wizard state
            _wizardState = AddUserWizardState.SelectSecurityLevelType;
        }

        /// <summary>
        /// Add user async
        /// </summary>
        private void AddUserAsync()
        {
            // The busy indicator stays until AddUserCallback shows an error or the worker
            // completion shows success.
            VisualState = WizardVisualState.BusyIndicator;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            // GetConfigurations packs everything the pages collected into the request. The reply
            // is routed through the _ThreadSave wrapper so it is handled on the dispatcher thread.
            _usersAndGroupsService.AddUserAsync(
                _serverKey,
                _addUserWizardDataSource.GetConfigurations(),
                AddUserCallback_ThreadSave);
        }

        /// <summary>
        /// Thread save add user callback
        /// </summary>
        private void AddUserCallback_ThreadSave(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
        {
            // Dispatcher.Invoke runs AddUserCallback synchronously on the UI thread, blocking the
            // calling thread until it returns. Because the BackgroundWorker is started there, its
            // completion event also runs on the UI thread.
            _dispatcher.Invoke(new Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>(AddUserCallback), result);
        }

        /// <summary>
        /// Add user callback
        /// </summary>
        /// <param name="result"></param>
        private void AddUserCallback(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
        {
            try
            {
                // OperationFailed and CantSaveduplicateKey get translated messages, OK continues
                // with the refresh, and any other status shows the description of the status
                // value.
                switch (result.ResponseStatus)
                {
                    case PQZStatus.OperationFailed:
                        VisualState = WizardVisualState.Error;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_OperationFailed", "Operation failed.");
                        break;

                    case PQZStatus.CantSaveduplicateKey:
                        VisualState = WizardVisualState.Error;
                        // Duplicate names use their own translation key; only its fallback text is
                        // the generic failure message.
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_User_With_Same_Name_Alredy_exists", "Operation failed.");
                        break;

                    case PQZStatus.OK:
                    {
                        if (result.Response != null)
                        {
                            // The server returns the new user's id as a RequestID string. A value
                            // Guid.Parse cannot read throws and is logged by the catch below, so
                            // the refresh and success message are never reached. A null response
                            // or missing value leaves UserID unset, which later skips the event.
                            string temp = result.Response.GetConfigurationValue<string>(StandardConfigurationEnum.RequestID);
                            if (temp != null)
                            {
                                Guid item = Guid.Parse(temp);
                                _addUserWizardDataSource.UserID = item;
                            }
                        }

                        // Handlers are attached per run and removed in the completion handler, so
                        // each run has exactly one pair attached.
                        _worker.DoWork += worker_DoWorkUpdateUsers;
                        _worker.RunWorkerCompleted += worker_RunWorkerCompletedUpdateUsers;
                        _worker.RunWorkerAsync();
                    }
                        break;
                    default:
                        {
                            VisualState = WizardVisualState.Error;
                            NotificationMessage = EnumHelper.Description(result.ResponseStatus);
                        }
                        break;
                }
            }
            catch(Exception exp)
            {
                // Failures are only logged; VisualState is not changed here.
                UILoggerUtils.LogException(exp, false);
            }
        }

        /// <summary>
        /// Get users accourding to selected active directory provider type
        /// </summary>
        private void GetUsersAccordingActiveDirecoryProviderType()
        {
            // Send visual state
            VisualState = WizardVisualState.BusyIndicator;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            // The user list is fetched for the chosen provider, and the pages for it are built
            // only in the callback.
            _usersAndGroupsService.GetUsersAccordingActiveDirecoryProviderTypeAsync(_serverKey, _addUserWizardDataSource.AuthenticationProvider, GetUsersAccordingActiveDirecoryProviderTypeCallback_ThreadSave);
        }

        /// <summary>
        /// Thread save add user according active direcory provider type
        /// </summary>
        /// <param name="result"></param>
        private void GetUsersAccordingActiveDirecoryProviderTypeCallback_ThreadSave(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
        {
            // As with the add request, the callback runs synchronously on the UI thread because it
            // builds pages and sets bound properties.
            _dispatcher.Invoke(new Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>(GetUsersAccordingActiveDirecoryProviderTypeCallback), result);
        }

        /// <summary>
        /// Get users accourding to selected active directory provider type
        /// </summary>
        private void GetUsersAccordingActiveDirecoryProviderTypeCallback(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> operationResult)
        {
            try
            {
                // On failure the stored provider is reset to None. The next Next then sees a
                // selection that differs from it and tries the fetch again, instead of jumping to
                // a page that was never built.
                if (operationResult.ResponseStatus != PQZStatus.OK)
                {
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description(operationResult.ResponseStatus);

                    _addUserWizardDataSource.AuthenticationProvider = AuthenticationProviderType.None;

                    // Perform rfresh operations
                    RaisePropertyChanged("NextButtonCaption");
                    MoveNextCommand.Refresh();

                    return;
                }

                ConfigurationParameterBase providerNameConfigurationParameter = null;
                ConfigurationParameterBase providerUsersConfigurationParameter = null;

                // The pair of configuration parameters to read depends on which Active Directory
                // variant was chosen.
                switch (_addUserWizardDataSource.AuthenticationProvider)
                {
                    case AuthenticationProviderType.ActiveDirectory:
                        providerNameConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DefaultActiveDirectoryAuthenticationProviderName);
                        providerUsersConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DefaultActiveDirectoryAuthenticationProviderUsers);
                        break;
                    case AuthenticationProviderType.ActiveDirectoryLDP:
                        providerNameConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ActiveDirectoryLDPAuthenticationProviderName);
                        providerUsersConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ActiveDirectoryLDPAuthenticationProviderUser);
                        break;
                }

                // The provider name is stored even when the user list is missing; with a null list
                // the data source keeps its previous users.
                _addUserWizardDataSource.ActiveDirectoryAuthenticationProviderName = operationResult.Response.GetConfigurationValue<string>(providerNameConfigurationParameter);
                ListValuesContainer<string> source = operationResult.Response.GetConfigurationValue<ListValuesContainer<string>>(providerUsersConfigurationParameter);
                if (source != null)
                {
                    List<string> tempUsers = new List<string>();
                    // Users are copied into a List<string> and sorted with the default string
                    // comparer, so the page lists them alphabetically.
                    foreach (string user in source)
                    {
                        tempUsers.Add(user);
                    }

                    // Sort users
                    tempUsers.Sort();

                    _addUserWizardDataSource.ActiveDirectoryAuthenticationProviderUsers = tempUsers;
                }

                // Create wizard pages
                CreateSelectSecurityLevelTypePage();

                // Get user and user data
                SelectActiveDirectoryUserPageViewModel selectActiveDirectoryUserPageViewModel = new SelectActiveDirectoryUserPageViewModel(_addUserWizardDataSource);

                // Page order becomes security level (now current), then the Active Directory user
                // page as Middle, then groups as End. Unlike PQSCADA, the groups page is added for
                // every level here.
                selectActiveDirectoryUserPageViewModel.PageLocation = WizardPageLocation.AfterCurrent;
                selectActiveDirectoryUserPageViewModel.PageType = PageStepType.Middle;
                Pages.Add(selectActiveDirectoryUserPageViewModel);

                // Create group selection page
                CreateGroupsPage();

                // Set wizard page index
                _wizardState = AddUserWizardState.SelectSecurityLevelType;

                // Send visual state
                VisualState = WizardVisualState.PageWorkflow;

                // Raise property changed event
                RaisePropertyChanged("NextButtonCaption");

                // Refresh caption
                MoveNextCommand.Refresh();
            }
            catch(Exception exp)
            {
                UILoggerUtils.LogException(exp, false);
            }
        }

        /// <summary>
        /// Create wizard pages after defining user
        /// </summary>
        private void CreateWizardPagesAfterDefiningUser()
        {
            // All three providers share the same follow-up; any other provider value does nothing,
            // leaving the wizard on the user details page.
            switch (_addUserWizardDataSource.AuthenticationProvider)
            {
                case AuthenticationProviderType.PQSCADA:
                case AuthenticationProviderType.ActiveDirectory:
                case AuthenticationProviderType.ActiveDirectoryLDP:

                    CreateWizardPagesAfterDefiningUserPqscadaAuthenticationProvider();
                    break;
            }
        }

        /// <summary>
        /// Create wizard pages after defining user for PQSCADA authentication provider
        /// </summary>
        private void CreateWizardPagesAfterDefiningUserPqscadaAuthenticationProvider()
        {
            // Check if current wizard state is DefineUser
            if (_wizardState == AddUserWizardState.DefineUser)
            {
                // From DefineUser this steps to the next page, which is the groups page added
                // earlier for any level but FenrobexUser.
                CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                CurrentPage = Pages[CurrentPageIndex + 1];
                CurrentPage.PageLocation = WizardPageLocation.Current;
            }

            VisualState = WizardVisualState.PageWorkflow;

            // UserConfiguration makes the following Next call NextPage, which submits from this
            // last page.
            _wizardState = AddUserWizardState.UserConfiguration;

            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        /// <summary>
        /// Create group page
        /// </summary>
        private void CreateGroupsPage()
        {
            GroupsPageViewModel userGroupsSelectionPageViewModel = new GroupsPageViewModel(_addUserWizardDataSource);

            userGroupsSelectionPageViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            // The groups page is always appended as the End step, directly after whatever page was
            // last.
            userGroupsSelectionPageViewModel.PageType = PageStepType.End;

            Pages.Add(userGroupsSelectionPageViewModel);
        }

        /// <summary>
        /// Do background work - updates users
        /// </summary>
        private void worker_DoWorkUpdateUsers(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, keeping the users-and-groups refresh off the UI
            // thread.
            _usersAndGroupsService.InvokeUsersAndGroupsRefresh(_serverKey);
        }

        /// <summary>
        /// Work completed
        /// </summary>
        private void worker_RunWorkerCompletedUpdateUsers(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unsubscribe from events
            _worker.DoWork -= worker_DoWorkUpdateUsers;
            // Detaching both handlers here leaves the shared worker with none, ready for a later
            // run.
            _worker.RunWorkerCompleted -= worker_RunWorkerCompletedUpdateUsers;

            // Perform user data changed event
            if (_addUserWizardDataSource.UserID != null)
            {
                // Only Administrator sets the flag; SuperAdministrator and every other level
                // publish false.
                bool isAdministrator = _addUserWizardDataSource.SecurityLevelType == SecurityLevelType.Administrator;
                SelectUserEventArgs selectUserEventArgs = new SelectUserEventArgs(_serverKey, _addUserWizardDataSource.UserID.Value, isAdministrator);
                // Published only when the server returned a readable id, i.e. RequestID was parsed
                // into UserID.
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(selectUserEventArgs);
            }

            // Only the FenrobexAdmin level gets the reminder to configure permissions.
            if (_addUserWizardDataSource.SecurityLevelType == SecurityLevelType.FenrobexAdmin)
            {
                AdditionalMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserGroupWizard_Msg_DoNotForgetToConfigurePermissions", "Do not forget to configure permissions");
            }

            // Show messages
            VisualState = WizardVisualState.Success;
            // UserAdded makes the next Next close the wizard and stops
            // SaveToSourceUserSecurityLevel from changing the stored level.
            _wizardState = AddUserWizardState.UserAdded;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");

            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        #endregion        
    }
}
