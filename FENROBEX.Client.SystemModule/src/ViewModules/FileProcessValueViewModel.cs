/*
 * Shows the file-processing state in a progress view model and turns its enable flag back into a
 * configuration parameter. SetValues picks one display state from the container in priority order:
 * a server-side transfer error or running status, then an ongoing data deletion, then the enable
 * flag with its progress. The application type passed to the constructor decides whether the
 * transfer status is considered, so it is stored before the first SetValues call.
 * GetConfigurationAndValue always returns the last stored flag, which starts as false.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class FileProcessValueViewModel : BaseProgressValueViewModel
    {
        #region Members

        private bool _isFileProcessEnabled;
        /// <summary>
        /// Set once in the constructor; only Server lets the transfer status take over the display.
        /// </summary>
        private FENROBEXApplicationType _appType;

        #endregion

        #region Construction

        public FileProcessValueViewModel(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, FENROBEXApplicationType appType)
        {
            _appType = appType;
            SetValues(configurationParameterAndValueContainer);
        }

        #endregion

        #region Implementation of IConfigurationViewModel

        internal override ConfigurationParameterAndValue GetConfigurationAndValue()
        {
            return new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FileProcessEnableDataAvailability), new FENROBEXValue<bool>(_isFileProcessEnabled, FENROBEXType.BOOL), FENROBEX.Data.Common.PQZStatus.OK);
        }

        internal override void SetValues(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            // Cleared when the transfer status takes over, which skips the deletion and enable
            // checks and leaves _isFileProcessEnabled unchanged.
            bool IsSymapToShow = true;
            byte transferStatus;
            if (_appType == FENROBEXApplicationType.Server && configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.TRANSFER_DATA_STATUS, out transferStatus))
            {
                var transferDataStatus = (TransferDataStatus)transferStatus;
                // Other transfer statuses fall through to the normal checks below.
                if (transferDataStatus == TransferDataStatus.Error || transferDataStatus == TransferDataStatus.Running)
                {
                    ShowProgress = false;
                    State = transferDataStatus.Description();
                    IsSymapToShow = false;
                }
            }

            if (IsSymapToShow)
            {
                bool isDeleting = false;
                // Deletion wins over the enable flag: while deleting, the flag is not read at all.
                if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.DataManagementIsDeleting, out isDeleting) && isDeleting)
                {
                    State = TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.System_Units_DeletingData.ToString(), @"Deleting data");
                    ShowProgress = false;
                }
                else
                {
                    bool isFileProcessEnabled;
                    if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.FileProcessEnableDataAvailability, out isFileProcessEnabled))
                    {
                        _isFileProcessEnabled = isFileProcessEnabled;
                        if (isFileProcessEnabled)
                        {
                            //Progress
                            float progressValue;
                            configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.FileProcessProgress, out progressValue);
                            // NaN or a negative progress means there is no usable figure, and
                            // "Wait for data" is shown instead; e.g. -1 hides the bar, while 37.26
                            // with one decimal place shows 37.3.
                            ShowProgress = !float.IsNaN(progressValue) && progressValue >= 0;
                            if (!ShowProgress)
                            {
                                State = TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.System_Units_WaitForData.ToString(), @"Wait for data");
                            }
                            else
                            {
                                Progress = Math.Round(progressValue, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                            }
                        }
                        else
                        {
                            State = TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.System_Units_Disabled.ToString(), @"Disabled");
                            ShowProgress = false;
                        }
                    }
                    else
                    {
                        ShowProgress = false;
                        // A missing flag shows "Disabled" but keeps the earlier stored flag for
                        // GetConfigurationAndValue.
                        State = TranslationManager.Instance.TranslateOrSetDefault(@"Disabled", @"Disabled");
                    }
                }
            }
            // Changes are raised for all three properties on every call, whichever branch ran.
            RaisePropertyChanged(nameof(ShowProgress), nameof(State), nameof(Progress));
        }
        #endregion
    }
}
