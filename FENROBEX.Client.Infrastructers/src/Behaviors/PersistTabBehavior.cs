using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    /// <summary>
    /// Fills a tab control with one tab per item of ItemsSource (the tab's DataContext and content
    /// are the item), so a tab's view is kept when another tab is selected, and binds the selected
    /// item both ways through PersistTabSelectedItemHandler.
    /// </summary>
    public static class PersistTabBehavior
    {
        private static readonly Dictionary<TabControl, PersistTabSelectedItemHandler> _handlers = new Dictionary<TabControl, PersistTabSelectedItemHandler>();

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached(
            "ItemsSource", typeof(IEnumerable), typeof(PersistTabBehavior), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.RegisterAttached(
            "SelectedItem", typeof(object), typeof(PersistTabBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static IEnumerable GetItemsSource(DependencyObject obj) { return (IEnumerable)obj.GetValue(ItemsSourceProperty); }
        public static void SetItemsSource(DependencyObject obj, IEnumerable value) { obj.SetValue(ItemsSourceProperty, value); }
        public static object GetSelectedItem(DependencyObject obj) { return obj.GetValue(SelectedItemProperty); }
        public static void SetSelectedItem(DependencyObject obj, object value) { obj.SetValue(SelectedItemProperty, value); }

        private static PersistTabSelectedItemHandler GetHandler(TabControl tab)
        {
            PersistTabSelectedItemHandler handler;
            if (!_handlers.TryGetValue(tab, out handler))
            {
                handler = new PersistTabSelectedItemHandler(tab);
                _handlers[tab] = handler;
                tab.Unloaded += (s, e) =>
                {
                    _handlers.Remove(tab);
                    handler.Dispose();
                };
            }
            return handler;
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tab = d as TabControl;
            if (tab == null)
                return;
            // A replaced collection keeps its handler, which does nothing once the collection is
            // no longer the tab's items source.
            var newCollection = e.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
                CollectionChangedEventManager.AddHandler(newCollection, (s, a) =>
                {
                    if (GetItemsSource(tab) == s)
                        FillTabs(tab);
                });
            FillTabs(tab);
        }

        private static void FillTabs(TabControl tab)
        {
            var handler = GetHandler(tab);
            tab.Items.Clear();
            var items = GetItemsSource(tab);
            if (items != null)
            {
                foreach (object item in items)
                    tab.Items.Add(new TabItem { DataContext = item, Header = item, Content = item });
            }
            handler.ChangeSelectionFromProperty();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tab = d as TabControl;
            if (tab != null)
                GetHandler(tab).ChangeSelectionFromProperty();
        }
    }
}
