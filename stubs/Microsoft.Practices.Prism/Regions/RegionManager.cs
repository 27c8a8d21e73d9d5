// Stand-in for Prism 4's RegionManager (Microsoft.Practices.Prism.Regions), which no registry serves here, kept
// simple. The RegionName attached property marks an element as a region; the region is made once a region
// manager is found on the element or an ancestor (set with SetRegionManager, as the bootstrapper does on the
// shell) and UpdateRegions runs (the bootstrapper calls it, and so does setting either property).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.ServiceLocation;

[assembly: System.Windows.Markup.XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]

namespace Microsoft.Practices.Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnSetRegionNameCallback));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(OnSetRegionManagerCallback));

        /// <summary>Elements marked as regions whose region is not made yet.</summary>
        private static readonly List<WeakReference> pendingRegionTargets = new List<WeakReference>();

        public RegionManager()
        {
            this.Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; private set; }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            if (regionTarget == null) throw new ArgumentNullException("regionTarget");
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            if (regionTarget == null) throw new ArgumentNullException("regionTarget");
            return regionTarget.GetValue(RegionNameProperty) as string;
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            if (target == null) throw new ArgumentNullException("target");
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            if (target == null) throw new ArgumentNullException("target");
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <summary>Makes the regions of the marked elements that now find a region manager.</summary>
        public static void UpdateRegions()
        {
            List<DependencyObject> targets;
            lock (pendingRegionTargets)
            {
                targets = pendingRegionTargets.Select(w => w.Target as DependencyObject).Where(t => t != null).ToList();
            }

            foreach (var target in targets)
            {
                IRegionManager manager = FindRegionManager(target);
                if (manager == null) continue;

                lock (pendingRegionTargets)
                {
                    pendingRegionTargets.RemoveAll(w => w.Target == null || w.Target == target);
                }

                IRegion region = CreateRegion(target, GetRegionName(target));
                manager.Regions.Add(region);
            }
        }

        private static void OnSetRegionNameCallback(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null) return;

            lock (pendingRegionTargets)
            {
                pendingRegionTargets.Add(new WeakReference(element));
            }

            // A region manager may already be known (a view added after start-up); otherwise the element waits for
            // UpdateRegions, once it is in the shell's tree.
            UpdateRegions();

            var frameworkElement = element as FrameworkElement;
            if (frameworkElement != null && !frameworkElement.IsLoaded)
            {
                RoutedEventHandler onLoaded = null;
                onLoaded = (s, e) =>
                {
                    frameworkElement.Loaded -= onLoaded;
                    UpdateRegions();
                };
                frameworkElement.Loaded += onLoaded;
            }
        }

        private static void OnSetRegionManagerCallback(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                UpdateRegions();
            }
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                var manager = GetRegionManager(current);
                if (manager != null) return manager;

                DependencyObject parent = LogicalTreeHelper.GetParent(current);
                if (parent == null && (current is Visual || current is System.Windows.Media.Media3D.Visual3D))
                {
                    parent = VisualTreeHelper.GetParent(current);
                }
                current = parent;
            }
            return null;
        }

        /// <summary>
        /// Makes the region for the element and joins it to it: a ContentControl shows the active view (the first
        /// view added becomes active), an ItemsControl lists all the views. The default behaviors are attached.
        /// </summary>
        private static IRegion CreateRegion(DependencyObject target, string regionName)
        {
            var region = new Region { Name = regionName };

            var contentControl = target as ContentControl;
            var itemsControl = target as ItemsControl;
            if (contentControl != null)
            {
                region.ActiveViews.CollectionChanged += (s, e) => contentControl.Content = region.ActiveViews.FirstOrDefault();
                region.Views.CollectionChanged += (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    {
                        region.Activate(e.NewItems[0]);
                    }
                };
            }
            else if (itemsControl != null)
            {
                itemsControl.ItemsSource = region.Views;
            }

            IRegionBehaviorFactory behaviorFactory = null;
            try
            {
                behaviorFactory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            }
            catch (InvalidOperationException)
            {
                // No service locator yet: the region gets no default behaviors.
            }

            if (behaviorFactory != null)
            {
                foreach (string behaviorKey in behaviorFactory)
                {
                    if (!region.Behaviors.ContainsKey(behaviorKey))
                    {
                        region.Behaviors.Add(behaviorKey, behaviorFactory.CreateFromKey(behaviorKey));
                    }
                }
            }

            return region;
        }
    }
}
