/*
 * Runs a license deactivation wizard as a three-step state machine held in _wizardState, which
 * MoveToNextPage advances from SelectDeactivationMode to Deactivation to Finish. The constructor
 * shows a SelectionModePage. The first Next appends an online or offline review page, and the
 * second Next does the actual deactivation. The online path reads the license code from the
 * server's configuration, sends a Deactivate operation to the license server, and then asks the
 * server to drop its license. The offline path asks only the server, then shows the returned
 * deactivation code on a file page. Every branch reads the mode from _page, and on failure the
 * state stays at Deactivation, so the next Next call repeats the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class DeactivateWizardViewModel : WizardViewModel
    {
        /// <summary>
        /// This field is kept in step with the selection page through ModeSelectionChanged, but
        /// IsOnLastPage and MoveToNextPage take the mode from _page.GetSelectedValue() instead.
        /// </summary>
        private LicenseDeactivateMode _deactivateMode;
        /// <summary>
        /// This is the step the wizard is on, and it decides what the Next button does and what it
        /// shows.
        /// </summary>
        private DeactivateLicenseState _wizardState;
        private IConfigurationService _service;
        /// <summary>
        /// This key identifies the server that supplies the license code, receives
        /// DeactivateServerLicense, and is looked up for the license refresh.
        /// </summary>
        private ServerCompositeKey _serverKey;
        /// <summary>
        /// The license id is added to the license-server request only when it is not Guid.Empty.
        /// </summary>
        private Guid _licenseID;

        private ICommunicationService _comService;
        private ILicenseService _ls;

        /// <summary>
        /// This field holds the code the server returns in the offline path, which is passed to
        /// DeactivateFilePage so it can be shown to the user.
        /// </summary>
        private string _deactivateCode;
        /// <summary>
        /// This is the first page, kept so the chosen mode can be read at every later step.
        /// </summary>
        private SelectionModePage _page;

        private IDataService _dataService;

        /// <summary>
        /// The communication service arrives as the licenseService parameter and is stored in
        /// _comService. The Online default set here is replaced straight away by the page's
        /// preselected value in InitFirstPage.
        /// </summary>
        public DeactivateWizardViewModel(Guid licenseID, ServerCompositeKey key, IConfigurationService service, ICommunicationService licenseService, ILicenseService ls, IDataService dataService)
            : base()
        {
            _service = service;
            _licenseID = licenseID;
            _serverKey = key;
            _deactivateMode = LicenseDeactivateMode.Online;
            this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("System_License_DeactivateLicenseWizardCaption", "Deactivate License");
            this.VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.StartupState;
            _comService = licenseService;
            _ls = ls;
            _dataService = dataService;


            // This call runs last, once every service field is set, and it leaves the wizard on
            // the selection page in the SelectDeactivationMode state.
            InitFirstPage();
        }

        private void InitFirstPage()
        {
            var page = new SelectionModePage();
            this.Pages.Add(page);

            // The value comes from the option InitData preselects, Values[0]: that is Online when
            // online activation is enabled, otherwise Offline.
            this._deactivateMode = page.SelectedValue.Value;
            page.PageLocation = WizardPageLocation.Current;
            page.PageType = PageStepType.Normal;
            page.SelectionChanged += ModeSelectionChanged;
            this.CurrentPage = page;

            _page = page;
            _wizardState = DeactivateLicenseState.SelectDeactivationMode;
        }

        private void ModeSelectionChanged(LicenseDeactivateMode value)
        {
            _deactivateMode = value;
        }


        public override string ModuleName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Online counts as last only after a successful run, which sets both PostProcess and
        /// Finish. Offline also needs the current page to be the last one appended, such as the
        /// third page after DeactivateFilePage is added. Any other mode falls back to a plain index
        /// check.
        /// </summary>
        public override bool IsOnLastPage
        {
            get
            {
                switch (_page.GetSelectedValue())
                {
                    case LicenseDeactivateMode.Online:
                        return VisualState == WizardVisualState.PostProcess && _wizardState == DeactivateLicenseState.Finish;

                    case LicenseDeactivateMode.Offline:
                        return this.CurrentPageIndex == (this.Pages.Count - 1) && _wizardState == DeactivateLicenseState.Finish;

                    default:
                        return this.CurrentPageIndex == (this.Pages.Count - 1);
                }
            }
        }

        /// <summary>
        /// While the state is Deactivation the Next button reads "Deactivate"; the
        /// RaisePropertyChanged calls made after each state change make the view read this value
        /// again.
        /// </summary>
        public override string NextButtonCaption
        {
            get
            {
                if (_wizardState == DeactivateLicenseState.Deactivation)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("System_DeactivateButtonCaption", "Deactivate");
                }

                return base.NextButtonCaption;
            }
        }

        protected override void MoveToPrevoiusPage()
        {
            base.MoveToPrevoiusPage();
        }

        /// <summary>
        /// Returning false turns off backward navigation for the whole wizard, so pages are only
        /// ever appended and a chosen mode can't be revisited.
        /// </summary>
        protected override bool CanMoveToPrevoiusPage
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// As an async void override, this returns to its caller at the first await, and the
        /// properties it sets update the UI as each server call completes. A second Next while
        /// PROCESSING would enter the same state again.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            switch (_wizardState)
            {
                case DeactivateLicenseState.SelectDeactivationMode:
                    {
                        // The state moves to Deactivation before the review page is added. Because
                        // of that, the NextButtonCaption raise below already gives "Deactivate".
                        _wizardState = DeactivateLicenseState.Deactivation;
                        switch (_page.GetSelectedValue())
                        {
                            case LicenseDeactivateMode.Online:
                                DeactivateOnlineLicensePage online = new DeactivateOnlineLicensePage();
                                this.Pages.Add(online);
                                online.PageLocation = WizardPageLocation.Current;
                                online.PageType = PageStepType.Review;
                                this.VisualState = WizardVisualState.StartupState;
                                // The outgoing page must be marked here, because CurrentPage still
                                // refers to it until the next line reassigns it; the offline
                                // branch does the same.
                                this.CurrentPage.PageLocation = WizardPageLocation.Last;
                                this.CurrentPage = online;
                                RaisePropertyChanged("NextButtonCaption");
                                break;

                            case LicenseDeactivateMode.Offline:
                                DeactivateOfflinePage offline = new DeactivateOfflinePage();
                                this.Pages.Add(offline);
                                offline.PageLocation = WizardPageLocation.Current;
                                offline.PageType = PageStepType.Review;
                                this.VisualState = WizardVisualState.StartupState;
                                this.CurrentPage.PageLocation = WizardPageLocation.Last;
                                this.CurrentPage = offline;
                                RaisePropertyChanged("NextButtonCaption");
                                break;
                        }
                        break;
                    }


                case DeactivateLicenseState.Deactivation:
                    switch (_page.GetSelectedValue())
                    {
                        case LicenseDeactivateMode.Online:
                            {
                                try 
                                {
                                    _wizardState = DeactivateLicenseState.Deactivation;

                                    // PROCESSING stays set during both awaits until success or an
                                    // error replaces it.
                                    this.VisualState = WizardVisualState.PROCESSING;
                                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_GetDataFromServer", "Try to connect to server..");
                                    // Only STD_LICENSE_CODE is requested, because the license
                                    // server needs that value to identify the license.
                                    var serr = await _service.GetInstantConfigurations(_serverKey, new List<ConfigurationParameterBase>{StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LICENSE_CODE)});
                                    // On a failed status the method returns early, leaving
                                    // _wizardState at Deactivation so a later Next retries from
                                    // the start.
                                    if (serr.ResponseStatus != PQZStatus.OK)
                                    {
                                        this.VisualState = WizardVisualState.Error;
                                        this.NotificationMessage = serr.ResponseStatus.Description();
                                        return;
                                    }

                                    string code;
                                    // The call can succeed and still lack the code, and that case
                                    // is reported as its own error.
                                    if (!serr.Response.TryGetConfigurationValue(StandardConfigurationEnum.STD_LICENSE_CODE, out code))
                                    {
                                        this.VisualState = WizardVisualState.Error;
                                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_FailedGetDataFromServer", "Failed to get secret code");
                                        return;
                                    }

                                    var request = new FENROBEXRequest();
                                    ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
                                    parameters.AddParamWithValue(StandardConfigurationEnum.STD_LICENSE_CODE, code);
                                    if (_licenseID != Guid.Empty)
                                    {
                                        parameters.AddParamWithValue(StandardConfigurationEnum.STD_LICENSE_ID, _licenseID.ToString());
                                    }
                                    // A single Deactivate operation record carries the code and
                                    // the optional id, and it is sent as the request's only
                                    // record.
                                    OperationRequestRecord req = new OperationRequestRecord(null, OperationType.Deactivate, parameters);
                                    request.AddRecord(req);
    
                                    var result = await _comService.RequestToLicenseSerevrAsyncTask(request, null);
                                    if (result.ResponseStatus != PQZStatus.OK)
                                    {
                                        this.VisualState = WizardVisualState.Error;
                                        this.NotificationMessage = result.ResponseStatus.Description();
                                    }
                                    else
                                    {
                                        // Only the first record of the reply is checked. An
                                        // ErrorRecord or a non-OK OperationResponseRecord reports
                                        // its status, and any other record type sets nothing more,
                                        // so the view stays in PROCESSING.
                                        var rec = result.Response.GetRecord(0);
                                        if (rec is ErrorRecord)
                                        {
                                            var err = rec as ErrorRecord;
                                            this.VisualState = WizardVisualState.Error;
                                            this.NotificationMessage = err.Status.Description();
                                        }
                                        else
                                        {
                                            OperationResponseRecord resp = rec as OperationResponseRecord;
                                            if (resp != null)
                                            {
                                                if (resp.Status != PQZStatus.OK)
                                                {
                                                    this.VisualState = WizardVisualState.Error;
                                                    this.NotificationMessage = resp.Status.Description();
                                                }
                                                else
                                                {
                                                    // The server is told to drop its license only after
                                                    // the license server has confirmed the deactivation.
                                                    var res = await _service.SendOperation(_serverKey, OperationType.DeactivateServerLicense, new ConfigurationParameterAndValueContainer());
                                                    if (res.Item1 != PQZStatus.OK)
                                                    {
                                                        this.VisualState = WizardVisualState.Error;
                                                        this.NotificationMessage = res.Item1.Description();
                                                    }
                                                    else
                                                    {
                                                        // Cached license data for this server is refreshed
                                                        // before the state becomes Finish, so other views
                                                        // see the license removed.
                                                        await _dataService.InvokeLicenseRefresh(_dataService.GetServer(_serverKey));
                                                        this._wizardState = DeactivateLicenseState.Finish;
                                                        this.VisualState = WizardVisualState.PostProcess;

                                                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_LicenseDeactivatedSuccessfully", "The license was deactivated successfully");

                                                        // Both properties depend on _wizardState and
                                                        // VisualState, so the view has to re-read them here.
                                                        RaisePropertyChanged("NextButtonCaption");
                                                        RaisePropertyChanged("IsOnLastPage");
                                                        // This makes WPF re-evaluate CanExecute on commands,
                                                        // so the Next and Finish buttons reflect the new
                                                        // state.
                                                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // The exception is only logged, and VisualState and
                                    // NotificationMessage keep whatever values they had when it
                                    // was thrown, which is often PROCESSING.
                                    UILoggerUtils.LogException(ex);
                                }
                                break;
                            }

                        case LicenseDeactivateMode.Offline:
                            {
                                _wizardState = DeactivateLicenseState.Deactivation;

                                this.VisualState = WizardVisualState.PROCESSING;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_SendDeactivateRequestToServer", "Remove license from server..");
                                // The offline path skips the license server and asks only the
                                // server, which returns the deactivation code in its reply
                                // container.
                                Tuple<PQZStatus, ConfigurationParameterAndValueContainer> ret = await _service.SendOperation(_serverKey, OperationType.DeactivateServerLicense, new ConfigurationParameterAndValueContainer());
                                if (ret.Item1 != PQZStatus.OK)
                                {
                                    this.VisualState = WizardVisualState.Error;
                                    this.NotificationMessage = ret.Item1.Description();
                                }
                                else
                                {
                                    string code;
                                    // An OK status alone is not enough, because the code under
                                    // DeactivateOldLicense must also be present or the branch
                                    // reports an error.
                                    if (ret.Item2.TryGetConfigurationValue(StandardConfigurationEnum.DeactivateOldLicense, out code))
                                    {
                                        _deactivateCode = code;

                                        // The refresh runs before the page is shown, in the same
                                        // order as the online path.
                                        await _dataService.InvokeLicenseRefresh(_dataService.GetServer(_serverKey));
                                        
                                        DeactivateFilePage fp = new DeactivateFilePage(_deactivateCode);
                                        this.Pages.Add(fp);
                                        fp.PageLocation = WizardPageLocation.Current;
                                        fp.PageType = PageStepType.Review;
                                        this.VisualState = WizardVisualState.PostProcess;

                                        // With Finish set, the next Next call closes the wizard,
                                        // and IsOnLastPage holds because the file page is the last
                                        // one appended.
                                        this._wizardState = DeactivateLicenseState.Finish;
                                        this.CurrentPage.PageLocation = WizardPageLocation.Last;
                                        this.CurrentPage = fp;
                                        RaisePropertyChanged("NextButtonCaption");

                                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_LicenseRemovedFromServer", "The license was removed from server");

                                        CommandManager.InvalidateRequerySuggested();
                                    }
                                    else
                                    {
                                        this.VisualState = WizardVisualState.Error;
                                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_NoDeactivationCodeSent", "Failed to get the deactivation code");
                                    }
                                }
                                break;
                            }

                        default:
                            break;
                    }
                    break;
                    
                // Next in the Finish state closes the wizard, and nothing else happens in this
                // state.
                case DeactivateLicenseState.Finish:
                    this.CloseWizard();
                    break;

                default:
                    break;
            }
        }

        public override void CleanUp()
        {

        }
    }
}
