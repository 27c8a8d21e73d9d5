/*
 * Holds one loaded configuration container and lazily parses its permissions XML into a Permission
 * object and an index-keyed rule dictionary. Every editing method changes that in-memory state and
 * sets the permissions-changed flag. GetConfigurationsToUpdate then rebuilds the rule container,
 * drops empty parts and rules, and serialises the permissions back to XML as the only parameter it
 * returns. IsDataSourceChanged also depends on the validity set from outside through SetValidity.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
	public class UserGroupDataSourceBase
	{
		/// <summary>
		/// Starts true, so a data source counts as valid until SetValidity says otherwise.
		/// </summary>
		protected bool _isValid = true;
        protected ConfigurationParameterAndValueContainer _configurationParameterAndValueContainer;

        public UserGroupDataSourceBase(ServerCompositeKey serverKey)
		{
			ServerKey = serverKey;
		}

        #region props

		public ServerCompositeKey ServerKey { get; set; }

		/// <summary>
		/// Changes count only while the data source is marked valid.
		/// </summary>
		public virtual bool IsDataSourceChanged => (_isPermissionsChanged || _isGeneralConfigChanged) && _isValid;
        protected bool _isGeneralConfigChanged;
        protected bool _isPermissionsChanged;
        protected Permission _permissions;

        #endregion //props

        #region with permissions
		protected Permission Permissions
		{ get
			{
				// Parsed once and cached; a later AssignData does not re-parse permissions that
				// were already built.
				if (_permissions == null)
				{
					if (_configurationParameterAndValueContainer != null)
					{
						var perm = _configurationParameterAndValueContainer
							.GetConfigurationValue<string>(StandardConfigurationEnum.UserGroupPermissionsXML);
						_permissions = new Permission(perm);
					}
					else
					{
						_permissions = new Permission();
                    }
                }
				return _permissions;
			}
		}

		public bool IsAdmin => Permissions.IsAdmin && Permissions.IsAdmin;
		public bool IsDevice => Permissions.IsDevice && Permissions.IsDevice;

		protected Dictionary<int, PermissionRuleItem> _permissionRules;
        protected int _nextValidRuleIndex;

		protected Dictionary<int, PermissionRuleItem> Rules
		{
			get
			{
				if (_permissionRules == null)
				{
					_permissionRules = new Dictionary<int, PermissionRuleItem>();
					// Rules are keyed 0..n-1 in the order Permission.Rules yields them, and the
					// next free key becomes n.
					int rulecount = 0;
					foreach (PermissionRule rule in Permissions.Rules)
					{
						_permissionRules.Add(rulecount, new PermissionRuleItem(rule.Permission, rule.GetRuleParts()));
						rulecount++;
					}
					_nextValidRuleIndex = rulecount;
				}
				
				return _permissionRules;
			}
		}

        #region virtual


		public virtual void AssignData(ConfigurationParameterAndValueContainer configurations)
		{
			if (configurations == null)
			{
				return;
			}
			
			_configurationParameterAndValueContainer = configurations;
		}

		public virtual ConfigurationParameterAndValueContainer GetConfigurationsToUpdate()
		{
			var result = new ConfigurationParameterAndValueContainer();

			// With no permission edits, an empty container is returned.
			if (_isPermissionsChanged)
			{
				var permissionRuleContainer = new PermissionRuleContainer();
				// Reading Rules also forces Permissions to be built, so _permissions is non-null
				// when it is used below.
				foreach (var ruleItem in Rules.Values)
				{
					if (ruleItem != null && ruleItem.Count > 0)
					{
						var normilizedRulePartsList = new List<ConfigurationParameterAndValue>();

						foreach (ConfigurationParameterAndValue param in ruleItem)
						{
							// Parts with a null value or the NoValue marker are dropped from the
							// saved rule.
							if (param != null && param.ConfigurationValue != null 
								&& param.ConfigurationValue.ToString() != NoValue.NoValueString)
							{
								normilizedRulePartsList.Add(param);
							}
						}

						// A rule whose parts were all dropped is left out of the saved
						// permissions.
						if (normilizedRulePartsList.Count <= 0)
						{
							continue;
						}
						var rule = new PermissionRule(ruleItem.Permission, normilizedRulePartsList);
						permissionRuleContainer.AddRule(rule);
					}
				}

				_permissions.SetRulesContainer(permissionRuleContainer);

				// Also written into the loaded container, if any, so a later call sees the saved XML.
				_configurationParameterAndValueContainer
					?.AddParamWithValue(StandardConfigurationEnum.UserGroupPermissionsXML, _permissions.GetXMLString());

				result.AddParamWithValue(StandardConfigurationEnum.UserGroupPermissionsXML, _permissions.GetXMLString());

			}
			return result;
		}

		public virtual Dictionary<int, PermissionRuleItem> GetRules()
		{
			// Returns a new dictionary, so adding or removing keys in the result does not change
			// Rules.
			return new Dictionary<int, PermissionRuleItem>(Rules);
		}

		public virtual int AddRule(PermissionLevel permissionLevel, IEnumerable<ConfigurationParameterAndValue> ruleParts = null)
		{
			var ruleItem = new PermissionRuleItem(permissionLevel, ruleParts);
			// Keys are never reused: with rules 0, 1 and 2, removing 1 and then adding gives the
			// new rule key 3.
			Rules.Add(_nextValidRuleIndex++, ruleItem);
			
			_isPermissionsChanged = true;
			return _nextValidRuleIndex - 1;
		}

		public virtual void RemoveRule(int ruleIndex)
		{
			Rules.Remove(ruleIndex);
			_isPermissionsChanged = true;
		}

		public virtual void UpdateRulePermission(int ruleIndex, PermissionLevel permissionLevel)
		{
			PermissionRuleItem rule;
			if (Rules.TryGetValue(ruleIndex, out rule))
			{
				rule.Permission = permissionLevel;
			}
			// The changed flag is set even when no rule has that index.
			_isPermissionsChanged = true;
		}

		public virtual void UpdateRulePart(int ruleIndex, int rulePartIndex, ConfigurationParameterAndValue newTagAndValue)
		{
			PermissionRuleItem rule;
			if (Rules.TryGetValue(ruleIndex, out rule))
			{
				rule.UpdateRulePart(rulePartIndex, newTagAndValue);
			}
			_isPermissionsChanged = true;
		}

		public virtual void RemoveRulePart(int ruleIndex, int rulePartIndex)
		{
			PermissionRuleItem rule;
			if (Rules.TryGetValue(ruleIndex, out rule))
			{
				rule.RemoveRulePart(rulePartIndex);
			}
			_isPermissionsChanged = true;
		}

		public virtual int AddRulePart(int ruleIndex, ConfigurationParameterAndValue tagAndValue = null)
		{
			// Stays -1 when no rule has the given index.
			int result = -1;
			PermissionRuleItem rule;
			if (Rules.TryGetValue(ruleIndex, out rule))
			{
				result = rule.AddRulePart(tagAndValue);
			}
			_isPermissionsChanged = true;
			return result;
		}

		public virtual IEnumerable<PermissionException> GetExceptions()
		{
			// Returns a new list, so changing the result does not change the stored exceptions.
			return new List<PermissionException>(Permissions.Exceptions);
		}

		public virtual void AddExceptionPermission(Guid componentID, PermissionLevel selectedPermissionLevel)
		{
			var exception = new PermissionException(componentID, selectedPermissionLevel);
			Permissions.Exceptions.AddException(exception);
			_isPermissionsChanged = true;
		}

		public virtual void RemoveException(Guid componentID)
		{
			Permissions.Exceptions.RemoveException(componentID);
			_isPermissionsChanged = true;
		}

		public virtual void UpdateExceptionPermission(Guid componentID, PermissionLevel selectedPermissionLevel)
		{
			Permissions.Exceptions.UpdateException(componentID, selectedPermissionLevel);
			_isPermissionsChanged = true;
		}

		public virtual IEnumerable<ServerActionsEnum> GetPermittedServerActions()
		{
			return new List<ServerActionsEnum>(Permissions.ServerActions);
		}

		public virtual void SetServerActionPermission(ServerActionsEnum serverAction, bool isActionPermitted)
		{
			Permissions.ServerActions.SetActionPermission(serverAction, isActionPermitted);
			_isPermissionsChanged = true;
		}

		public void SetQueryPeriod(double? val)
		{
			Permissions.ServerActions.QueryPeriod = val;
			_isPermissionsChanged = true;
		}

		public double? GetQueryPeriod()
		{
			return Permissions.ServerActions.QueryPeriod;
		}

		public void SetValidity(bool validity)
		{

			// Affects only IsDataSourceChanged; no other member reads the flag.
			_isValid = validity;
		}

        #endregion //virtual
        #endregion //with permissions
    }
}
