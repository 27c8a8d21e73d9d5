// Stand-in for Prism 4's event aggregator (Microsoft.Practices.Prism.Events), which no registry serves here.
// Events are kept one instance per type; the thread the aggregator is made on gives the SynchronizationContext
// that UIThread subscriptions are delivered on.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>On which thread a subscriber is called.</summary>
    public enum ThreadOption
    {
        /// <summary>On the thread that publishes.</summary>
        PublisherThread,
        /// <summary>On the thread the event aggregator was made on (the UI thread).</summary>
        UIThread,
        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }

    /// <summary>Names one subscription, to unsubscribe it.</summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        private readonly Guid token = Guid.NewGuid();

        public bool Equals(SubscriptionToken other)
        {
            return other != null && this.token.Equals(other.token);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SubscriptionToken);
        }

        public override int GetHashCode()
        {
            return this.token.GetHashCode();
        }
    }

    /// <summary>Gives the single instance of each event type.</summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                EventBase existingEvent;
                if (!this.events.TryGetValue(typeof(TEventType), out existingEvent))
                {
                    var newEvent = new TEventType();
                    newEvent.SynchronizationContext = this.syncContext;
                    this.events[typeof(TEventType)] = newEvent;
                    return newEvent;
                }
                return (TEventType)existingEvent;
            }
        }
    }
}
