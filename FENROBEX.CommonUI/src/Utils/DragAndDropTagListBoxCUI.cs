/*
 * Lets a ListBox of tag view models reorder its items by drag and drop, switched on through two
 * attached bool properties. The mouse-down handler finds the item under the cursor and starts a
 * Move drag. The Drop handler finds the target item and either runs the target's unselect command,
 * for a drop on a button, or moves the dragged item to the target's index. The static DragSource
 * and DragType fields are set at drag start and read at drop.
 */
using FENROBEX.CommonUI.ViewModels.Tags;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FENROBEX.CommonUI.Utils
{
    public class DragAndDropTagListBoxCUI
    {
        /// <summary>
        /// Set on every left mouse-down in a drag-enabled list box and shared by all list boxes
        /// using this class; the drop handler hit-tests against it.
        /// </summary>
        public static ListBox DragSource;
        /// <summary>
        /// Runtime type of the dragged item, used as the data format key when the drop reads the
        /// payload.
        /// </summary>
        public static Type DragType;

        /// <summary>
        /// Climbs the visual tree from the element hit at the point to the first generated item
        /// container and returns its data item; returns null when nothing is hit or the walk
        /// reaches the list box or the tree root.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            if (source.InputHitTest(point) is UIElement element)
            {
                object data = DependencyProperty.UnsetValue;
                // ItemFromContainer returns UnsetValue for any element that is not an item
                // container, so each pass moves up one parent.
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == source || element == null)
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue) return data;
            }
            return null;
        }


        public static readonly DependencyProperty DragEnabledProperty = 
            DependencyProperty.RegisterAttached("DragEnabled", typeof(bool), typeof(DragAndDropTagListBoxCUI), new FrameworkPropertyMetadata(OnDragEnabledChanged));


        public static void SetDragEnabled(DependencyObject element, bool value) { element.SetValue(DragEnabledProperty, value); }

        public static bool GetDragEnabled(DependencyObject element) { return (bool)element.GetValue(DragEnabledProperty); }

        public static void OnDragEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                // The cast means the property must be set on a ListBox; only a true value hooks
                // the handler.
                var listbox = (ListBox)obj;

                listbox.PreviewMouseLeftButtonDown += listbox_PreviewMouseLeftButtonDown;
            }
        }

        public static readonly DependencyProperty DropEnabledProperty =
            DependencyProperty.RegisterAttached("DropEnabled", typeof(bool), typeof(DragAndDropTagListBoxCUI), new FrameworkPropertyMetadata(OnDropEnabledChanged));

        public static void SetDropEnabled(DependencyObject element, bool value)
        {
            element.SetValue(DropEnabledProperty, value);
        }

        public static bool GetDropEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(DropEnabledProperty);
        }

        public static void OnDropEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                var listbox = (ListBox)obj;

                // Without AllowDrop WPF raises no Drop events on the list box.
                listbox.AllowDrop = true;
                listbox.Drop += listbox_Drop;
            }

        }


        private static void listbox_Drop(object sender, DragEventArgs e)
        {
            // Both the dragged item and the target must be tag view models, or the drop does
            // nothing.
            TagViewModelCUI dataatauselected = e.Data.GetData(DragType) as TagViewModelCUI;
            TagViewModelCUI target = GetObjectDataFromPoint(DragSource, e.GetPosition(DragSource)) as TagViewModelCUI;
            if (dataatauselected != null && target != null)
            {
                if (CheckIfUIItemIsButton(DragSource, e.GetPosition(DragSource)))
                {
                    target.UnselectTagCommand.Execute();
                }
                else
                {
                    // Changes here reach the view only because the list box is bound to this
                    // ObservableCollection.
                    ObservableCollection<TagViewModelCUI> items = DragSource.ItemsSource as ObservableCollection<TagViewModelCUI>;

                    var removeIdx = items.IndexOf(dataatauselected);
                    var targetIdx = items.IndexOf(target);

                    // Example: in [A,B,C,D], dragging A (0) onto C (2) removes to [B,C,D] and
                    // inserts at 2, giving [B,C,A,D]; dragging D (3) onto B (1) gives [A,D,B,C].
                    if (removeIdx < targetIdx)
                    {
                        items.RemoveAt(removeIdx);
                        items.Insert(targetIdx, dataatauselected);
                    }
                    else
                    {
                        if (items.Count + 1 > removeIdx)
                        {
                            items.RemoveAt(removeIdx);
                            items.Insert(targetIdx, dataatauselected);
                        }
                    }

                    // Widths depend on position, so every item is recomputed after a move.
                    for(int i = 0; i < items.Count; ++i)
                    {
                        items[i].SetWidthAccordingToIndex(i);
                    }
                }

            }
        }

        /// <summary>
        /// True when the hit element or any visual ancestor up to the root is a Button.
        /// </summary>
        private static bool CheckIfUIItemIsButton(ListBox source, Point point)
        {
            var element = source.InputHitTest(point) as UIElement;
            while (element != null)
            {
                if (element is Button)
                {
                    return true;
                }
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
            return false;
        }

        private static void listbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragSource = (ListBox)sender;
            object data = GetObjectDataFromPoint(DragSource, e.GetPosition(DragSource));
           
            if (data != null)
            {
                DragType = data.GetType();
                // DoDragDrop blocks until the drag ends, so the Drop handler runs while DragSource
                // and DragType still hold this gesture's values.
                DragDrop.DoDragDrop(DragSource, data, DragDropEffects.Move);
            }
        }
    }
}
