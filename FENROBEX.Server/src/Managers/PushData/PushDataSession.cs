/*
 * Buffers server events for one client and hands them out through long-poll calls to KeepAlive.
 * SubscribeToEvent registers this session's handlers with the event manager, either per component
 * for system or PQ events or per event class. Each incoming event is wrapped in a record and
 * appended to a shared pending message under a lock, and then a signal wakes any waiting poll.
 * KeepAlive drains every pending record into a fresh burst message, or returns a nothing message
 * once the timeout passes with none.
 */
using System;

using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System.Threading;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Data.Common;


namespace FENROBEX.Server.Managers.PushData
{
    public class PushDataSession
    {
        public Guid ObjectID { get; private set; }        
        /// <summary>
        /// Guards _message, which event handlers append to and polls drain.
        /// </summary>
        private object _recordsLock = new object();
        FENROBEXBurstMessage _message;
        /// <summary>
        /// Starts unsignalled; HandleEvent sets it after adding a record so a waiting KeepAlive
        /// wakes before its timeout.
        /// </summary>
        private ManualResetEventSlim _resetEvent;


        public PushDataSession(Guid ID)
        {
            ObjectID = ID;
            _message = new FENROBEXBurstMessage();
            _resetEvent = new ManualResetEventSlim(false);
        }




        /// <summary>
        /// Returns pending records at once if any exist; otherwise it clears the signal, blocks up
        /// to the timeout, and checks again, so the wait ends early when an event arrives.
        /// </summary>
        public FENROBEXResponse KeepAlive(int timeOutInMilliseconds)
        {
            FENROBEXBurstMessage burstMessage = null;

            if (GetBurstMessage(out burstMessage))
            {
                return burstMessage;
            }

            _resetEvent.Reset();
            _resetEvent.Wait(timeOutInMilliseconds);

            if (GetBurstMessage(out burstMessage))
            {
                return burstMessage;
            }

            // Reached when no record arrived within the timeout.
            return new FENROBEXNotingMessage();
        }

        /// <summary>
        /// Moves all pending records into a new message and clears the shared one inside the same
        /// lock, so each record is returned by one poll only. Returns false, with an empty message,
        /// when nothing is pending.
        /// </summary>
        private bool GetBurstMessage(out FENROBEXBurstMessage burstMessage)
        {
            burstMessage = new FENROBEXBurstMessage();

            lock (_recordsLock)
            {
                if (_message.RecordsCount > 0)
                {
                    burstMessage = new FENROBEXBurstMessage();
                    burstMessage.AddRecords(_message.GetRecords());
                    _message.ClearRecords();
                    return true;
                }
            }

            return false;
        }

        private void AddRecord(FENROBEXRecordBase record)
        {
            lock (_recordsLock)
            {
                _message.AddRecord(record);
            }
        }

        private void HandleEvent(FENROBEX.Data.Events.EventBase ev)
        {
            // Each event becomes its own record, keyed by the event's ObjectID and marked OK.
            EventsRecord eventRecord = new EventsRecord(ev.ObjectID, PQZStatus.OK);
            eventRecord.AddEvent(ev);
            AddRecord(eventRecord);
            _resetEvent.Set();
        }

        /// <summary>
        /// Adapts HandleEvent to the system-event handler type; HandlePQEvent does the same for PQ
        /// events.
        /// </summary>
        private void HandleSystemEvent(FENROBEX.Data.Events.SystemEvent Sysevnt)
        {
            HandleEvent(Sysevnt);
        }

        private void HandlePQEvent(FENROBEX.Data.Events.PQEvent PQevnt)
        {
            HandleEvent(PQevnt);
        }




        /// <summary>
        /// System takes precedence over PQ, which takes precedence over event class. Setting both
        /// flags throws ArgumentException, and with neither flag set the event class must not be
        /// Undefined.
        /// </summary>
        public void SubscribeToEvent(FENROBEX.Server.Common.Events.EventsSubscriber eventSubscriberConfig)
        {
            if (eventSubscriberConfig.IsSystem)
            {
                if (eventSubscriberConfig.IsPQ)
                {
                    throw new ArgumentException("can not config system event and PQ event");
                }

                Guid component = eventSubscriberConfig.Component;

                FENROBEXEventManager.Instance.SubscribeComponentSystemEventHandler(component, HandleSystemEvent);
                return;
            }

            if (eventSubscriberConfig.IsPQ)
            {
                if (eventSubscriberConfig.IsSystem)
                {
                    throw new ArgumentException("can not config system event and PQ event");
                }

                Guid component = eventSubscriberConfig.Component;

                FENROBEXEventManager.Instance.SubscribeComponentPQEventHandler(component, HandlePQEvent);
                return;
            }

            if (eventSubscriberConfig.Event == EventClass.Undefined)
            {
                throw new ArgumentException("must set event type");
            }

            FENROBEXEventManager.Instance.SubscribeEventClassHandler(eventSubscriberConfig.Event, HandleEvent);
        }

        /// <summary>
        /// Mirrors SubscribeToEvent with the same checks. Removal works because the handlers passed
        /// are method groups of this same instance, so the delegates compare equal to the ones
        /// registered.
        /// </summary>
        public void UnsubscribeToEvent(FENROBEX.Server.Common.Events.EventsSubscriber eventSubscriberConfig)
        {
            if (eventSubscriberConfig.IsSystem)
            {
                if (eventSubscriberConfig.IsPQ)
                {
                    throw new ArgumentException("can not config system event and PQ event");
                }

                Guid component = eventSubscriberConfig.Component;

                FENROBEXEventManager.Instance.UnsubscribeComponentSystemEventHandler(component, HandleSystemEvent);
                return;
            }

            if (eventSubscriberConfig.IsPQ)
            {
                if (eventSubscriberConfig.IsSystem)
                {
                    throw new ArgumentException("can not config system event and PQ event");
                }

                Guid component = eventSubscriberConfig.Component;

                FENROBEXEventManager.Instance.UnsubscribeComponentPQEventHandler(component, HandlePQEvent);
                return;
            }

            if (eventSubscriberConfig.Event == EventClass.Undefined)
            {
                throw new ArgumentException("must set event type");
            }

            FENROBEXEventManager.Instance.UnsubscribeEventClassHandler(eventSubscriberConfig.Event, HandleEvent);
        }
    }
}
