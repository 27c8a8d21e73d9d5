/*
 * Shows a G3 device's configuration as a list of parameter and header rows, and can export that
 * list to a two-column CSV file. The server's version, read once in the constructor, picks how the
 * list loads. Newer servers load through the base class and reload every five seconds while the
 * view is selected. Older servers get a one-shot fetch of the G3 device configuration. A change to
 * the operation mode turns editing of the manual connected steps setting on or off, and validation
 * stops at the first invalid row.
 */
using DevExpress.Data.Extensions;
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.CommonUI.Utils;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Commands;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Translator;
using FENROBEX.Data.G3.Enums;
using System.Windows;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
	public class G3DeviceConfigurationViewModel : ListConfigurationViewModel
    {
        /// <summary>
        /// Set only in the constructor; true picks the base-class load path in
        /// LoadConfigurationImpl and the periodic reload.
        /// </summary>
        bool _isNeedToRefresh;
        public G3DeviceConfigurationViewModel(BaseDataSourceConfiguration configuration, string groupName, System.Windows.Threading.Dispatcher dispatcher) : base(configuration, groupName, dispatcher)
        {
            Version version = ConfigurationService.GetServer(Configuration.ServerKey).GetVersion();
            // Export errors are logged here instead of being thrown out of the command.
            ExportCommand = new DelegateCommand(() => 
            {
                try
                {
                    ExportToCSV();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });
            // A null version, or one below the minimum that supports configuration headers, keeps
            // the one-shot fetch path with no refresh on selection.
            if (version != null && version >= new Version(FENROBEXClientGlobals.MIN_VERSION_FOR_CONFIGURATION_HEADERS))
            {
                SupportRefreshOnSelection = true;
                _isNeedToRefresh = true;
            }
        }

        /// <summary>
        /// Opens a save dialog whose callback writes the CSV; nothing is written unless the user
        /// goes ahead in the dialog.
        /// </summary>
        private void ExportToCSV()
        {
            SaveOpenFileView dialog = new SaveOpenFileView();
            string title = TranslationManager.Instance.TranslateOrSetDefault("System_ExportComponentData", "Export");
            object[] parameters = new object[] { Parameters };
            TranslationManager.Instance.TranslateOrSetDefault("System_ExportLog", "Export");
            SaveOpenDialogViewModel model = new SaveOpenDialogViewModel(title, "csv",
                async (stream, ct, callback) =>
                {
                    return await Task.Run(() =>
                    {
                        var result = PQZStatus.OK;
                        try
                        {
                            // The rows go into a memory buffer first and are copied into the
                            // dialog's stream only after the writer has been flushed.
                            Stream stream2 = new MemoryStream();

                            using (StreamWriter writer = new StreamWriter(stream2))
                            {
                                // Header row, from GetColumns: Configuration,Value.
                                writer.WriteLine(string.Join(",", GetColumns()));
                                // Rows follow the order of Parameters; items that are neither
                                // parameter nor header rows are skipped.
                                foreach (var item in this.Parameters)
                                {
                                    if (item is ConfigurationParameterViewModel)
                                    {
                                        ConfigurationParameterViewModel conf = item as ConfigurationParameterViewModel;
                                        string confText = FENROBEX.CommonUI.Utils.Common.TranslateConfiguration(conf.Parameter);
                                        // A null value joins as an empty field, so the row ends in
                                        // a bare comma.
                                        writer.WriteLine(string.Join(",",
                                                          new List<string>()
                                                          {
                                                            confText,
                                                            (conf.Value)?.ToString()
                                                          }));
                                    }
                                    if (item is ConfigurationHeaderViewModel)
                                    {
                                        ConfigurationHeaderViewModel header = item as ConfigurationHeaderViewModel;
                                        // A section header becomes a row with its display name and
                                        // an empty value field, so every row has two fields.
                                        writer.WriteLine(string.Join(",",
                                                           new List<string>()
                                                           {
                                                            header.DisplayName,
                                                            string.Empty
                                                           }));
                                    }
                                }

                                writer.Flush();
                                // The buffer must be rewound before copying, or CopyTo would start
                                // at the end and copy nothing.
                                stream2.Position = 0;
                                stream2.CopyTo(stream);
                            }

                            // Progress is reported as 50, and cancellation is checked only now,
                            // after the whole file has been written.
                            callback(50);
                            if (ct.IsCancellationRequested) return PQZStatus.OPERAION_CANCELED;

                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e, false);
                            // Any failure while writing is logged and reported to the dialog as a
                            // cancelled operation.
                            return PQZStatus.OPERAION_CANCELED;
                        }

                        return result;
                    });
                });

            dialog.DataContext = model;
            dialog.ShowDialog();
        }
      

        /// <summary>
        /// Column names for the export; the row loop in ExportToCSV writes fields in this same
        /// order.
        /// </summary>
        public IEnumerable<string> GetColumns()
        {
            return new List<string>()
            {
                "Configuration",
                "Value"
            };
        }

        /// <summary>
        /// Also called by StartRefresh every five seconds, so on the refresh path each reload stops
        /// the refresh, reloads, and starts it again only while the view is selected.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            if (_isNeedToRefresh)
            {
                StopRefresh();
                await base.LoadConfigurationImpl(dsConf);
                if (IsSelected)
                {
                    StartRefresh();
                }
            }
            else
            {
                // Older-server path: existing rows are cleared before the fetch, so a failed fetch
                // leaves an empty list in the error state.
                ClearParameters();
                var respStatus = await ConfigurationService.GetG3DeviceConfiguration(Configuration);

                if (respStatus.ResponseStatus != PQZStatus.OK)
                {
                    VisualState = CommonUI.Enums.WizardVisualState.Error;
                    // The status's description becomes the message shown with the error state.
                    NotificationMessage = (respStatus.ResponseStatus).Description();
                    return;
                }
                
                BuildParameters(respStatus.Response);
                NotificationMessage = string.Empty;
                VisualState = CommonUI.Enums.WizardVisualState.Content;
            }
        }

        //Este metodo es una magica acutal (temporal) que resuelve la desabilitacion y habilitacion entre la configuracion Set system configuration y Set manual operator configuration, el iddeal seria que desde el server, vengan con la informacion de como proceder.
        protected override void OnConfigurationChanged(object sender, ConfigurationUpdateArgs e)
        {
            // Only an operation-mode change with an unsigned 16-bit value is handled; other
            // parameters do nothing here.
            if (e.Parameter.ParameterCode == "G3_Operation_mode" && e.Value is FENROBEXValue<ushort>)
            {
                CustomConfiguration manualConfiguration = new CustomConfiguration("G3_MANUAL_CONNECTED_STEPS", FENROBEXType.STRING);
                // The first map entry whose key starts with this prefix is used; with no match,
                // nothing changes.
                var manualConfigurationConfig = ParametersMap.FirstOrDefault(x => x.Key.StartsWith("Set system configuration"));
                if (manualConfigurationConfig.Value != null)
                {
                    string configKey = manualConfigurationConfig.Key;
                    ParametersMap.TryGetValue(configKey, out ConfigurationGroup.DinamicLoadedConfiguration.ParameterAdapterNode node);
                    if (node != null)
                    {
                        string modeValue = e.Value.ToString();
                        // The mode is matched by comparing the value's text with the enum
                        // descriptions: Manual makes the manual steps setting editable and
                        // Automatic locks it. Any other text leaves it as it is.
                        if (modeValue == OperationModeEnum.Manual.Description())
                        {
                            node.Configurations[manualConfiguration].IsEditable = true;
                        }
                        else if (modeValue == OperationModeEnum.Automatic.Description())
                        {
                            node.Configurations[manualConfiguration].IsEditable = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first failing row and sets InvalidMessage for it; false means every
        /// row passed.
        /// </summary>
        public override bool HasInvalidValues()
        {
            foreach (var parameter in Parameters)
            {
                ConfigurationParameterViewModel parameterView = parameter as ConfigurationParameterViewModel;
                if (parameterView == null)
                {
                    // Rows that are not plain parameter rows count only when they are
                    // paired-enabled rows whose inner configuration is invalid.
                    if (parameter is PairedEnabledConfigurationViewModel && (parameter as PairedEnabledConfigurationViewModel).Configuration.IsInvalid)
                    {
                        return true;
                    }
                }
                else
                {
                    // Invalid rows that cannot be edited are not reported.
                    if (parameterView.IsEditable && parameterView.IsInvalid)
                    {
                        // Null with nulls disallowed gets its own message; any other invalid value
                        // gets the generic one.
                        if (parameterView.Value == null && !parameterView.AllowNullValues)
                        {
                            InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        }
                        else if (parameterView.IsInvalid)
                        {
                            InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue", "Invalid value");
                        }
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Waits 5 seconds, then reloads, and repeats; the token is read once per pass, before the
        /// wait.
        /// </summary>
        protected override async Task StartRefresh(System.Threading.CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(5000);
                await LoadConfigurationImpl(Configuration);
            }
        }

    }
}
