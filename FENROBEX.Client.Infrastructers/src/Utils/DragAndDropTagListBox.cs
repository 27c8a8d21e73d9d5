/*
 * Lets the user reorder tags in a ListBox by dragging one item onto another, through two attached
 * properties set on the ListBox. Enabling drag hooks the left-button press, which finds the data
 * item under the pointer and starts a Move drag. Enabling drop hooks Drop, which moves the dragged
 * item to the target's position in the bound collection and then gives each tag a width for its
 * new index. The ListBox and item type of the current drag are kept in static fields: the press
 * sets them and the drop reads them, so only one drag is tracked at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.Infrastructers.Utils
{
    public class DragAndDropTagListBox
    {
        /// <summary>
        /// ListBox where the current drag began; the drop handler also resolves its target item
        /// against this ListBox.
        /// </summary>
        public static ListBox DragSource;
        /// <summary>
        /// Runtime type of the dragged item, used as the format key to read it back from the drag
        /// data.
        /// </summary>
        public static Type DragType;

        /// <summary>
        /// Hit-tests the point, then walks up the visual tree until an element is an item
        /// container, returning that container's data item. Returns null if nothing is hit, or if
        /// the walk reaches the ListBox itself or the top of the tree first, such as on empty space
        /// or a scrollbar.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;

            if (element != null)
            {
                object dataFromPoint = DependencyProperty.UnsetValue;
                while (dataFromPoint == DependencyProperty.UnsetValue)
                {
                    // ItemFromContainer gives UnsetValue for any element that is not an item
                    // container, which keeps the loop climbing.
                    dataFromPoint = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (dataFromPoint == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;

                    }
                    if (element == source || element == null)
                    {
                        return null;
                    }

                }

                if (dataFromPoint != DependencyProperty.UnsetValue)
                {
                    return dataFromPoint;
                }
            }
            return null;
        }

        public static void SetDragEnabled(DependencyObject element, bool value)
        {
            element.SetValue(DragEnabledProperty, value);
        }

        public static bool GetDragEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(DragEnabledProperty);
        }

        public static readonly DependencyProperty DragEnabledProperty =
            DependencyProperty.RegisterAttached("DragEnabled",
            typeof(bool),
            typeof(DragAndDropTagListBox),
            new FrameworkPropertyMetadata(OnDragEnabledChanged));

        /// <summary>
        /// The handler is attached only when the value becomes true, and the cast throws if the
        /// property is set on anything but a ListBox.
        /// </summary>
        public static void OnDragEnabledChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                ListBox element = (ListBox)obj;
                element.PreviewMouseLeftButtonDown += listbox_PreviewMouseLeftButtonDown;
            }
        }

        public static void SetDropEnabled(DependencyObject element, bool value)
        {
            element.SetValue(DropEnabledProperty, value);
        }

        public static bool GetDropEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(DropEnabledProperty);
        }

        public static readonly DependencyProperty DropEnabledProperty =
            DependencyProperty.RegisterAttached("DropEnabled",
            typeof(bool),
            typeof(DragAndDropTagListBox),
            new FrameworkPropertyMetadata(OnDropEnabledChanged));

        public static void OnDropEnabledChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // AllowDrop must be true, or WPF never raises Drop on this ListBox.
            if ((bool)args.NewValue)
            {
                ListBox element = (ListBox)obj;
                element.AllowDrop = true;
                element.Drop += listbox_Drop;
            }
        }

        private static void listbox_Drop(object sender, DragEventArgs e)
        {
            TagViewModel source = e.Data.GetData(DragType) as TagViewModel;
            TagViewModel target = GetObjectDataFromPoint(DragSource,
                                                e.GetPosition(DragSource)) as TagViewModel;

            if (source == null || target == null)
            {
                return;
            }
            // A drop over a Button inside the target item does not reorder anything.
            if (CheckIfUIItemIsButton(DragSource, e.GetPosition(DragSource)))
            {
                target.UnselectTagCommand.Execute();//If the UI element is a button, unselect the target tag
                return;
            }

            // Requires ItemsSource to be an ObservableCollection of tags, so moves made here
            // update the bound list. Example: in [A,B,C,D], dragging A (0) onto C (2) removes A to
            // give [B,C,D], then inserts at 2 to give [B,C,A,D]; dragging D (3) onto B (1) gives
            // [A,D,B,C].
            var cl = (DragSource.ItemsSource as ObservableCollection<TagViewModel>);
            int sourceIndex = cl.IndexOf(source);
            int targetIndex = cl.IndexOf(target);
            if (sourceIndex< targetIndex)
            {
                cl.RemoveAt(sourceIndex);
                cl.Insert(targetIndex, source);
            }
            else if (cl.Count + 1 > sourceIndex)
            {
                cl.RemoveAt(sourceIndex);
                cl.Insert(targetIndex, source);
            }

            // Every index may have changed, so each tag is told its new position.
            for (int i = 0; i < cl.Count; i++)
            {
                cl[i].SetWidthAccordingToIndex(i);
            }
        }   
        
        private static bool CheckIfUIItemIsButton(ListBox source, Point point)
        {
            UIElement uiElement = (source.InputHitTest(point) as UIElement);
            while (uiElement != null)
            {
                if (uiElement is Button)
                    return true;

                uiElement = VisualTreeHelper.GetParent(uiElement) as UIElement;
            }
            return false;
        }

        /// <summary>
        /// DoDragDrop blocks until the drag ends, so DragSource and DragType are set before it runs
        /// and stay set for the Drop handler.
        /// </summary>
        private static void listbox_PreviewMouseLeftButtonDown(object sender,
                                                            MouseButtonEventArgs e)
        {
            DragSource = (ListBox)sender;
            object data = GetObjectDataFromPoint(DragSource,
                                                e.GetPosition(DragSource));
            if (data != null)
            {
                DragType = data.GetType();
                DragDrop.DoDragDrop(DragSource, data, DragDropEffects.Move);
            }
        }

    }
}
