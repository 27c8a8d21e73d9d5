/*
 * Wizard page view model for building an aggregated event from up to four supported events (slots
 * A to D), joined by an And/Or operator, where each slot can be negated. The constructor sets
 * defaults through Init. When edit arguments are passed, it then loads them and removes the edited
 * event from the candidate list. Each slot setter raises change notifications for the other slots'
 * candidate lists and selectability flags. As a result, every list leaves out events chosen
 * elsewhere, and a slot opens only once the slot before it holds a positive ID. IDataErrorInfo and
 * IsValid require a name plus events A and B, and GetConfigurationsContainer turns the selections
 * into configuration parameters.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
	public class CreateAggregatedEventPageViewModel : VisualStateViewModel, IWizardPage, IDataErrorInfo
	{
		private ServerCompositeKey _serverKey;
		private IConfigurationService _configurationService;
		private SelectedParameterViewModel _selectedParameter;
		private ObservableCollection<EventViewModel> _supportedEvents;
		/// <summary>
		/// Placeholder entries with IDs -1 and -2 let slots C and D show an empty choice. Because
		/// the IDs are negative, they never equal a real event ID and are left out of the
		/// container.
		/// </summary>
		private EventViewModel _emptyEventC;
		private EventViewModel _emptyEventD;
		private string _errorContent;
		private uint _eventConfigurationID;
		private bool _isMatchGroups;
		private LogicBetweenEventsEnum _selectedLogicOperator;
		private string _eventName;
		private int _selectedEventA;
		private int _selectedEventB;
		private int _selectedEventC;
		private int _selectedEventD;
		private EventNotOperatorEnum _notOperatorA;
		private EventNotOperatorEnum _notOperatorB;
		private EventNotOperatorEnum _notOperatorC;
		private EventNotOperatorEnum _notOperatorD;
		private bool _isNotOperatorAvailable;
		private string _displayName;
		private WizardPageLocation _pageLocation;
		private PageStepType _pageType;

		public CreateAggregatedEventPageViewModel(ServerCompositeKey serverKey, ObservableCollection<EventViewModel> supportedEvents, AggEventConfigurationArgs eventArgs = null) : base()
		{
			IsEnabled = true;
			_displayName = GetDisplayName();
			_serverKey = serverKey;
			PageType = PageStepType.Both;
			// The caller's collection is kept by reference, so the removal in
			// LoadPageConfigurations changes that same collection.
			_supportedEvents = supportedEvents;

			_emptyEventC = new EventViewModel(string.Empty, -1, EventClass.RMS, (AggregationEnum)1, false);
			_emptyEventD = new EventViewModel(string.Empty, -2, EventClass.RMS, (AggregationEnum)1, false);

			// Init runs before LoadPageConfigurations, so loaded values override the defaults it
			// sets.
			Init();

			if (eventArgs != null)
			{
				LoadPageConfigurations(eventArgs);
			}
		}

		private void LoadPageConfigurations(AggEventConfigurationArgs eventArgs)
		{
			// If no supported event has the edited configuration's ID, FirstOrDefault yields null
			// and Remove finds nothing to remove.
			SupportedEvents.Remove(SupportedEvents.FirstOrDefault(x => x.EventTypeID == eventArgs.EventConfigurationID));

			if (!String.IsNullOrEmpty(eventArgs.EventName))
				EventName = eventArgs.EventName;

			// A zero ID means the slot is unset, so it is skipped and the slot keeps its default
			// of 0.
			if (eventArgs.EventIdA != 0)
				SelectedEventA = (int)eventArgs.EventIdA;

			if (eventArgs.EventIdB != 0)
				SelectedEventB = (int)eventArgs.EventIdB;

			if (eventArgs.EventIdC != 0)
				SelectedEventC = (int)eventArgs.EventIdC;

			if (eventArgs.EventIdD != 0)
				SelectedEventD = (int)eventArgs.EventIdD;

			if (eventArgs.EventConfigurationID != 0)
				EventConfigurationID = eventArgs.EventConfigurationID;

			// The operator is applied before the NOT flags below, so an Or setter that clears the
			// flags runs before they are loaded.
			if (eventArgs.LogicBetweenEventsType != 0)
				SelectedLogicOperator = eventArgs.LogicBetweenEventsType;

			IsMatchGroups = eventArgs.IsMatchGroups;

			if (eventArgs.IsNotEventIdA)
				NotOperatorA = EventNotOperatorEnum.There;
			if (eventArgs.IsNotEventIdB)
				NotOperatorB = EventNotOperatorEnum.There;
			if (eventArgs.IsNotEventIdC)
				NotOperatorC = EventNotOperatorEnum.There;
			if (eventArgs.IsNotEventIdD)
				NotOperatorD = EventNotOperatorEnum.There;
		}

		/// <summary>
		/// Starts with And, which keeps the NOT operators available, and sets all four slots to not
		/// negated.
		/// </summary>
		private void Init()
		{
			SelectedLogicOperator = LogicBetweenEventsEnum.And;
			IsNotOperatorAvailable = true;
			NotOperatorA = EventNotOperatorEnum.NotThere;
			NotOperatorB = EventNotOperatorEnum.NotThere;
			NotOperatorC = EventNotOperatorEnum.NotThere;
			NotOperatorD = EventNotOperatorEnum.NotThere;
		}

		public string ErrorContent
		{
			get { return _errorContent; }
			set
			{
				_errorContent = value; RaisePropertyChanged(nameof(ErrorContent));
			}
		}

		/// <summary>
		/// Raises no change notification; the value is only stored from the edit arguments.
		/// </summary>
		public uint EventConfigurationID
		{
			get { return _eventConfigurationID; }
			set { _eventConfigurationID = value; }
		}

		public bool IsMatchGroups
		{
			get { return _isMatchGroups; }
			set
			{ _isMatchGroups = value; RaisePropertyChanged(nameof(IsMatchGroups)); }
		}

		public LogicBetweenEventsEnum SelectedLogicOperator
		{
			get { return _selectedLogicOperator; }
			set
			{
				_selectedLogicOperator = value;

				// Choosing Or clears all four NOT operators and disables them. Switching back to
				// And only re-enables them and does not restore earlier choices.
				if (value == LogicBetweenEventsEnum.Or)
				{
					NotOperatorA = EventNotOperatorEnum.NotThere;
					NotOperatorB = EventNotOperatorEnum.NotThere;
					NotOperatorC = EventNotOperatorEnum.NotThere;
					NotOperatorD = EventNotOperatorEnum.NotThere;
					IsNotOperatorAvailable = false;
				}
				else
				{
					IsNotOperatorAvailable = true;
				}

				// The per-slot NOT selectability flags depend on IsNotOperatorAvailable, so they
				// are re-raised together with it.
				RaisePropertyChanged(nameof(SelectedLogicOperator), nameof(IsNotOperatorAvailable), nameof(IsNotOperatorOfEventBSelectable),
					nameof(IsNotOperatorOfEventCSelectable), nameof(IsNotOperatorOfEventDSelectable));
			}
		}

		/// <summary>
		/// Allows ASCII letters, digits, space, underscore and dot. The star also lets the empty
		/// string match.
		/// </summary>
		private static readonly Regex _specialChars = new Regex(@"^[a-zA-Z0-9  _.]*$");
		public string EventName
		{ 
			get { return _eventName; }
			set 
			{
				// A value with any other character is dropped without notification, so the
				// previous name stays in place.
				if (_specialChars != null && _specialChars.IsMatch(value))
				{
					_eventName = value;
					RaisePropertyChanged(nameof(EventName));
				}
			}
		}

		public int SelectedEventA
		{
			get { return _selectedEventA; }
			set
			{
				// Changing A affects whether B can be chosen, the candidate lists of B, C and D,
				// and A's validity flag. For example, picking A = 5 removes ID 5 from those three
				// lists.
				_selectedEventA = value;

				RaisePropertyChanged(nameof(SelectedEventA), nameof(IsEventBSelectable), nameof(IsNotOperatorOfEventBSelectable), nameof(SupportedEventsOfEventB),
					nameof(SupportedEventsOfEventC), nameof(SupportedEventsOfEventD), nameof(SelectedEventAIsInvalid));
			}
		}
		public int SelectedEventB
		{
			get { return _selectedEventB; }
			set
			{
				_selectedEventB = value;

				RaisePropertyChanged(nameof(SelectedEventB), nameof(IsEventCSelectable), nameof(IsNotOperatorOfEventCSelectable), nameof(SupportedEventsOfEventA),
					nameof(SupportedEventsOfEventC), nameof(SupportedEventsOfEventD), nameof(SelectedEventBIsInvalid));
			}
		}
		public int SelectedEventC
		{
			get { return _selectedEventC; }
			set
			{
				_selectedEventC = value;

				// C is optional, so its setter raises no validity flag. It only updates D's
				// selectability and the other slots' lists.
				RaisePropertyChanged(nameof(SelectedEventC), nameof(IsEventDSelectable), nameof(IsNotOperatorOfEventDSelectable), nameof(SupportedEventsOfEventB),
					nameof(SupportedEventsOfEventA), nameof(SupportedEventsOfEventD));
			}
		}
		public int SelectedEventD
		{
			get { return _selectedEventD; }
			set
			{
				_selectedEventD = value;

				// Nothing depends on D being chosen, so only the three other candidate lists are
				// refreshed.
				RaisePropertyChanged(nameof(SelectedEventD), nameof(SupportedEventsOfEventB), nameof(SupportedEventsOfEventC), nameof(SupportedEventsOfEventA));
			}
		}

		public EventNotOperatorEnum NotOperatorA
		{
			get { return _notOperatorA; }
			set { _notOperatorA = value; RaisePropertyChanged(nameof(NotOperatorA)); }
		}
		public EventNotOperatorEnum NotOperatorB
		{
			get { return _notOperatorB; }
			set { _notOperatorB = value; RaisePropertyChanged(nameof(NotOperatorB)); }
		}
		public EventNotOperatorEnum NotOperatorC
		{
			get { return _notOperatorC; }
			set { _notOperatorC = value; RaisePropertyChanged(nameof(NotOperatorC)); }
		}
		public EventNotOperatorEnum NotOperatorD
		{
			get { return _notOperatorD; }
			set { _notOperatorD = value; RaisePropertyChanged(nameof(NotOperatorD)); }
		}

		public IEnumerable<ValueAndDescription> SupportedLogicOperator
		{
			get
			{
				// Only And and Or are offered, built as a new list on every read.
				var availableOperators = new List<LogicBetweenEventsEnum> { LogicBetweenEventsEnum.And, LogicBetweenEventsEnum.Or };
				return EnumHelper.GetValuesAndDescriptions(availableOperators);
			}
		}
		public IEnumerable<ValueAndDescription> NotOperator
		{
			get
			{
				var availableOperators = new List<EventNotOperatorEnum> { EventNotOperatorEnum.NotThere, EventNotOperatorEnum.There };
				return EnumHelper.GetValuesAndDescriptions(availableOperators);
			}
		}

		public bool IsNotOperatorAvailable
		{
			get { return _isNotOperatorAvailable; }
			set
			{
				_isNotOperatorAvailable = value;
				RaisePropertyChanged(nameof(IsNotOperatorAvailable));
			}
		}

		public bool IsEnabled { get; set; }

		public string DisplayName
		{
			get { return _displayName; }
			set
			{
				_displayName = value; RaisePropertyChanged(nameof(DisplayName));
			}
		}

		public ObservableCollection<EventViewModel> SupportedEvents
		{
			get { return _supportedEvents; }
			set { _supportedEvents = value; RaisePropertyChanged(nameof(SupportedEvents)); }
		}
		public List<EventViewModel> SupportedEventsOfEventA
		{
			get
			{
				// A fresh filtered list is built on each read. The slot's own selection stays in
				// the list, so the bound control can still show it.
				return SupportedEvents.Where(x => x.EventTypeID != SelectedEventB && x.EventTypeID != SelectedEventC && x.EventTypeID != SelectedEventD).ToList();
			}
		}
		public List<EventViewModel> SupportedEventsOfEventB
		{
			get
			{
				return SupportedEvents.Where(x => x.EventTypeID != SelectedEventA && x.EventTypeID != SelectedEventC && x.EventTypeID != SelectedEventD).ToList();
			}
		}
		public List<EventViewModel> SupportedEventsOfEventC
		{
			get
			{
				var result = new List<EventViewModel>();
				// The empty C entry is offered only while D is empty (0 or the -2 placeholder).
				// For example, with D = 7 the list has no empty entry, so C cannot be cleared
				// while D holds an event.
				if (SelectedEventD == _emptyEventD.EventTypeID || SelectedEventD == 0)
				{
					result.Add(_emptyEventC);
				}
				result.AddRange(SupportedEvents .Where(x => x.EventTypeID != SelectedEventB && x.EventTypeID != SelectedEventA && x.EventTypeID != SelectedEventD));
				return result;
			}
		}
		public List<EventViewModel> SupportedEventsOfEventD
		{
			get
			{
				// D always starts with its empty placeholder, because no later slot depends on it.
				var result = new List<EventViewModel>() { _emptyEventD };
				result.AddRange(SupportedEvents.Where(x => x.EventTypeID != SelectedEventB && x.EventTypeID != SelectedEventC && x.EventTypeID != SelectedEventA));
				return result;
			}
		}

		public WizardPageLocation PageLocation
		{
			get { return _pageLocation; }
			set { _pageLocation = value; RaisePropertyChanged(nameof(PageLocation)); }
		}
		public PageStepType PageType
		{
			get { return _pageType; }
			set { _pageType = value; RaisePropertyChanged(nameof(PageType)); }
		}

		public void CleanUp()
		{
		}
		public void SaveData()
		{
		}


		private string GetDisplayName()
		{
			return TranslationManager.Instance.TranslateOrSetDefault("Setup_ServerConfiguration_AggregatedEventConfigurations", "Aggregated event configurations");
		}

		/// <summary>
		/// Writes the name, the configuration class and the logic operator. NOT flags are written
		/// only when set to There, and slot IDs only when positive. The match-groups flag is always
		/// written, as 1 or 0.
		/// </summary>
		public ConfigurationParameterAndValueContainer GetConfigurationsContainer(bool isEditMode)
		{
			ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

			container.AddParamWithValue(StandardConfigurationEnum.EVENT_NAME, EventName);
			container.AddParamWithValue(StandardConfigurationEnum.STD_EV_CONFIGURATION_ID, (ushort)EventClass.RMS);

			if (NotOperatorA == EventNotOperatorEnum.There)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_NOTA, (byte)1);
			}
			if (NotOperatorB == EventNotOperatorEnum.There)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_NOTB, (byte)1);
			}
			if (NotOperatorC == EventNotOperatorEnum.There)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_NOTC, (byte)1);
			}
			if (NotOperatorD == EventNotOperatorEnum.There)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_NOTD, (byte)1);
			}

			// The operator is stored as its enum value narrowed to a byte.
			container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_LOGIC, (byte)SelectedLogicOperator);

			// Zero and the negative placeholders are skipped. For example, leaving C on its empty
			// entry (-1) writes no EVC parameter.
			if (SelectedEventA > 0)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_EVA, (uint)SelectedEventA);
			}
			if (SelectedEventB > 0)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_EVB, (uint)SelectedEventB);
			}
			if (SelectedEventC > 0)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_EVC, (uint)SelectedEventC);
			}
			if (SelectedEventD > 0)
			{
				container.AddParamWithValue(StandardConfigurationEnum.STD_EV_AGG_EVD, (uint)SelectedEventD);
			}

			// Unlike the optional parameters above, match groups is always present, so a cleared
			// flag is sent explicitly as 0.
			if (IsMatchGroups)
			{
				container.AddParamWithValue(StandardConfigurationEnum.EVENT_CONFIG_MATCH_GROUPS, (byte)1);
			}
			else
			{
				container.AddParamWithValue(StandardConfigurationEnum.EVENT_CONFIG_MATCH_GROUPS, (byte)0);
			}
			return container;
		}

		string IDataErrorInfo.Error
		{
			// Only per-property errors are reported through the indexer; the object-level error is
			// always null.
			get { return null; }
		}

		string IDataErrorInfo.this[string propertyName]
		{
			get
			{
				return GetValidationError(propertyName);
			}
		}

		/// <summary>
		/// Only the name and slots A and B are validated; C and D are optional.
		/// </summary>
		private static readonly string[] ValidatedProperties = new string[] { nameof(EventName), nameof(SelectedEventA), nameof(SelectedEventB) };

		/// <summary>
		/// Stops at the first property that reports an error.
		/// </summary>
		public bool IsValid()
		{
			foreach (var p in ValidatedProperties)
			{
				if (GetValidationError(p) != null)
					return false;
			}

			return true;
		}

		public bool SelectedEventAIsInvalid
		{
			get
			{
				// Both zero and negative IDs count as invalid, and the setter of A re-raises this
				// flag.
				return SelectedEventA <= 0;
			}
		}

		public bool SelectedEventBIsInvalid
		{
			get
			{
				return SelectedEventB <= 0;
			}
		}

		public string SelectedEventAInvalidMessage
		{
			get
			{
				// Returns an empty string when A is valid, so the bound message disappears.
				if (!SelectedEventAIsInvalid)
				{
					return String.Empty;
				}
				return TranslationManager.Instance.TranslateOrSetDefault(
					"System_EventWizard_CreateStandardEvent_MandatoryField",
					"Mandatory field");
			}
		}

		public string SelectedEventBInvalidMessage
		{
			get
			{
				if (!SelectedEventBIsInvalid)
				{
					return String.Empty;
				}
				return TranslationManager.Instance.TranslateOrSetDefault(
					"System_EventWizard_CreateStandardEvent_MandatoryField",
					"Mandatory field");
			}
		}

		/// <summary>
		/// Properties outside ValidatedProperties get no error. Only the name error is also copied
		/// into ErrorContent.
		/// </summary>
		private string GetValidationError(string propertyName)
		{
			if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
				return null;

			string result = null;

			switch (propertyName)
			{
				case nameof(EventName):
					if (String.IsNullOrEmpty(EventName))
					{
						result = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryField", "Mandatory field!");
						ErrorContent = result;
					}
					break;

				case nameof(SelectedEventA):
					// Here only exactly 0 counts as a missing event.
					if (SelectedEventA == 0)
					{
						result = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryField", "Mandatory field");
					}
					break;
				case nameof(SelectedEventB):
					if (SelectedEventB == 0)
					{
						result = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryField", "Mandatory field");
					}
					break;
			}


			return result;
		}



		/// <summary>
		/// The slots open in a chain: B needs A, C needs B, D needs C, each holding a positive ID.
		/// </summary>
		public bool IsEventBSelectable
		{
			get
			{
				return SelectedEventA > 0;
			}
		}

		public bool IsEventCSelectable
		{
			get
			{
				return SelectedEventB > 0;
			}
		}

		public bool IsEventDSelectable
		{
			get
			{
				return SelectedEventC > 0;
			}
		}
		public bool IsNotOperatorOfEventBSelectable
		{
			get
			{
				// The NOT choice for B is open only once A is chosen and the operator allows
				// negation.
				return SelectedEventA > 0 && IsNotOperatorAvailable;
			}
		}

		public bool IsNotOperatorOfEventCSelectable
		{
			get
			{
				return SelectedEventB > 0 && IsNotOperatorAvailable;
			}
		}

		public bool IsNotOperatorOfEventDSelectable
		{
			get
			{
				return SelectedEventC > 0 && IsNotOperatorAvailable;
			}
		}
	}
}
