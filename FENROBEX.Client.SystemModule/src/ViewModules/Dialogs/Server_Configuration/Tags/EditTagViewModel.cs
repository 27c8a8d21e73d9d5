/*
 * Drives a dialog that edits an existing custom tag configuration. The constructor copies the
 * tag's name, description, flags and values into a CreateNewTagConfigurationViewModel exposed as
 * Workspace, and hands it the other taggable parameters. Each change reported by the workspace
 * re-queries OKCommand, whose can-execute check also updates VisualState and NotificationMessage.
 * Running OK checks the workspace again, sends the edited values to IConfigurationService, stores
 * the returned status in Result and raises RequestClose only when that status is OK.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using System.Windows.Input;
using FENROBEX.Translator;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.Server_Configuration.Tags
{
    /// <summary>
    /// ViewModel for edit tag 
    /// </summary>
    /// <seealso cref="FENROBEX.Client.Infrastructers.ViewModels.VisualStateViewModel" />
    /// <seealso cref="FENROBEX.CommonUI.ViewModels.ICloseViewModel" />
    public class EditTagViewModel : VisualStateViewModel, ICloseViewModel
    {
        private IConfigurationService _configurationService;
        private ServerCompositeKey _rootServerKey;
        /// <summary>
        /// Root and server keys are kept only to be passed unchanged to
        /// CreateUpdateCustomConfiguration.
        /// </summary>
        private ServerCompositeKey _serverKey;
        /// <summary>
        /// Read only in the constructor, where its Details seed the editor.
        /// </summary>
        private ConfigurationParameterBase _tagToEditConfiguration;
        private CreateNewTagConfigurationViewModel _tagEditVM;

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public PQZStatus Result { get; private set; } = PQZStatus.InternalError;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditTagViewModel"/> class.
        /// </summary>
        /// <param name="rootServerKey">The root server key.</param>
        /// <param name="serverKey">The server key.</param>
        /// <param name="tagToedit">The tag to edit.</param>
        /// <param name="taggebleParams">The taggeble parameters.</param>
        /// <param name="configurationService">The configuration service.</param>
        public EditTagViewModel(ServerCompositeKey rootServerKey,ServerCompositeKey serverKey,TagConfigurationViewModel tagToedit, IEnumerable<ConfigurationParameterBase> taggebleParams,IConfigurationService configurationService)
        {
            _configurationService = configurationService;
            _rootServerKey = rootServerKey;
            _serverKey = serverKey;

            // Starts in the normal state with no message; IsValid and UpdateTag later switch it
            // between True, Busy and Exception.
            VisualState = WizardVisualState.True;
            NotificationMessage = string.Empty;
         
            _tagToEditConfiguration = tagToedit.Parameter;

            ConfigurationParameterDetails details = _tagToEditConfiguration.Details;

            // IsNameEditable is false, so ConfigurationName, which is sent as the name in the
            // update call, stays the name the tag was loaded with.
            this._tagEditVM = new CreateNewTagConfigurationViewModel() { ConfigurationName = tagToedit.DisplayName, Description = details.Description, IsEditable = details.IsAdminCanEdit, IsExtendable = details.IsValuesExtendable, IsNameEditable = false };
            // Every later edit in the workspace goes through Validate to
            // OKCommand.RaiseCanExecuteChanged.
            this._tagEditVM.ConfigutationChanged += this.ONConfigutationChanged;

            // Values are held in the editor as their string form.
            foreach (var value in details.Values)
            {
                this._tagEditVM.ConfigurationValues.Add(value.ToString());
            }

            // Every taggable parameter whose code differs from this tag's name is registered, so
            // the tag being edited is not added as an existing tag next to itself.
            foreach (var parameter in taggebleParams)
            {
                if (parameter.ParameterCode != _tagEditVM.ConfigurationName)
                    this._tagEditVM.AddExistingTag(parameter);
            }

            this.Workspace = this._tagEditVM;
            CancelCommand = new DelegateCommand(Cancel);
            // OK's can-execute check is IsValid, which writes VisualState and, on failure, the
            // workspace's error message each time it is queried.
            OKCommand = new DelegateCommand(UpdateTag, () => IsValid());
           
        }



   
        #region Input_Output_Commands
        public event EventHandler RequestClose;
        public ICommand CancelCommand { get; set; }
        public DelegateCommand OKCommand { get; set; }
        public CreateNewTagConfigurationViewModel Workspace { get; private set; }
        #endregion Input_Output_Commands

        #region ICloseViewModel

        /// <summary>
        /// Always true, so closing is never blocked, even while an update is running.
        /// </summary>
        public bool CanClose
        {
            get { return true; }
        }

        #endregion ICloseViewModel

        #region Metods
        /// <summary>
        /// Method for canceling add tag configuration
        /// </summary>
        public void Cancel()
        {
            Close();
        }
        /// <summary>
        /// Raises RequestClose only when a handler is attached; Cancel and a successful update both
        /// end here.
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }
        private void ONConfigutationChanged(object sender, EventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Method for command validation
        /// </summary>
        private void Validate()
        {
            OKCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Method for updating tag configuration
        /// </summary>
        private async void UpdateTag()
        {
            // Validity is checked again here because the command can run without a fresh
            // can-execute query.
            if (Workspace.IsConfigurationValidForAdding())
            {
                VisualState = WizardVisualState.Busy;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpdateCustomConfigurtaion", "Updating custom configuration");

                // VisualState stays Busy until the awaited service call returns.
                FENROBEXResultStatusPair<ConfigurationParameterBase> resultStatus = await _configurationService.CreateUpdateCustomConfiguration(_rootServerKey, _serverKey, _tagEditVM.ConfigurationName, _tagEditVM.Description, _tagEditVM.IsExtendable, _tagEditVM.IsEditable, _tagEditVM.GetValues(), true);
                Result = resultStatus.ResponseStatus;
                // On any status other than OK the dialog stays open showing that status's
                // description, and Result still holds the status for the caller.
                if (resultStatus.ResponseStatus != PQZStatus.OK)
                {
                    VisualState = WizardVisualState.Exception; NotificationMessage = resultStatus.ResponseStatus.Description();
                }

                else
                {
                    VisualState = WizardVisualState.True;
                    this.Close();

                }

            }
            else
            {
                // Reached when the workspace rejects the configuration at the moment OK runs.
                VisualState = WizardVisualState.Exception;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_Tags_Msg_CustomConfigurationInvalid", "Custom configuration invalid");
            }
        }

        /// <summary>
        /// Returns the workspace's verdict and mirrors it in the visual state: True when valid,
        /// otherwise Exception with the workspace's error text.
        /// </summary>
        private bool IsValid()
        {
            if (_tagEditVM.IsConfigurationValidForAdding() == true)
            {
                VisualState = WizardVisualState.True;
                return true;
            }

            VisualState = WizardVisualState.Exception;
            NotificationMessage = _tagEditVM.GetErrorMessage();
            return false;
        }
#endregion Metods
    }
}
