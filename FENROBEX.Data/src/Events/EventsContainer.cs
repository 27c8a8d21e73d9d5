/*
 * Wraps a private list of events. Every constructor copies the incoming list, so later changes to
 * the caller's list do not reach the container, while the event objects themselves stay shared.
 * Lookup, removal and equality go through EventBase.Equals, so events match by indexes, object,
 * times, duration and severity rather than by reference. SplitEventsContainer cuts the list into
 * consecutive chunks of a given maximum size.
 */
using System;
using System.Linq;
using System.Collections; // IEnumerable
using System.Collections.Generic; // IEnumberable<string>


namespace FENROBEX.Data.Events
{
    public class EventsContainer : IEnumerable<EventBase>
    {
        public EventsContainer()
        {
            this._events = new List<EventBase>();
        }

        public EventsContainer(List<EventBase> eventList)
        {
            this._events = new List<EventBase>(eventList);
        }
        public EventsContainer(List<SystemEvent> eventList)
        {
            this._events = new List<EventBase>(eventList);
        }
        public EventsContainer(List<PQEvent> eventList)
        {
            this._events = new List<EventBase>(eventList);
        }

        public EventsContainer(EventsContainer events)
        {
            this._events = new List<EventBase>(events.GetAllEvents());
        }

        public int Count
        {
            get { return this._events.Count; }
        }

        #region Mehthods
        /// <summary>
        /// Appends without checking for duplicates and always returns true.
        /// </summary>
        public bool AddEvent(EventBase newEvent)
        {
            this._events.Add(newEvent);
            return true;
        }

        /// <summary>
        /// Returns the first stored event that equals ev under EventBase.Equals, or null when none
        /// does.
        /// </summary>
        public EventBase GetEvent(EventBase ev)
        {
            return this._events.Find(currEv => currEv.Equals(ev));
        }

        /// <summary>
        /// Removes only the first equal event; returns false when there is none.
        /// </summary>
        public bool RemoveEvent(EventBase deleteEvent)
        {
            return this._events.Remove(deleteEvent);
        }

        public bool isEventExists(EventBase ev)
        {
            return this._events.Contains(ev);
        }

        /// <summary>
        /// Returns a new list, so changes to it do not affect the container.
        /// </summary>
        public ICollection<EventBase> GetAllEvents()
        {
            return new List<EventBase>(this._events);
        }

        /// <summary>
        /// Reassigns ObjectID on every stored event in place. Because ObjectID is part of
        /// EventBase.Equals, later lookups must use the new value.
        /// </summary>
        public void UpdateEventsSource(Guid objectID)
        {
            foreach (var ev in this._events)
                ev.ObjectID = objectID;
        }

        #endregion

        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public EventBase this[int index]
        {
            get
            {
                if (0 <= index && index < this._events.Count)
                    return (this._events[index]);

                return null;
            }
        }

        /// <summary>
        /// Checks only that each event here has an equal event in the other container. Counts are
        /// not compared, and events that exist only in the other container are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            EventsContainer eCont = obj as EventsContainer;
            if (eCont == null)
                return false;
            foreach (EventBase ev in this._events)
            {
                if (!eCont.isEventExists(ev))
                    return false;
                EventBase cpareEvent = eCont.GetEvent(ev);
                if (!ev.Equals(cpareEvent))
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Splits the events into consecutive chunks of at most maxNumberOfEventsInContainer,
        /// keeping their order. For example, 25 events with a maximum of 10 give chunks of 10, 10
        /// and 5, and an empty container gives an empty list. The loop advances only when the
        /// maximum is positive.
        /// </summary>
        public List<EventsContainer> SplitEventsContainer(int maxNumberOfEventsInContainer)
        {
            var splitedEvents = new List<EventsContainer>();

            int totalEvents = this._events.Count;
            int processedEvents = 0;
            while (processedEvents < totalEvents)
            {
                int eventsNum = ((totalEvents - processedEvents) > maxNumberOfEventsInContainer) ?
                                     maxNumberOfEventsInContainer : (totalEvents - processedEvents);
                var ev = new EventsContainer(this._events.GetRange(processedEvents, eventsNum));
                processedEvents += eventsNum;
                splitedEvents.Add(ev);

            }
            return splitedEvents;
        }

        public IEnumerator<EventBase> GetEnumerator()
        {
            return this._events.GetEnumerator();
        }



        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._events.GetEnumerator();
        }


        private List<EventBase> _events;
    }
}
