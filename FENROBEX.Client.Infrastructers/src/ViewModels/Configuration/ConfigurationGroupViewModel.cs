/*
 * Shows one named group of configuration parameters from an IConfigurationDataSource as a list of
 * parameter view models and writes each valid edit back to that source under the group.
 * LoadParameters fills Parameters from the source, adjusts editability for a few standard
 * parameters, subscribes OnUpdateValue to each item, and adds them in the group's sort order.
 * ClearParameters removes those subscriptions before the list is emptied, and AssignDataSource,
 * Reload and CleanUp are built on these two. ValidateTagsPermissions can then lock items for
 * non-admin users, and a double click can publish a navigation event to the setup module.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ModuleNavigation;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ConfigurationGroupViewModel : BaseNamedViewModel, IConfigurationGroup, INotifyDoubleClick
    {
        private const string GROUP_NAME_PATTERN = "Inf_ConfigurationSectonName_";
        private bool _isEditable = true;
        private readonly IEventAggregator _eventAggregator;
        protected IConfigurationService _service;
        protected IConfigurationDataSource _configurationsDataSource;
        protected string _group;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationGroupViewModel(string groupName, IConfigurationDataSource configurations, 
            bool shouldChangesBeIgnored = false, bool isEditable = true)
            : base(groupName)
        {
            // The translation key is the prefix plus the group name, and the raw group name is the
            // fallback, so a group with no translation shows its own name.
            this.DisplayName = TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + groupName, groupName);

            var ioc = ServiceLocator.Current;
            _eventAggregator = ioc.GetInstance<IEventAggregator>();
            _service = ServiceLocator.Current.GetInstance<IConfigurationService>();

            // Parameters, _group and IsEditable are set before LoadParameters runs, because
            // loading reads the group, fills the collection and copies IsEditable onto every item.
            _configurationsDataSource = configurations;
            this.Parameters = new ObservableCollection<IConfigurationElement>();
            _group = groupName;
            this.IsEditable = isEditable;
            LoadParameters(shouldChangesBeIgnored);
        }

        protected virtual ConfigurationParameterViewModel CreateParameter(bool shouldChangesBeIgnored, IClientConfigurationParameterAndValue paramAndValue)
        {
            // The class itself does not implement ISupportParameterAddingDynamicly, so this passes
            // null unless a derived class implements it.
            return ConfigurationParameterFactory.CreateParameter(paramAndValue, shouldChangesBeIgnored, _configurationsDataSource, this as ISupportParameterAddingDynamicly);
        }

        /// <summary>
        /// Only items whose current value is in the writable value set of their tag stay editable;
        /// for an admin server the method returns before changing anything.
        /// </summary>
        internal void ValidateTagsPermissions(IConfigurationDataSource configurations)
        {
            var writebleTagToValuesMap = new Dictionary<ConfigurationParameterBase, HashSet<BaseValue>>();
            foreach (var tag in _service.GetWritebleTagsOfServer(configurations.ServerKey))
            {
                // Tags with no details or values are left out of the map, so their parameters
                // count as not writable.
                if (tag.Details != null && tag.Details.Values != null)
                    writebleTagToValuesMap[tag] = new HashSet<BaseValue>(tag.Details.Values);
            }

            var isAdmin = false;
            var server = _service.GetServer(configurations.ServerKey);
            if (server != null)
                isAdmin = server.RootServer.IsAdmin();

            if (isAdmin)
                return;

            foreach (var part in Parameters)
            {
                var param = part as ConfigurationParameterViewModel;
                // Items that are not ConfigurationParameterViewModel are skipped and keep their
                // editability.
                if (param != null && !HasWritePermissions(writebleTagToValuesMap, param))
                {
                    param.IsEditable = false;
                }
            }
        }

        private bool HasWritePermissions(Dictionary<ConfigurationParameterBase, HashSet<BaseValue>> validWritableTags, ConfigurationParameterViewModel vm)
        {
            HashSet<BaseValue> writebleValues;
            // A missing tag, a null value or a value outside the set all give false; for example,
            // a tag allowing only the values A and B locks an item whose value is C.
            if (validWritableTags.TryGetValue(vm.Parameter, out writebleValues) && vm.Value != null && writebleValues.Contains(vm.Value))
                return true;

            return false;
        }
        
        protected virtual void OnUpdateValue(object sender, ConfigurationUpdateArgs e)
        {
            var param = sender as ConfigurationParameterViewModel;
            if(param != null)
            {
                // An invalid value is only recorded as invalid and is not written, so the data
                // source keeps the last valid value together with the invalid marker.
                if(param.IsInvalid)
                {
                    _configurationsDataSource.AddInvalidParameter(param.Parameter);
                    return;
                }
                _configurationsDataSource.RemoveInvalidParameter(param.Parameter);
                _configurationsDataSource.UpdateConfigurationProperty(_group, e.Value, e.Parameter);
            }
        }

        /// <summary>
        /// Existing items are unsubscribed and removed before the new source is loaded, so old
        /// items no longer write to any source; loading here always passes false for
        /// shouldChangesBeIgnored.
        /// </summary>
        public virtual void AssignDataSource(string groupName, IConfigurationDataSource dataSource)
        {
            _configurationsDataSource = dataSource;
            _group = groupName;
            ClearParameters();
            LoadParameters(false);
        }

        /// <summary>
        /// Reload reuses the current group and data source, so it rebuilds the items from whatever
        /// that source now returns.
        /// </summary>
        public virtual void Reload()
        {
            this.AssignDataSource(_group, _configurationsDataSource);
        }

        public virtual void CleanUp()
        {
            ClearParameters();
        }

        public string Group
        {
            get { return _group; }
        }

        public ObservableCollection<IConfigurationElement> Parameters { get; private set; }

        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                this.RaisePropertyChanged("IsEditable");
            }
        }

        public bool CanNavigate { get; set; }

        /// <summary>
        /// Loads all parameters from database.
        /// </summary>
        /// <param name="shouldChangesBeIgnored">Indicates whether changes should be ignored or not (default value=false).</param>
        protected virtual void LoadParameters(bool shouldChangesBeIgnored)
        {
            // Parameters is cleared without unsubscribing; callers that replace items go through
            // ClearParameters first.
            this.Parameters.Clear();
            var viewModels = new List<ConfigurationParameterViewModel>();
            foreach (var param in _configurationsDataSource.GetConfigurationPropertiesByGroup(_group))
            {
                var parameter = CreateParameter(shouldChangesBeIgnored, param);
                parameter.IsEditable = this.IsEditable;

                if (parameter.Parameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LocalServer_DatabaseType)))
                {
                    parameter.IsEditable = false;
                    // Any exception in this block is swallowed, so loading goes on and the option
                    // list keeps its current entries.
                    try 
                    {
                        if (this._configurationsDataSource != null && !string.IsNullOrEmpty(this._configurationsDataSource.ServerKey.RootURL) && this._service.GetServer(this._configurationsDataSource.ServerKey).GetVersion() < new Version(1, 0, 5, 0))
                        {
                            var val = new FENROBEXValue<string>(DataBaseType.MySQL.ToString(), FENROBEXType.STRING);

                            if( parameter.OptionalValues != null && parameter.OptionalValues.Contains(val))
                                parameter.OptionalValues.Remove(val);
                        }
                        
                    }
                    catch
                    {
                        // No authentication
                    }
                    
                }

                if (parameter.Parameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.System_SQL_Server_Name)))
                    parameter.IsEditable = false;

                parameter.UpdateValueEvent += OnUpdateValue;
                // This can only narrow editability: an item already locked by the group or by the
                // checks above stays locked, and an editable item takes the parameter's own
                // IsEditable flag.
                if (parameter.IsEditable)
                    parameter.IsEditable = param.IsEditable;
                viewModels.Add(parameter);
            }

            // With no comparer for the group, the items keep the order in which the data source
            // returned them.
            var comparer = ConfigurationGroupFactory.GetComparer(_group);
            if (comparer != null)
                viewModels.Sort(comparer);

            // Items go through the virtual AddParameter so derived classes can change how they are
            // added after sorting.
            foreach (var vm in viewModels)
                AddParameter(vm);
        }

        /// <summary>
        /// Adds new parameter to the collection. By default just adds new element, can be overriden to modify adding logic.
        /// </summary>
        /// <param name="vm">Parameter to be added.</param>
        protected virtual void AddParameter(ConfigurationParameterViewModel vm)
        {
            Parameters.Add(vm);
        }

        private void ClearParameters()
        {
            // The continue skips the paired check once a plain parameter item has been handled;
            // paired items have both of their inner parameters unsubscribed.
            foreach (var param in Parameters)
            {
                var comboVM = param as ConfigurationParameterViewModel;
                if (comboVM != null)
                {
                    comboVM.UpdateValueEvent -= OnUpdateValue;
                    continue;
                }
                var enabledComboVM = param as PairedEnabledConfigurationViewModel;
                if (enabledComboVM != null)
                {
                    enabledComboVM.Configuration.UpdateValueEvent -= OnUpdateValue;
                    enabledComboVM.EnableConfiguration.UpdateValueEvent -= OnUpdateValue;
                }
            }
            Parameters.Clear();
        }

        public void NotifyDoubleClick(object viewModel)
        {
            // Without CanNavigate a double click does nothing; otherwise the event carries the
            // server key, the selected components and this group's code.
            if (CanNavigate == true)
            {
                var navigationEventArgs = new ConfigurationGroupNavigationEventArgs(ModuleEnumeration.Setup, _configurationsDataSource.ServerKey, _configurationsDataSource.GetSelectedComponents());
                navigationEventArgs.GroupCode = _group;
                var args = new SwitchModulesEventsArgs("SetupModule", navigationEventArgs, null);
                _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(args);
            }
        }

        /// <summary>
        /// Checks whether all configurations in configuration group are valid.
        /// </summary>
        /// <returns></returns>
        public virtual bool AreAllConfigurationsValid()
        {
            // An empty group counts as valid, because the loop finds no invalid item.
            for (int i = 0; i < Parameters.Count; i++)
            {
                if (Parameters[i].IsInvalid)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool ShouldBeSavedBeforeSwitching { get { return false; } }
    }
}
