// Stand-in for Prism's EventBase and subscriptions, which no registry serves here. They stand in the namespace
// Microsoft.Practices.Prism.PubSubEvents (as from Prism 5 on), not in ...Prism.Events: the client's files that use
// ...Prism.Events also use FENROBEX.Data.Events and mean that one by "EventBase". A subscription holds its action and filter weakly unless the subscriber asks to keep them alive, as Prism
// does, and is dropped once its target has been collected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>A delegate held strongly or through a weak reference to its target.</summary>
    public interface IDelegateReference
    {
        Delegate Target { get; }
    }

    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate strongDelegate;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null) throw new ArgumentNullException("delegate");

            // A static method has no target to lose, so it is held as it is.
            if (keepReferenceAlive || @delegate.Target == null)
            {
                this.strongDelegate = @delegate;
            }
            else
            {
                this.weakTarget = new WeakReference(@delegate.Target);
                this.method = @delegate.Method;
                this.delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (this.strongDelegate != null) return this.strongDelegate;

                object target = this.weakTarget.Target;
                if (target == null) return null;
                return Delegate.CreateDelegate(this.delegateType, target, this.method);
            }
        }
    }

    /// <summary>One subscriber of an event.</summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>The action that delivers the payload, or null when the subscriber is gone.</summary>
        Action<object[]> GetExecutionStrategy();
    }

    /// <summary>Calls the action on the publisher's thread when the filter lets the payload through.</summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            if (actionReference == null) throw new ArgumentNullException("actionReference");
            if (filterReference == null) throw new ArgumentNullException("filterReference");

            this.actionReference = actionReference;
            this.filterReference = filterReference;
        }

        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)this.actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)this.filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            Action<TPayload> action = this.Action;
            Predicate<TPayload> filter = this.Filter;
            if (action == null || filter == null)
            {
                return null;
            }

            return arguments =>
            {
                TPayload argument = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                {
                    argument = (TPayload)arguments[0];
                }
                if (filter(argument))
                {
                    this.InvokeAction(action, argument);
                }
            };
        }

        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }

    /// <summary>Posts the call to the subscribing UI thread's context.</summary>
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        private readonly SynchronizationContext context;

        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, SynchronizationContext context)
            : base(actionReference, filterReference)
        {
            this.context = context;
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // Without a UI context (no dispatcher running) the action runs on the publisher's thread.
            if (this.context == null || this.context == SynchronizationContext.Current)
            {
                action(argument);
            }
            else
            {
                this.context.Post(o => action((TPayload)o), argument);
            }
        }
    }

    /// <summary>Runs the call on a thread-pool thread.</summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            Task.Factory.StartNew(o => action((TPayload)o), argument);
        }
    }

    /// <summary>Keeps the subscriptions of one event and delivers a publication to each live one.</summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        /// <summary>The context of the UI thread, set by the event aggregator.</summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return this.subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            if (eventSubscription == null) throw new ArgumentNullException("eventSubscription");

            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (this.subscriptions)
            {
                this.subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> executionStrategies = this.PruneAndReturnStrategies();
            foreach (var executionStrategy in executionStrategies)
            {
                executionStrategy(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                IEventSubscription subscription = this.subscriptions.FirstOrDefault(evt => evt.SubscriptionToken.Equals(token));
                if (subscription != null)
                {
                    this.subscriptions.Remove(subscription);
                }
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                return this.subscriptions.Any(evt => evt.SubscriptionToken.Equals(token));
            }
        }

        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            var returnList = new List<Action<object[]>>();
            lock (this.subscriptions)
            {
                for (int i = this.subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object[]> listItem = this.subscriptions[i].GetExecutionStrategy();
                    if (listItem == null)
                    {
                        // The subscriber was collected: drop its subscription.
                        this.subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        returnList.Add(listItem);
                    }
                }
            }
            returnList.Reverse();
            return returnList;
        }
    }
}
