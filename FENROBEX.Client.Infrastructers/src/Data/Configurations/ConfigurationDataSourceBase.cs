/*
 * Keeps client-side parameter/value entries grouped by name, along with the edited values, a set
 * of tag parameters and a set of invalid parameters. UpdateConfigurationProperty changes the
 * matching entries and records the value. GetUpdatedConfigurationProperties exports the recorded
 * edits, and ClearUpdateValues drops them. The tag set drives the SignAsTag flags. The invalid set
 * drives the validity checks and GetInvalidMessage, and changes to it raise ConfigurationChanged.
 * The class never fills the group dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class ConfigurationDataSourceBase : IConfigurationDataSource
  {
    /// <summary>
    /// Maps a group name to its entries. Because nothing here adds to it, a fresh instance returns
    /// an empty list for every group.
    /// </summary>
    protected Dictionary<string, List<ClientConfigurationParameterAndValue>> _configurationParametersGroups;
    /// <summary>
    /// Holds edited values keyed by parameter. A second edit to the same parameter replaces the
    /// first, and any entry makes IsDataSourceChanged true.
    /// </summary>
    protected Dictionary<ConfigurationParameterBase, BaseValue> _updatedValues;
    internal const string DATABASE_GROUP = "DataBase";
    private string _deviceType;

    public ConfigurationDataSourceBase()
    {
      _configurationParametersGroups =
        new Dictionary<string, List<ClientConfigurationParameterAndValue>>();
      _updatedValues = new Dictionary<ConfigurationParameterBase, BaseValue>();
      TagMap = new HashSet<ConfigurationParameterBase>();
      InvalidParameterMap = new HashSet<ConfigurationParameterBase>();
    }

    protected HashSet<ConfigurationParameterBase> TagMap { get; set; }

    protected HashSet<ConfigurationParameterBase> InvalidParameterMap { get; set; }

    /// <summary>
    /// Replaces the tag set, then sets SignAsTag on every entry in every group to whether its
    /// parameter is tagged. A null argument only empties the set. An empty result skips the loop,
    /// so the existing flags stay as they are.
    /// </summary>
    public void SetTags(IEnumerable<ConfigurationParameterBase> newTagsMap)
    {
      if (TagMap != null)
      {
        TagMap.Clear();
        if (newTagsMap != null)
        {
          TagMap = new HashSet<ConfigurationParameterBase>(newTagsMap);
        }
      }
      if (TagMap.Count > 0)
      {
        foreach (var configurationParametersGroup in _configurationParametersGroups.Values)
        {
          foreach (var cc in configurationParametersGroup)
          {
            cc.SignAsTag = TagMap.Contains(cc.ConfigurationParameter);
          }
        }
      }
    }

    public bool IsDataSourceValid
    {
      get { return InvalidParameterMap.Count == 0; }
    }

    /// <summary>
    /// Returns a new list, so callers cannot change the stored group, and an unknown group gives an
    /// empty list. The database group is sorted with DBGroupComprarer.
    /// </summary>
    public virtual IEnumerable<IClientConfigurationParameterAndValue> GetConfigurationPropertiesByGroup(string group)
    {
      var list = new List<IClientConfigurationParameterAndValue>();
      if (_configurationParametersGroups.ContainsKey(group))
      {
        list.AddRange(_configurationParametersGroups[group]);
      }
      if (@group == DATABASE_GROUP)
      {
        var sortedList = new List<IClientConfigurationParameterAndValue>(list);
        sortedList.Sort(new DBGroupComprarer());
        return sortedList;
      }
      return list;
    }

    private static readonly StandardConfiguration _dbUserNameParameter = new StandardConfiguration(
      FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_USER_NAME, FENROBEX.Data.Configurations.Enums.FENROBEXType.ASCII);

    private static readonly StandardConfiguration _dbUserPasswordParameter = new StandardConfiguration(
      FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_PASSWORD, FENROBEX.Data.Configurations.Enums.FENROBEXType.ASCII);

    private static readonly StandardConfiguration _dbTYpe =
      StandardConfigurationMapping.Instance.GetParameterBase(
        FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.DataBaseType) as StandardConfiguration;

    /// <summary>
    /// Tracing the comparisons: the database type sorts after everything. The user name sorts after
    /// other parameters but before the password, and the password sorts after other parameters. So
    /// the database group ends with user name, password, then database type.
    /// </summary>
    internal class DBGroupComprarer : IComparer<IClientConfigurationParameterAndValue>
    {
      public int Compare(IClientConfigurationParameterAndValue x, IClientConfigurationParameterAndValue y)
      {
        if (x == y) return 0;
        if (x.ConfigurationParameter.Equals(_dbTYpe))
         return 1;
        if(y.ConfigurationParameter.Equals(_dbTYpe))
          return -1;
        if (x.ConfigurationParameter.Equals(_dbUserNameParameter))
        {
          if(y.ConfigurationParameter.Equals(_dbUserPasswordParameter))
            return -1;
          return 1;
        }
        if (y.ConfigurationParameter.Equals(_dbUserNameParameter))
        {
          if (x.ConfigurationParameter.Equals(_dbUserPasswordParameter))
            return 1;
          return -1;
        }
        if (x.ConfigurationParameter.Equals(_dbUserNameParameter) || x.ConfigurationParameter.Equals(_dbUserPasswordParameter))
          return 1;
        if (y.ConfigurationParameter.Equals(_dbUserNameParameter) || y.ConfigurationParameter.Equals(_dbUserPasswordParameter))
          return -1;
        return -1;
      }
    }

    /// <summary>
    /// The value is recorded in _updatedValues even when the group or the parameter is not found
    /// among the entries.
    /// </summary>
    public virtual void UpdateConfigurationProperty(string group, BaseValue value, ConfigurationParameterBase parametr)
    {
      List<ClientConfigurationParameterAndValue> list;
      if (_configurationParametersGroups.TryGetValue(group, out list))
      {
        foreach (var clientConfigurationParameterAndValue in list)
        {
          if(clientConfigurationParameterAndValue.ConfigurationParameter.Equals(parametr))
            clientConfigurationParameterAndValue.UpdateValue(value);
        }
      }
      _updatedValues[parametr] = value;
    }

    public void FireDataSouceChanged()
    {
      if (ConfigurationChanged != null)
      {
        ConfigurationChanged(this, EventArgs.Empty);
      }
    }

    public virtual bool IsDataSourceChanged
    {
      get { return _updatedValues.Count > 0; }
    }

    public virtual void ClearUpdateValues()
    {
      _updatedValues.Clear();
    }

    public event EventHandler<EventArgs> ConfigurationChanged;

    /// <summary>
    /// Builds a new container from the recorded edits, so edits made later do not show up in an
    /// earlier result.
    /// </summary>
    public ConfigurationParameterAndValueContainer GetUpdatedConfigurationProperties()
    {
      var updatedValues = new ConfigurationParameterAndValueContainer();
      foreach (var keyValuePair in _updatedValues)
      {
        updatedValues.Add(keyValuePair.Key, keyValuePair.Value);
      }
      return updatedValues;
    }


    protected void RaiseDataChangeEvent()
    {
      if(ConfigurationChanged != null)
        ConfigurationChanged(this, EventArgs.Empty);
    }


    /// <summary>
    /// Each entry is wrapped with false as the second constructor argument and the negation of
    /// signAsReadonly as the third, so the default call passes true.
    /// </summary>
    public static List<ClientConfigurationParameterAndValue> CreateClientConfigurationList(ConfigurationParameterAndValueContainer configurations,bool signAsReadonly = false)
    {
      var cconfigurations = new List<ClientConfigurationParameterAndValue>();

      foreach (ConfigurationParameterAndValue configurationParameterAndValue in configurations)
      {
        cconfigurations.Add(
          new ClientConfigurationParameterAndValue(configurationParameterAndValue, false, signAsReadonly == false));
      }
      return cconfigurations;
    }

    /// <summary>
    /// Adding a parameter that is already invalid raises no event. RemoveInvalidParameter raises
    /// one even when the parameter was absent.
    /// </summary>
    public void AddInvalidParameter(ConfigurationParameterBase configurationParameterBase)
    {
      if (!InvalidParameterMap.Contains(configurationParameterBase))
      {
        InvalidParameterMap.Add(configurationParameterBase);
        RaiseDataChangeEvent();
      }
      
    }

    public void RemoveInvalidParameter(ConfigurationParameterBase configurationParameterBase)
    {
      InvalidParameterMap.Remove(configurationParameterBase);
      RaiseDataChangeEvent();
    }

    public bool HasInvalidValues
    {
      get { return InvalidParameterMap.Count > 0; }
    }

    public IEnumerable<Guid> GetSelectedComponents()
    {
      return new List<Guid>();
    }

    public virtual string GetDeviceType()
    {
      return _deviceType;
    }

    public void SetDeviceType(string type)
    {
      _deviceType = type;
    }

    public void RemoveUpdatedConfigurations(ConfigurationParameterBase configurationParameterBase)
    {
    }

    /// <summary>
    /// Example: with invalid parameters A and B, the text is the translated prefix followed by "  A
    /// ; B ;", and the final ";" is trimmed. With none, only the space after the prefix is trimmed.
    /// </summary>
    public string GetInvalidMessage()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append(Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_ComponentWorkspace_ErrorMessageInvalidConfigurationsMessage", "There are configurations with invalid values:"));
      sb.Append(" ");
      foreach (ConfigurationParameterBase configurationParameterBase in InvalidParameterMap)
      {
        sb.Append(" ");
        sb.Append(CommonUI.Utils.Common.Translate(configurationParameterBase));
        sb.Append(" ");
        sb.Append(";");
      }
      if (sb.Length > 0)
      {
        sb.Remove(sb.Length - 1, 1);
      }
      return sb.ToString();
    }

    public ServerCompositeKey ServerKey { get; set; }
  }
}
