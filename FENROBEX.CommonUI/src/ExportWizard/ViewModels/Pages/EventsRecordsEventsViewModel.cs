/*
 * Builds the two-sided event picker for the event-records export page. Available events go in a
 * source list and chosen events in a destination list, each split into system, power-quality, IO
 * and custom groups by the numeric value of the EventClass. InitData fills both sides from every
 * EventClass value and from the data source's configured-event list, putting edit-mode selections
 * on the destination side. It then drops empty groups, sorts the source groups by name, attaches
 * the change handlers and loads the pre- and post-event margins. SaveData writes the destination
 * events, and any hidden destination events, back into the data source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using FENROBEX.CommonUI.ExportWizard.Views.Pages;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using FENROBEX.CommonUI.CustomControls;
using TelroLor;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    /// <summary>
    /// The group indexes 0 to 3 used below are only meaningful while InitData is filling the lists.
    /// They stop being meaningful once empty groups are removed.
    /// </summary>
    public class EventsRecordsEventsViewModel : EventBaseConfigurationViewModel
    {
        private const int DEFAULT_EVENT_MARGIN_MINUTES = 0;
        private const int DEFAULT_EVENT_MARGIN_SECONDS = 1;
        private const int DEFAULT_EVENT_MARGIN_MILLISECONDS = 500;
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
        private const int MIN_POWER_QUALITY_EVENT_NUM = 30000;
        private const int MAX_POWER_QUALITY_EVENT_NUM = 30999;
        private const int MIN_IO_EVENT_NUM = 31000;
        private const int MAX_IO_EVENT_NUM = 32999;
        private const int MIN_CUSTOM_EVENT_NUM = 40001;
        private const int MAX_CUSTOM_EVENT_NUM = 41999;

        public bool IsItPQDIFExport { get; set; }

        public EventsRecordsEventsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode, bool doDisplayMinimumMarginsMessage = false) : base(wizardDataSource, isInEditMode, TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_EventRecordPageCaption", "Event Records Configuration"), true, doDisplayMinimumMarginsMessage)
        {
        }

        /// <summary>
        /// Rebuilds both lists from scratch. In edit mode, classes and class/config-ID pairs saved
        /// in the data source are placed on the destination side, and everything else is placed on
        /// the source side. Sets the margins, then calls the base class last.
        /// </summary>
        public override void InitData(bool isInEditMode)
        {
            // Every value of the EventClass enum is a candidate, so adding an enum member makes it
            // appear here if its number falls in one of the four ranges.
            var eventClassList = Enum.GetValues(typeof(EventClass)).Cast<EventClass>().ToList();

            SourceItemsCollection.Clear();
            DestinationItemsCollection.Clear();

            // The order of these four headers fixes the indexes used below: 0 is system, 1 is
            // power quality, 2 is IO and 3 is custom. The destination side must be built in the
            // same order.
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_SYSTEM, true));
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_IO, true));
            SourceItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_CUSTOM, true));

            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_SYSTEM, true));
            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_POWER_QUALITY, true));
            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_IO, true));
            DestinationItemsCollection.Add(new SelectedGroupEvent(EventTypesEnum.EVENT_TYPE_CUSTOM, true));

            foreach (var eventClass in eventClassList)
            {
                // This class is never placed on either side, even when it was saved earlier.
                if (eventClass == EventClass.CommunicationFail_42009)
                {
                    continue;
                }
                bool added = false;

                // added is set before the range check. A saved class that falls in no range, or
                // that IsNotFilteredSystemEvent rejects, therefore appears on neither side rather
                // than falling back to the source list.
                if (isInEditMode && _wizardDataSource.EventRecordsSelectedEvents.SelectedEvents.Contains(eventClass))
                {
                    added = true;
                    // Example: a class with value 400 is inside 0..28000, but
                    // IsNotFilteredSystemEvent returns false for it, so it is not listed. A class
                    // with value 500 goes into the system group.
                    if (((int)eventClass >= MIN_SYSTEM_EVENT_NUM && (int)eventClass <= MAX_SYSTEM_EVENT_NUM) || (int)eventClass == 27000)
                    {
                        if (IsNotFilteredSystemEvent((int)eventClass))
                        {
                            DestinationItemsCollection[0].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_SYSTEM));
                        }
                    }
                    else if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                    {
                        DestinationItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_POWER_QUALITY));
                    }
                    else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                    {
                        DestinationItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_IO));
                    }
                    else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                    {
                        DestinationItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_CUSTOM));
                    }
                }

                // A class whose number lies outside all four ranges, such as 29000 or 35000, is
                // not placed in any group.
                if (!added)
                {
                    if (((int)eventClass >= MIN_SYSTEM_EVENT_NUM && (int)eventClass <= MAX_SYSTEM_EVENT_NUM) || (int)eventClass == 27000)
                    {
                        if (IsNotFilteredSystemEvent((int)eventClass))
                        {
                            SourceItemsCollection[0].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_SYSTEM));
                        }
                    }
                    else if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                    {
                        SourceItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_POWER_QUALITY));
                    }
                    else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                    {
                        SourceItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_IO));
                    }
                    else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                    {
                        SourceItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, EventTypesEnum.EVENT_TYPE_CUSTOM));
                    }
                }
            }

            //
            // Custom events
            //
            if (_wizardDataSource.CustomEventConfigIdNameAndClass != null)
            {
                // Collects the power-quality, IO and custom entries from both sides so that
                // configured events can be matched against entries that already exist. System
                // entries are not searched.
                var allGroupEvents = new List<SelectedGroupEvent>();

                allGroupEvents.AddRange(DestinationItemsCollection[1].Events);
                allGroupEvents.AddRange(DestinationItemsCollection[2].Events);
                allGroupEvents.AddRange(DestinationItemsCollection[3].Events);
                allGroupEvents.AddRange(SourceItemsCollection[1].Events);
                allGroupEvents.AddRange(SourceItemsCollection[2].Events);
                allGroupEvents.AddRange(SourceItemsCollection[3].Events);

                foreach (var item in _wizardDataSource.CustomEventConfigIdNameAndClass)
                {
                    EventClass eventClass = item.Item3;
                    uint eventConfID = item.Item1;
                    string eventName = item.Item2;
                    bool isCustomEvent = item.Item4;

                    bool added = false;
                    SelectedGroupEvent selectedGroupEvent;
                    // A custom event is matched on class alone. Any other configured event must
                    // also match its display name, compared case-insensitively. If nothing
                    // matches, selectedGroupEvent is null.
                    if (isCustomEvent)
                    {
                        selectedGroupEvent = allGroupEvents.FirstOrDefault(e => e.Class == eventClass);
                    }
                    else
                    {
                        selectedGroupEvent = allGroupEvents.FirstOrDefault(e => e.Class == eventClass && e.DisplayName.ToLower() == eventName.ToLower());
                    }

                    // Gives an existing Source entry its configured name and ID, and may set added
                    // so that no duplicate is created below. Destination entries are not renamed.
                    if (!(DestinationItemsCollection[1].Events.Contains(selectedGroupEvent) || DestinationItemsCollection[2].Events.Contains(selectedGroupEvent) || DestinationItemsCollection[3].Events.Contains(selectedGroupEvent)))
                        TrySetEventNameAndConfID(selectedGroupEvent, ref added, eventConfID, eventName);

                    // Edit mode: a saved (class, config ID) pair goes to the destination side. Any
                    // source entry with the same class and config ID is removed first so that it
                    // is not listed on both sides. The Tuple comparison is by value.
                    if (isInEditMode && _wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents.Contains(new Tuple<EventClass, UInt32>(eventClass, eventConfID)))
                    {
                        added = true;
                        SelectedGroupEvent tmpSelectedGroupEvent;

                        // Configured events are only placed for the power-quality, IO and custom
                        // ranges. A configured system-range class is matched above but never added
                        // here.
                        if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                        {
                            tmpSelectedGroupEvent = SourceItemsCollection[1].Events.FirstOrDefault(e => e.Class == eventClass && e.EventConfigID == eventConfID);
                            if (tmpSelectedGroupEvent != null)
                            {
                                SourceItemsCollection[1].Events.Remove(tmpSelectedGroupEvent);
                            }

                            DestinationItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_POWER_QUALITY));
                        }
                        else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                        {
                            tmpSelectedGroupEvent = SourceItemsCollection[2].Events.FirstOrDefault(e => e.Class == eventClass && e.EventConfigID == eventConfID);
                            if (tmpSelectedGroupEvent != null)
                            {
                                SourceItemsCollection[2].Events.Remove(tmpSelectedGroupEvent);
                            }

                            DestinationItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_IO));
                        }
                        else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                        {
                            tmpSelectedGroupEvent = SourceItemsCollection[3].Events.FirstOrDefault(e => e.Class == eventClass && e.EventConfigID == eventConfID);
                            if (tmpSelectedGroupEvent != null)
                            {
                                SourceItemsCollection[3].Events.Remove(tmpSelectedGroupEvent);
                            }

                            DestinationItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_CUSTOM));
                        }
                    }

                    // Adds a new named source entry that carries the config ID, unless a rename
                    // above or an edit-mode selection has already set added.
                    if (!added)
                    {
                        if ((int)eventClass >= MIN_POWER_QUALITY_EVENT_NUM && (int)eventClass <= MAX_POWER_QUALITY_EVENT_NUM)
                        {
                            SourceItemsCollection[1].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_POWER_QUALITY));
                        }
                        else if ((int)eventClass >= MIN_IO_EVENT_NUM && (int)eventClass <= MAX_IO_EVENT_NUM)
                        {
                            SourceItemsCollection[2].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_IO));
                        }
                        else if ((int)eventClass >= MIN_CUSTOM_EVENT_NUM && (int)eventClass <= MAX_CUSTOM_EVENT_NUM)
                        {
                            SourceItemsCollection[3].Events.Add(new SelectedGroupEvent(eventClass, eventConfID, eventName, EventTypesEnum.EVENT_TYPE_CUSTOM));
                        }
                    }
                }
            }

            //
            // Least important thing - order events alphabetically
            //

            List<ISelectableGroupItem> nonEmptySource = SourceItemsCollection.Where(x => x.Events.Count > 0).ToList();
            // Rebuilding the list removes groups that have no events. For example, if there are no
            // IO events, the custom group moves to index 2.
            SourceItemsCollection.Clear();
            foreach(ISelectableGroupItem group in nonEmptySource)
            {
                SourceItemsCollection.Add(group);
            }

            List<ISelectableGroupItem> nonEmptyDestination = DestinationItemsCollection.Where(x => x.Events.Count > 0).ToList();
            DestinationItemsCollection.Clear();
            // Destination groups are re-added in their original relative order, but not re-sorted.
            foreach (ISelectableGroupItem group in nonEmptyDestination)
            {
                DestinationItemsCollection.Add(group);
            }

            //Sort source events list - destination is not allowed to be ordered
            for(int i=0; i < SourceItemsCollection.Count; ++i)
            {
                // Each group gets a new ObservableCollection in display-name order, replacing the
                // old one instead of sorting it in place. The destination lists keep their
                // insertion order.
                SourceItemsCollection[i].Events = new ObservableCollection<SelectedGroupEvent>(SourceItemsCollection[i].Events.OrderBy(x => x.DisplayName));
            }



            // The handlers are attached only after the lists are filled and pruned, so the Clear
            // and Add calls above do not reach them.
            DestinationItemsCollection.CollectionChanged += OnCollectionChanged;
            SourceItemsCollection.CollectionChanged += SourceItemsCollection_CollectionChanged;

            if (isInEditMode)
            {
                // A stored zero margin is treated as not set and replaced by the default of 0 min,
                // 1 s, 500 ms.
                if (_wizardDataSource.EventRecordsSelectedEvents.PreEventMargin == PQZTimeSpan.Zero)
                    SetPreMarginDefaultValues();
                else
                {
                    // Only the minutes, seconds and milliseconds parts of the stored margin are
                    // copied into the three selectors.
                    SelectedMinutesPreMargin = _wizardDataSource.EventRecordsSelectedEvents.PreEventMargin.Minutes;
                    SelectedSecondsPreMargin = _wizardDataSource.EventRecordsSelectedEvents.PreEventMargin.Seconds;
                    SelectedMilliSecondsPreMargin = _wizardDataSource.EventRecordsSelectedEvents.PreEventMargin.Milliseconds;
                }

                if (_wizardDataSource.EventRecordsSelectedEvents.PostEventMargin == PQZTimeSpan.Zero)
                    SetPostMarginDefaultValues();
                else
                {
                    SelectedMinutesPostMargin = _wizardDataSource.EventRecordsSelectedEvents.PostEventMargin.Minutes;
                    SelectedSecondsPostMargin = _wizardDataSource.EventRecordsSelectedEvents.PostEventMargin.Seconds;
                    SelectedMilliSecondsPostMargin = _wizardDataSource.EventRecordsSelectedEvents.PostEventMargin.Milliseconds;
                }
            }
            else
            {
                SetPreMarginDefaultValues();
                SetPostMarginDefaultValues();
            }

            // Runs after the collections and margins are in place, so the base class sees the
            // finished state.
            base.InitData(isInEditMode);
        }


        /// <summary>
        /// Returns false for 300 to 450 and for 960 to 999, and true for every other number.
        /// Example: 305 returns false, 142 returns true, 1000 returns true. InitData only consults
        /// this for system-range classes.
        /// </summary>
        private bool IsNotFilteredSystemEvent(int ev)
        {
            // Filter device events from user ranges
            if (ev >= MIN_DEVICE_INIT_NUM && ev <= MAX_DEVICE_INIT_NUM) { return false; }
            if (ev >= MIN_DEVICE_DEBUG_NUM && ev <= MAX_DEVICE_DEBUG_NUM) { return false; }// From 351 to 450
            if (ev >= MIN_G3_EVENTS_NUM && ev <= MAX_G3_EVENTS_NUM) { return false; } // From 960 to 999
            return true;
        }

        /// <summary>
        /// Sets the pre-event margin to 0 min, 1 s, 500 ms, which is 1.5 seconds in total.
        /// </summary>
        private void SetPreMarginDefaultValues()
        {
            SelectedMinutesPreMargin = DEFAULT_EVENT_MARGIN_MINUTES;
            SelectedSecondsPreMargin = DEFAULT_EVENT_MARGIN_SECONDS;
            SelectedMilliSecondsPreMargin = DEFAULT_EVENT_MARGIN_MILLISECONDS;
        }

        /// <summary>
        /// Sets the post-event margin to the same 1.5 second default as the pre-event margin.
        /// </summary>
        private void SetPostMarginDefaultValues()
        {
            SelectedMinutesPostMargin = DEFAULT_EVENT_MARGIN_MINUTES;
            SelectedSecondsPostMargin = DEFAULT_EVENT_MARGIN_SECONDS;
            SelectedMilliSecondsPostMargin = DEFAULT_EVENT_MARGIN_MILLISECONDS;
        }

        /// <summary>
        /// Both saved lists are cleared first, so the data source then reflects exactly the events
        /// currently on the destination side, visible or hidden.
        /// </summary>
        public override void SaveData()
        {
            _wizardDataSource.EventRecordsSelectedEvents.SelectedEvents.Clear();
            _wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents.Clear();

            // Clear filter to avoid getting garbage from preview filter
            Filter = string.Empty;

            if (DestinationItemsCollection.Count > 0)
            {
                foreach (var group in DestinationItemsCollection)
                {
                    foreach (var evt in group.Events)
                    {
                        // A config ID of 0 marks a plain event class. Any other ID is stored as a
                        // (class, ID) pair in the custom list, which InitData matches again in
                        // edit mode.
                        if (evt.EventConfigID == 0)
                        {
                            _wizardDataSource.EventRecordsSelectedEvents.SelectedEvents.Add(evt.Class);
                        }
                        else
                        {
                            _wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents.Add(new Tuple<EventClass, UInt32>(evt.Class, evt.EventConfigID));
                        }
                    }
                }

                // The margins are written only when at least one destination group exists.
                // Otherwise the data source keeps its earlier margins.
                PQZTimeSpan preEventTimeSpan = CreatePQZTimeSpan(this.SelectedMinutesPreMargin, this.SelectedSecondsPreMargin,
                                                                this.SelectedMilliSecondsPreMargin);

                PQZTimeSpan postEventTimeSpan = CreatePQZTimeSpan(this.SelectedMinutesPostMargin, this.SelectedSecondsPostMargin,
                                                                  this.SelectedMilliSecondsPostMargin);

                _wizardDataSource.EventRecordsSelectedEvents.PreEventMargin = preEventTimeSpan;
                _wizardDataSource.EventRecordsSelectedEvents.PostEventMargin = postEventTimeSpan;
            }

            // Destination events held in the hidden collection are saved the same way, so they are
            // kept even though they are not shown.
            if(HiddenDestinationItemsCollection != null && HiddenDestinationItemsCollection.Count > 0)
            {
                foreach(var group in HiddenDestinationItemsCollection)
                {
                    foreach(var evt in group.Events)
                    {
                        if(evt.EventConfigID == 0)
                        {
                            _wizardDataSource.EventRecordsSelectedEvents.SelectedEvents.Add(evt.Class);
                        }
                        else
                        {
                            _wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents.Add(new Tuple<EventClass, uint>(evt.Class, evt.EventConfigID));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the plain saved event classes. The custom pairs and the margins in the data
        /// source are left as they are.
        /// </summary>
        public override void CleanUp()
        {
            if (_wizardDataSource != null)
                _wizardDataSource.EventRecordsSelectedEvents.SelectedEvents.Clear();

            base.CleanUp();
        }
    }
}
