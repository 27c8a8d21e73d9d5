/*
 * Guides the user through adding a component to a server. It first asks the configuration service
 * for the available unit types and shows them as a selection page. Once a type is chosen, it asks
 * for that type's mandatory creation configuration and builds one wizard page per configuration
 * group, plus optional push-to and compliance pages. `_wizardState` drives progress:
 * MoveToNextPage switches on it and moves it from ChooseUnitType through ComponentConfiguration to
 * ComponentAdded. Every page writes into the shared `_dataSource`. TryAddComponent reads it to
 * build the container sent to AddComponentAsync, and the result handler publishes a selection
 * event so the next click closes the wizard.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Configuration;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;

#endregion

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
	public class AddComponentWizardViewModel : WizardViewModel
	{
		#region Constants

		/// <summary>
		/// Both indexes are 0 because the unit-type selection page added by LoadUnitTypesCallback
		/// is the first page, so both callers pass 0 to ClearOldWizardPages.
		/// </summary>
		private const int CHOOSE_COMPONENT_PAGE_INDEX = 0;
		private const int CHOOSE_UNIT_PAGE_INDEX = 0;
		/// <summary>
		/// Used as a case label in the gateway fallback, where it maps to the "PQZ" gateway just
		/// like "Pure_3_Phase".
		/// </summary>
		private const string DEFAULT_UNIT_TYPE = "G5";

		#endregion // Constants

		#region Fields

		/// <summary>
		/// Selects what the Next button does in MoveToNextPage. It becomes ChooseUnitType once the
		/// unit types are shown, ComponentConfiguration once the configuration pages are built, and
		/// ComponentAdded after a successful add, when Next closes the wizard.
		/// </summary>
		private AddComponentWizardState _wizardState;
		private readonly IConfigurationService _configurationService;
		private readonly ServerCompositeKey _serverKey;
		private readonly Dispatcher _dispatcher;
		/// <summary>
		/// Created per unit type in CreateDeviceConfigurationsPages and shared by every
		/// configuration page. It is null before that and after CleanUp, and TryAddComponent does
		/// nothing while it is null.
		/// </summary>
		private AddComponentDataSource _dataSource;
		/// <summary>
		/// The unit type whose configuration pages are currently built. LoadDeviceConfiguration
		/// compares the selected type with it to choose between reusing the pages and reloading
		/// them.
		/// </summary>
		private string _unitType;
		/// <summary>
		/// Written to the server as the UINT1 STD_COMPONENT_TYPE value by casting the enum to a
		/// byte.
		/// </summary>
		private ComponentType _componentType;
		private IEventAggregator _eventAggregator;
		private ISetupDialogController _setupDialogController;
		private IEnumerable<ConfigurationParameterAndValue> _tags;
		/// <summary>
		/// The generic page built for the "General" group. Names found from device lists, the
		/// push-to page or the serial-number lookup are written into its STD_NAME parameter.
		/// </summary>
		private ComponentWizardPageViewModelBase _general;
		/// <summary>
		/// Stays empty unless the data-acquisition page has a G3 gateway. Either way it is always
		/// sent as the UnitTypeExtensions value when the component is added.
		/// </summary>
		private string _unitTypeExtensions = String.Empty;

		#endregion // Fields

		#region C'Tor

		public AddComponentWizardViewModel(IConfigurationService configurationService, IEventAggregator eventAggregator, ServerCompositeKey serverKey, ISetupDialogController setupDialogController, IEnumerable<ConfigurationParameterAndValue> selectedTags)
		{
			this._configurationService = configurationService;
			this._serverKey = serverKey;
			// Dispatcher.CurrentDispatcher belongs to the constructing thread, and every service
			// callback is marshalled through it, so the wizard must be built on the UI thread.
			this._dispatcher = Dispatcher.CurrentDispatcher;

			_componentType = ComponentType.Physical;

			this._eventAggregator = eventAggregator;
			_tags = selectedTags;
			_setupDialogController = setupDialogController;

			WizardName = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddCompopnentWizardCaption", "Add component");

			// Starts the unit-type request at once; the wizard has no page of its own until
			// LoadUnitTypesCallback adds the selection page.
			LoadDeviceTypes();
		}

		#endregion // C'Tor

		#region Virtual Methods

		/// <summary>
		/// While a type is still being chosen, later pages either do not exist yet or may belong to
		/// a different unit type, so the wizard never reports being on the last page in those
		/// states.
		/// </summary>
		public override bool IsOnLastPage
		{
			get
			{
				switch (_wizardState)
				{
					case AddComponentWizardState.ChooseComponentType:
					case AddComponentWizardState.ChooseUnitType:
						return false;
					default:
						return CurrentPageIndex == Pages.Count - 1;
				}
			}
		}

		/// <summary>
		/// Stepping back onto the first page returns the state to ChooseUnitType. The next Next
		/// click then re-reads the selected unit type through LoadDeviceConfiguration instead of
		/// just stepping forward.
		/// </summary>
		protected override void MoveToPrevoiusPage()
		{
			if (CanMoveToPrevoiusPage && this.CurrentPageIndex > 0)
			{
				CurrentPage.PageLocation = WizardPageLocation.Right;
				CurrentPage = this.Pages[this.CurrentPageIndex - 1];
				CurrentPage.PageLocation = WizardPageLocation.Middle;

				if (CurrentPageIndex == CHOOSE_COMPONENT_PAGE_INDEX)
					_wizardState = AddComponentWizardState.ChooseUnitType;
			}
		}

		protected override void OnWizardClose()
		{
			CloseWizard();
		}

		/// <summary>
		/// After this, TryAddComponent becomes a no-op. The exception
		/// SaveDefaultSettingsToWorkspace then raises is caught and logged.
		/// </summary>
		public override void CleanUp()
		{
			_dataSource = null;
		}

		#endregion // Virtual Methods

		#region Methods

		/// <summary>
		/// Builds a two-option page, Physical (preselected) and Virtual, with translated captions.
		/// </summary>
		private static SelectComponentTypeViewModel CreateSelectComponentTypeViewModel()
		{
			//Work with Components
			var res = new SelectComponentTypeViewModel();

			var comp = new OptionViewModel<ComponentType>(TranslationManager.Instance.TranslateOrSetDefault("Common_ComponentType_Device", "Physical"), ComponentType.Physical);
			comp.IsSelected = true;
			res.AddValue(comp);
			comp = new OptionViewModel<ComponentType>(TranslationManager.Instance.TranslateOrSetDefault("Common_ComponentType_Virtual", "Virtual"), ComponentType.Virtual);
			res.AddValue(comp);

			return res;
		}

		private void LoadUnitsTypesAccordingComponent()
		{
			// Fixed to Physical, so the Virtual branches below are never taken from here. The else
			// branch only returns to the first page.
			var componentType = ComponentType.Physical;
			
			if (this._componentType != componentType)
			{
				this._componentType = componentType;
				switch (componentType)
				{
					case ComponentType.Physical:
						LoadDeviceTypes();
						break;
					case ComponentType.Virtual:
						ClearOldWizardPages(CHOOSE_COMPONENT_PAGE_INDEX);
						this._unitType = null;
						LoadVirtualTypes();
						break;
				}
			}
			else
			{
				if (componentType == ComponentType.Virtual) MessageBox.Show("Virtual types are not supported");
				else
				{
					CurrentPage.PageLocation = WizardPageLocation.Left;
					CurrentPage = Pages[0];
					CurrentPage.PageLocation = WizardPageLocation.Middle;
					this._wizardState = AddComponentWizardState.ChooseUnitType;
				}
			}
		}


		/// <summary>
		/// Shows the working state before the request; LoadDeviceTypesCallbackThreadSafe replaces
		/// it with the list or a failure message.
		/// </summary>
		private void LoadDeviceTypes()
		{
			VisualState = WizardVisualState.Working;
			NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
			_configurationService.GetUnitTypesAsync(_serverKey, LoadDeviceTypesCallbackThreadSafe);
		}

		/// <summary>
		/// Dispatcher.Invoke runs synchronously. On OK it builds the selection page on the UI
		/// thread; any other status shows the translated status in the Fail state. Exceptions from
		/// the marshalling itself are logged by the outer catch.
		/// </summary>
		private void LoadDeviceTypesCallbackThreadSafe(IEnumerable<string> types, PQZStatus status)
		{
			try
			{
				if (status == PQZStatus.OK)
				{
					_dispatcher.Invoke(new Action<IEnumerable<string>>(LoadUnitTypesCallback), types);
				}
				else
				{
				_dispatcher.Invoke(new Action<PQZStatus>(s =>
				{
					try
					{
						VisualState = WizardVisualState.Fail;
						NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(s);
					}
					catch (Exception e)
					{
						UILoggerUtils.LogException(e,false);
					}
				
				}), status);
				}
			}
			catch (Exception e)
			{
				UILoggerUtils.LogException(e,false);
			}
		}

		private void LoadUnitTypesCallback(IEnumerable<string> types)
		{
			try
			{
				VisualState = WizardVisualState.Hide;
				NotificationMessage = String.Empty;

				// Each option keeps the raw type string as its value; only the display name is
				// translated.
				var selectUnitPage = new SelectUnitTypeViewModel();
				var listToSort = new List<OptionViewModel<string>>();
				foreach (var type in types)
				{
					// The display name falls back to the type string when no translation exists.
					// If the string parses as ComponentUnitTypeEnum, the enum description replaces
					// it. Enum.TryParse also accepts numeric strings.
					var name = TranslationManager.Instance.TranslateOrSetDefault(type, type);
					ComponentUnitTypeEnum unitEnum;
					if (Enum.TryParse(type, out unitEnum))
						name = EnumHelper.Description(unitEnum);

					var option = new OptionViewModel<string>(name, type);
					listToSort.Add(option);
				}

				// Options are ordered by display name, not by raw type, so the list order follows
				// the translated or described captions.
				listToSort.Sort((x, y) => x.DisplayName.CompareTo(y.DisplayName));

				foreach (var option in listToSort)
				{
					selectUnitPage.AddValue(option);
				}

				// The new page is expected to be Pages[0], which is why Pages[0] rather than
				// selectUnitPage gets the Middle location.
				Pages.Add(selectUnitPage);

				CurrentPage = selectUnitPage;
				Pages[0].PageLocation = WizardPageLocation.Middle;
				_wizardState = AddComponentWizardState.ChooseUnitType;
			}
			catch (Exception e)
			{
				UILoggerUtils.LogException(e,false);
			}
		}

		/// <summary>
		/// Reads the selected type from the unit-type page. Does nothing if another page is
		/// current.
		/// </summary>
		private void LoadDeviceConfiguration()
		{
			var unitTypePage = CurrentPage as SelectUnitTypeViewModel;
			if (unitTypePage != null)
			{
				var unitType = unitTypePage.GetValue().Value;

				if (this._unitType != unitType)
				{
					// A different type rebuilds every configuration page from the server,
					// discarding values entered for the previous type.
					LoadNewDeviceConfiguration(unitType);
				}
				else
				{
					// The same type reuses the pages already built. When fewer than two pages
					// exist, the wizard stays on the selection page.
					if (Pages.Count < 2)
						return;

					if (Pages.Count > 1)
					{
						// Applies the same page-type layout as the end of
						// CreateDeviceConfigurationsPages, so returning to existing pages looks
						// like a fresh load.
						Pages[0].PageType = PageStepType.Desicion;
						Pages[1].PageType = PageStepType.Left;
						Pages[0].PageLocation = WizardPageLocation.Left;
						Pages[Pages.Count - 1].PageType = PageStepType.Right;

						CurrentPage = Pages[1];
					}
					else
					{
						Pages[0].PageType = PageStepType.Single;
					}


					_wizardState = AddComponentWizardState.ComponentConfiguration;

					CurrentPage.PageLocation = WizardPageLocation.Middle;
				}
			}
		}

		private void LoadNewDeviceConfiguration(string type)
		{
			// `_unitType` is recorded before the response arrives. If the request fails and the
			// same type is selected again, LoadDeviceConfiguration takes the reuse branch.
			ClearOldWizardPages(CHOOSE_UNIT_PAGE_INDEX);
			this._unitType = type;

			VisualState = WizardVisualState.Working;
			NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

			_configurationService.GetUnitMandatoryConfigurationOnCreationComponentAsync(
				_serverKey,type,
				LoadDeviceConfigurationCallbackThreadSafe);
		}

		/// <summary>
		/// On OK the pages are built on the UI thread. The failure branch sets VisualState and
		/// NotificationMessage directly, without going through the dispatcher.
		/// </summary>
		private void LoadDeviceConfigurationCallbackThreadSafe(Dictionary<string, ConfigurationParameterAndValueContainer> configurations, PQZStatus status)
		{
			if (status == PQZStatus.OK)
			{
				_dispatcher.Invoke(new Action<Dictionary<string, ConfigurationParameterAndValueContainer>>(CreateDeviceConfigurationsPages), configurations);
			}
			else
			{
				VisualState = WizardVisualState.Fail;
				NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
			}

			//hack for remember to refresh the MoveNextCommand, because after _dispatcher.Invoke the  RelayCommand don't invoke to CanExecute function.
			//maybe its a bug or maybe we don't use the right syntax...
			_dispatcher.Invoke(new Action(() =>
			{
				try
				{
					MoveNextCommand.Refresh();
				}
				catch (Exception e)
				{
					UILoggerUtils.LogException(e,false);
				}

			}));
		}

		/// <summary>
		/// Returns the first parameter equal to a STRING DeviceType custom configuration, or null
		/// when the group has none.
		/// </summary>
		private IClientConfigurationParameterAndValue FindGateway(IEnumerable<IClientConfigurationParameterAndValue> response)
		{
			var gatewayKey = new CustomConfiguration(CustomConfigurationEnum.DeviceType, FENROBEXType.STRING);
			foreach (var item in response)
			{
				if (item.ConfigurationParameter.Equals(gatewayKey))
					return item;
			}

			return null;
		}

		/// <summary>
		/// This method is async void and started through Dispatcher.Invoke. It runs synchronously
		/// only up to the first awaited gateway request; the remaining pages are added later, after
		/// the caller has already refreshed MoveNextCommand. Its own catch logs any exception,
		/// because an async void method has no caller to receive it.
		/// </summary>
		private async void CreateDeviceConfigurationsPages(Dictionary<string, ConfigurationParameterAndValueContainer> configurations)
		{
			try
			{
				VisualState = WizardVisualState.Hide;
				_dataSource = new AddComponentDataSource(configurations);
				_dataSource.ServerKey = _serverKey;

				// Writable tags are fetched with the key of the root server's own RootServer,
				// while the values in use come from the first root's TagMap.
				Server rootServer = _configurationService.GetServer(_serverKey).RootServer;
				if (rootServer != null)
				{
					var writableTags = _configurationService.GetWritebleTagsOfServer(rootServer.RootServer.GetServerCompositeKey());
					_dataSource.SetTags(writableTags);
					TagMap tagMap = rootServer.Tags;

					// Each writable tag is cloned, and its value list becomes the union of
					// declared values and values already used in the tag map, with NoValue markers
					// dropped. For example, declared {A, B, NoValue} plus used {B, C} gives {A, B,
					// C}. Duplicates collapse through the HashSet.
					foreach (var tag in writableTags)
					{
						var tagValues = tagMap.GetTagValues(tag);
						var tagClone = tag.Clone();
						var values = new HashSet<BaseValue>();

						// Tags without Details keep their clone's details untouched.
						if (tag.Details != null)
						{
							if (tag.Details.Values != null)
							{
								foreach (var value in tag.Details.Values)
								{
									if (!IsNonValue(value, tag))
										values.Add(value);
								}
							}

							foreach (var value in tagValues)
							{
								if (!IsNonValue(value, tag))
									values.Add(value);
							}

							if (tagClone.Details == null)
								tagClone.Details = new ConfigurationParameterDetails();

							tagClone.Details.Values = new List<BaseValue>(values);
						}

						_dataSource.UpdateTagsValues(tagClone);
					}
				}

				// Component type, device type and STD_UNIT_TYPE are stored before any page is
				// built, so every page sees them in the data source.
				_dataSource.UpdateConfigurationProperty(String.Empty, new FENROBEXValue<byte>((byte)_componentType, FENROBEXType.UINT1), new StandardConfiguration(StandardConfigurationEnum.STD_COMPONENT_TYPE, FENROBEXType.UINT1));
				_dataSource.SetDeviceType(_unitType);
				_dataSource.UpdateConfigurationProperty(String.Empty, new FENROBEXValue<string>(_unitType, FENROBEXType.STRING), new StandardConfiguration(StandardConfigurationEnum.STD_UNIT_TYPE, FENROBEXType.STRING));

				// One page is created per configuration group, in SortedConfigurationGroups order.
				// Known group names get specialised view models; all others get the generic page.
				foreach (var pageName in _dataSource.SortedConfigurationGroups)
				{
					IWizardPage page = null;

					switch (pageName)
					{
						case "DataAcquisitionAndProcessing":
						{
							IClientConfigurationParameterAndValue gateway = FindGateway(_dataSource.GetConfigurationPropertiesByGroup(pageName));
							IEnumerable<IClientConfigurationParameterAndValue> gatewaysResponses = null;

							// When the group carries no DeviceType parameter, a gateway is chosen
							// by unit type: "Schneider PM1120H" gives "Modbus", DEFAULT_UNIT_TYPE
							// and "Pure_3_Phase" give "PQZ", and "FastModbus" gives
							// "FastModbusGateway". Any other type leaves it null and skips the
							// gateway request.
							if (gateway == null)
							{
								switch (this._unitType)
								{
									case "Schneider PM1120H":
										gateway = new ClientConfigurationParameterAndValue(new CustomConfiguration(CustomConfigurationEnum.DeviceType, FENROBEXType.STRING),
											new FENROBEXValue<string>("Modbus", FENROBEXType.STRING), PQZStatus.OK);
										break;
									case DEFAULT_UNIT_TYPE:
									case "Pure_3_Phase":
										gateway = new ClientConfigurationParameterAndValue(new CustomConfiguration(CustomConfigurationEnum.DeviceType, FENROBEXType.STRING),
											new FENROBEXValue<string>("PQZ", FENROBEXType.STRING), PQZStatus.OK);
										break;
									case "FastModbus":
										gateway = new ClientConfigurationParameterAndValue(new CustomConfiguration(CustomConfigurationEnum.DeviceType, FENROBEXType.STRING),
											new FENROBEXValue<string>("FastModbusGateway", FENROBEXType.STRING), PQZStatus.OK);
										break;
								}
							}

							if (gateway != null)
							{
								var response = await _configurationService.GetConfigurationOfGateway(_serverKey, null,
									new ClientConfigurationParameterAndValue(gateway.ConfigurationParameter, gateway.ConfigurationValue, PQZStatus.OK),
									this._unitType);

								// A non-OK gateway response is dropped, and the page is built with
								// null gateway responses.
								if (response.ResponseStatus == PQZStatus.OK)
									gatewaysResponses = response.Response;
							}

							// Unit types listed here never get the default fetch-configuration
							// test row.
							var noTestFetchDeviceSet = new HashSet<string>
							{
								"Belnorel",
								"G3",
								ComponentUnitTypeEnum.EvbelorRecorder.ToString(),
								ComponentUnitTypeEnum.SpecialFieldPQ.ToString(),
								"EvbelorMainControl"
							};

							var daaPage = new DataAquisitionPageViewModel(pageName, this._dataSource, gatewaysResponses, this._unitType, this._serverKey);

							if (pageName == "DataAcquisitionAndProcessing" && !noTestFetchDeviceSet.Contains(this._unitType))
							{
								var defaultTestFetchVM = new TestFetchViewModel(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_UNIT_TYPE, new FENROBEXValue<string>(this._unitType, FENROBEXType.STRING), null), _serverKey, _dataSource, TestConnectionType.FetchConfiguration);

								// The test row is only appended when the page already has at least
								// one parameter.
								if (daaPage.Parameters.Count > 0)
									daaPage.Parameters.Add(defaultTestFetchVM);
							}

							page = daaPage;

							// Only the setup application copies a device picked on this page into
							// the General page's name.
							if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.SETUP)
								daaPage.DeviceSelected += Davm_DeviceSelected;
							break;
						}
						case "ExternalDataBase":
							page = new ExternalDBConnectionPageViewModel(_serverKey, _dataSource, _setupDialogController, _configurationService)
							{
								NotifyWizard = (state, message) =>
								{
									VisualState = state;
									if (!String.IsNullOrEmpty(message))
										NotificationMessage = message;
								}
							};
							break;
						case "EvbelorDB":
						{
							var eliadbvm = new EvbelorDataBaseConfigurationViewModel(pageName, this._serverKey, this._dataSource, this._setupDialogController);
							// The lambda reads eliadbvm.DBSettings when the test runs, not when
							// the page is built, so the test uses whatever the user has entered.
							eliadbvm.TestDBSettings = () => { this.TestDBSettings(eliadbvm.DBSettings); };
							page = eliadbvm;
							break;
						}
						case "DataBase":
							page = new DataBaseConfigurationViewModel(pageName, this._serverKey, this._dataSource, this._setupDialogController)
							{
								TestDBSettings = () => this.TestDBSettings(this._dataSource.GetDBSettings()),
							};
							break;
						case "Tags":
							page = new TagsPage(pageName, _serverKey, _dataSource);
							break;
						default:
							page = new ComponentWizardPageViewModelBase(pageName, _dataSource);
							if (pageName == "General")
							{
								_general = page as ComponentWizardPageViewModelBase;
							}
							break;
					}

					Pages.Add(page);
				}

				// The client application adds the push-to page only when the target server is its
				// own root, that is, when their InnerIDs match.
				if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client && rootServer.InnerID == _serverKey.InnerID)
				{
					var pushToPage = new RemoteComponentPushToPageViewModel(_configurationService, _serverKey, _unitType, _dataSource)
					{
						PageLocation = WizardPageLocation.Right,
						PageType = PageStepType.Left
					};
					pushToPage.ComponentChanged += Davm_DeviceSelected;
					pushToPage.RelatedComponentMethodChanged += Vm_RelatedComponentMethodChanged;
					Pages.Add(pushToPage);

					// Removing and re-adding moves the General page to the end, after the push-to
					// page.
					Pages.Remove(_general);
					Pages.Add(_general);
				}

				if (NeedToAddComplianceSelectionPage())
				{
					Pages.Add(new ChooseComplianceTypesPageViewModel(_configurationService, _serverKey, _unitType, _dataSource)
					{
						PageLocation = WizardPageLocation.Right,
						PageType = PageStepType.Left
					});
				}

				_dataSource.SetDeviceType(_unitType);

				// Layout example: for Pages [unit, General, Tags], unit becomes Desicion at the
				// Left location, General becomes Left, Tags becomes Right, and General becomes
				// current. With exactly two pages, Pages[1] is set Left and then overwritten to
				// Right.
				if (Pages.Count > 1)
				{
					Pages[0].PageType = PageStepType.Desicion;
					Pages[1].PageType = PageStepType.Left;
					Pages[0].PageLocation = WizardPageLocation.Left;
					Pages[Pages.Count - 1].PageType = PageStepType.Right;

					CurrentPage = Pages[1];
				}
				else
				{
					Pages[0].PageType = PageStepType.Single;
				}

				_wizardState = AddComponentWizardState.ComponentConfiguration;

				CurrentPage.PageLocation = WizardPageLocation.Middle;
			}
			catch (Exception e)
			{
				UILoggerUtils.LogException(e,false);
			}
		}

		/// <summary>
		/// Responds to the push-to page switching between creating a new remote component and using
		/// an existing one, by adding or removing the remote database page.
		/// </summary>
		private void Vm_RelatedComponentMethodChanged(object sender, EventArgs e)
		{
			RemoteComponentPushToPageViewModel vm = sender as RemoteComponentPushToPageViewModel;

			try
			{
				List<IWizardPage> remoteDatebasePage = Pages.Where((p) => p is RemoteDataBaseConfigurationViewModel).ToList();
				if (vm.CreateRemoteComponet)
				{
					//if remote Pages are frozen, we need to add the remote Database page.
					if (remoteDatebasePage == null || remoteDatebasePage.Count() == 0)
					{
						var dbvm = new RemoteDataBaseConfigurationViewModel("DataBase", _serverKey, _dataSource, _setupDialogController)
						{
							PageLocation = WizardPageLocation.Right,
							PageType = PageStepType.Left,
							DisplayName = "Remote DB"

						};
						// Inserting at the push-to page's index places the database page just
						// before it. For example, [unit, DAA, push, General] becomes [unit, DAA,
						// RemoteDB, push, General].
						var idx = Pages.IndexOf(vm);
						Pages.Insert(idx, dbvm);
					}
				}
				else if (remoteDatebasePage != null || remoteDatebasePage.Count() > 0)
				{
					foreach (var p in remoteDatebasePage.ToList())
						Pages.Remove(p);
				}

				//else if the remote page disable we have to remove the remote Database Page.

			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex,false);
			}
		}

		/// <summary>
		/// The client application never shows the compliance page. The setup application shows it
		/// for every unit type except EvbelorMainControl.
		/// </summary>
		private bool NeedToAddComplianceSelectionPage()
		{
			bool res = true;
			if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client)
				return false;

			if (_unitType == "EvbelorMainControl")
				res = false;
			else
				res = true;

			return res;
		}

		/// <summary>
		/// Handles both the data-acquisition page's DeviceSelected and the push-to page's
		/// ComponentChanged, writing the given name into the General page's STD_NAME.
		/// </summary>
		private void Davm_DeviceSelected(object sender, string name)
		{
			_general.SetParameter(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_NAME), new FENROBEXValue<string>(name, FENROBEXType.STRING));
		}

		/// <summary>
		/// A value counts as empty when it equals a NoValue of the tag's own parameter type.
		/// </summary>
		private bool IsNonValue(BaseValue item, ConfigurationParameterBase tag)
		{
			NoValue noValue = new NoValue(tag.ParameterType);
			if (item.Equals(noValue))
				return true;

			//for legacy NoValue configuration value
			if (tag.ParameterType == FENROBEXType.STRING && new FENROBEXValue<string>("NoValue", FENROBEXType.STRING).Equals(item))
				return true;

			return false;
		}

		/// <summary>
		/// Only shows a message; no pages are built for virtual types.
		/// </summary>
		private void LoadVirtualTypes()
		{
			AdditionalMessage = "Virtual types are not supported";
		}

		/// <summary>
		/// This method is async void, so a second click can enter it while an awaited request is
		/// still running. Within ComponentConfiguration, every page but the last saves and
		/// advances, and the last page triggers TryAddComponent.
		/// </summary>
		protected override async void MoveToNextPage()
		{
			switch (this._wizardState)
			{
				case AddComponentWizardState.ChooseComponentType:
					LoadUnitsTypesAccordingComponent();
					break;
				case AddComponentWizardState.ChooseUnitType:
					LoadDeviceConfiguration();
					break;
				case AddComponentWizardState.ComponentConfiguration:
					if (CanMoveToNextPage)
					{
						try
						{
							// A failed save is logged and navigation still continues.
							this._currentPage.SaveData();
						}
						catch (Exception ee)
						{
							UILoggerUtils.LogException(ee,false);
						}

						if (CurrentPageIndex < this.Pages.Count - 1)
						{
							if (CurrentPage is DataAquisitionPageViewModel)
							{
								var daa = CurrentPage as DataAquisitionPageViewModel;

								try
								{
									var gw =
										daa.Parameters
											.Where(x => x.GetType() == typeof(GatewayConfigurationParameterViewModel))
											.FirstOrDefault() as GatewayConfigurationParameterViewModel;

									if (gw != null && gw.DeviceType.Equals("G3"))
									{
										// Extracts up to two optional suffix characters after the
										// dash. For example, a model code "PQ1234-5AB" matches
										// with groups "A" and "B", giving "G3$G3_A$G3_B". A code
										// with no suffix, or no match, leaves just "G3".
										GroupCollection groups = Regex.Match(gw.SelectedDevice.ModelCode, @"(?:\w{1,4}\d\d{2}\d-\d)(\w)?(\w)?").Groups;

										StringBuilder model = new StringBuilder("G3");

										for (int i = 1; i <= 2; i++)
											if (groups[i].Success)
												model.Append("$G3_" + groups[i].Value);

										this._unitTypeExtensions = model.ToString();
									}

									//getting the device name name
									if (daa.IsIPDefined() && !daa.IsNameWasExctactedFromDeviceList &&
										  (this._unitType == ComponentUnitTypeEnum.FieldPQ.ToString() || this._unitType == ComponentUnitTypeEnum.ELICERecorder.ToString() || this._unitType == (ComponentUnitTypeEnum.EvbelorRecorder.ToString())))
									{
										OperationType operationType = OperationType.GetDeviceSerialNumber;
										// EvbelorRecorder uses a different server operation from
										// the other two types.
										if (this._unitType == ComponentUnitTypeEnum.EvbelorRecorder.ToString())
											operationType = OperationType.GetEvbelorRecorderCrmNumber;

										VisualState = WizardVisualState.Working;

										var tagDescription = StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_NAME];
										NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
										var result = await _configurationService.SendOperation(_serverKey, operationType, CreateGetUnitNameConfiguration(daa.GetValue(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_DEVICE_IP])));
										// Only a successful result that contains a STD_NAME entry
										// updates the General page; otherwise the name is left
										// unchanged.
										if (result.Item1 == PQZStatus.OK && result.Item2.TryGetValue(tagDescription, out ConfigurationParameterAndValue cpav))
										{
											_general.SetParameter(cpav.ConfigurationParameter, cpav.ConfigurationValue);
										}
										VisualState = WizardVisualState.Hide;
										NotificationMessage = string.Empty;

									}
								}
								catch (Exception ee)
								{
									UILoggerUtils.LogException(ee,false);
								}
							}
							// The wizard advances whether or not the G3 parsing or the name lookup
							// succeeded; their exceptions are only logged.
							CurrentPage.PageLocation = WizardPageLocation.Left;
							CurrentPage = Pages[CurrentPageIndex + 1];
							CurrentPage.PageLocation = WizardPageLocation.Middle;
							NotificationMessage = String.Empty;
							VisualState = WizardVisualState.Hide;
						}
						else
						{
							// Reaching Next on the last configuration page submits the component.
							await TryAddComponent();
						}
					}

					break;
				case AddComponentWizardState.ComponentAdded:
					OnWizardClose();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Get the device serial number configuration.
		/// </summary>
		private ConfigurationParameterAndValueContainer CreateGetUnitNameConfiguration(BaseValue v)
		{
			// Only a string value is forwarded as the device IP; any other value type yields an
			// empty container.
			ConfigurationParameterAndValueContainer cpav = new ConfigurationParameterAndValueContainer();

			if (v is FENROBEXValue<string> theValue)
			{
				cpav.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_IP, theValue.Value);
			}

			return cpav;
		}

		/// <summary>
		/// Builds the final configuration from the data source, optionally creates a remote
		/// component first, then adds the component and hands the result to
		/// AddComponentCallbackThreadSafe.
		/// </summary>
		private async Task TryAddComponent()
		{
			if (_dataSource != null)
			{
				try
				{
					this._currentPage.SaveData();
				}
				catch (Exception e)
				{
					UILoggerUtils.LogException(e,false);
				}

				try
				{
					ConfigurationParameterAndValueContainer confContainer = _dataSource.GetNewConfigurationConfiguratedProperties();
					try
					{
						// Always sent, holding an empty string unless a G3 model was parsed.
						var unitExt = new FENROBEXValue<string>(this._unitTypeExtensions, FENROBEXType.STRING);
						var unitExtDesc = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UnitTypeExtensions);
						var unitExtAndvalue = new ConfigurationParameterAndValue(unitExtDesc, unitExt, PQZStatus.OK);
						confContainer.Add(unitExtAndvalue);
					}
					catch (Exception e)
					{
						UILoggerUtils.LogException(e,false);
					}

					VisualState = WizardVisualState.Working;
					NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
					// With a device IP present, the data-acquisition group's values are combined
					// with the new configuration and used to run fetch tests. A FetchConfiguration
					// test runs if GatewayElicIP is set and a SerialNumber test runs if
					// DeviceSerialNumber is set, so both may run. Their results are not checked,
					// and `ip` is reused only as a throwaway out variable.
					if (confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_DEVICE_IP, out string ip))
					{
						var totCpav = new ConfigurationParameterAndValueContainer();
						var genTab = _dataSource.GetConfigurationPropertiesByGroup("DataAcquisitionAndProcessing");
						foreach (var cpav in genTab)
							totCpav.Add(cpav.ConfigurationParameter, cpav.ConfigurationValue);
						totCpav.AddRange(confContainer);
						if (totCpav.TryGetConfigurationValue(StandardConfigurationEnum.GatewayElicIP, out ip))
							await _configurationService.TestFetchConfiguration(_serverKey, totCpav, TestConnectionType.FetchConfiguration);
						if (totCpav.TryGetConfigurationValue(StandardConfigurationEnum.DeviceSerialNumber, out ip))
							await _configurationService.TestFetchConfiguration(_serverKey, totCpav, TestConnectionType.SerialNumber);
					}
					// The compliances selected on the compliance page are sent as a GENERAL_ARRAY
					// RunningStandard value.
					var listvalue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(_dataSource.RunningCompliances), FENROBEXType.GENERAL_ARRAY);
					var conf = new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RunningStandard), listvalue, PQZStatus.OK);
					confContainer.Add(conf);

					if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client && FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client)
					{
						// The PushTo value is the remote server ID followed by "$" and a component
						// ID: the chosen existing component, or one created here on the remote
						// server first.
						var transferToInfo = _dataSource.RemoteServerToPushID.ToString();

						if (!_dataSource.CreateRemoteComponent)
						{
							transferToInfo += String.Format("${0}", _dataSource.RemoteComponentToPushID);
						}
						else
						{
							ConfigurationParameterAndValueContainer confsToRemoteServer = PrepareConfigurationsForRemoteServer(confContainer);
							var result = await _configurationService.AddComponentAsync(_dataSource.RemoteServerPushKey, confsToRemoteServer);
							string remoteCompID = String.Empty;

							if (result.ResponseStatus == PQZStatus.OK &&
								TryGetComponentID(result.Response, out remoteCompID))
							{
								transferToInfo += ("$" + remoteCompID);
							}
							else
							{
								// If the remote component cannot be created, the local component
								// is not added at all.
								VisualState = WizardVisualState.Fail;
								NotificationMessage = "Failed to create the component on remote server";
								return;
							}
						}

						var pushTo = new FENROBEXValue<string>(transferToInfo, FENROBEXType.STRING);
						var val = new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PushTo), pushTo, PQZStatus.OK);
						confContainer.Add(val);
					}
					// The returned result is processed on the continuation of this await.
					var result2 = await _configurationService.AddComponentAsync(_serverKey, confContainer);
					AddComponentCallbackThreadSafe(result2);
				}
				catch (Exception e)
				{
					UILoggerUtils.LogException(e,false);
				}
			}
		}

		private ConfigurationParameterAndValueContainer PrepareConfigurationsForRemoteServer(ConfigurationParameterAndValueContainer confContainer)
		{
			//The configuration that need to send to the remote server and remove from the pushing device.
			ConfigurationParameterAndValueContainer confToSend = new ConfigurationParameterAndValueContainer(confContainer);

			// The database type is read as a byte and cast to DataBaseType. Only INTERNAL and
			// EXTERNAL rename the REMOTE_DB_* custom entries to the standard database parameters.
			if (confToSend.TryGetConfigurationValue(StandardConfigurationEnum.DataBaseType, out byte value))
			{
				var dbType = (DataBaseType)value;

				if (dbType == DataBaseType.INTERNAL || dbType == DataBaseType.EXTERNAL)
				{
					var userKey = new CustomConfiguration("REMOTE_DB_USER_NAME", FENROBEXType.STRING);
					if (confToSend.TryGetConfigurationValue(userKey, out string userName))
					{
						confToSend.Remove(userKey);
						confToSend.AddParamWithValue(StandardConfigurationEnum.DatabaseUsername, userName);
					}

					var passwordKey = new CustomConfiguration("REMOTE_DB_PASSWORD", FENROBEXType.STRING);
					if (confToSend.TryGetConfigurationValue(passwordKey, out string password))
					{
						confToSend.Remove(passwordKey);
						confToSend.AddParamWithValue(StandardConfigurationEnum.DatabasePassword, password);
					}

					var dbDataSeurce = new CustomConfiguration("REMOTE_DB_URL", FENROBEXType.STRING);
					if (confToSend.TryGetConfigurationValue(dbDataSeurce, out string dataSource))
					{
						confToSend.Remove(dbDataSeurce);
						confToSend.AddParamWithValue(StandardConfigurationEnum.DatabaseURL, dataSource);
					}
				}
			}

			//Remove the DB Definations.
			confToSend.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DatabaseURL));
			confToSend.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DatabaseUsername));
			confToSend.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DatabasePassword));

			//Make sure that the Measurment Flag are not push.
			confToSend.AddParamWithValue(StandardConfigurationEnum.MeasurmentsDisabled, false);

			return confToSend;
		}

		private bool TryGetComponentID(ConfigurationParameterAndValueContainer configurations, out string remoteCompID)
		{
			// The new component's ID is read from the Information parameter of the add response,
			// the same parameter the local add result is parsed from.
			return configurations.TryGetConfigurationValue(StandardConfigurationEnum.Information, out remoteCompID);
		}

		public void SaveDefaultSettingsToWorkspace()
		{
			try
			{
				// Stores the data source's database settings in the client workspace; a failure is
				// only logged.
				FENROBEXClientWorkspace.Instance.SetDBSettings(this._dataSource.GetDBSettings());
			}
			catch (Exception e)
			{
				UILoggerUtils.LogException(e,false);
			}
		}

		/// <summary>
		/// Uses the data source's server key, which CreateDeviceConfigurationsPages sets to
		/// `_serverKey`.
		/// </summary>
		private async void TestDBSettings(DBSettings dbSettings)
		{
			VisualState = WizardVisualState.Working;
			NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddNewComponent_TryToConnectToDBServer", "Trying to connect to db server...");
			PQZStatus response = await _configurationService.TestDBSettings(_dataSource.ServerKey, dbSettings);

			if (response == PQZStatus.OK)
			{
				VisualState = WizardVisualState.Succeeded;
				NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
				// Makes WPF re-query CanExecute on commands so buttons depending on a successful
				// test update.
				CommandManager.InvalidateRequerySuggested();
			}
			else
			{
				VisualState = WizardVisualState.Fail;
				NotificationMessage = EnumHelper.Description(response);
			}
		}

		private void AddComponentCallbackThreadSafe(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
		{
			{
				// Licence_Exceed is treated as a successful add and differs only in the message
				// shown.
				switch (result.ResponseStatus)
				{
					case PQZStatus.OK:
					case PQZStatus.Licence_Exceed:
						{
							Guid id;
							// ComponentID is set only when Information parses as a Guid; that ID
							// is then published in the selection event.
							if (Guid.TryParse(result.Response.GetConfigurationValue<string>(StandardConfigurationEnum.Information), out id))
							{
								_dataSource.ComponentID = id;
							}
							if (_dataSource.SaveDBSettingsAsDefault)
							{
								SaveDefaultSettingsToWorkspace();
							}

							_configurationService.InvokeRefreshOfServer(_serverKey);
							var serv = _configurationService.GetServer(_serverKey);
							// A server that is not its own root also gets its root refreshed.
							if ((!serv.RootServer.GetServerCompositeKey().Equals(_serverKey)))
								_configurationService.InvokeRefreshOfServer(serv.RootServer.GetServerCompositeKey());

							_dispatcher.Invoke(new Action<ServerCompositeKey, Guid>((s, c) =>
							{
								try
								{
									_eventAggregator.GetEvent<SelectComponentBaseEvent>().Publish(
										new SelectComponentArgs(s, c));

									VisualState = WizardVisualState.Addition;
									// Switching to ComponentAdded makes the next MoveToNextPage
									// call close the wizard; the caption and command are refreshed
									// to reflect this.
									_wizardState = AddComponentWizardState.ComponentAdded;

									if (result.ResponseStatus == PQZStatus.Licence_Exceed)
									{
										NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddComponent_Warning_CompmponentAddedButDownloadDisabled", "The component was added successfully but download/fetching data was disabled due to license limitations.");
									}
									else
									{
										NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
									}
									CurrentPage.IsEnabled = false;
									RaisePropertyChanged(() => NextButtonCaption);
									MoveNextCommand.Refresh();
									_configurationService.RefreshDeviceVersions(serv.GetServerCompositeKey());
								}
								catch (Exception e)
								{
									UILoggerUtils.LogException(e,false);
								}

							}), _serverKey, _dataSource.ComponentID);

							break;
						}
					default:
					{
						_dispatcher.Invoke(new Action<PQZStatus>(s =>
						{
							try
							{
								VisualState = WizardVisualState.Fail;
								NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(s);
							}
							catch (Exception e)
							{
								UILoggerUtils.LogException(e,false);
							}
						
						}), result.ResponseStatus);

						break;
						}
				}
			}
		}

		/// <summary>
		/// Always reports "SetupModule" as the owning module name.
		/// </summary>
		public override string ModuleName
		{
			get { return "SetupModule"; }
		}

		#endregion // Methods
	}
}
