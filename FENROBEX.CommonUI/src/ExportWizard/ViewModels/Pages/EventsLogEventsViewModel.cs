/*
 * Builds an export-wizard page that lists every EventClass value in four groups (system, power
 * quality, IO, custom) chosen by numeric range, with each event placed on the source side or, when
 * editing a task that already selects it, on the destination side. Custom event configurations
 * from the wizard data source are then merged in, either by renaming a matching source entry or by
 * adding a new entry. Empty groups are dropped, source events are sorted by display name and the
 * pre/post event margins are loaded. SaveData reads the destination and hidden destination groups
 * back into the data source's selection, splitting plain classes from class/config-ID pairs.
 */
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
	public class EventsLogEventsViewModel : EventBaseConfigurationViewModel
	{
		#region Defines constants
		/// <summary>
		/// New tasks get 0 min, 1 s and 500 ms, that is 1.5 seconds, as both the pre-event and the
		/// post-event margin.
		/// </summary>
		private const int DEFAULT_EVENT_MARGIN_MINUTES = 0;
		private const int DEFAULT_EVENT_MARGIN_SECONDS = 1;
		private const int DEFAULT_EVENT_MARGIN_MILLISECONDS = 500;

		/// <summary>
		/// Inclusive range for the system group; the four device and G3 ranges below lie inside it
		/// and are removed again by IsNotFilteredSystemEvent.
		/// </summary>
		private const int MIN_SYSTEM_EVENT_NUM = 0;
		private const int MAX_SYSTEM_EVENT_NUM = 28000;

		private const int MIN_DEVICE_SYSTEM_NUM = 142;
		private const int MAX_DEVICE_SYSTEM_NUM = 200;

		private const int MIN_DEVICE_INIT_NUM = 300;
		private const int MAX_DEVICE_INIT_NUM = 350;

		private const int MIN_DEVICE_DEBUG_NUM = 351;
		private const int MAX_DEVICE_DEBUG_NUM = 450;

		private const int MIN_G3_EVENTS_NUM = 960;
		private const int MAX_G3_EVENTS_NUM = 999;

		/// <summary>
		/// These three inclusive ranges pick the group for non-system classes; a class in none of
		/// them and not in the system range, such as 29000, is not listed unless a custom config
		/// names it.
		/// </summary>
		private const int MIN_POWER_QUALITY_EVENT_NUM = 30000;
		private const int MAX_POWER_QUALITY_EVENT_NUM = 30999;

		private const int MIN_IO_EVENT_NUM = 31000;
		private const int MAX_IO_EVENT_NUM = 32999;

		private const int MIN_CUSTOM_EVENT_NUM = 40001;
		private const int MAX_CUSTOM_EVENT_NUM = 41999;


		#endregion
		#region Data Members
		/// <summary>
		/// When true, InitData skips the whole custom event configuration merge.
		/// </summary>
		protected bool _doNotAddCustomEvents;
		#endregion

		/// <summary>
		/// The page caption is looked up by translation key, with the English text used as the
		/// default.
		/// </summary>
		public EventsLogEventsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode, bool doNotAddCustomEvents = false)
			: base(wizardDataSource, isInEditMode, TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_EventLogPageCaption", "Events Log Configuration"), false, false)
		{
			_doNotAddCustomEvents = doNotAddCustomEvents;
		}
		public override void InitData(bool isInEditMode)
		{
			// Every value of the enum is walked once, in the order Enum.GetValues returns them.
			List<EventClass> eventClasses = Enum.GetValues(typeof(EventClass)).Cast<EventClass>().ToList();
			SourceItemsCollection.Clear();
			DestinationItemsCollection.Clear();

			// Group positions 0 to 3 are system, power quality, IO and custom on both sides; the
			// code below indexes the groups by these positions until empty groups are removed.
			SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_SYSTEM, true));
			SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
			SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_IO, true));
			SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_CUSTOM, true));
			DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_SYSTEM, true));
			DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
			DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_IO, true));
			DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_CUSTOM, true));

			foreach (EventClass item in eventClasses)
			{
				// Exception events are not to be shown (should have not been in the eventClass type
				if (item == EventClass.Err_External_Event)
				{
					continue;
				}

				// A class that is already selected goes only to the destination side, otherwise
				// only to the source side. For example, a selected class 150 is in the system
				// range but also in 142..200, so it is filtered out and ends up on neither side.
				bool isInSelectedEvents = false;
				if (isInEditMode && _wizardDataSource.EventLogSelectedEvents.SelectedEvents.Contains(item))
				{
					isInSelectedEvents = true;

					if ((((int)item >= MIN_SYSTEM_EVENT_NUM) && ((int)item <= MAX_SYSTEM_EVENT_NUM)) || (item == EventClass.Info_PQZIP_Configurations))
					{
						if (IsNotFilteredSystemEvent((int)item))
						{
							DestinationItemsCollection[0].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_SYSTEM, true));
						}
					}

					// This is a separate if, not an else; the system range and these three ranges
					// do not overlap, so a class in one of these ranges matches none of the system
					// checks.
					if (((int)item >= MIN_POWER_QUALITY_EVENT_NUM) && ((int)item <= MAX_POWER_QUALITY_EVENT_NUM))
					{
						DestinationItemsCollection[1].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
					}
					else if (((int)item >= MIN_IO_EVENT_NUM) && ((int)item <= MAX_IO_EVENT_NUM))
					{
						DestinationItemsCollection[2].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_IO, true));
					}
					else if ((int)item >= MIN_CUSTOM_EVENT_NUM && (int)item <= MAX_CUSTOM_EVENT_NUM)
					{
						DestinationItemsCollection[3].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
					}
				}

				if (!isInSelectedEvents)
				{
					if (((int)item >= MIN_SYSTEM_EVENT_NUM && (int)item <= MAX_SYSTEM_EVENT_NUM) || (item == EventClass.Info_PQZIP_Configurations))
					{
						if (IsNotFilteredSystemEvent((int)item))
						{
							SourceItemsCollection[0].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_SYSTEM, true));
						}
					}

					if ((int)item >= MIN_POWER_QUALITY_EVENT_NUM && (int)item <= MAX_POWER_QUALITY_EVENT_NUM)
					{
						SourceItemsCollection[1].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
					}
					else if (((int)item >= MIN_IO_EVENT_NUM) && ((int)item <= MAX_IO_EVENT_NUM))
					{
						SourceItemsCollection[2].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_IO, true));
					}
					else if ((int)item >= 40001 && (int)item <= 41999)
					{
						SourceItemsCollection[3].Events.Add(new SelectedGroupEvent(item, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
					}
				}

			}

			if (!_doNotAddCustomEvents && _wizardDataSource.CustomEventConfigIdNameAndClass != null)
			{
				// Lookup pool of every power quality, IO and custom entry on both sides; system
				// entries are left out, so a config naming a system class never matches an
				// existing entry.
				List<SelectedGroupEvent> totalCustomEvents = new List<SelectedGroupEvent>();
				totalCustomEvents.AddRange(DestinationItemsCollection[1].Events);
				totalCustomEvents.AddRange(DestinationItemsCollection[2].Events);
				totalCustomEvents.AddRange(DestinationItemsCollection[3].Events);

				totalCustomEvents.AddRange(SourceItemsCollection[1].Events);
				totalCustomEvents.AddRange(SourceItemsCollection[2].Events);
				totalCustomEvents.AddRange(SourceItemsCollection[3].Events);

				bool updatedEventConf = false;
				// Item1 is the config ID, Item2 the display name, Item3 the class and Item4
				// whether the config is hidden.
				foreach (Tuple<uint, string, EventClass, bool> eventConfig in _wizardDataSource.CustomEventConfigIdNameAndClass)
				{
					EventClass eventClass = eventConfig.Item3;
					uint eventConfID = eventConfig.Item1;
					string eventName = eventConfig.Item2;

					bool isHidden = eventConfig.Item4;

					updatedEventConf = false;
					SelectedGroupEvent eventToUpdate;
					// A hidden config matches the first entry of the same class whatever its name;
					// a visible one also needs a case-insensitive name match. Either lookup can
					// return null when nothing matches.
					if (isHidden)
					{
						eventToUpdate = totalCustomEvents.FirstOrDefault(e => e.Class == eventClass);
					}
					else
					{
						eventToUpdate = totalCustomEvents.FirstOrDefault(e => (e.Class == eventClass) && (e.DisplayName.ToLower() == eventName.ToLower()));
					}

					// This may set updatedEventConf through the ref argument. If it does, no extra
					// source entry is created for this config below. Destination entries are not
					// renamed in place, so a selected plain class stays selected.
					if (!(DestinationItemsCollection[1].Events.Contains(eventToUpdate) || DestinationItemsCollection[2].Events.Contains(eventToUpdate) || DestinationItemsCollection[3].Events.Contains(eventToUpdate)))
						TrySetEventNameAndConfID(eventToUpdate, ref updatedEventConf, eventConfID, eventName);

					// In edit mode a selected class/config-ID pair moves to the destination side:
					// any source entry with that class and config ID is removed and a fresh
					// destination entry is added. Setting updatedEventConf stops a second source
					// entry being added below.
					if (isInEditMode && _wizardDataSource.EventLogSelectedEvents.SelectedCustomEVents.Contains(new Tuple<EventClass, uint>(eventConfig.Item3, eventConfig.Item1)))
					{
						updatedEventConf = true;

						SelectedGroupEvent itemToRemove;

						if (((int)eventConfig.Item3 >= MIN_POWER_QUALITY_EVENT_NUM) && ((int)eventConfig.Item3 <= MAX_POWER_QUALITY_EVENT_NUM))
						{
							itemToRemove = SourceItemsCollection[1].Events.FirstOrDefault(e => (e.Class == eventClass) && (e.EventConfigID == eventConfID));
							if (itemToRemove != null)
							{
								SourceItemsCollection[1].Events.Remove(itemToRemove);
							}
							DestinationItemsCollection[1].Events.Add(new SelectedGroupEvent(eventConfig.Item3, eventConfig.Item1, eventConfig.Item2, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
						}
						else if (((int)eventConfig.Item3 >= MIN_IO_EVENT_NUM) && ((int)eventConfig.Item3 <= MAX_IO_EVENT_NUM))
						{
							itemToRemove = SourceItemsCollection[2].Events.FirstOrDefault(e => (e.Class == eventClass) && (e.EventConfigID == eventConfID));
							if (itemToRemove != null)
							{
								SourceItemsCollection[2].Events.Remove(itemToRemove);
							}
							DestinationItemsCollection[2].Events.Add(new SelectedGroupEvent(eventConfig.Item3, eventConfig.Item1, eventConfig.Item2, EventTypesEnum.EVENT_TYPE_IO, true));

						}
						else
						{
							itemToRemove = SourceItemsCollection[3].Events.FirstOrDefault(e => (e.Class == eventClass) && (e.EventConfigID == eventConfID));
							if (itemToRemove != null)
							{
								SourceItemsCollection[3].Events.Remove(itemToRemove);
							}
							DestinationItemsCollection[3].Events.Add(new SelectedGroupEvent(eventConfig.Item3, eventConfig.Item1, eventConfig.Item2, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
						}
					}

					// Reached when the config neither renamed an existing entry nor was selected,
					// so it gets its own source entry.
					if (!updatedEventConf)
					{
						// Same bounds as the power quality range constants.
						if ((int)eventConfig.Item3 >= 30000 && (int)eventConfig.Item3 <= 30999)
						{
							SourceItemsCollection[1].Events.Add(new SelectedGroupEvent(eventConfig.Item3, eventConfig.Item1, eventConfig.Item2, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
						}
						else if (((int)eventConfig.Item3 >= MIN_IO_EVENT_NUM) && ((int)eventConfig.Item3 <= MAX_IO_EVENT_NUM))
						{
							SourceItemsCollection[2].Events.Add(new SelectedGroupEvent(eventConfig.Item3, eventConfig.Item1, eventConfig.Item2, EventTypesEnum.EVENT_TYPE_IO, true));
						}
						else
						{
							SourceItemsCollection[3].Events.Add(new SelectedGroupEvent(eventConfig.Item3, eventConfig.Item1, eventConfig.Item2, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
						}
					}
				}
			}

			// Empty groups are removed from both sides, after which the groups no longer sit at
			// fixed positions, so the index-based access above has to come first.
			List<ISelectableGroupItem> eventsGroups = SourceItemsCollection.Where(x => x.Events.Count > 0).ToList();
			SourceItemsCollection.Clear();

			foreach (var group in eventsGroups)
			{
				SourceItemsCollection.Add(group);
			}

			eventsGroups = DestinationItemsCollection.Where(x => x.Events.Count > 0).ToList();
			DestinationItemsCollection.Clear();

			foreach (var group in eventsGroups)
			{
				DestinationItemsCollection.Add(group);
			}

			// Only source groups are sorted; destination groups keep enum order followed by config
			// order.
			for (int i = 0; i < SourceItemsCollection.Count; i++)
			{
				// The group's Events collection is replaced by a new sorted collection, not
				// reordered in place.
				SourceItemsCollection[i].Events = new ObservableCollection<SelectedGroupEvent>(SourceItemsCollection[i].Events.OrderBy(x => x.DisplayName));
			}

			// The handlers are attached only after both sides are filled, so the clearing and
			// adding above does not raise them.
			DestinationItemsCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);

			SourceItemsCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(SourceItemsCollection_CollectionChanged);
			if (isInEditMode)
			{
				// In edit mode the margins are split back into the minute, second and millisecond
				// fields of the stored spans.
				SelectedMinutesPreMargin = _wizardDataSource.EventLogSelectedEvents.PreEventMargin.Minutes;
				SelectedSecondsPreMargin = _wizardDataSource.EventLogSelectedEvents.PreEventMargin.Seconds;
				SelectedMilliSecondsPreMargin = _wizardDataSource.EventLogSelectedEvents.PreEventMargin.Milliseconds;

				SelectedMinutesPostMargin = _wizardDataSource.EventLogSelectedEvents.PostEventMargin.Minutes;
				SelectedSecondsPostMargin = _wizardDataSource.EventLogSelectedEvents.PostEventMargin.Seconds;
				SelectedMilliSecondsPostMargin = _wizardDataSource.EventLogSelectedEvents.PostEventMargin.Milliseconds;
			}
			else
			{
				SelectedMinutesPreMargin = DEFAULT_EVENT_MARGIN_MINUTES;
				SelectedSecondsPreMargin = DEFAULT_EVENT_MARGIN_SECONDS;
				SelectedMilliSecondsPreMargin = DEFAULT_EVENT_MARGIN_MILLISECONDS;

				SelectedMinutesPostMargin = DEFAULT_EVENT_MARGIN_MINUTES;
				SelectedSecondsPostMargin = DEFAULT_EVENT_MARGIN_SECONDS;
				SelectedMilliSecondsPostMargin = DEFAULT_EVENT_MARGIN_MILLISECONDS;
			}
			// The base class is initialised last, after both collections and all margin fields are
			// set.
			base.InitData(isInEditMode);
		}

		/// <summary>
		/// Returns false for the device system (142..200), device init (300..350), device debug
		/// (351..450) and G3 (960..999) ranges and true otherwise; for example 400 gives false and
		/// 201 gives true. InitData calls it only for system-range classes and
		/// Info_PQZIP_Configurations.
		/// </summary>
		protected bool IsNotFilteredSystemEvent(int ev)
		{
			if ((ev >= MIN_DEVICE_SYSTEM_NUM) && (ev <= MAX_DEVICE_SYSTEM_NUM))
			{
				return false;
			}

			if ((ev >= MIN_DEVICE_INIT_NUM) && (ev <= MAX_DEVICE_INIT_NUM))
			{
				return false;
			}

			if ((ev >= MIN_DEVICE_DEBUG_NUM) && (ev <= MAX_DEVICE_DEBUG_NUM))
			{
				return false;
			}

			if ((ev >= MIN_G3_EVENTS_NUM) && (ev <= MAX_G3_EVENTS_NUM))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The stored selection is rebuilt from scratch on every save, so anything not on a
		/// destination side afterwards is deselected.
		/// </summary>
		public override void SaveData()
		{
			_wizardDataSource.EventLogSelectedEvents.SelectedEvents.Clear();

			_wizardDataSource.EventLogSelectedEvents.SelectedCustomEVents.Clear();

			this.Filter = string.Empty;

			// Margins are written only when at least one destination group exists; with an empty
			// destination the margins already in the data source are kept.
			if (DestinationItemsCollection.Count > 0)
			{
				foreach (ISelectableGroupItem group in DestinationItemsCollection)
				{
					// Each group is cast to SelectedGroupEvent, which is the type InitData creates
					// for every group.
					foreach (SelectedGroupEvent item in ((SelectedGroupEvent)group).Events)
					{
						// Config ID 0 marks a plain class; a nonzero ID is saved as the
						// class/config-ID pair that InitData looks up in SelectedCustomEVents.
						if (item.EventConfigID == 0)
						{
							_wizardDataSource.EventLogSelectedEvents.SelectedEvents.Add(item.Class);
						}
						else
						{
							_wizardDataSource.EventLogSelectedEvents.SelectedCustomEVents.Add(new Tuple<EventClass, uint>(item.Class, item.EventConfigID));
						}
					}
				}

				PQZTimeSpan preEventMargins = CreatePQZTimeSpan(this.SelectedMinutesPreMargin, this.SelectedSecondsPreMargin, this.SelectedMilliSecondsPreMargin);
				PQZTimeSpan postEventMargins = CreatePQZTimeSpan(this.SelectedMinutesPostMargin, this.SelectedSecondsPostMargin, this.SelectedMilliSecondsPostMargin);

				_wizardDataSource.EventLogSelectedEvents.PreEventMargin = preEventMargins;
				_wizardDataSource.EventLogSelectedEvents.PostEventMargin = postEventMargins;
			}

			// Hidden items
			if (HiddenDestinationItemsCollection != null && HiddenDestinationItemsCollection.Count > 0)
			{
				// Hidden destination entries are saved with the same split rule, even when the
				// visible destination side is empty, but they never cause the margins to be
				// written.
				foreach (ISelectableGroupItem group in HiddenDestinationItemsCollection)
				{
					foreach (SelectedGroupEvent item in ((SelectedGroupEvent)group).Events)
					{
						if (item.EventConfigID == 0)
						{
							_wizardDataSource.EventLogSelectedEvents.SelectedEvents.Add(item.Class);
						}
						else
						{
							_wizardDataSource.EventLogSelectedEvents.SelectedCustomEVents.Add(new Tuple<EventClass, uint>(item.Class, item.EventConfigID));
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the plain-class selection is cleared here; custom pairs and margins stay in the
		/// data source before the base cleanup runs.
		/// </summary>
		public override void CleanUp()
		{
			if (_wizardDataSource != null)
			{
				_wizardDataSource.EventLogSelectedEvents.SelectedEvents.Clear();
			}

			base.CleanUp();
		}

		/// <summary>
		/// The page adds no checks of its own, so an empty selection also counts as valid.
		/// </summary>
		public override bool IsValid()
		{
			return true;
		}
	}
}
