// Stand-in for the MultiSelectionTreeView library, which no registry serves here: a WPF TreeView whose items are
// selected several at a time (click selects one, Ctrl+click adds or removes one); SelectedItems holds the selected
// item containers, GetTreeViewItems gives every generated item container of the tree.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MultiSelectionTreeView
{
    public class MultipleSelectionTreeView : TreeView
    {
        public MultipleSelectionTreeView()
        {
            SelectedItems = new ObservableCollection<MultipleSelectionTreeViewItem>();
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        /// <summary>The selected item containers; their DataContext is the bound item.</summary>
        public ObservableCollection<MultipleSelectionTreeViewItem> SelectedItems { get; private set; }

        /// <summary>Every item container of the tree, depth first.</summary>
        public IEnumerable<MultipleSelectionTreeViewItem> GetTreeViewItems()
        {
            return Containers(this);
        }

        internal static IEnumerable<MultipleSelectionTreeViewItem> Containers(ItemsControl parent)
        {
            foreach (object item in parent.Items)
            {
                MultipleSelectionTreeViewItem container = parent.ItemContainerGenerator.ContainerFromItem(item) as MultipleSelectionTreeViewItem;
                if (container == null)
                {
                    continue;
                }
                yield return container;
                foreach (MultipleSelectionTreeViewItem child in Containers(container))
                {
                    yield return child;
                }
            }
        }

        internal void ItemClicked(MultipleSelectionTreeViewItem item)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (!SelectedItems.Remove(item))
                {
                    SelectedItems.Add(item);
                }
                return;
            }
            SelectedItems.Clear();
            SelectedItems.Add(item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultipleSelectionTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultipleSelectionTreeViewItem;
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (MultipleSelectionTreeViewItem item in GetTreeViewItems())
            {
                item.IsItemSelected = SelectedItems.Contains(item);
            }
        }
    }

    public class MultipleSelectionTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsItemSelectedProperty = DependencyProperty.Register(
            "IsItemSelected", typeof(bool), typeof(MultipleSelectionTreeViewItem),
            new PropertyMetadata(false, (d, e) => ((MultipleSelectionTreeViewItem)d).OnIsItemSelectedChanged((bool)e.NewValue)));

        /// <summary>Whether the tree holds this item in its SelectedItems.</summary>
        public bool IsItemSelected
        {
            get { return (bool)GetValue(IsItemSelectedProperty); }
            set { SetValue(IsItemSelectedProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            MultipleSelectionTreeView tree = ItemsControlFromItemContainer(this) as MultipleSelectionTreeView;
            ItemsControl parent = ItemsControlFromItemContainer(this);
            while (tree == null && parent != null)
            {
                parent = ItemsControlFromItemContainer(parent);
                tree = parent as MultipleSelectionTreeView;
            }
            if (tree != null)
            {
                tree.ItemClicked(this);
            }
            e.Handled = true;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultipleSelectionTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultipleSelectionTreeViewItem;
        }

        private void OnIsItemSelectedChanged(bool isSelected)
        {
            if (isSelected)
            {
                SetResourceReference(BackgroundProperty, SystemColors.HighlightBrushKey);
            }
            else
            {
                ClearValue(BackgroundProperty);
            }
        }
    }
}
