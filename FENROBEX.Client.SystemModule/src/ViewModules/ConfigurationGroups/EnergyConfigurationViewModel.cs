/*
 * Loads, edits and saves one data source's energy configuration group, made of general parameters,
 * a time-of-use (TOU) choice per feeder and per-feeder energy limits. LoadConfigurationImpl clears
 * the three bound collections and fetches the group's parameters. If the energy-module view
 * permission holds, it also fetches the server's TOUs, each feeder's current TOU id and ten limit
 * parameters per feeder, and fills the collections on the dispatcher thread. GetUpdatedValues,
 * ApplyNewValues, RestoreOldValues and IsConfigurationChanged each walk the same three
 * collections. HasInvalidValues relies on the interval and subinterval parameters that
 * BuildParameters locates. TOUPerFeederViewModel compares a feeder's selected TOU with its last
 * committed one to report a change.
 */
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.TOU;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
	/// <summary>
	/// Every collection here is bound to the UI, so each change to one goes through
	/// Dispatcher.Invoke, while the server calls run asynchronously.
	/// </summary>
	public class EnergyConfigurationViewModel
		: DynamicLoadedConfigurationGroupBase
	{
		#region Fields

		private ISystemService _systemService;
		/// <summary>
		/// Set by BuildParameters when a loaded parameter is the billing subinterval, and read by
		/// HasInvalidValues; it stays null until a load finds that parameter.
		/// </summary>
		private ConfigurationParameterViewModel _subinterval;
		/// <summary>
		/// Same as _subinterval but for the billing interval; validation runs only once both are
		/// found.
		/// </summary>
		private ConfigurationParameterViewModel _interval;
		private bool _energyModuleIsEnabled;

		#endregion

		#region Constructors

		/// <summary>
		/// The collections are created empty so that bindings and the loops in the other methods
		/// work before the first load.
		/// </summary>
		public EnergyConfigurationViewModel(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher)
			: base(configuration, groupName, dispatcher)
		{
			_systemService = ServiceLocator.Current.GetInstance<ISystemService>();

			this.Parameters = new RangeObservableCollection<IConfigurationElement>();
			this.FeederTOUCollection = new ObservableCollection<TOUPerFeederViewModel>();
			this.TOUSCollection = new ObservableCollection<TOUConfigurationData>();
			this.EnergyLimits = new ObservableCollection<EnergyLimitsPerFeeder>();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Commits the current values as the new baseline after a save, so IsConfigurationChanged
		/// and RestoreOldValues afterwards compare against them; notUpdatedValues is not read. An
		/// exception is logged and stops the remaining loops.
		/// </summary>
		public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
		{
			try
			{
                foreach (var touPerFeeder in FeederTOUCollection)
                {
                    if (touPerFeeder.IsChanged)
                    {
                        // IsChanged is cleared before the baseline is moved, and afterwards
                        // picking the same TOU again still leaves the row unchanged.
                        touPerFeeder.IsChanged = false;
                        touPerFeeder.SetNewPreviousSelectedValue();
                    }
                }

				foreach (var item in this.Parameters)
				{
					var param = item as ConfigurationParameterViewModel;

					if (param != null && param.IsChanged)
					{
						// Only changed parameters are committed here, but each energy limit below
						// is committed whether or not it changed.
						param.LoadNewValues();
					}
				}

				foreach (var energyLimitPerFeeder in EnergyLimits)
				{
					foreach (var energyLimit in energyLimitPerFeeder.Limits)
					{
						energyLimit.LoadNewValues();
					}
				}
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
		{
			try
			{
				// The parameters are cleared first so that a reload does not add them twice.
				// FeederTOUCollection and EnergyLimits are cleared here as well.
				ClearParameters();
				Dispatcher.Invoke(() =>
				{
					this.FeederTOUCollection.Clear();
					this.EnergyLimits.Clear();
				});

				// If this request fails, the view shows the error and returns before anything is
				// built, so all three collections stay empty.
				var configurationResponse = await ConfigurationService.GetConfiguration(this.Configuration);

				if (configurationResponse.ResponseStatus != PQZStatus.OK)
				{
					this.VisualState = CommonUI.Enums.WizardVisualState.Error;
					this.NotificationMessage = configurationResponse.ResponseStatus.Description();
					return;
				}

				BuildParameters(configurationResponse.Response);

				// Without the energy-module view permission, the TOU and limit sections are never
				// loaded and only the general parameters appear.
				EnergyModuleIsEnabled = _systemService.IsRootServerSecurityStateValid(dsConf.ServerKey, SecurityActions.EnergyModule_View);
				if (EnergyModuleIsEnabled)
				{
					var unitConf = this.Configuration as ComponentDataSourceConfiguration;
					IEnumerable<FENROBEX.Data.TOU.Utils.XMLStreamer.BillingStatusObj> serverTOUs = null;
					ConfigurationParameterAndValueContainer touPerFeederContainer = null;

					// TOU data is fetched only for a configuration with exactly one component;
					// otherwise serverTOUs and the container stay null, so the TOU list holds only
					// the blank entry and no feeder rows are made.
					if (unitConf != null && unitConf.Components.Count() == 1)
					{
						var touResponse = await _systemService.GetServerTous(this.Configuration.ServerKey);

						if (touResponse.ResponseStatus == PQZStatus.OK)
						{
							serverTOUs = touResponse.Response;

							// Feeder TOU ids are requested only when the server TOU list came back
							// OK.
							touPerFeederContainer = await GetTouPerFeeder(unitConf);
						}
					}

					var tous = new List<TOUConfigurationData>();
					if (serverTOUs != null)
					{
						foreach (var touStatus in serverTOUs)
						{
							tous.Add(touStatus.Data);
						}
					}
					// The collection is replaced by a new instance rather than cleared, and it
					// must be filled before FillFeederTOUCollection, which looks up each feeder's
					// TOU in it.
					TOUSCollection = new ObservableCollection<TOUConfigurationData>(tous);
					// A blank entry is placed first; if its Name is null or empty, choosing it in
					// a feeder row stores null, which GetUpdatedValues sends as Guid.Empty.
					TOUSCollection.Insert(0, new TOUConfigurationData());

					FillFeederTOUCollection(touPerFeederContainer);

					var unConf = unitConf as ComponentDataSourceConfiguration;
					// If the component count isn't one, this returns an empty request list.
					var feederConfigurationParameters = BuildEnergyLimitsRequestPerFeeder(unConf);
					var energyLimitsExisted = await ConfigurationService.GetComponentConfiguration(feederConfigurationParameters, unConf.ServerKey, unConf.Components.First());
					if (energyLimitsExisted.ResponseStatus == PQZStatus.OK)
					{
						BuildLimitsPerFeeder(energyLimitsExisted, unConf);
					}
				}
				
				// Reached only after a successful first response with no exception; on an
				// exception the state is left as it was and the error is logged.
				this.VisualState = CommonUI.Enums.WizardVisualState.Idle;
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		/// <summary>
		/// Groups the limit values by feeder: for each feeder of the single component it keeps the
		/// response entries whose feeder id matches, wraps each in an editable-as-the-group view
		/// model that allows null values, and then adds all groups on the UI thread.
		/// </summary>
		private void BuildLimitsPerFeeder(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> limits, ComponentDataSourceConfiguration unitConf)
		{
			var server = ConfigurationService.GetServer(unitConf.ServerKey);
			if (unitConf.Components.Count() == 1 && server != null)
			{
				if (unitConf.Components.Count() == 1 && server != null && server.TryGetComponent(unitConf.Components.First(), out var component))
				{
                    var feedersAndNames = component.GetFeedersAndNames();

                    var listOfLimits = new List<EnergyLimitsPerFeeder>();

                    foreach (var item in feedersAndNames)
                    {
						// Get all energy for this feeder
						var energyLimitsForFeeder = limits.Response.GetAllConfigurationsParameterAndValues().Where(cav => ((NetworkFeederConfiguration)cav.ConfigurationParameter).NetworkFeederID == item.Key);

						var energyLimitPerFeeder = new EnergyLimitsPerFeeder()
						{
							FeederName = item.Value,
							Limits = new List<ConfigurationParameterViewModel>()
						};

						foreach (var energyLimit in energyLimitsForFeeder)
						{
							var parameter = ConfigurationParameterFactory.CreateParameter(new ClientConfigurationParameterAndValue(energyLimit, false, true));
							parameter.IsEditable = this.IsEditable;
							parameter.AllowNullValues = true;
							energyLimitPerFeeder.Limits.Add(parameter);
						}

						listOfLimits.Add(energyLimitPerFeeder);
					}

					Dispatcher.Invoke(() =>
					{
						try
						{
							foreach (var energyLimitPerFeeder in listOfLimits)
							{
								this.EnergyLimits.Add(energyLimitPerFeeder);
							}
						}
						catch (Exception ex)
						{
						}
					});
				}
			}
		}

		/// <summary>
		/// Builds the limit request with ten UINT4 parameters per feeder, five P99 limits and five
		/// E limits for the overall, daily, weekly, monthly and yearly periods. For three feeders
		/// that gives 30 entries. The list is empty when the server is unknown, the component isn't
		/// found, or the count isn't one.
		/// </summary>
		private List<ConfigurationParameterBase> BuildEnergyLimitsRequestPerFeeder(ComponentDataSourceConfiguration unConf)
		{
			var configurationParameters = new List<ConfigurationParameterBase>();

			var server = ConfigurationService.GetServer(unConf.ServerKey);
			if (unConf.Components.Count() == 1 && server != null && server.TryGetComponent(unConf.Components.First(), out var component))
			{
				var feedersAndNames = component.GetFeedersAndNames();
				foreach (var item in feedersAndNames)
				{
					var config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_P99_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_P99_DAILY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_P99_WEEKLY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_P99_MONTHLY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_P99_YEARLY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_E_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_E_DAILY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_E_WEEKLY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_E_MONTHLY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);

					config = new NetworkFeederConfiguration(StandardConfigurationEnum.LIMIT_E_YEARLY_V1, FENROBEXType.UINT4, item.Key, false);
					configurationParameters.Add(config);
				}
			}
			return configurationParameters;
		}

		/// <summary>
		/// Reverts each parameter, each TOU row and each limit to its last committed value, whether
		/// or not it changed.
		/// </summary>
		public override void RestoreOldValues()
		{
			try
			{
				foreach (var item in this.Parameters)
				{
					var param = item as ConfigurationParameterViewModel;

					if (param != null)
					{
						param.LoadOldValues();
					}
				}

				foreach (var touPerFeeder in FeederTOUCollection)
				{
					touPerFeeder.RestoreSelectedValue();
				}

				foreach (var energyLimitPerFeeder in EnergyLimits)
				{
					foreach (var energyLimit in energyLimitPerFeeder.Limits)
					{
						energyLimit.LoadOldValues();
					}
				}
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		/// <summary>
		/// Valid unless the billing interval is smaller than the subinterval; both must have been
		/// found and hold byte values, or the method returns false without touching any message.
		/// Interval 5 with subinterval 15 is invalid, while 15 and 5, or equal values, pass.
		/// </summary>
		public override bool HasInvalidValues()
		{
			bool hasInvalidValues = false;
			if (this._subinterval != null && this._interval != null)
			{
				var interval = this._interval.Value as FENROBEXValue<byte>;
				var subinterval = this._subinterval.Value as FENROBEXValue<byte>;

				if (interval != null && subinterval != null)
				{
					// Only the subinterval parameter is marked in error; the group-level message
					// is set or cleared in both branches so a fixed value removes the old error.
					hasInvalidValues = interval.Value < subinterval.Value;

					if (hasInvalidValues)
					{
						this.InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault(
							"System_EnergyBillingIntervalErrorMessage",
							"Energy billing interval shouldn't be less than subinterval");

						_subinterval.IsInErrorState = true;
						_subinterval.IsInvalid = true;
						_subinterval.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault(
							"System_EnergyBillingIntervalErrorMessage",
							"Energy billing subinterval shouldn't be less than the interval");
					}
					else
					{
						this.InvalidMessage = "";
						_subinterval.IsInErrorState = false;
						_subinterval.IsInvalid = false;
						_subinterval.ErrorToolTip = "";
					}

					_subinterval.RefreshErrorState();

					this.RaisePropertyChanged("InvalidMessage");
				}
			}

			return hasInvalidValues;
		}

		/// <summary>
		/// Collects changed parameters, changed feeder TOU choices and every energy limit (changed
		/// or not) into one container for the server key, group code and a copy of the component
		/// list.
		/// </summary>
		public override ChangedConfigurationsBase GetUpdatedValues()
		{
			var parameterContainer = new ConfigurationParameterAndValueContainer();

			foreach (var item in this.Parameters)
			{
				var param = item as ConfigurationParameterViewModel;

				if (param != null && param.IsChanged)
				{
					parameterContainer.Add(param.Parameter, param.Value);
				}
			}

			foreach (var touPerFeeder in FeederTOUCollection)
			{
				if (touPerFeeder.IsChanged)
				{
					// A feeder's TOU is written back as a TOUConfigurationId parameter whose value
					// is the TOU's Guid string; clearing the choice sends the Guid.Empty string.
					var networkFeederEnergyViewmodel = new NetworkFeederConfiguration(StandardConfigurationEnum.TOUConfigurationId, FENROBEXType.UINT4, touPerFeeder.FeederID, false);
					if (touPerFeeder.TOUSelected != null)
					{
						parameterContainer.Add(networkFeederEnergyViewmodel, new FENROBEXValue<string>(touPerFeeder.TOUSelected.TouConfigurationID.ToString(), FENROBEXType.UINT4));
					}
					else
					{
						parameterContainer.Add(networkFeederEnergyViewmodel, new FENROBEXValue<string>(Guid.Empty.ToString(), FENROBEXType.UINT4));
					}
				}
			}

			foreach (var energyLimitPerFeeder in EnergyLimits)
			{
				foreach (var energyLimit in energyLimitPerFeeder.Limits)
				{
					parameterContainer.Add(energyLimit.Parameter, energyLimit.Value);
				}
			}

			var updatedConfiguration = new ComponentChangedConfiguration();
			var unitConf = this.Configuration as ComponentDataSourceConfiguration;
			updatedConfiguration.ServerKey = this.Configuration.ServerKey;
			updatedConfiguration.Group = this.Configuration.GroupCode;
			updatedConfiguration.UpdatedValues = parameterContainer;
			updatedConfiguration.Components = new List<Guid>(unitConf.Components);

			return updatedConfiguration;
		}

		/// <summary>
		/// This group has no periodic refresh; the task just completes after a one-millisecond
		/// delay.
		/// </summary>
		protected override async Task StartRefresh(CancellationToken ct)
		{
			await Task.Delay(1);
		}

		/// <summary>
		/// Returns true at the first change found, checking parameters, then TOU rows, then limits.
		/// </summary>
		public override bool IsConfigurationChanged()
		{
			foreach (var item in this.Parameters)
			{
				var param = item as ConfigurationParameterViewModel;

				if (param != null && param.IsChanged)
				{
					return true;
				}
			}

			foreach (var touPerFeeder in FeederTOUCollection)
			{
				if (touPerFeeder.IsChanged)
				{
					return true;
				}
			}

			foreach (var energyLimitPerFeeder in EnergyLimits)
			{
				foreach (var energyLimit in energyLimitPerFeeder.Limits)
				{
					if (energyLimit.IsChanged)
					{
						return true;
					}
				}
			}
			return false;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set on each load from the permission check; change notification is raised on every set.
		/// </summary>
		public bool EnergyModuleIsEnabled
		{
			get => _energyModuleIsEnabled;
			private set { _energyModuleIsEnabled = value; RaisePropertyChanged(nameof(EnergyModuleIsEnabled)); }
		}
		public ObservableCollection<EnergyLimitsPerFeeder> EnergyLimits { get; private set; }
		public ObservableCollection<TOUConfigurationData> TOUSCollection { get; private set; }
		public ObservableCollection<TOUPerFeederViewModel> FeederTOUCollection { get; private set; }

		public RangeObservableCollection<IConfigurationElement> Parameters { get; private set; }
		
		#endregion

		#region Helpers

		/// <summary>
		/// Asks the server for the TOUConfigurationId of every feeder of the first component.
		/// Returns null if the component isn't found, it has no feeders, or the response isn't OK.
		/// </summary>
		private async Task<ConfigurationParameterAndValueContainer> GetTouPerFeeder(ComponentDataSourceConfiguration unitConf)
		{
			ConfigurationParameterAndValueContainer touPerFeederContainer = null;

			var server = ConfigurationService.GetServer(unitConf.ServerKey);

			if (server.TryGetComponent(unitConf.Components.First(), out var component))
			{
				var feedersAndNames = component.GetFeedersAndNames();
				var feederConfigurationParameters = new List<ConfigurationParameterBase>();

				foreach (var item in feedersAndNames.Keys)
				{
					feederConfigurationParameters.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.TOUConfigurationId, FENROBEXType.UINT4, item, false));
				}

				if (feederConfigurationParameters.Count > 0)
				{
					var touPerFeederResponse = await ConfigurationService.GetComponentConfiguration(feederConfigurationParameters, unitConf.ServerKey, unitConf.Components.First());

					if (touPerFeederResponse.ResponseStatus == PQZStatus.OK)
					{
						touPerFeederContainer = touPerFeederResponse.Response;
					}
				}
			}
			return touPerFeederContainer;
		}

		/// <summary>
		/// Creates one TOU row per feeder on the UI thread, pre-selecting the TOU whose id the
		/// server reported for that feeder.
		/// </summary>
		private void FillFeederTOUCollection(ConfigurationParameterAndValueContainer touPerFeederContainer)
		{
			if (touPerFeederContainer == null)
			{
				return;
			}

			var unitConf = this.Configuration as ComponentDataSourceConfiguration;

			if (unitConf == null)
			{
				return;
			}

			var server = ConfigurationService.GetServer(unitConf.ServerKey);

			if (unitConf.Components.Count() == 1 && server.TryGetComponent(unitConf.Components.First(), out var component))
			{
				Dictionary<uint, string> feederAndNames = component.GetFeedersAndNames();

				Dispatcher.Invoke(() =>
				{
					string TouId = null;
					try
					{
						foreach (var feederAndName in feederAndNames)
						{
							var networkFeederEnergyViewmodel = new NetworkFeederConfiguration(StandardConfigurationEnum.TOUConfigurationId, FENROBEXType.UINT4, feederAndName.Key, false);

							// A feeder with no stored value gets a row with nothing selected; a
							// stored value that isn't a Guid gets no row at all.
							if (touPerFeederContainer.TryGetConfigurationValue(networkFeederEnergyViewmodel, out TouId))
							{
								if (Guid.TryParse(TouId, out Guid guidTOC))
								{
									// A Guid that matches no loaded TOU leaves the row with
									// nothing selected, and that also becomes its baseline.
									var touSelected = this.TOUSCollection.FirstOrDefault(x => x != null && x.TouConfigurationID == guidTOC);

									FeederTOUCollection.Add(new TOUPerFeederViewModel(feederAndName, this, touSelected));
								}
							}
							else
							{
								FeederTOUCollection.Add(new TOUPerFeederViewModel(feederAndName, this));
							}
						}
					}
					catch (Exception ex)
					{
					}
				});
			}
		}

		protected void ClearParameters()
		{
			// Runs on the UI thread because Parameters is bound to the view.
			Dispatcher.Invoke(() =>
			{
				this.Parameters.Clear();
			});
		}

		/// <summary>
		/// Wraps each response entry in a parameter view model, adds them all at once on the UI
		/// thread, then finds the interval and subinterval parameters used by HasInvalidValues.
		/// Exceptions are logged.
		/// </summary>
		protected void BuildParameters(IEnumerable<IClientConfigurationParameterAndValue> responce)
		{
			try
			{
				var elemetns = new List<IConfigurationElement>();

				foreach (var cs in responce)
				{
					var parameter = ConfigurationParameterFactory.CreateParameter(cs);

					// A parameter stays editable only if the factory made it editable and the
					// group is editable; a read-only parameter never becomes editable.
					if (parameter.IsEditable)
					{
						parameter.IsEditable = this.IsEditable;
					}

					parameter.Invalidate();

					// Inserting at index 0 reverses the response order: entries A, B, C end up as
					// C, B, A.
					elemetns.Insert(0, parameter);
				}

				Dispatcher.Invoke(() =>
				{
					this.Parameters.AddRange(elemetns);
				});

				// Dispatcher.Invoke is synchronous, so the added parameters are already present
				// when this scan runs.
				foreach (var item in this.Parameters)
				{
					var param = item as ConfigurationParameterViewModel;

					if (param != null)
					{
						var config = param.Parameter as StandardConfiguration;

						if (config != null)
						{
							if (config.ParameterEnum == StandardConfigurationEnum.STD_ENERGY_BILLING_SUB_INTERVAL)
							{
								this._subinterval = param;
							}
							else if (config.ParameterEnum == StandardConfigurationEnum.STD_ENERGY_BILLING_INTERVAL)
							{
								this._interval = param;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		#endregion
	}

	/// <summary>
	/// One row per feeder: its id and name, its selected TOU and the committed baseline, with the
	/// TOU list and the editable flag taken from the parent.
	/// </summary>
	public class TOUPerFeederViewModel : NotificationObject
	{
		private EnergyConfigurationViewModel _parent;
		private TOUConfigurationData _selectedTOU;
		/// <summary>
		/// The baseline that IsChanged compares against; it moves only in
		/// SetNewPreviousSelectedValue.
		/// </summary>
		private TOUConfigurationData _previousSelectedTOU;

		#region Constructor

		public TOUPerFeederViewModel(KeyValuePair<uint, string> feederAndName, EnergyConfigurationViewModel parent, TOUConfigurationData tou = null)
		{
			_parent = parent;
			this.FeederID = feederAndName.Key;
			this.FeederName = feederAndName.Value;
			_selectedTOU = tou;
			_previousSelectedTOU = tou;
		}

		#endregion

		#region Properties

		public string FeederName { get; private set; }
		public uint FeederID { get; private set; }
		public bool IsEditable => _parent.IsEditable;
		public TOUConfigurationData TOUSelected
		{
			get => _selectedTOU;
			set
			{
				// A null selection or one whose Name is null or empty is stored as null, so the
				// blank first entry of the list means "no TOU".
				if (value == null || string.IsNullOrEmpty(value.Name))
				{
					_selectedTOU = null;
				}
				else
				{
					_selectedTOU = value;
				}

				// IsChanged is recomputed on every set by comparing the selection with the
				// baseline using ==; the setter raises no change notification of its own.
				if (_selectedTOU == _previousSelectedTOU)
				{
					IsChanged = false;
				}
				else
				{
					IsChanged = true;
				}
			}
		}
		/// <summary>
		/// Reads the parent's collection at call time, so after a reload replaces that collection
		/// the row sees the new one.
		/// </summary>
		public ObservableCollection<TOUConfigurationData> TOUConfigurationDataCollection => _parent.TOUSCollection;
		public bool IsChanged { get; set; }

		#endregion

		#region Methods

		public void RestoreSelectedValue()
		{
			IsChanged = false;
			// Going through the setter leaves IsChanged false, because the selection then equals
			// the baseline; the notification is raised here since the setter does not raise one.
			TOUSelected = _previousSelectedTOU;
			RaisePropertyChanged(nameof(TOUSelected));
		}

		public void SetNewPreviousSelectedValue()
		{
			_previousSelectedTOU = this.TOUSelected;
		}
		#endregion
	}
}
