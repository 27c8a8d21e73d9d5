/*
 * Builds the Source and Destination grouped lists for an event-based export task's event selection
 * page. Each event class goes into one of four groups (system, power quality, IO, custom) by
 * numeric range. InitData fills both lists from the EventClass enum, putting already selected
 * classes and custom configs into Destination in edit mode. It then merges in custom event
 * configurations, drops empty groups, sorts Source, hooks collection-changed handlers and sets the
 * pre- and post-event margins. SaveData reads Destination and any hidden Destination items back
 * into the data source's selection sets, stores the margins and builds the event trigger. CleanUp
 * empties those sets before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Triggers.Event;
using TelroLor;

using FENROBEX.CommonUI.CustomControls;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    /// <summary>
    /// The four groups are addressed by fixed indexes 0 to 3 while InitData runs. Those indexes
    /// only hold until empty groups are removed near its end.
    /// </summary>
    public  class EventBaseEventsViewModel : EventBaseConfigurationViewModel
    {
        #region Class members
        /// <summary>
        /// New tasks get the same default for both margins: 0 min, 1 s and 500 ms, so 1.5 seconds
        /// before and after each event.
        /// </summary>
        protected const int DEFAULT_EVENT_MARGIN_MINUTES = 0;
        protected const int DEFAULT_EVENT_MARGIN_SECONDS = 1;
        protected const int DEFAULT_EVENT_MARGIN_MILLISECONDS = 500;

        /// <summary>
        /// All ranges are inclusive. A class whose value fits none of them, other than
        /// FileOperation, is placed in no group. For example, 29000 or 35000 ends up in neither
        /// list.
        /// </summary>
        protected const int MIN_SYSTEM_EVENT_NUM = 0;
        protected const int MAX_SYSTEM_EVENT_NUM = 28000;

        protected const int MIN_POWER_QUALITY_EVENT_NUM = 30000;
        protected const int MAX_POWER_QUALITY_EVENT_NUM = 30999;

        protected const int MIN_IO_EVENT_NUM = 31000;
        protected const int MAX_IO_EVENT_NUM = 32999;

        protected const int MIN_CUSTOM_EVENT_NUM = 40000;
        protected const int MAX_CUSTOM_EVENT_NUM = 41999;
        #endregion
        #region Constructors

        /// <summary>
        /// The page caption is translated, with "Events Configuration" as the fallback text. The
        /// minimum-margins message flag is handed straight to the base class.
        /// </summary>
        public EventBaseEventsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode, bool doDisplayMinimumMarginsMessage = false)
            : base(wizardDataSource, isInEditMode, Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_EventBasePageCaption", "Events Configuration"), true, doDisplayMinimumMarginsMessage)
        {
        }


        #endregion

        #region Function
        public override void InitData(bool isInEditMode)
        {
            // Every value of EventClass is considered. Later filters decide which values become
            // list items.
            var eventClasses = Enum.GetValues(typeof(EventClass)).Cast<EventClass>().ToList();

            //Remove temparary selection!
            SourceItemsCollection.Clear();
            // Both lists are emptied first, so calling InitData again rebuilds them rather than
            // appending a second set of groups.
            DestinationItemsCollection.Clear();

            // The insertion order fixes the indexes used below: 0 system, 1 power quality, 2 IO, 3
            // custom. The same order is used for Destination.
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_SYSTEM, true));
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_IO, true));
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_CUSTOM, true));

            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_SYSTEM, true));
            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_IO, true));
            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_CUSTOM, true));

            foreach (var eventClass in eventClasses)
            {
                // ManualTrgFile is never offered in either list.
                if (eventClass == EventClass.ManualTrgFile)
                    continue;
                var add = true;
                // In edit mode, a class that was saved as selected goes into the matching
                // Destination group. Clearing add keeps it out of Source, so each plain class
                // appears in exactly one list.
                if (isInEditMode && _wizardDataSource.EventBaseSelectedEvents.SelectedEvents.Contains(eventClass))
                {
                    add = false;
                    // FileOperation is grouped with system events whatever its numeric value. The
                    // two range tests here and below must stay in step.
                    if ((int)eventClass >= MIN_SYSTEM_EVENT_NUM && (int)eventClass <= MAX_SYSTEM_EVENT_NUM || eventClass == EventClass.FileOperation)
                    {
                        // Debug event numbers are left out of the system group. A selected debug
                        // class therefore ends up in neither list.
                        if (!Utils.EventsUtils.GetDebugEvents().Contains((int)eventClass))
                        {
                            DestinationItemsCollection[0].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_SYSTEM, true));
                        }
                    }
                    else if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                    {
                        DestinationItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
                    }
                    else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                    {
                        DestinationItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_IO, true));
                    }
                    else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                    {
                        DestinationItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
                    }
                }
                if (add)
                {
                    if ((int)eventClass >= MIN_SYSTEM_EVENT_NUM && (int)eventClass <= MAX_SYSTEM_EVENT_NUM || eventClass == EventClass.FileOperation)
                    {
                        if (!Utils.EventsUtils.GetDebugEvents().Contains((int)eventClass))
                        {
                            SourceItemsCollection[0].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_SYSTEM, true));
                        }
                    }
                    else if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                    {
                        SourceItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
                    }
                    else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                    {
                        SourceItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_IO, true));
                    }
                    else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                    {
                        SourceItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
                    }
                }
            }

            /* Custom event configs handling */
            if (_wizardDataSource.CustomEventConfigIdNameAndClass != null)
            {
                // Only the power quality, IO and custom groups of both lists are searched. A
                // custom configuration can never match a system entry.
                var allSelectionItem = new List<SelectedGroupEvent>();
                allSelectionItem.AddRange(DestinationItemsCollection[1].Events);
                allSelectionItem.AddRange(DestinationItemsCollection[2].Events);
                allSelectionItem.AddRange(DestinationItemsCollection[3].Events);
                allSelectionItem.AddRange(SourceItemsCollection[1].Events);
                allSelectionItem.AddRange(SourceItemsCollection[2].Events);
                allSelectionItem.AddRange(SourceItemsCollection[3].Events);
                //Update names of Custom event configurations
                foreach (var prop in _wizardDataSource.CustomEventConfigIdNameAndClass)
                {
                    var eventClass = prop.Item3;
                    var eventConfID = prop.Item1;
                    var eventName = prop.Item2;
                    var hasDefaultConfig = prop.Item4;
                    var doNotAdd = false;

                    SelectedGroupEvent groupEvent;
                    if (hasDefaultConfig)
                    {
                        // With a default config, any entry of the same class matches. Otherwise
                        // the display name must also match, ignoring case. For example, class X
                        // with name "Sag A" matches an entry of class X shown as "sag a". Both
                        // searches return null when nothing matches.
                        groupEvent = allSelectionItem.FirstOrDefault(e => e.Class == eventClass);
                    }
                    else
                    {
                        groupEvent = allSelectionItem.FirstOrDefault(e => e.Class == eventClass && e.DisplayName.ToLower() == eventName.ToLower());
                    }

                    // This sets doNotAdd only when a Source entry was found that still has
                    // EventConfigID 0. That entry then takes this config's ID and name instead of
                    // getting a second list item.
                    if (!(DestinationItemsCollection[1].Events.Contains(groupEvent) || DestinationItemsCollection[2].Events.Contains(groupEvent) || DestinationItemsCollection[3].Events.Contains(groupEvent)))
                        TrySetEventNameAndConfID(groupEvent, ref doNotAdd, eventConfID, eventName);

                    // An edit-mode selection overrides the step above. Any Source copy with the
                    // same class and config ID is removed before the Destination entry is added,
                    // so the pair never shows in both lists. Destination entries are not renamed
                    // in place, so a selected plain class stays selected.
                    if (isInEditMode && _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents.Contains(new Tuple<EventClass, uint>(eventClass, eventConfID)))
                    {
                        // An edit-mode selection never falls through to the plain Source add
                        // below.
                        doNotAdd = true;
                        if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                        {
                            // The search is by class and config ID, so it finds a Source entry
                            // renamed by TrySetEventNameAndConfID just before. It also finds one
                            // added for an earlier config with the same pair.
                            var groupEvent2 = SourceItemsCollection[1].Events.FirstOrDefault(e => e.Class == eventClass && e.EventConfigID == eventConfID);
                            if (groupEvent2 != null)
                            {
                                SourceItemsCollection[1].Events.Remove(groupEvent2);
                            }
                            DestinationItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
                        }
                        else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                        {
                            var groupEvent2 = SourceItemsCollection[2].Events.FirstOrDefault(e => e.Class == eventClass && e.EventConfigID == eventConfID);
                            if (groupEvent2 != null)
                            {
                                SourceItemsCollection[2].Events.Remove(groupEvent2);
                            }

                            DestinationItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_IO, true));
                        }
                        else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                        {
                            var groupEvent2 = SourceItemsCollection[3].Events.FirstOrDefault(e => e.Class == eventClass && e.EventConfigID == eventConfID);
                            if (groupEvent2 != null)
                            {
                                SourceItemsCollection[3].Events.Remove(groupEvent2);
                            }
                            DestinationItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
                        }
                    }
                    // A configuration not absorbed by a rename or an edit-mode selection becomes
                    // its own Source item with its config ID and name. A class outside the three
                    // ranges is added nowhere.
                    if (!doNotAdd)
                    {
                        if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                        {
                            SourceItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
                        }
                        else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                        {
                            SourceItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_IO, true));
                        }
                        else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                        {
                            SourceItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_CUSTOM, true));
                        }
                    }

                }

            }
            // Groups with no events are dropped, so a list can hold fewer than four groups. The
            // group at index 1 may no longer be power quality. Clearing and re-adding keeps the
            // same collection instance rather than assigning a new one.
            var tempSource = SourceItemsCollection.Where(x => x.Events.Count > 0).ToList();
            SourceItemsCollection.Clear();
            foreach (ISelectableGroupItem item in tempSource)
            {
                SourceItemsCollection.Add(item);
            }

            var tempDestination = DestinationItemsCollection.Where(x => x.Events.Count > 0).ToList();
            DestinationItemsCollection.Clear();
            foreach (ISelectableGroupItem item in tempDestination)
            {
                DestinationItemsCollection.Add(item);
            }

            // Only Source groups are sorted by display name. Destination keeps its insertion
            // order: enum order first, then custom configs in data source order.
            for (int i = 0; i < SourceItemsCollection.Count; i++)
            {
                SourceItemsCollection[i].Events = new ObservableCollection<SelectedGroupEvent>(SourceItemsCollection[i].Events.OrderBy(x => x.DisplayName));
            }

            // The handlers are attached only after the lists are filled. The clears and adds above
            // therefore do not raise them on the first call.
            DestinationItemsCollection.CollectionChanged += OnCollectionChanged;
            SourceItemsCollection.CollectionChanged += SourceItemsCollection_CollectionChanged;

            if (isInEditMode)
            {
                // In edit mode the stored margins are split back into minute, second and
                // millisecond parts. For example, 1.5 s gives 0, 1 and 500.
                SelectedMinutesPreMargin = _wizardDataSource.EventBaseSelectedEvents.PreEventMargin.Minutes;
                SelectedSecondsPreMargin = _wizardDataSource.EventBaseSelectedEvents.PreEventMargin.Seconds;
                SelectedMilliSecondsPreMargin = _wizardDataSource.EventBaseSelectedEvents.PreEventMargin.Milliseconds;
                SelectedMinutesPostMargin = _wizardDataSource.EventBaseSelectedEvents.PostEventMargin.Minutes;
                SelectedSecondsPostMargin = _wizardDataSource.EventBaseSelectedEvents.PostEventMargin.Seconds;
                SelectedMilliSecondsPostMargin = _wizardDataSource.EventBaseSelectedEvents.PostEventMargin.Milliseconds;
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

            // The base initialisation runs last, after both lists and all six margin parts are
            // set.
            base.InitData(isInEditMode);
        }

        /// <summary>
        /// Only an entry still carrying config ID 0, a plain enum class, is renamed and given the
        /// config's ID. It then sets doNotAdd so the config adds no second item. An entry already
        /// taken by an earlier config keeps its ID, and a null entry is ignored.
        /// </summary>
        private void TrySetEventNameAndConfID(SelectedGroupEvent groupEvent, ref bool doNotAdd, uint eventConfID, string eventName)
        {
            if (groupEvent != null && groupEvent.EventConfigID == 0)
            {
                groupEvent.EventConfigID = eventConfID;
                groupEvent.DisplayName = eventName;
                doNotAdd = true;

            }
        }


        public override void SaveData()
        {
            // Both selection sets are emptied first, so they reflect only the current list
            // contents after saving.
            _wizardDataSource.EventBaseSelectedEvents.SelectedEvents.Clear();
            _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents.Clear();

            Filter = string.Empty;

            foreach (SelectedGroupEvent item in DestinationItemsCollection)
            {
                foreach (var e in item.Events)
                {
                    // Config ID 0 marks a plain class, saved by class alone. Any other ID is saved
                    // as a class and ID pair. An entry of class X with ID 7 is stored as (X, 7) in
                    // SelectedCustomEVents and not in SelectedEvents.
                    if (e.EventConfigID == 0)
                    {
                        _wizardDataSource.EventBaseSelectedEvents.SelectedEvents.Add(e.Class);
                    }
                    else
                    {
                        _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents.Add(new Tuple<EventClass,uint>(e.Class, e.EventConfigID));
                    }
                }
            }
            // Hidden Destination items are saved with the same split rule as the visible ones. A
            // null or empty hidden collection is skipped.
            if (HiddenDestinationItemsCollection != null && HiddenDestinationItemsCollection.Count > 0)
            {
                foreach (SelectedGroupEvent item in HiddenDestinationItemsCollection)
                {
                    foreach (var e in item.Events)
                    {
                        if (e.EventConfigID == 0)
                        {
                            _wizardDataSource.EventBaseSelectedEvents.SelectedEvents.Add(e.Class);
                        }
                        else
                        {
                            _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents.Add(new Tuple<EventClass,uint>(e.Class, e.EventConfigID));
                        }
                    }
                }
            }

            // The data window is set to one minute starting now. Local and UTC times come from
            // separate clock reads, so they may differ by a few ticks.
            _wizardDataSource.DataStartTime = new PQZDateTime(DateTime.Now);
            _wizardDataSource.DataEndTime = new PQZDateTime(DateTime.Now.AddMinutes(1));
            _wizardDataSource.DataStartTimeUTC = new PQZDateTime(DateTime.UtcNow);
            _wizardDataSource.DataEndTimeUTC = new PQZDateTime(DateTime.UtcNow.AddMinutes(1));
            // The margins come from the same six selected parts that InitData sets, 0 min, 1 s and
            // 500 ms by default.
            PQZTimeSpan eventPreMargin = CreatePQZTimeSpan(SelectedMinutesPreMargin, SelectedSecondsPreMargin, SelectedMilliSecondsPreMargin);
            PQZTimeSpan eventPostMargin = CreatePQZTimeSpan(SelectedMinutesPostMargin, SelectedSecondsPostMargin, SelectedMilliSecondsPostMargin);


            // The margins are stored on the selection before the trigger is built, because the
            // trigger reads them back from there.
            _wizardDataSource.EventBaseSelectedEvents.PreEventMargin = eventPreMargin;
            _wizardDataSource.EventBaseSelectedEvents.PostEventMargin = eventPostMargin;

            // The trigger gets the two sets filled above and both margins as TicksTelroLor values.
            // It must be built after the sets and margins are complete.
            _wizardDataSource.TaskTrigger = new FENROBEXEventTrigger(_wizardDataSource.EventBaseSelectedEvents.SelectedEvents, _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents, _wizardDataSource.EventBaseSelectedEvents.PreEventMargin.TicksTelroLor, _wizardDataSource.EventBaseSelectedEvents.PostEventMargin.TicksTelroLor);
        }



        public override void CleanUp()
        {
            // The null check covers only the data source, not EventBaseSelectedEvents or its two
            // sets.
            if (_wizardDataSource != null)
            {
                _wizardDataSource.EventBaseSelectedEvents.SelectedEvents.Clear();
                _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents.Clear();
            }

            // The local selection sets are cleared before the base cleanup runs.
            base.CleanUp();
        }
        #endregion
    }
}
