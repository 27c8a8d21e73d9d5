/*
 * Dialog view model that asks the data service for the database servers available under a server
 * key and database type, and lets the user pick one. The request starts in the constructor. Until
 * its callback arrives the dialog shows a progress state, and the choose command stays disabled.
 * The callback either fills the sorted list on the UI dispatcher or shows a translated error
 * status. Choosing closes the dialog and keeps SelectedValue; cancelling clears SelectedValue
 * first, so the caller can treat an empty value as no choice.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using FENROBEX.Data.Configurations;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Utils;
namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    using FENROBEX.Client.Infrastructers.Utils;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Translator;
    using System.Windows.Threading;
    
    public class ChooseDBURLDialogViewModel : NotificationObject, ICloseViewModel
    {
        #region Private Fields

        //Notification private fields.
        private Dispatcher _dispatcher;
        /// <summary>
        /// Progress, success or error state shown by the dialog. It also gates whether the choose
        /// command can run.
        /// </summary>
        private MessageWindowVisualState _vState;
        private string _nMessage;
        private readonly ILoggerFacade _logger;
        
        private readonly ServerCompositeKey _serverKey;

        private readonly IDataService _dataService;        
        private DataBaseType _dbType;
        private string _selectedServer;
        
        #endregion Private Fields

        #region Public Constructors

        public ChooseDBURLDialogViewModel(IDataService dataService, ILoggerFacade logger, ServerCompositeKey serverKey, DataBaseType dbType)
        {
            _serverKey = serverKey;

            _dataService = dataService;
            _logger = logger;

            AvailableDBServices = new ObservableCollection<string>();

            // Choosing only raises RequestClose, which leaves SelectedValue as the result.
            ChooseCommand = new DelegateCommand(Close, CanChooseValue);
            CancelCommand = new DelegateCommand(Cancel);
            _dbType = dbType;
            // Captured on the constructing thread so the data service callback can marshal list
            // and state updates back to it.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Runs last because it uses ChooseCommand and, through the callback, _dispatcher, both
            // set above.
            LoadServersAsync();
        }

        #endregion Public Constructors

        #region Public notification Properties

        public string NotificationMessage
        {
            get 
            { 
                return _nMessage; 
            }
            set 
            {
                _nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        public MessageWindowVisualState VisualState
        {
            get 
            { 
                return _vState; 
            }
            set 
            {
                _vState = value;
                RaisePropertyChanged("VisualState");
            }
        }
                  
        /// <summary>
        /// Raises no property change of its own. It only re-evaluates whether choosing is allowed.
        /// </summary>
        public string SelectedValue
        {
            get { return _selectedServer; }
            set
            {
                _selectedServer = value;
                ChooseCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the command to choose a value.
        /// </summary>
        public DelegateCommand ChooseCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command to cancel.
        /// </summary>
        public ICommand CancelCommand
        {
            get;
            private set;
        }

        public ObservableCollection<string> AvailableDBServices
        {
            get;
            private set;
        }
        #endregion Public notification Properties

        #region Command handlers

        /// <summary>
        /// All three conditions must hold. For example, after a successful load of two servers with
        /// "A" selected, this returns true; with nothing selected or while loading, it returns
        /// false.
        /// </summary>
        private bool CanChooseValue()
        {
            return VisualState != MessageWindowVisualState.ProgressIndetermitate && AvailableDBServices.Count > 0 && !string.IsNullOrEmpty(SelectedValue);
        }

        /// <summary>
        /// Resets the list and enters the progress state before sending the request, so the choose
        /// command is disabled until the callback settles the state.
        /// </summary>
        private void LoadServersAsync()
        {
            AvailableDBServices.Clear();
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            VisualState = MessageWindowVisualState.ProgressIndetermitate;
            ChooseCommand.RaiseCanExecuteChanged();
            _dataService.GetDBServersAsync(_serverKey, _dbType, LoadDBServicesCallbackThreadSafe);
        }

        /// <summary>
        /// Called by the data service with the request status and a container of configuration
        /// values.
        /// </summary>
        private void LoadDBServicesCallbackThreadSafe(PQZStatus pqzSt, ConfigurationParameterAndValueContainer servicesContainer)
        {
            try
            {
                if (pqzSt == PQZStatus.OK)
                {
                    List<string> dbServices = new List<string>();

                    // Reads the databases entry as a string list. A null result leaves dbServices
                    // empty, so the dialog reaches the success state with no entries and choosing
                    // stays disabled.
                    ListValuesContainer<string> services = servicesContainer.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.Databases);

                    if (services != null)
                    {
                        dbServices.AddRange(services);
                        // Uses the default string comparer, so names appear in culture-sensitive
                        // alphabetical order.
                        dbServices.Sort();
                    }

                    // Invoke blocks until LoadDBServices has run on the dispatcher thread, so the
                    // list is filled before the next line re-checks the command.
                    _dispatcher.Invoke(new Action<IEnumerable<string>>(LoadDBServices), new Object[] { dbServices });
                        
                    ChooseCommand.RaiseCanExecuteChanged();
                }
                else
                {
                    // On failure, the error state and the translated status message are set on the
                    // dispatcher thread. Exceptions there are logged, not rethrown.
                    _dispatcher.Invoke(new Action<PQZStatus>(p => 
                        {
                            try
                            {
                                VisualState = MessageWindowVisualState.Error;
                                NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(p);
                                ChooseCommand.RaiseCanExecuteChanged();
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }
                        }), pqzSt);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Should always be runed in main UI thread.
        /// </summary>
        private void LoadDBServices(IEnumerable<string> values)
        {
            try
            {
                // Clearing the message and switching to the success state ends the progress state,
                // which lets CanChooseValue pass once items and a selection exist.
                NotificationMessage = string.Empty;
                VisualState = FENROBEX.Client.Infrastructers.Enums.MessageWindowVisualState.Success;

                if (values != null)
                {
                    foreach (var urlEntry in values)
                    {
                        AvailableDBServices.Add(urlEntry);
                    }
                }

                ChooseCommand.RaiseCanExecuteChanged();

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Clearing the selection before closing is what tells the caller that nothing was chosen.
        /// </summary>
        public void Cancel()
        {
            SelectedValue = string.Empty;
            Close();
        }

        #endregion Command handlers

        #region ICloseViewModel Members

        private void Close()
        {
            // With no subscriber, closing does nothing.
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        public event EventHandler RequestClose;

        /// <summary>
        /// The dialog never vetoes closing.
        /// </summary>
        public bool CanClose
        {
            get { return true; }
        }
        #endregion
    }
}
