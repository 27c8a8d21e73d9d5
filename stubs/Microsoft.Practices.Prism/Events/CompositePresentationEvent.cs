// Stand-in for Prism 4's CompositePresentationEvent<TPayload> (Microsoft.Practices.Prism.Events), which no
// registry serves here: subscribe with a thread option, a weak or strong reference and a filter; publish a payload.
using System;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>An event with a payload, published through the event aggregator.</summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference;
            if (filter != null)
            {
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            }
            else
            {
                filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);
            }

            EventSubscription<TPayload> subscription;
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, this.SynchronizationContext);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            return this.InternalSubscribe(subscription);
        }

        public virtual void Publish(TPayload payload)
        {
            this.InternalPublish(payload);
        }

        /// <summary>Removes the first subscription made with this action.</summary>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (this.Subscriptions)
            {
                IEventSubscription eventSubscription = this.Subscriptions.Cast<EventSubscription<TPayload>>()
                    .FirstOrDefault(evt => evt.Action == subscriber);
                if (eventSubscription != null)
                {
                    this.Subscriptions.Remove(eventSubscription);
                }
            }
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            lock (this.Subscriptions)
            {
                return this.Subscriptions.Cast<EventSubscription<TPayload>>().Any(evt => evt.Action == subscriber);
            }
        }
    }
}
