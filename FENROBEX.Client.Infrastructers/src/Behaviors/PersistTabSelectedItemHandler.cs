/*
 * Keeps a TabControl's selection and the PersistTabBehavior selected-item property in step,
 * matching tabs to data items by reference through each tab's DataContext. Selection changes in
 * the UI are written to the property, and the owner calls ChangeSelectionFromProperty when the
 * property changes. Dispose unhooks the tab.
 */
using System.Collections;
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class PersistTabSelectedItemHandler
    {
        public TabControl Tab { get; private set; }

        public PersistTabSelectedItemHandler(TabControl tab)
        {
            Tab = tab;
            Tab.SelectionChanged += ChangeSelectionFromUi;
        }

        public void Dispose()
        {
            Tab.SelectionChanged -= ChangeSelectionFromUi;
            Tab = null;
        }

        public void ChangeSelectionFromProperty()
        {
            object dataObj = Tab.GetValue(PersistTabBehavior.SelectedItemProperty);
            // A null item clears the selection. Otherwise the first tab whose DataContext is that
            // same object is selected, or left alone if it is already selected, and nothing
            // changes when no tab matches.
            if (dataObj == null)
                Tab.SelectedItem = null;
            else
                foreach (TabItem tabItem in Tab.Items)
                {
                    if (tabItem.DataContext != dataObj) continue;
                    if (tabItem.IsSelected)
                        break;
                    tabItem.IsSelected = true;
                    return;
                }
        }

        void ChangeSelectionFromUi(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected item is used; a change that adds nothing, such as
            // clearing the selection, is not written back.
            if (e.AddedItems.Count < 1) return;
            var tabItem = e.AddedItems[0] as TabItem;
            if (tabItem != null)
                SelectedItemProperty(tabItem);
        }

        void SelectedItemProperty(TabItem selectedTabItem)
        {
            var items = Tab.GetValue(PersistTabBehavior.ItemsSourceProperty) as IEnumerable;
            if (items == null)
                return;
            // The property receives the ItemsSource object itself, found by reference; if the
            // tab's DataContext is not in the source, nothing is written.
            foreach (object obj in items)
            {
                if (obj == selectedTabItem.DataContext)
                {
                    PersistTabBehavior.SetSelectedItem(Tab, obj);
                    return;
                }
            }
        }
    }
}
