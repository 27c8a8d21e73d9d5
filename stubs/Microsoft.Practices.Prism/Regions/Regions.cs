// Stand-in for Prism 4's regions (Microsoft.Practices.Prism.Regions), which no registry serves here, kept simple:
// a region manager holds named regions; a region holds views (by name), an active view, and its behaviors. A
// region is made for an element that carries the RegionManager.RegionName attached property: a ContentControl
// shows the active view, an ItemsControl lists the views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>The views of a region.</summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    /// <summary>A named place in the shell that shows views.</summary>
    public interface IRegion
    {
        string Name { get; set; }
        IViewsCollection Views { get; }
        IViewsCollection ActiveViews { get; }
        IRegionBehaviorCollection Behaviors { get; }
        IRegionManager RegionManager { get; set; }
        IRegionManager Add(object view);
        IRegionManager Add(object view, string viewName);
        void Remove(object view);
        void Activate(object view);
        void Deactivate(object view);
        object GetView(string viewName);
    }

    /// <summary>The regions of a region manager, by name.</summary>
    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        IRegion this[string regionName] { get; }
        void Add(IRegion region);
        bool Remove(string regionName);
        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    /// <summary>Something attached to a region that acts on it (for instance fills it with exported views).</summary>
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }
        void Attach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        void Add(string key, IRegionBehavior regionBehavior);
        bool ContainsKey(string key);
        IRegionBehavior this[string key] { get; }
    }

    /// <summary>The behaviors given to every new region, by key.</summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);
        bool ContainsKey(string behaviorKey);
        IRegionBehavior CreateFromKey(string key);
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        private IRegion region;

        public IRegion Region
        {
            get { return this.region; }
            set
            {
                if (this.IsAttached) throw new InvalidOperationException("The Region property cannot be set after Attach method has been called.");
                this.region = value;
            }
        }

        public bool IsAttached { get; private set; }

        public void Attach()
        {
            if (this.region == null) throw new InvalidOperationException("A region must be set before attaching the behavior.");
            this.IsAttached = true;
            this.OnAttach();
        }

        protected abstract void OnAttach();
    }

    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion region;
        private readonly Dictionary<string, IRegionBehavior> behaviors = new Dictionary<string, IRegionBehavior>();

        public RegionBehaviorCollection(IRegion region)
        {
            this.region = region;
        }

        public IRegionBehavior this[string key]
        {
            get { return this.behaviors[key]; }
        }

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            if (this.behaviors.ContainsKey(key)) throw new ArgumentException("Could not add duplicate behavior with same key.", "key");

            this.behaviors.Add(key, regionBehavior);
            regionBehavior.Region = this.region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key)
        {
            return this.behaviors.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator()
        {
            return this.behaviors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// Keeps behavior types by key and makes an instance through the service locator (so that MEF satisfies
    /// its imports).
    /// </summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Microsoft.Practices.ServiceLocation.IServiceLocator serviceLocator;
        private readonly Dictionary<string, Type> registeredBehaviors = new Dictionary<string, Type>();

        public RegionBehaviorFactory(Microsoft.Practices.ServiceLocation.IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (behaviorKey == null) throw new ArgumentNullException("behaviorKey");
            if (behaviorType == null) throw new ArgumentNullException("behaviorType");
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
            {
                throw new ArgumentException("Type " + behaviorType.Name + " does not implement IRegionBehavior.", "behaviorType");
            }

            if (!this.registeredBehaviors.ContainsKey(behaviorKey))
            {
                this.registeredBehaviors.Add(behaviorKey, behaviorType);
            }
        }

        public bool ContainsKey(string behaviorKey)
        {
            return this.registeredBehaviors.ContainsKey(behaviorKey);
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            Type type;
            if (!this.registeredBehaviors.TryGetValue(key, out type))
            {
                throw new ArgumentException("No behavior registered under the key " + key, "key");
            }
            return (IRegionBehavior)this.serviceLocator.GetInstance(type);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return this.registeredBehaviors.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>A read-only view of a list of views.</summary>
    public class ViewsCollection : IViewsCollection
    {
        private readonly ObservableCollection<object> items;

        public ViewsCollection(ObservableCollection<object> items)
        {
            this.items = items;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { this.items.CollectionChanged += value; }
            remove { this.items.CollectionChanged -= value; }
        }

        public bool Contains(object value)
        {
            return this.items.Contains(value);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>A region: its views with their names, and the active ones.</summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();
        private string name;

        public Region()
        {
            this.Behaviors = new RegionBehaviorCollection(this);
            this.Views = new ViewsCollection(this.views);
            this.ActiveViews = new ViewsCollection(this.activeViews);
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != null && this.name != value)
                {
                    throw new InvalidOperationException("Cannot change the region name once it is set. The current region name is '" + this.name + "'.");
                }
                this.name = value;
            }
        }

        public IViewsCollection Views { get; private set; }

        public IViewsCollection ActiveViews { get; private set; }

        public IRegionBehaviorCollection Behaviors { get; private set; }

        public IRegionManager RegionManager { get; set; }

        public IRegionManager Add(object view)
        {
            return this.Add(view, null);
        }

        public IRegionManager Add(object view, string viewName)
        {
            if (viewName != null && this.viewNames.ContainsValue(viewName))
            {
                throw new InvalidOperationException("View already exists in region with the name " + viewName + ".");
            }
            if (this.views.Contains(view))
            {
                throw new InvalidOperationException("View already exists in region.");
            }

            this.viewNames[view] = viewName;
            this.views.Add(view);
            return this.RegionManager;
        }

        public void Remove(object view)
        {
            if (!this.views.Contains(view))
            {
                throw new ArgumentException("The region does not contain the specified view.", "view");
            }
            this.activeViews.Remove(view);
            this.views.Remove(view);
            this.viewNames.Remove(view);
        }

        /// <summary>Makes the view the active one (a region shows one view at a time).</summary>
        public virtual void Activate(object view)
        {
            if (!this.views.Contains(view))
            {
                throw new ArgumentException("The region does not contain the specified view.", "view");
            }
            if (this.activeViews.Contains(view)) return;

            foreach (var active in this.activeViews.ToList())
            {
                this.activeViews.Remove(active);
            }
            this.activeViews.Add(view);
        }

        public virtual void Deactivate(object view)
        {
            this.activeViews.Remove(view);
        }

        public object GetView(string viewName)
        {
            if (string.IsNullOrEmpty(viewName)) throw new ArgumentException("The provided string argument viewName must not be null or empty.", "viewName");

            return this.viewNames.Where(p => p.Value == viewName).Select(p => p.Key).FirstOrDefault();
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager regionManager;
        private readonly List<IRegion> regions = new List<IRegion>();

        public RegionCollection(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IRegion this[string regionName]
        {
            get
            {
                IRegion region = this.regions.FirstOrDefault(r => r.Name == regionName);
                if (region == null)
                {
                    throw new KeyNotFoundException("The region manager does not contain the " + regionName + " region.");
                }
                return region;
            }
        }

        public void Add(IRegion region)
        {
            if (region.Name == null) throw new InvalidOperationException("The Name property of the region must be set.");
            if (this.ContainsRegionWithName(region.Name))
            {
                throw new ArgumentException("Region with the given name is already registered: " + region.Name);
            }

            this.regions.Add(region);
            region.RegionManager = this.regionManager;
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region, 0));
        }

        public bool Remove(string regionName)
        {
            IRegion region = this.regions.FirstOrDefault(r => r.Name == regionName);
            if (region == null) return false;

            this.regions.Remove(region);
            region.RegionManager = null;
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region, 0));
            return true;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return this.regions.Any(r => r.Name == regionName);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return this.regions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = this.CollectionChanged;
            if (handler != null) handler(this, e);
        }
    }

    /// <summary>What a navigation request carries (the client only names it in INavigationAware).</summary>
    public class NavigationContext
    {
        public NavigationContext(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>A view or view model told of navigation to and from it.</summary>
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedTo(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
