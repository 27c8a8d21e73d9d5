/*
 * Shows a device's power-quality measurement configuration as six rows of header blocks, each with
 * two parameter columns, and can export them to CSV. Loading starts in LoadConfigurationImpl,
 * which only acts for servers new enough for configuration headers. It fetches all headers with
 * their parameters, treats an all-NoValue reply as still pending, and otherwise hands the reply to
 * BuildParameters. BuildParameters merges numbered parts of the same header, orders headers by
 * number and takes model codes from the first header before dropping it. It then lays out the rest
 * on the first pass and only updates values on later passes, with ParametersMap linking each
 * header key to its node and parameter view models. While refresh runs, StartRefresh reloads once
 * a second, and changes to bound collections during a build go through Dispatcher.Invoke.
 */
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using System.Xml.Serialization;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Members used below but not declared here, such as ParametersMap, Parameters, IsEditable and
    /// the refresh switches, are inherited from ListConfigurationViewModel.
    /// </summary>
    public class G3PQMeasurementsViewModel : ListConfigurationViewModel
    {
        #region Fields

        /// <summary>
        /// True only when the constructor finds a known server version at or above
        /// MIN_VERSION_FOR_CONFIGURATION_HEADERS; while false, LoadConfigurationImpl loads nothing.
        /// </summary>
        private bool _isNeedToRefresh;

        /// <summary>
        /// False until the first BuildParameters pass completes without an exception; after that
        /// BuildParameters stops creating header view models and only updates values of those
        /// already placed.
        /// </summary>
        private bool _isInRefresh;

        /// <summary>
        /// Read from the first header of each reply; if either code equals "m" in any case, newly
        /// created parameter view models get IsModelMTranslation.
        /// </summary>
        private string _modelCodeGroup1 = string.Empty;
        private string _modelCodeGroup2 = string.Empty;


        #endregion

        #region Properties

        /// <summary>
        /// Created once with six rows; BuildParameters fills their RowHeaders in order and
        /// ExportToCSV walks them in the same order.
        /// </summary>
        public RangeObservableCollection<G3PQMeasurementRowViewModel> PQRows { get; private set; }

        #endregion

        #region Methods

        public G3PQMeasurementsViewModel(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher) 
            : base(configuration, groupName, dispatcher)
        {
            PQRows = new RangeObservableCollection<G3PQMeasurementRowViewModel>();
            // Six rows match the first-pass layout in BuildParameters, which fills them with 1, 3,
            // 2, 3, 2 and 3 headers.
            for (int i = 0; i < 6; i++)
            {
                PQRows.Add(new G3PQMeasurementRowViewModel());
            }

            // The version is read once here; a null version leaves refresh support and loading
            // switched off.
            Version v = ConfigurationService.GetServer(Configuration.ServerKey).GetVersion();

            // Exceptions raised while exporting are logged instead of escaping the command.
            this.ExportCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() =>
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

            if (v != null && v >= new Version(FENROBEXClientGlobals.MIN_VERSION_FOR_CONFIGURATION_HEADERS))
            {
                this.SupportRefreshOnSelection = true;
                _isNeedToRefresh = true;
            }
        }

		/// <summary>
		/// Opens a save dialog whose callback writes two-column CSV: one line per header with its
		/// display name and an empty value, then one line per parameter with its translated name
		/// and its value, or the translated "Infinity" text when the value is null.
		/// </summary>
		private void ExportToCSV()
		{
			string title = string.Empty;
			SaveOpenFileView dialog = new SaveOpenFileView();
			title = TranslationManager.Instance.TranslateOrSetDefault("System_ExportComponentData", "Export");
			var txtlog = TranslationManager.Instance.TranslateOrSetDefault("System_ExportLog", "Export");
			// The writer runs inside Task.Run and returns a PQZStatus; any exception while writing
			// is logged and reported as GENERAL_ERROR.
			SaveOpenDialogViewModel vm = new SaveOpenDialogViewModel(title, "csv", async (stream, ct, callback) =>
			{
				return await Task.Run(() =>
				{   
					PQZStatus status = PQZStatus.OK;
					try
					{
						// Building the whole export in memory first means the target stream
						// receives nothing if an exception occurs part-way through the rows.
						var ms = new MemoryStream();
						using (StreamWriter writer = new StreamWriter(ms))
						{
							writer.WriteLine(string.Join(",", GetColumns()));
							foreach (var PQRow in PQRows)
							{
								foreach (var PQRowHeader in PQRow.RowHeaders)
								{
									writer.WriteLine(string.Join(",", new List<string>() { PQRowHeader.Header.DisplayName, string.Empty }));
									foreach (var confCol1 in PQRowHeader.ParametersCol1)
									{
										// In the first column a parameter marked IsIgnoredConf is
										// still written when it has a value; only its null case is
										// left out.
										G3PQMeasurementConfigurationViewModel configuration = confCol1 as G3PQMeasurementConfigurationViewModel;
										if (configuration.Value != null)
										{
											writer.WriteLine(string.Join(",", new List<string>() { CommonUI.Utils.Common.TranslateConfiguration(configuration.Parameter), configuration.Value.ToString() }));
										}
										else if (!configuration.IsIgnoredConf)
										{
											writer.WriteLine(string.Join(",", new List<string>() { CommonUI.Utils.Common.TranslateConfiguration(configuration.Parameter), TranslationManager.Instance.TranslateOrSetDefault("G3_ExportToCSV_Infinity", "Infinity") }));
										}
									}
									foreach (var confCol2 in PQRowHeader.ParametersCol2)
									{
										G3PQMeasurementConfigurationViewModel configuration = confCol2 as G3PQMeasurementConfigurationViewModel;
										// Ignored second-column entries, such as the blank
										// placeholder added by AddHeadersParametersAndValues, are
										// skipped whatever their value.
										if (configuration.IsIgnoredConf) continue;
										if (configuration.Value != null)
										{
											writer.WriteLine(string.Join(",", new List<string>() { CommonUI.Utils.Common.TranslateConfiguration(configuration.Parameter), configuration.Value.ToString() }));
										}
										else
										{
											writer.WriteLine(string.Join(",", new List<string>() { CommonUI.Utils.Common.TranslateConfiguration(configuration.Parameter), TranslationManager.Instance.TranslateOrSetDefault("G3_ExportToCSV_Infinity", "Infinity") }));
										}
									}
								}
							}

							writer.Flush();
							// Rewinds the memory stream so CopyTo starts at the beginning; left at
							// the end, nothing would be copied.
							ms.Position = 0;
							ms.CopyTo(stream);
						}
						// Progress is reported once, after the data has been copied.
						callback(50);
					}
					catch (Exception ex)
					{
						UILoggerUtils.LogException(ex, false);
						return PQZStatus.GENERAL_ERROR;
					}
					return status;
				});
			});
			dialog.DataContext = vm;
			dialog.ShowDialog();
		}

		/// <summary>
		/// Header line of the exported CSV.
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
        /// Refresh is stopped before the load and started again afterwards only if this view is
        /// selected.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            if (_isNeedToRefresh)
            {
                StopRefresh();
                await LoadG3PQMeasurementsConfigurationImpl(dsConf);
                if (IsSelected)
                {
                    StartRefresh();
                }
            }
        }

        /// <summary>
        /// Picks the flat retrieval or the header-based one, sets VisualState and
        /// NotificationMessage from the outcome, and enables export only after a successful build;
        /// error and pending paths return before ShowExport is set.
        /// </summary>
        protected async Task LoadG3PQMeasurementsConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            Version v = ConfigurationService.GetServer(dsConf.ServerKey).GetVersion();
            // Servers below the header version, and server data sources, use the flat
            // retrieval; parameters are cleared first because that path builds them from scratch
            // each time.
            if (((v != null && v < new Version(FENROBEXClientGlobals.MIN_VERSION_FOR_CONFIGURATION_HEADERS))) || Configuration is ServerDataSourceConfiguration)
            {
                // clear the parameters to support refresh (because now the parameters are built only the first time)
                ClearParameters();


                // use normal retrieval. no need for headers.
                FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>> conf = await ConfigurationService.GetConfiguration(Configuration);
                // On failure the status description is shown and the parameters stay cleared.
                if (conf.ResponseStatus != PQZStatus.OK)
                {
                    VisualState = WizardVisualState.ErrorMessage;
                    NotificationMessage = conf.ResponseStatus.Description();
                    return;
                }
                BuildParameters(conf.Response);
                NotificationMessage = string.Empty;
                VisualState = WizardVisualState.RegularState;
            }
            else
            {
                // get all parameters and act according to the result
                FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>> conf = await ConfigurationService.GetAllHeadersAndConfigurationsByGroup(Configuration);
                // A failed call and an empty reply both end here; only TIME_OUT gets its own
                // message, every other case the general error.
                if (conf.ResponseStatus != PQZStatus.OK || conf.Response.Keys.Count == 0)
                {
                    if (conf.ResponseStatus == PQZStatus.TIME_OUT)
                    {
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_TimeOut", "Timeout");
                        VisualState = WizardVisualState.ErrorMessage;
                    }
                    else
                    {
						NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_PQZStatus_GENERAL_ERROR", "General error");
						VisualState = WizardVisualState.ErrorMessage;
					}
                  
                    return;
                }

                // The device is returning a special value for each parameter if an error has occurred or if 
                // the response has timed out. This value has a special type - NoValue.
                // We will search for this value and determine if the response is timed out.
                try
                {
                    // Only the second container of the reply is checked: if every value in it is
                    // NoValue(UNKNOWN), the device has not answered yet, so an in-progress message
                    // is shown and nothing is built. A second container with no values also
                    // counts, because All is true on an empty sequence; a reply with a single
                    // container skips the check.
                    var anyValueIsNoValue = false;
                    if (conf.Response.Values.Count > 1)
                    {
                        var lastValue = conf.Response.Values.ElementAt(1);
                        var res = lastValue.GetAllConfigurationsParameterAndValues().All(x => x.ConfigurationValue.Equals(new NoValue(FENROBEXType.UNKNOWN)));
                        if(res)
                        {
                            anyValueIsNoValue = true;
                        }
                    }
                    if (anyValueIsNoValue == true)
                    {
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_PQZStatus_TIME_OUT_G3", "Sending request to device...");
                        VisualState = WizardVisualState.InProgress;
                        return;
                    }
                }
                catch
                {
                    // ignored..
                }
                   
                // Reached when the check passed or threw, since any exception from it is
                // swallowed.
                BuildParameters(conf.Response);
                NotificationMessage = string.Empty;
                VisualState = WizardVisualState.RegularState;
                
            }

            // Set after either successful branch only.
            ShowExport = true;
        }

        /// <summary>
        /// Touches PQRows and header collections only through Dispatcher.Invoke; an exception
        /// anywhere is logged and ends the pass with _isInRefresh left as it was.
        /// </summary>
        protected override void BuildParameters(Dictionary<string, ConfigurationParameterAndValueContainer> headerResponce)
        {
            try
            {
                // testPrat2 holds the reply keyed as header, separator and part number; test holds
                // one merged container per header; sortedDictionary holds test in numeric order.
                Dictionary<string, ConfigurationParameterAndValueContainer> sortedDictionary = new Dictionary<string, ConfigurationParameterAndValueContainer>();
                Dictionary<string, ConfigurationParameterAndValueContainer> test = new Dictionary<string, ConfigurationParameterAndValueContainer>();
                Dictionary<string, ConfigurationParameterAndValueContainer> testPrat2 = new Dictionary<string, ConfigurationParameterAndValueContainer>();
                HashSet<string> headers = new HashSet<string>();

                foreach (string key in headerResponce.Keys)
                {
                    // A key with exactly two parts keeps its number; any other key is filed under
                    // number 1, so a bare key "A" becomes "A", separator, "1" and replaces an
                    // existing part 1 of A.
                    string[] headerAndNum = key.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR);
                    if (headerAndNum.Length == 0)
                        continue;
                    else
                    {
                        headers.Add(headerAndNum[0]);
                        if (headerAndNum.Length == 2)
                            testPrat2[headerAndNum[0] + ConfigurationParametersUtils.HEADERS_SEPARATOR.ToString() + headerAndNum[1]] = headerResponce[key];
                        else
                            testPrat2[headerAndNum[0] + ConfigurationParametersUtils.HEADERS_SEPARATOR.ToString() + "1"] = headerResponce[key];
                    }
                }

                // Merges all parts of one header into a new container stored under whichever
                // matching key testPrat2 enumerates first, so parts A/3 and A/5 end up as one
                // container under one of those keys.
                foreach (var key in headers)
                {
                    var value = new ConfigurationParameterAndValueContainer();
                    test[testPrat2.Keys.First(x => x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[0] == key)] = value;
                    foreach (var i in testPrat2.Keys.Where(x => x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[0] == key))
                    {
                        value.AddRange(testPrat2[i]);
                    }
                }

                List<string> sortedKeys;
                // Orders headers by the number after the separator; a number that does not parse
                // counts as 0 and sorts first. If the numeric sort throws, keys are ordered as
                // strings instead, where "10" comes before "2".
                try { sortedKeys = test.Keys.OrderBy(x => { int num; int.TryParse(x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[1], out num); return num; }).ToList(); }
                catch (Exception) { sortedKeys = test.Keys.OrderBy(x => x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[1]).ToList(); }
                foreach (string key in sortedKeys)
                    sortedDictionary[key] = test[key];


                // The first entry only supplies the model codes and is then removed from both the
                // dictionary and the key list, so the loops below start with the next header; an
                // empty reply makes ElementAt throw and the pass ends in the catch.
                GetModelCodeFromRes(sortedDictionary);
                sortedDictionary.Remove(sortedDictionary.ElementAt(0).Key);
                sortedKeys.RemoveAt(0);

                // First pass: every header gets a new header view model in PQRows, and the
                // parameters are placed under it.
                if (!_isInRefresh)
                {
                    int currRow = 0;
                    for (int i = 0; i < sortedKeys.Count; i++)
                    {
                        G3PQMeasurementHeaderViewModel PQHeaderVM = new G3PQMeasurementHeaderViewModel();
                        string header = ConfigurationParametersUtils.GetHeaderName(sortedKeys[i]);
                        
                        PQHeaderVM.Header = new ConfigurationSubHeaderViewModel(header);
                        // Invoke is synchronous, so the lambda sees the current i, and currRow
                        // changes only inside it.
                        Dispatcher.Invoke(() =>
                        {
                        if (i == 0)
                        {
                            PQRows[0].RowHeaders.Add(PQHeaderVM);
                            // The third argument is the parameter index where the second column
                            // starts: 4 for the row-0 header, 3 for row-1 headers, 10 elsewhere,
                            // so a later header with 10 or fewer parameters keeps all of them in
                            // the first column.
                            AddHeadersParametersAndValues(sortedKeys[i], sortedDictionary, 4, PQHeaderVM);
                            currRow++;
                            return;
                        }
                        // A row is closed once it holds 3 headers, or 2 for rows 2 and 4; header 0
                        // fills row 0 alone, so headers 1-3, 4-5, 6-8, 9-10 and 11-13 land in rows
                        // 1 to 5.
                        if ((PQRows[currRow].RowHeaders.Count == 3 || ((currRow == 2 || currRow == 4) && (PQRows[currRow].RowHeaders.Count == 2))))
                            currRow++;

                            PQRows[currRow].RowHeaders.Add(PQHeaderVM);
                        if (currRow == 1)
                        {
                            AddHeadersParametersAndValues(sortedKeys[i], sortedDictionary, 3, PQHeaderVM);
                            return;
                        }
              
                        AddHeadersParametersAndValues(sortedKeys[i], sortedDictionary, 10, PQHeaderVM);
                        });
                    }
                }
                else
                {
                    // Later passes reuse the header view model stored on each node and only
                    // compare and update values; the column thresholds follow the key position the
                    // same way as on the first pass, and passing null keeps the node's existing
                    // header.
                    for (int i = 0; i < sortedKeys.Count; i++)
                    {
                        G3PQMeasurementHeaderViewModel PQHeaderVM = null;
                        ConfigurationGroup.DinamicLoadedConfiguration.ParameterAdapterNode node;
                        if (ParametersMap.TryGetValue(sortedKeys[i], out node))
                        {
                            PQHeaderVM = node.PQMeasurementHeader;
                        }
                        Dispatcher.Invoke(() =>
                        {
                            if (i == 0)
                            {
                                AddHeadersParametersAndValues(sortedKeys[i], sortedDictionary, 4, null);
                                return;
                            }
                            if (i > 0 && i < 4)
                            {
                                AddHeadersParametersAndValues(sortedKeys[i], sortedDictionary, 3, PQHeaderVM);
                                return;
                            }
							AddHeadersParametersAndValues(sortedKeys[i], sortedDictionary, 10, null);
						});
					}
                }
                // Reached only when nothing above threw.
                _isInRefresh = true;
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            
        }

        /// <summary>
        /// Scans only the first container for the two model-code parameters; a code that is missing
        /// or not a string value keeps the previous value, which starts empty.
        /// </summary>
        private void GetModelCodeFromRes(Dictionary<string, ConfigurationParameterAndValueContainer> sortedDictionary)
        {
            if (sortedDictionary.Count > 0)
            {
                var firstContainer = sortedDictionary.ElementAt(0);
                foreach (ConfigurationParameterAndValue confPKVP in firstContainer.Value.GetAllConfigurationsParameterAndValues())
                {
                    if (confPKVP.ConfigurationParameter.ParameterCode == "G3_MODEL_CODE_GROUP1")
                    {
                        var val = confPKVP.ConfigurationValue as FENROBEXValue<string>;
                        if (val != null)
                        {
                            _modelCodeGroup1 = (val as FENROBEXValue<string>).Value;
                        }
                    }
                    if (confPKVP.ConfigurationParameter.ParameterCode == "G3_MODEL_CODE_GROUP2")
                    {
                        var val = confPKVP.ConfigurationValue as FENROBEXValue<string>;
                        if (val != null)
                        {
                            _modelCodeGroup2 = (val as FENROBEXValue<string>).Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or creates the ParametersMap node for a header key, then for each of its parameters
        /// either creates and places a new view model or updates the one already there. pqHeaderVM,
        /// when given, becomes the node's header; null keeps whatever the node already has.
        /// </summary>
        private void AddHeadersParametersAndValues(string header, Dictionary<string, ConfigurationParameterAndValueContainer> sortedDictionary, int indexOfConfsCol2, G3PQMeasurementHeaderViewModel pqHeaderVM)
        {
            ConfigurationGroup.DinamicLoadedConfiguration.ParameterAdapterNode node;
            ConfigurationHeaderViewModel cHeaderVM = null;
            if (pqHeaderVM != null)
                cHeaderVM = pqHeaderVM.Header;
            if (!ParametersMap.TryGetValue(header, out node))
            {
                node = new ConfigurationGroup.DinamicLoadedConfiguration.ParameterAdapterNode(cHeaderVM, null);
                ParametersMap[header] = node;
            }
            if (pqHeaderVM != null)
                node.PQMeasurementHeader = pqHeaderVM;

            if (sortedDictionary[header] != null)
            {
                var parameters = sortedDictionary[header].GetAllConfigurationsParameterAndValues().ToList();

                foreach (ConfigurationParameterAndValue paramAndValue in parameters)
                {
                    ConfigurationParameterViewModel prmVM;
                    // New parameter for this node: its view model is built, registered and placed.
                    if (!node.HasConfiguration(paramAndValue.ConfigurationParameter, out prmVM))
                    {
                        ClientConfigurationParameterAndValue cPTest;

                        // Power-factor values above 1 are folded back below 1 as 2 minus the
                        // value, so 1.25 becomes 0.75; the value object from the reply is changed
                        // in place.
                        if (paramAndValue.ConfigurationParameter.ParameterCode.StartsWith("G3_PF") && paramAndValue.ConfigurationValue != null)
                        {
                            var val = paramAndValue.ConfigurationValue as FENROBEXValue<float>;
                            if (val != null && val.Value > 1)
                            {
                                val.Value = 2 - val.Value;
                            }
                        }

                        cPTest = new ClientConfigurationParameterAndValue(paramAndValue, false, true);
                        G3PQMeasurementConfigurationViewModel G3PQTest = new G3PQMeasurementConfigurationViewModel(cPTest, true, true);
                        // Case-insensitive "m" in either model group switches the new view model
                        // to model-M translation.
                        if (_modelCodeGroup1.ToLower().Equals("m") || _modelCodeGroup2.ToLower().Equals("m"))
                        {
                            G3PQTest.IsModelMTranslation = true;
                        }

                        G3PQTest.IsChanged = false;
                        // set all as not nullable.
                        G3PQTest.AllowNullValues = false;
                        // some parameters need to have zero values. so it's important to set this property.
                        G3PQTest.AllowZero = true;
                        G3PQTest.AllowOnlyPositiveValues = false;
                        // A view model that starts editable stays editable only if this view is;
                        // one that starts read-only stays read-only.
                        if (G3PQTest.IsEditable == true)
                            G3PQTest.IsEditable = this.IsEditable;

                        G3PQTest.Invalidate();

                        G3PQTest.UpdateValueEvent += OnConfigurationChanged;

                        // The parameter's position in this header's list picks the column: below
                        // indexOfConfsCol2 it goes to the first column, at or above it to the
                        // second.
                        int indexOfConf = parameters.IndexOf(paramAndValue);

                        // Parameters whose value is NoValue of their type are neither registered
                        // in the node nor shown, so a later pass treats them as new again.
                        if (!paramAndValue.ConfigurationValue.Equals(new NoValue(paramAndValue.ConfigurationParameter.ParameterType)))
                        {
                            node.Configurations[cPTest.ConfigurationParameter] = G3PQTest;
                            if (indexOfConf >= indexOfConfsCol2)
                            {
                                // Second-column entries are shown only when the node has a header;
                                // otherwise the view model is registered but not displayed.
                                if (node.PQMeasurementHeader != null)
                                {
                                    // Only for the row-0 header, whose second column starts at
                                    // index 4: an ignored blank entry is added before the
                                    // parameter at index 4, and the export skips it.
                                    if (indexOfConf == 4 && indexOfConfsCol2 == 4)
                                    {
                                        ClientConfigurationParameterAndValue cPBlank = new ClientConfigurationParameterAndValue(paramAndValue, false, true);
                                        G3PQMeasurementBlankConfigurationViewModel G3PQTestBlank = new G3PQMeasurementBlankConfigurationViewModel(cPBlank, false, true);
                                        G3PQTestBlank.IsChanged = false;
                                        G3PQTestBlank.AllowNullValues = false;
                                        G3PQTestBlank.AllowZero = true;
                                        G3PQTestBlank.AllowOnlyPositiveValues = false;
                                        G3PQTestBlank.IsVisible = true;
                                        G3PQTestBlank.IsIgnoredConf = true;
                                        

                                        Dispatcher.Invoke(() =>
                                        {
                                            node.PQMeasurementHeader.ParametersCol2.Add(G3PQTestBlank);
                                        });
                                    }
                                    Dispatcher.Invoke(() =>
                                    {
                                        node.PQMeasurementHeader.ParametersCol2.Add(G3PQTest);
                                    });
                                }

                            }
                            else
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    // Insert by the parameter's position in the reply keeps the
                                    // first column in device order even when earlier entries were
                                    // skipped; an index past the current count appends at the end.
                                    node.PQMeasurementHeader.ParametersCol1.Insert(Math.Min(indexOfConf, node.PQMeasurementHeader.ParametersCol1.Count), G3PQTest);
                                }); 
                            }
                        }
                    }
                    else if (!paramAndValue.ConfigurationValue.Equals(prmVM.Value) && !prmVM.IsChanged && !prmVM.IsInvalid)
                    {
                        // Existing parameter: the shown value is replaced only when the reply
                        // differs, the user has not edited it and it is not invalid, so pending
                        // edits survive a refresh. After the same power-factor folding, the new
                        // value is also stored as the old value so it does not count as a change.
                        Dispatcher.Invoke(() =>
                        {
                            if (paramAndValue.ConfigurationParameter.ParameterCode.StartsWith("G3_PF") && paramAndValue.ConfigurationValue != null)
                            {
                                var val = paramAndValue.ConfigurationValue as FENROBEXValue<float>;
                                if (val != null && val.Value > 1)
                                {
                                    val.Value = 2 - val.Value;
                                }
                            }
                            prmVM.SetValue(paramAndValue.ConfigurationValue, false);
                            prmVM.SetValueAsOldValue(prmVM.Value);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first editable parameter that is invalid and sets InvalidMessage for
        /// it: the null message when its value is null and nulls are not allowed, otherwise the
        /// invalid-value message. A paired-enabled entry whose inner configuration is invalid also
        /// returns true but leaves InvalidMessage unchanged; read-only parameters never count.
        /// </summary>
        public override bool HasInvalidValues()
        {
            foreach (IConfigurationElement confEle in Parameters)
            {
                ConfigurationParameterViewModel cAndConf = confEle as ConfigurationParameterViewModel;
                if (cAndConf != null)
                {
                    if (!cAndConf.IsEditable || !cAndConf.IsInvalid)
                        continue;

                    if (cAndConf.Value == null && !cAndConf.AllowNullValues)
                    {
                        InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    }
                    else if (cAndConf.IsInvalid)
                    {
                        InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue", "Invalid value");
                    }
                    return true;
                }
                else if (confEle is PairedEnabledConfigurationViewModel && (confEle as PairedEnabledConfigurationViewModel).Configuration.IsInvalid)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Polls once a second through LoadConfigurationImpl. The token is checked only between
        /// iterations and is not passed to Task.Delay, so after cancellation a pending delay and
        /// one more reload can still run.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(1000);
                await this.LoadConfigurationImpl(base.Configuration);
            }
        }
        #endregion
    }
}
