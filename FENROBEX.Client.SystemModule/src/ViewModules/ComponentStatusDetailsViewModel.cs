/*
 * Holds the component status fields shown for downloads, the parse queue, historical calculation
 * timing and database limits, and refreshes them from either a ComponentDetailsModel or a
 * configuration parameter container. Both UpdateDetails overloads reset the visual state to Ready
 * and clear the notification message. They then compare each incoming value with the current
 * property, assign the changed ones and collect their names. At the end they raise one batched
 * change notification for every collected name. The properties are plain auto-properties that
 * raise nothing themselves, so bindings only refresh through UpdateDetails. The model overload
 * catches and logs any exception, while the container overload lets exceptions reach its caller.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.PQZxml;
using FENROBEX.Client.Infrastructers;
using System.Collections.Concurrent;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Data.Device;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.Infrastructers.ViewModels;
using System.Runtime.CompilerServices;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class ComponentStatusDetailsViewModel : VisualStateViewModel
    {
        public ComponentStatusDetailsViewModel()
        {
        }

        /// <summary>
        /// The caller supplies the parse and historical running flags. This overload never assigns
        /// DBDiscFreeSize, DownloadingRate or DownloadState, yet it still announces DBDiscFreeSize,
        /// so the previous value is re-read by bindings.
        /// </summary>
        public void UpdateDetails(ComponentDetailsModel model, bool isParseEnabled, bool isHistoricalCalculationRunning)
        {
            try
            {
                this.VisualState = WizardVisualState.Ready;
                this.NotificationMessage = string.Empty;

                // Changed property names are gathered here so that RaisePropertyChanged runs once
                // at the end rather than once per property.
                List<string> propertiesToBeNotified = new List<string>();

                if (this.LastDownloadedFileName != model.LastDownloadedFileName)
                {
                    this.LastDownloadedFileName = model.LastDownloadedFileName;
                    propertiesToBeNotified.Add("LastDownloadedFileName");
                }

                // When parsing is off, both parse fields are cleared and announced on every call,
                // even if they were already empty and zero.
                if (isParseEnabled)
                {
                    if (this.CurrentlyParsedFileName != model.CurrentlyParsedFileName)
                    {
                        this.CurrentlyParsedFileName = model.CurrentlyParsedFileName;
                        propertiesToBeNotified.Add("CurrentlyParsedFileName");
                    }

                    if (this.NumberOfFilesToParse != model.NumberOfFilesToParse)
                    {
                        this.NumberOfFilesToParse = model.NumberOfFilesToParse;
                        propertiesToBeNotified.Add("NumberOfFilesToParse");
                    }
                }
                else
                {
                    this.CurrentlyParsedFileName = string.Empty;
                    this.NumberOfFilesToParse = 0;
                    propertiesToBeNotified.Add("CurrentlyParsedFileName");
                    propertiesToBeNotified.Add("NumberOfFilesToParse");
                }

                if (isHistoricalCalculationRunning)
                {
                    // A NaN, zero or negative estimate clears the text. For example, 93784 seconds
                    // becomes 1 day, 2 h, 3 min and 4 s, which formats as "01.02:03:04"
                    // (days.hours:minutes:seconds).
                    if (!double.IsNaN(model.HistoricalEstimatedTime) && model.HistoricalEstimatedTime > 0)
                    {
                        TimeSpan timeSpan = TimeSpan.FromSeconds(model.HistoricalEstimatedTime);
                        string spendTime = timeSpan.ToString(@"dd\.hh\:mm\:ss");

                        // Comparing the formatted text means an estimate that changes by less than
                        // a second, and so renders the same, raises no notification.
                        if (spendTime != this.HistoricalEstimatedTime)
                        {
                            this.HistoricalEstimatedTime = spendTime;
                            propertiesToBeNotified.Add("HistoricalEstimatedTime");
                        }
                    }
                    else
                    {
                        // This path announces the field even when it was already empty.
                        propertiesToBeNotified.Add("HistoricalEstimatedTime");
                        this.HistoricalEstimatedTime = string.Empty;
                    }
                }
                else
                {
                    propertiesToBeNotified.Add("HistoricalEstimatedTime");
                    this.HistoricalEstimatedTime = string.Empty;
                }

                if (this.BinaryStartTime != model.BinaryStartTime)
                {
                    this.BinaryStartTime = model.BinaryStartTime;
                    propertiesToBeNotified.Add("BinaryStartTime");
                }

                if (this.BinaryEndTime != model.BinaryEndTime)
                {
                    this.BinaryEndTime = model.BinaryEndTime;
                    propertiesToBeNotified.Add("BinaryEndTime");
                }

                if (this.HistoricalStartTime != model.HistoricalStartTime)
                {
                    this.HistoricalStartTime = model.HistoricalStartTime;
                    propertiesToBeNotified.Add("HistoricalStartTime");
                }

                if (this.HistoricalEndTime != model.HistoricalEndTime)
                {
                    this.HistoricalEndTime = model.HistoricalEndTime;
                    propertiesToBeNotified.Add("HistoricalEndTime");
                }

                if (this.CalculationState != model.CalculationState)
                {
                    this.CalculationState = model.CalculationState;
                    propertiesToBeNotified.Add("CalculationState");
                }

                // NaN and negative sizes both show the translated "No limits" text, while zero is
                // shown as the number 0.
                if (double.IsNaN(model.DBLimitSize))
                {
                    this.DBLimitSize =
                        TranslationManager.Instance.TranslateOrSetDefault("System_ComponentStatuses_NoLimits", "No limits");
                }
                else if (model.DBLimitSize < 0)
                {
                    this.DBLimitSize =
                        TranslationManager.Instance.TranslateOrSetDefault("System_ComponentStatuses_NoLimits", "No limits");
                }
                else
                {
                    // Rounds to the configured number of decimal places and formats with the
                    // configured culture. With two places, 12.3456 becomes 12.35, written as
                    // "12,35" under a culture that uses a decimal comma.
                    this.DBLimitSize = Math.Round(model.DBLimitSize, (int)LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }

                // Zero and negative durations both mean "No limits". Positive values are shown as
                // whole numbers in the configured culture.
                if (model.DBDurationLimitSize <= 0)
                {
                    this.DBDurationLimitSize =
                        TranslationManager.Instance.TranslateOrSetDefault("System_ComponentStatuses_NoLimits", "No limits");
                }
                else
                {
                    this.DBDurationLimitSize = model.DBDurationLimitSize.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }

                // These three names are announced on every call, whether or not their values
                // changed.
                propertiesToBeNotified.Add("DBLimitSize");
                propertiesToBeNotified.Add("DBDiscFreeSize");
                propertiesToBeNotified.Add("DBDurationLimitSize");

                this.RaisePropertyChanged(propertiesToBeNotified.ToArray());

                return;
            }
            catch (Exception ex)
            {
                // If an exception occurs, the properties assigned before it keep their new values,
                // but no notification is raised because RaisePropertyChanged is skipped.
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Reads the same fields from configuration parameters keyed by StandardConfigurationEnum,
        /// and also reads the downloading rate and the download state. The running flags come from
        /// the container itself. This overload has no exception handling.
        /// </summary>
        internal void UpdateDetails(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            this.VisualState = WizardVisualState.Ready;
            this.NotificationMessage = string.Empty;

            List<string> propertiesToBeNotified = new List<string>();

            // These plain Get calls sit outside any try block, so a failing lookup aborts the
            // whole update before anything is announced.
            bool isParseEnabled = configurationParameterAndValueContainer.GetConfigurationValue<bool>(StandardConfigurationEnum.BINARY_MONITOR_IS_RUNNING);
            bool isHistoricalCalculationRunning = configurationParameterAndValueContainer.GetConfigurationValue<bool>(StandardConfigurationEnum.HISTORICAL_IS_RUNNING);

            double downloadingRate = configurationParameterAndValueContainer.GetConfigurationValue<double>(StandardConfigurationEnum.FILE_FETCHER_DOWNLOADING_RATE);

            double dBLimitSize = double.NaN;
            configurationParameterAndValueContainer.TryGetConfigurationValue<double>(StandardConfigurationEnum.DB_SIZE, out dBLimitSize);

            double dBDiscFreeSize = double.NaN;


            int dBDurationLimitSize = 0;
            configurationParameterAndValueContainer.TryGetConfigurationValue<int>(StandardConfigurationEnum.DB_DURATION, out dBDurationLimitSize);

            // NotStarted is kept unless the status byte lookup succeeds. The byte is cast to the
            // enum unchecked, so a number with no matching member is still stored.
            CalculationStateEnum calculationState = CalculationStateEnum.NotStarted;
            // The download state is stored as a byte and cast to FileFetcherStatusEnum without a
            // range check.
            FileFetcherStatusEnum downloadState = (FileFetcherStatusEnum)configurationParameterAndValueContainer.GetConfigurationValue<byte>(StandardConfigurationEnum.FILE_FETCHER_DOWNLOAD_STATE);

            byte calculationStateByte;
            if (configurationParameterAndValueContainer.TryGetConfigurationValue<byte>(StandardConfigurationEnum.HISTORICAL_CALCULATION_STATUS, out calculationStateByte))
            {
                calculationState = (CalculationStateEnum)calculationStateByte;
            }

            string lastDownloadedFileName;
            configurationParameterAndValueContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_LAST_DOWNLOADED_FILENAME, out lastDownloadedFileName);

            if (this.LastDownloadedFileName != lastDownloadedFileName)
            {
                this.LastDownloadedFileName = lastDownloadedFileName;
                propertiesToBeNotified.Add("LastDownloadedFileName");
            }

            // The parse file name and queue count are only looked up while the binary monitor
            // reports that it is running.
            if (isParseEnabled)
            {
                var currentlyParsedFileName = string.Empty;
                configurationParameterAndValueContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.BINARY_MONITOR_CURRENTLY_PROCESS_FILE_NAME, out currentlyParsedFileName);

                int numberOfFilesToParse;
                configurationParameterAndValueContainer.TryGetConfigurationValue<int>(StandardConfigurationEnum.BINARY_MONITOR_FILES_QUEUE_COUNT, out numberOfFilesToParse);

                if (this.CurrentlyParsedFileName != currentlyParsedFileName)
                {
                    this.CurrentlyParsedFileName = currentlyParsedFileName;
                    propertiesToBeNotified.Add("CurrentlyParsedFileName");
                }

                if (this.NumberOfFilesToParse != numberOfFilesToParse)
                {
                    this.NumberOfFilesToParse = numberOfFilesToParse;
                    propertiesToBeNotified.Add("NumberOfFilesToParse");
                }
            }
            else
            {
                this.CurrentlyParsedFileName = string.Empty;
                this.NumberOfFilesToParse = 0;
                propertiesToBeNotified.Add("CurrentlyParsedFileName");
                propertiesToBeNotified.Add("NumberOfFilesToParse");
            }

            if (isHistoricalCalculationRunning)
            {
                // The estimate is only read while the historical calculation is running, and it
                // follows the same NaN, non-positive and formatting rules as the model overload.
                double estimatedTime = configurationParameterAndValueContainer.GetConfigurationValue<double>(StandardConfigurationEnum.HISTORICAL_CALCULATION_ESTIMATED_TIME);

                if (!double.IsNaN(estimatedTime) && estimatedTime > 0)
                {
                    TimeSpan timeSpan = TimeSpan.FromSeconds(estimatedTime);
                    string spendTime = timeSpan.ToString(@"dd\.hh\:mm\:ss");

                    if (spendTime != this.HistoricalEstimatedTime)
                    {
                        this.HistoricalEstimatedTime = spendTime;
                        propertiesToBeNotified.Add("HistoricalEstimatedTime");
                    }
                }
                else
                {
                    propertiesToBeNotified.Add("HistoricalEstimatedTime");
                    this.HistoricalEstimatedTime = string.Empty;
                }
            }
            else
            {
                propertiesToBeNotified.Add("HistoricalEstimatedTime");
                this.HistoricalEstimatedTime = string.Empty;
            }

            // All four calculation time stamps are read on every call, whatever the running flags
            // say.
            PQZDateTime binaryStartTime = configurationParameterAndValueContainer.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.BINARY_MONITOR_CALCULATION_START_TIME);
            PQZDateTime binaryEndTime = configurationParameterAndValueContainer.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.BINARY_MONITOR_CALCULATION_END_TIME);
            PQZDateTime historicalStartTime = configurationParameterAndValueContainer.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.HISTORICAL_CALCULATION_START_TIME);
            PQZDateTime historicalEndTime = configurationParameterAndValueContainer.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.HISTORICAL_CALCULATION_END_TIME);

            if (this.BinaryStartTime != binaryStartTime)
            {
                this.BinaryStartTime = binaryStartTime;
                propertiesToBeNotified.Add("BinaryStartTime");
            }

            if (this.BinaryEndTime != binaryEndTime)
            {
                this.BinaryEndTime = binaryEndTime;
                propertiesToBeNotified.Add("BinaryEndTime");
            }

            if (this.HistoricalStartTime != historicalStartTime)
            {
                this.HistoricalStartTime = historicalStartTime;
                propertiesToBeNotified.Add("HistoricalStartTime");
            }

            if (this.HistoricalEndTime != historicalEndTime)
            {
                this.HistoricalEndTime = historicalEndTime;
                propertiesToBeNotified.Add("HistoricalEndTime");
            }

            if (this.CalculationState != calculationState)
            {
                this.CalculationState = calculationState;
                propertiesToBeNotified.Add("CalculationState");
            }

            // Applies the same "No limits" rule as the model overload: NaN or negative values show
            // the text, and other values are rounded and culture-formatted.
            if (double.IsNaN(dBLimitSize))
            {
                this.DBLimitSize =
                    TranslationManager.Instance.TranslateOrSetDefault("System_ComponentStatuses_NoLimits", "No limits");
            }
            else if (dBLimitSize < 0)
            {
                this.DBLimitSize =
                    TranslationManager.Instance.TranslateOrSetDefault("System_ComponentStatuses_NoLimits", "No limits");
            }
            else
            {
                this.DBLimitSize = Math.Round(dBLimitSize, (int)LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }

            if (double.IsNaN(dBDiscFreeSize))
            {
                this.DBDiscFreeSize = string.Empty;
            }
            else
            {
                this.DBDiscFreeSize = Math.Round(dBDiscFreeSize, (int)LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }

            if (dBDurationLimitSize <= 0)
            {
                this.DBDurationLimitSize =
                    TranslationManager.Instance.TranslateOrSetDefault("System_ComponentStatuses_NoLimits", "No limits");
            }
            else
            {
                this.DBDurationLimitSize = dBDurationLimitSize.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }

            // The rate and the state are assigned, and later announced, on every call without a
            // change check.
            this.DownloadingRate = downloadingRate;

            this.DownloadState = downloadState;

            propertiesToBeNotified.Add("DBLimitSize");
            propertiesToBeNotified.Add("DBDiscFreeSize");
            propertiesToBeNotified.Add("DBDurationLimitSize");
            propertiesToBeNotified.Add("DownloadingRate");
            propertiesToBeNotified.Add("DownloadState");

            // One batched notification covers every name collected above, including the five that
            // are always added.
            this.RaisePropertyChanged(propertiesToBeNotified.ToArray());
        }

        /// <summary>
        /// None of these setters notify on their own, so a value set directly does not reach
        /// bindings until the next UpdateDetails call raises its name.
        /// </summary>
        public PQZDateTime BinaryStartTime { get; set; }
        public PQZDateTime BinaryEndTime { get; set; }
        public PQZDateTime HistoricalEndTime { get; set; }
        public PQZDateTime HistoricalStartTime { get; set; }
        public string HistoricalEstimatedTime { get; set; }
        public int NumberOfFilesToParse { get; set; }
        public string CurrentlyParsedFileName { get; set; }
        public string LastDownloadedFileName { get; set; }
        public CalculationStateEnum CalculationState { get; set; }
        public string DBLimitSize { get; set; }
        public string DBDurationLimitSize { get; set; }
        public string DBDiscFreeSize { get; set; }
        public double DownloadingRate { get; set; }
        public FENROBEX.Data.FileProcess.FileFetcherStatusEnum DownloadState { get; set; }
    }
}
