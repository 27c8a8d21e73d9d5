// Stand-in for System.Windows.Interactivity's behaviors (Blend SDK), which no registry serves here: a behavior is
// attached to one element at a time (Attach/Detach call OnAttached/OnDetaching), and Interaction.GetBehaviors gives
// an element's behavior collection, which attaches the behaviors added to it.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/interactivity", "i")]

namespace System.Windows.Interactivity
{
    /// <summary>Something that is attached to one element at a time.</summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    /// <summary>
    /// A behavior. It is a Freezable, so that in a behavior collection it sees the element's DataContext and
    /// names and its dependency properties can be bound.
    /// </summary>
    public abstract class Behavior : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        internal event EventHandler AssociatedObjectChanged;

        protected Type AssociatedType
        {
            get { return this.associatedType; }
        }

        protected DependencyObject AssociatedObject
        {
            get { return this.associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return this.associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.associatedObject) return;

            if (this.associatedObject != null)
            {
                throw new InvalidOperationException("An instance of a Behavior cannot be attached to more than one object at a time.");
            }
            if (dependencyObject != null && !this.associatedType.IsAssignableFrom(dependencyObject.GetType()))
            {
                throw new InvalidOperationException(string.Format("Cannot attach type \"{0}\" to type \"{1}\".", this.GetType().Name, dependencyObject.GetType().Name));
            }

            this.associatedObject = dependencyObject;
            this.OnAssociatedObjectChanged();
            this.OnAttached();
        }

        public void Detach()
        {
            if (this.associatedObject == null) return;

            this.OnDetaching();
            this.associatedObject = null;
            this.OnAssociatedObjectChanged();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }

        private void OnAssociatedObjectChanged()
        {
            var handler = this.AssociatedObjectChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>A behavior for elements of type T.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>The behaviors of one element: adding one attaches it, removing one detaches it.</summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>, IAttachedObject
    {
        private DependencyObject associatedObject;

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += this.OnCollectionChanged;
        }

        public DependencyObject AssociatedObject
        {
            get { return this.associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.associatedObject) return;
            if (this.associatedObject != null)
            {
                throw new InvalidOperationException("Cannot host an instance of a BehaviorCollection on more than one object at a time.");
            }

            this.associatedObject = dependencyObject;
            foreach (Behavior behavior in this)
            {
                behavior.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (Behavior behavior in this)
            {
                behavior.Detach();
            }
            this.associatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace))
            {
                foreach (Behavior behavior in e.OldItems)
                {
                    behavior.Detach();
                }
            }
            if (e.NewItems != null && this.associatedObject != null)
            {
                foreach (Behavior behavior in e.NewItems)
                {
                    behavior.Attach(this.associatedObject);
                }
            }
        }
    }

    /// <summary>Gives an element's behavior collection (made and attached on first use).</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var oldCollection = (BehaviorCollection)args.OldValue;
            var newCollection = (BehaviorCollection)args.NewValue;
            if (oldCollection == newCollection) return;

            if (oldCollection != null && oldCollection.AssociatedObject != null)
            {
                oldCollection.Detach();
            }
            if (newCollection != null && obj != null)
            {
                if (newCollection.AssociatedObject != null)
                {
                    throw new InvalidOperationException("Cannot set the same BehaviorCollection on multiple objects.");
                }
                newCollection.Attach(obj);
            }
        }
    }
}
