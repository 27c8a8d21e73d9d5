/*
 * Shows the historical-data state in a progress view model and turns its enable flag back into a
 * configuration parameter. SetValues gives an ongoing deletion priority, then reads the enable
 * flag, the copy-to-history flag and the progress to choose between a progress figure and a text
 * state. The constructor runs SetValues once, and GetConfigurationAndValue returns the last stored
 * flag, which starts as false.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class HistoricalDataValueViewModel : BaseProgressValueViewModel
    {
        #region Members

        /// <summary>
        /// Updated only when the container carries the enable flag, so earlier values survive
        /// containers without it.
        /// </summary>
        private bool _isHistoricalEnabled;

        #endregion

        #region Construction

        public HistoricalDataValueViewModel(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            SetValues(configurationParameterAndValueContainer);
        }

        #endregion

        #region Implementation of IConfigurationViewModel

        internal override ConfigurationParameterAndValue GetConfigurationAndValue()
        {
            return new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HistoricalEnableDataAvailability), new FENROBEXValue<bool>(_isHistoricalEnabled, FENROBEXType.BOOL), FENROBEX.Data.Common.PQZStatus.OK);
        }

        internal override void SetValues(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            bool isDeleting = false;
            // While data is being deleted the enable flag is not read and the stored flag is kept.
            if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.DataManagementIsDeleting, out isDeleting) && isDeleting)
            {
                State = TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.System_Units_DeletingData.ToString(), @"Deleting data");
                ShowProgress = false;
            }
            else
            {
                bool isHistorycalEnabled;
                if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.HistoricalEnableDataAvailability, out isHistorycalEnabled))
                {
                    _isHistoricalEnabled = isHistorycalEnabled;
                    if (isHistorycalEnabled)
                    {
                        var isCopyDataToHist = false;
                        configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.HistoricalSetCopyDataToHist, out isCopyDataToHist);
                        var progress = configurationParameterAndValueContainer.GetConfigurationValue<float>(StandardConfigurationEnum.HistoricalProgress);
                        // Progress is shown only while copying to history and below 100; e.g.
                        // copying at 55.5 shows the rounded figure, while copying at 100 or not
                        // copying at all shows "Wait for data".
                        if (!isCopyDataToHist || progress >= 100f)
                        {
                            ShowProgress = false;
                            State = TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.System_Units_WaitForData.ToString(), @"Wait for data");
                        }
                        else
                        {
                            ShowProgress = true;
                            Progress = Math.Round(progress, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        }
                    }
                    else
                    {
                        ShowProgress = false;
                        State = TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.System_Units_Disabled.ToString(), @"Disabled");
                    }
                }
                else
                {
                    // Without the enable flag only the bar is hidden; State keeps its previous
                    // text.
                    ShowProgress = false;
                }
            }
            // All three properties are announced on every call, whichever branch ran.
            RaisePropertyChanged(nameof(ShowProgress), nameof(State), nameof(Progress));
        }
        #endregion
    }
}
