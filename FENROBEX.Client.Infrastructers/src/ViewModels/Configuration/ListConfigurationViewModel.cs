/*
 * Loads the parameters of one configuration group from a server and keeps them as a single
 * display-ordered list of header rows, sub-header rows and parameter view models, then reports the
 * user's edits back. LoadConfigurationImpl chooses between a flat request, which clears and
 * rebuilds the list, and a grouped request, which is merged into the existing rows. ParametersMap
 * remembers which rows belong to which header, so Parameters and ParametersMap have to be changed
 * together. Every change to Parameters in the build and clear paths goes through
 * Dispatcher.Invoke. The change, validation, apply and export methods all walk Parameters in
 * order.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.G3.Enums;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.DinamicLoadedConfiguration;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
  public class ListConfigurationViewModel : DynamicLoadedConfigurationGroupBase
  {
    /// <summary>
    /// Maps a merged header key (header name, separator, order number) to its node: the header row,
    /// the parameter-to-view-model map and the list of special codes already handled. A later
    /// grouped load checks this map to reuse rows instead of adding them twice.
    /// </summary>
    public Dictionary<string, ParameterAdapterNode> ParametersMap { get; set; }

    public ListConfigurationViewModel(BaseDataSourceConfiguration configuration,string groupName, System.Windows.Threading.Dispatcher dispatcher)
      : base(configuration, groupName, dispatcher)
    {
      // Both collections start empty; the load path fills them, and ClearParameters empties both.
      this.Parameters = new RangeObservableCollection<IConfigurationElement>();
      this.ParametersMap = new Dictionary<string, ParameterAdapterNode>();
    }

    /// <summary>
    /// Flat list in display order that mixes header rows, sub-header rows and parameter view
    /// models. Headers are found by position, and each parameter row is inserted relative to its
    /// header's index.
    /// </summary>
    public RangeObservableCollection<IConfigurationElement> Parameters { get; protected set; }

    /// <summary>
    /// On error this returns before ShowExport is set, so ShowExport keeps its previous value.
    /// </summary>
    protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
    {
      Version version = this.ConfigurationService.GetServer(dsConf.ServerKey).GetVersion();
      // A null version does not count as old. A non-server configuration on a server of unknown
      // version therefore takes the grouped-header path.
      if ((version != null && version < new Version(FENROBEXClientGlobals.MIN_VERSION_FOR_CONFIGURATION_HEADERS)) || this.Configuration is ServerDataSourceConfiguration)
      {
        // The flat path always rebuilds from nothing, so old rows and their event subscriptions
        // are dropped first.
        this.ClearParameters();
        var response = await this.ConfigurationService.GetConfiguration(this.Configuration);
        if (response.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
        {
          this.VisualState = WizardVisualState.Error;
          this.NotificationMessage = response.ResponseStatus.Description();
          return;
        }

        BuildParameters(response.Response);
        this.NotificationMessage = string.Empty;
        this.VisualState = WizardVisualState.Idle;
      }
      else
      {
        // newer version expect to have GetAllHeadersAndConfigurationsByGroup
       var response = await this.ConfigurationService.GetAllHeadersAndConfigurationsByGroup(this.Configuration);
        // The grouped path does not clear anything; BuildParameters merges the result into the
        // rows already shown. A successful response with no header keys is treated as a general
        // error.
        if (response.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK || response.Response.Keys.Count == 0)
        {
          if (response.ResponseStatus == FENROBEX.Data.Common.PQZStatus.TIME_OUT)
          {
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_TimeOut", "Timeout");
            this.VisualState = WizardVisualState.Error;
          }
          else
          {
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_PQZStatus_GENERAL_ERROR", "General error");
            this.VisualState = WizardVisualState.Error;
          }
          return;
        }

        BuildParameters(response.Response);
        this.NotificationMessage = string.Empty;
        this.VisualState = WizardVisualState.Idle;
      }
      // The check compares the exact runtime type, so a subclass of G3DeviceConfigurationViewModel
      // gets false.
      if (this.GetType() == typeof(G3DeviceConfigurationViewModel))
      {
        ShowExport = true;
      }
      else
      {
        ShowExport = false;
      }
    }

    /// <summary>
    /// Merges the grouped response into Parameters and ParametersMap. Keys are regrouped and sorted
    /// by header order, rows that are no longer present are removed, and new rows are inserted
    /// after their header. Rows that already exist only get their values refreshed, and only when
    /// they hold no user edit.
    /// </summary>
    protected virtual void BuildParameters(Dictionary<string, ConfigurationParameterAndValueContainer> headerResponce)
    {
    // collection with sorted headers
    Dictionary<string, ConfigurationParameterAndValueContainer> sotedHeaders = new Dictionary<string, ConfigurationParameterAndValueContainer>();

    Dictionary<string, ConfigurationParameterAndValueContainer> headerContainersResult = new Dictionary<string, ConfigurationParameterAndValueContainer>();
    Dictionary<string, ConfigurationParameterAndValueContainer> rawConfigurationContainers = new Dictionary<string, ConfigurationParameterAndValueContainer>();

    List<string> headerSortedList;

    HashSet<string> headersList = new HashSet<string>();

      try
      {
        foreach (var container in headerResponce.Keys)
        {
          // The text before the first separator is the header name, and the text after it is the
          // order number.
          string[] splittedKey = container.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR);

          if (splittedKey.Length > 0)
          {
            headersList.Add(splittedKey[0]);
            // A key with exactly one separator is kept as it is. Any other key, including one with
            // no separator, is rebuilt as header, separator and "1". Two such keys for the same
            // header then overwrite each other, and the last one read wins.
            if (splittedKey.Length == 2)
            {
              rawConfigurationContainers[splittedKey[0] + ConfigurationParametersUtils.HEADERS_SEPARATOR + splittedKey[1]] = headerResponce[container];
            }
            else
            {
              // set default as 1
              rawConfigurationContainers[splittedKey[0] + ConfigurationParametersUtils.HEADERS_SEPARATOR.ToString() + "1"] = headerResponce[container];

            }
          }
        }

        // Each header name ends up with one merged container stored under the first raw key the
        // dictionary gives for that header. For example, a header A with orders 2 and 5 and a bare
        // header B give keys A·2, A·5 and B·1. A's two containers are joined under whichever A key
        // comes first.
        foreach (var headerName in headersList)
        {
          var duplicateEntries = new ConfigurationParameterAndValueContainer();
          headerContainersResult[rawConfigurationContainers.Keys.First(x => x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[0] == headerName)] = duplicateEntries;
          // group configuration by common header
          foreach (var headerOrder in (rawConfigurationContainers.Keys.Where(x => x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[0] == headerName)))
          {
            duplicateEntries.AddRange(rawConfigurationContainers[headerOrder]);
          }

        }

        try
        {
          // Sorts headers by their order number. If the text does not parse, TryParse leaves 0, so
          // that header sorts before order 1. In the example above, B·1 comes before A·2.
          headerSortedList = headerContainersResult.Keys.OrderBy(x => 
          {
            int y;
            int.TryParse(x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[1], out y);
            return y; 
          }).ToList();
        }
        catch(Exception)
        {
          // Fallback that sorts the order numbers as text instead of as integers.
          headerSortedList = headerContainersResult.Keys.OrderBy(x => x.Split(ConfigurationParametersUtils.HEADERS_SEPARATOR)[1]).ToList();
        }

        foreach (var header in headerSortedList)
        {
          sotedHeaders[header] = headerContainersResult[header];
        }

        foreach (string configurationContainer in sotedHeaders.Keys)
        {
          ConfigurationHeaderViewModel headerVM = null;
          ParameterAdapterNode configurations;
          // A header seen for the first time gets a new header row and node. A header seen on an
          // earlier load reuses its existing row, so the header is not added a second time.
          if (!this.ParametersMap.TryGetValue(configurationContainer, out configurations))
          {
            string headerName = ConfigurationParametersUtils.GetHeaderName(configurationContainer);
            headerVM = new ConfigurationHeaderViewModel(headerName);
            // The common-configurations container gets a header view model and a node, but its
            // header row is never added to Parameters.
            if (configurationContainer != ConfigurationParametersUtils.COMMON_CONFIGURATIONS)
            {
              this.Dispatcher.Invoke(() =>
              {
                this.Parameters.Add(headerVM);
              });
            }

            configurations = new ParameterAdapterNode(headerVM, null);
            this.ParametersMap[configurationContainer] = configurations;
          }
          else
          {
            headerVM = this.ParametersMap[configurationContainer].Header;
          }

          // Insert positions count from the header's index. A header that is not in Parameters,
          // such as the common one, falls back to 0.
          int headerOffset= headerVM==null ? 0: Parameters.IndexOf(headerVM);
          if(headerOffset<0)
          {
            headerOffset = 0;
          }
          // Runs before the insert loop, so rows for parameters the server no longer sends are
          // removed before new indices are worked out.
          RemoveUnnecessaryConfigurations(sotedHeaders, configurationContainer, configurations);

          // The order of this list gives each parameter's position under its header. Index i is
          // inserted at headerOffset + i + 1. For example, with the header at 4, the third
          // parameter (index 2) goes to position 7.
          var receivedConfigurations = sotedHeaders[configurationContainer].GetAllConfigurationsParameter().ToList();

          foreach (var newConf in sotedHeaders[configurationContainer].GetAllConfigurationsParameterAndValues())
          {
            ConfigurationParameterViewModel prmVM;
            // Parameters not yet in the node are created or treated as special codes. Parameters
            // already in the node only get a value refresh in the else branch.
            if (!configurations.HasConfiguration(newConf.ConfigurationParameter, out prmVM))
            {
              // The sub-header codes below become title rows instead of editable parameters. They
              // are never stored in the node's Configurations, so IgnoredConfsList is what stops a
              // second load from inserting them again.
              switch (newConf.ConfigurationParameter.ParameterCode)
              {
                case "G3_MAIN_CT_POLARITY":
                  if (!configurations.IgnoredConfsList.Contains("G3_MAIN_CT_POLARITY"))
                  {
                    var subHeader = new ConfigurationSubHeaderViewModel(TranslationManager.Instance.TranslateOrSetDefault("G3_MAIN_CT_POLARITY", "Main CT polarity"));
                    int indexOfConf =  receivedConfigurations.IndexOf(newConf.ConfigurationParameter);
                    this.Dispatcher.Invoke(() =>
                    {
                      this.Parameters.Insert(headerOffset+(++indexOfConf), subHeader);
                    });

                    configurations.IgnoredConfsList.Add("G3_MAIN_CT_POLARITY");
                  }
                  continue;

                case "G3_CAP_CT_POLARITY":
                  if (!configurations.IgnoredConfsList.Contains("G3_CAP_CT_POLARITY"))
                  {
                    var subHeader = new ConfigurationSubHeaderViewModel(TranslationManager.Instance.TranslateOrSetDefault("G3_CAP_CT_POLARITY", "Caps CT polarity"));
                    int indexOfConf = receivedConfigurations.IndexOf(newConf.ConfigurationParameter);
                    this.Dispatcher.Invoke(() =>
                    {
                      this.Parameters.Insert(headerOffset+(++indexOfConf), subHeader);
                    });

                    configurations.IgnoredConfsList.Add("G3_CAP_CT_POLARITY");
                  }
                  continue;

                case "G3_System_Layout_Header":
                  if (!configurations.IgnoredConfsList.Contains("G3_System_Layout_Header"))
                  {
                    var subHeader = new ConfigurationSubHeaderViewModel(TranslationManager.Instance.TranslateOrSetDefault("G3_System_Layout_Header", "System layout"));
                    int indexOfConf = receivedConfigurations.IndexOf(newConf.ConfigurationParameter);
                    this.Dispatcher.Invoke(() =>
                    {
                      this.Parameters.Insert(headerOffset+(++indexOfConf), subHeader);
                    });
                    configurations.IgnoredConfsList.Add("G3_System_Layout_Header");
                  }
                  continue;

                case "G3_Errors_Detection_Header":
                  if (!configurations.IgnoredConfsList.Contains("G3_Errors_Detection_Header"))
                  {
                    var subHeader = new ConfigurationSubHeaderViewModel(TranslationManager.Instance.TranslateOrSetDefault("G3_Errors_Detection_Header", "Errors Detection"));
                    int indexOfConf = receivedConfigurations.IndexOf(newConf.ConfigurationParameter);
                    this.Dispatcher.Invoke(() =>
                    {
                      this.Parameters.Insert(headerOffset+(++indexOfConf), subHeader);
                    });
                    configurations.IgnoredConfsList.Add("G3_Errors_Detection_Header");
                  }
                  continue;

                // This row is always read-only. It is inserted like a parameter but not stored in
                // Configurations, so later loads neither update it nor remove it through
                // RemoveUnnecessaryConfigurations.
                case "G3_CAPACITORS_ENABLED":

                  if (!configurations.IgnoredConfsList.Contains("G3_CAPACITORS_ENABLED"))
                  {
                    // Any value other than 0 or 1 is replaced with 0 before the view model is
                    // built.
                    if (!newConf.ConfigurationValue.Equals(new FENROBEXValue<ushort>(0, FENROBEXType.UINT1)) &&
                        !newConf.ConfigurationValue.Equals(new FENROBEXValue<ushort>(1, FENROBEXType.UINT1)))
                    {
                      var fenrobexValue = new FENROBEXValue<ushort>(0, FENROBEXType.UINT1);
                      newConf.ConfigurationValue = fenrobexValue;
                    }
                    var advancedConfiguration = new FENROBEX.Client.Infrastructers.Data.Configurations.ClientConfigurationParameterAndValue(newConf,false, true);
                    var report = ConfigurationParameterFactory.CreateParameter(advancedConfiguration);
                    if (report.IsEditable)
                    {
                      report.IsEditable = false;
                    }
                    report.Invalidate();
                    report.UpdateValueEvent += OnConfigurationChanged;

                    int indexOfConf = receivedConfigurations.IndexOf(advancedConfiguration.ConfigurationParameter);
                    this.Dispatcher.Invoke(() =>
                    {
                      this.Parameters.Insert(headerOffset+(++indexOfConf), report);
                    });

                    configurations.IgnoredConfsList.Add("G3_CAPACITORS_ENABLED");
                  }
                  continue;
                // A normal parameter. Its editability is the factory's editability ANDed with the
                // view model's IsEditable, and it is recorded in the node so later loads can find
                // it.
                default:
                  // sorted configuration - > we need to find proper index
                  ClientConfigurationParameterAndValue clientConfiguration = new ClientConfigurationParameterAndValue(newConf,false, true);
                  ConfigurationParameterViewModel vm = ConfigurationParameterFactory.CreateParameter(clientConfiguration);
                  if (vm.IsEditable)
                  {
                    vm.IsEditable = this.IsEditable;
                  }
                  vm.Invalidate();
                  vm.UpdateValueEvent += OnConfigurationChanged;
                  configurations.Configurations[clientConfiguration.ConfigurationParameter] = vm;

                  int indexOfConfParamer = receivedConfigurations.IndexOf(clientConfiguration.ConfigurationParameter);

                  // Common rows use the raw index with no header offset, because no header row is
                  // placed before them.
                  if(configurations.Header.DisplayName == "CommonConfigurations")
                  {
                    this.Dispatcher.Invoke(() =>
                    {
                      this.Parameters.Insert(indexOfConfParamer, vm);
                    });
                  }
                  else
                  {
                    this.Dispatcher.Invoke(() =>
                    {
                      this.Parameters.Insert(headerOffset+(++indexOfConfParamer), vm);
                    });
                  }
                  
                  break;
              }
            }
            else if (!newConf.ConfigurationValue.Equals(prmVM.Value) && !prmVM.IsChanged)
            {
              // A server value is applied only when it differs and the user has not edited the
              // row. An invalid row is refreshed only if its value is null. The new value is also
              // stored as the old value, so IsChanged stays false.
              if (!prmVM.IsInvalid || prmVM.Value == null)
              {
                this.Dispatcher.Invoke(() =>
                {
                    prmVM.SetValue(newConf.ConfigurationValue, false);
                    prmVM.SetValueAsOldValue(prmVM.Value);
                });
              }
            }
          }

          // G3DEvice
          ConfigurationParameterViewModel manualConnectionStepsParam;
          ConfigurationParameterViewModel groupInstalledParam;
          // Both parameters must be in the same header node. A null operation mode counts as
          // Automatic. Manual makes the steps editable, Automatic makes them read-only, and any
          // other text leaves editability unchanged.
          if (configurations.HasConfiguration(new CustomConfiguration("G3_Operation_mode", FENROBEXType.UINT1), out groupInstalledParam) &&
              configurations.HasConfiguration(new CustomConfiguration("G3_MANUAL_CONNECTED_STEPS", FENROBEXType.UINT1), out manualConnectionStepsParam))
          {

            string conf= OperationModeEnum.Automatic.Description();
            if (groupInstalledParam?.Value != null)
            {
              conf = groupInstalledParam?.Value.ToString();
            }

            if (conf == OperationModeEnum.Manual.Description())
            {
              manualConnectionStepsParam.IsEditable = true;
            }
            else if (conf == OperationModeEnum.Automatic.Description())
            {
              manualConnectionStepsParam.IsEditable = false;
            }
          }
        }

        // Whatever value G3_GroupsInstalled holds becomes the upper bound for
        // G3_MANUAL_CONNECTED_STEPS, and the lower bound is 0. If that value is not a ushort
        // FENROBEXValue, the cast gives null and the maximum is set to null.
        var networkNominalVoltage = this.Parameters.FirstOrDefault(c => c is ConfigurationParameterViewModel && (c as ConfigurationParameterViewModel).Parameter.ParameterCode.StartsWith("G3_GroupsInstalled")) as ConfigurationParameterViewModel;
        // Both lookups scan the whole Parameters list, match the first row whose code starts with
        // the given prefix, and skip non-parameter rows.
        var maxGroupsInstalled = this.Parameters.FirstOrDefault(c => c is ConfigurationParameterViewModel && (c as ConfigurationParameterViewModel).Parameter.ParameterCode.StartsWith("G3_MANUAL_CONNECTED_STEPS")) as ConfigurationParameterViewModel;
        if (networkNominalVoltage != null)
        {
          var networkNominalValue = networkNominalVoltage.Value as FENROBEXValue<ushort>;
          if (maxGroupsInstalled != null)
          {
            var maxGroupsConfig = maxGroupsInstalled.Parameter as CustomConfiguration;
            if (maxGroupsConfig != null && maxGroupsConfig.Details != null)
            {
              maxGroupsConfig.Details.MaxValue = networkNominalValue;
              maxGroupsConfig.Details.MinValue = new FENROBEXValue<ushort>(0, FENROBEXType.UINT1);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception is logged and swallowed, so Parameters may be left partly built, with no
        // error state set.
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Removes every row of a node whose parameter is missing from the newly received container,
    /// both from Parameters and from the node's map.
    /// </summary>
    private void RemoveUnnecessaryConfigurations(Dictionary<string, ConfigurationParameterAndValueContainer> sortedDictionary, string header, ParameterAdapterNode node)
    {
      if (node != null && node.Configurations != null)
      {
        var boundConfigurations = sortedDictionary[header].GetAllConfigurationsParameter();
        // Loops over a copy of the keys, because keys are removed from node.Configurations inside
        // the loop.
        foreach (var param in node.Configurations.Keys.ToList())
        {
          if (!boundConfigurations.Contains(param))
          {
            this.Dispatcher.Invoke(() =>
            {
              this.Parameters.Remove(node.Configurations[param]);
            });
            node.Configurations.Remove(param);
          }
        }
      }
    }

    /// <summary>
    /// Flat-path builder. It does not clear anything, so the caller clears first. View models are
    /// created on the calling thread and added in one AddRange on the dispatcher.
    /// </summary>
    protected virtual void BuildParameters(IEnumerable<IClientConfigurationParameterAndValue> responce)
    {
      try
      {
        List<IConfigurationElement> elemetns = new List<IConfigurationElement>();
        foreach (var newConf in responce)
        {
          ConfigurationParameterViewModel vm = ConfigurationParameterFactory.CreateParameter(newConf);
          if (vm.IsEditable)
          {
            vm.IsEditable = this.IsEditable;
          }
          vm.Invalidate();
          vm.UpdateValueEvent += OnConfigurationChanged;
          elemetns.Add(vm);
        }

        this.Dispatcher.Invoke(() =>
        {
          this.Parameters.AddRange(elemetns);
          if (this.Parameters != null && this.Parameters.Count > 0)
          {
            var networkFrequency = this.Parameters.FirstOrDefault(c => c is ConfigurationParameterViewModel && (c as ConfigurationParameterViewModel).Parameter.ParameterCode.StartsWith("STD_IS_ANALYTICS_ENABLED")) as ConfigurationParameterViewModel;
            if (networkFrequency != null)
            {
              this.Parameters.Remove(networkFrequency);
              // Inserting at Count appends, so the analytics-enabled row is always moved to the
              // end of the list.
              this.Parameters.Insert(this.Parameters.Count, networkFrequency);
            }
          }
        });
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Detaches OnConfigurationChanged from every parameter row before the rows are dropped. It
    /// also clears ParametersMap, so the next grouped load creates all header rows again.
    /// </summary>
    protected virtual void ClearParameters()
    {
      foreach (var param in this.Parameters)
      {
        ConfigurationParameterViewModel paramVm = param as ConfigurationParameterViewModel;
        if (paramVm != null)
        {
          paramVm.UpdateValueEvent -= OnConfigurationChanged;
        }
      }
      this.Dispatcher.Invoke(() =>
      {
        this.Parameters.Clear();
      });
      ParametersMap.Clear();
    }

    /// <summary>
    /// Empty hook. Every parameter view model created here is subscribed to it, so subclasses can
    /// override it to react to edits.
    /// </summary>
    protected virtual void OnConfigurationChanged(object sender, ConfigurationUpdateArgs e)
    {
    }

    /// <summary>
    /// Only plain parameter rows are checked; header, sub-header and paired rows are never reported
    /// as changed.
    /// </summary>
    public override bool IsConfigurationChanged()
    {
      foreach (var element in this.Parameters)
      {
        ConfigurationParameterViewModel param = element as ConfigurationParameterViewModel;
        if (param != null && param.IsChanged)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Calls LoadNewValues on each plain parameter row. Paired rows are skipped, and exceptions are
    /// logged and swallowed.
    /// </summary>
    public override void CancelChanged()
    {
      try
      {
        foreach (var element in this.Parameters)
        {
          ConfigurationParameterViewModel param = element as ConfigurationParameterViewModel;
          if (param != null)
          {
            param.LoadNewValues();
          }
        }
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Parameters listed in notUpdatedValues go back to their old values, and all others take their
    /// new values. A null list is treated as empty, so every row takes its new values.
    /// </summary>
    public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
    {
      try
      {
        HashSet<ConfigurationParameterBase> diff = null;

        if (notUpdatedValues != null)
        {
          // Matching uses the HashSet's equality on ConfigurationParameterBase, not reference
          // identity of the view models.
          diff = new HashSet<ConfigurationParameterBase>(notUpdatedValues);
        }
        else
        {
          diff = new HashSet<ConfigurationParameterBase>();
        }

        foreach (var element in this.Parameters)
        {
          ConfigurationParameterViewModel param = element as ConfigurationParameterViewModel;
          if (param != null)
          {
            if (diff.Contains(param.Parameter))
            {
              param.LoadOldValues();
            }
            else
            {
              param.LoadNewValues();
            }
          }
          else if (element is PairedEnabledConfigurationViewModel)
          {
            PairedEnabledConfigurationViewModel combined = element as PairedEnabledConfigurationViewModel;

            if (diff.Contains(combined.EnableConfiguration.Parameter))
            {
              combined.EnableConfiguration.LoadOldValues();
            }
            else
            {
              combined.EnableConfiguration.LoadNewValues();
            }

            if (diff.Contains(combined.Configuration.Parameter))
            {
              combined.Configuration.LoadOldValues();
            }
            else
            {
              combined.Configuration.LoadNewValues();
            }
          }
        }
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Returns every plain row and both parts of every paired row to their old values. Header rows
    /// are left untouched.
    /// </summary>
    public override void RestoreOldValues()
    {
      foreach (var element in this.Parameters)
      {
        ConfigurationParameterViewModel param = element as ConfigurationParameterViewModel;
        if (param != null)
        {
          param.LoadOldValues();
        }
        else if (element is PairedEnabledConfigurationViewModel)
        {
          PairedEnabledConfigurationViewModel combined = element as PairedEnabledConfigurationViewModel;
          combined.Configuration.LoadOldValues();
          combined.EnableConfiguration.LoadOldValues();
        }
      }
    }

    /// <summary>
    /// Stops at the first invalid row. A plain row counts only if it is editable, while a paired
    /// row counts only by its Configuration part, whatever its editability.
    /// </summary>
    public override bool HasInvalidValues()
    {
      foreach (var element in this.Parameters)
      {
        ConfigurationParameterViewModel param = element as ConfigurationParameterViewModel;
        if (param != null)
        {
          if (param.IsEditable && param.IsInvalid)
          {
            // InvalidMessage is set only for a disallowed null. For other kinds of invalid value
            // it keeps whatever it held before.
            if (param.Value == null && !param.AllowNullValues)
            {              
              InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed"); 
            }
            return true;
          }
        }
        else if (element is PairedEnabledConfigurationViewModel)
        {
          if ((element as PairedEnabledConfigurationViewModel).Configuration.IsInvalid)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Collects only edited plain parameter rows; paired rows are not added.
    /// </summary>
    public override ChangedConfigurationsBase GetUpdatedValues()
    {
      ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();
      foreach (var element in this.Parameters)
      {
        ConfigurationParameterViewModel param = element as ConfigurationParameterViewModel;
        if (param != null)
        {
          if (param.IsChanged)
          {
            result.Add(param.Parameter, param.Value);
          }
        }
      }

      // The server case is checked first, so any ServerDataSourceConfiguration uses its
      // ServerGroup as the group.
      if (this.Configuration is ServerDataSourceConfiguration)
      {
        return new ServerChangedConfiguration()
        {
          ServerKey = this.Configuration.ServerKey,
          Group = (this.Configuration as ServerDataSourceConfiguration).ServerGroup,
          UpdatedValues = result
        };
      }

      if (this.Configuration is ComponentDataSourceConfiguration)
      {
        ComponentChangedConfiguration componentChangedConfiguration = new ComponentChangedConfiguration();
        ComponentDataSourceConfiguration thisConfiguration = this.Configuration as ComponentDataSourceConfiguration;
        componentChangedConfiguration.ServerKey = this.Configuration.ServerKey;
        componentChangedConfiguration.Group = this.Configuration.GroupCode;
        componentChangedConfiguration.UpdatedValues = result;
        // Copies the component list, so later changes to the configuration's list do not affect
        // this result.
        componentChangedConfiguration.Components = new List<Guid>(thisConfiguration.Components);
        return componentChangedConfiguration;
      }

      // Any other configuration kind gives null, even when edits exist.
      return null;
    }

    /// <summary>
    /// Empty override; with no await, the returned task is already finished when the method
    /// returns.
    /// </summary>
    protected override async Task StartRefresh(System.Threading.CancellationToken ct)
    {
    }

    /// <summary>
    /// Empty override; this view model does no clean-up on exit.
    /// </summary>
    protected override void OnExit(object arg)
    {
    }
  }
}
