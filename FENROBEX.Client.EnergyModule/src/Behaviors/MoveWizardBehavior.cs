/*
 * Lets dashboard widgets be rearranged by dragging with the right mouse button. Mouse-down stores
 * the pointer position. Moving past the system drag threshold with the right button held starts a
 * drag that carries the element's CustomWidgetBaseViewModel. Over another widget, DragEnter shows
 * a DropAdorner, created on Loaded, in the element's adorner layer, which is looked up on first
 * use. A drop calls DropWizard_Drop, which reorders widgets within one row container, or moves or
 * swaps them between rows, and then hides the adorner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Input;
using System.Windows.Threading;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Client.Infrastructers.Behaviors.Upload;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class MoveWizardBehavior : Behavior<FrameworkElement>
    {
        private DropAdorner _dfa;
        private AdornerLayer _adornerLayer;
        protected Dispatcher _dispatcher;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.DragOver += AssociatedObject_DragOver;

            AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
            AssociatedObject.PreviewMouseMove += OnPreviewMouseMove;
        }

        bool _innerDragStarted = false;
        /// <summary>
        /// The position of the last mouse-down, relative to the root, used as the drag starting
        /// point.
        /// </summary>
        Point _point;

        void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(null);

            Vector diff = _point - position;

            if (e.RightButton == MouseButtonState.Pressed)
            {
                // A drag starts only when the move exceeds the system minimum drag distance on
                // either axis.
                if ((Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    CustomWidgetBaseViewModel content = AssociatedObject.DataContext as CustomWidgetBaseViewModel;
                    // The data is keyed by type, and DragEnter and the drop handler read it back
                    // with the same key.
                    DataObject data = new DataObject(typeof(CustomWidgetBaseViewModel), content);

                    DragDrop.DoDragDrop(AssociatedObject, data, DragDropEffects.Copy | DragDropEffects.Move);
                }
            }
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (_innerDragStarted)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
            catch (Exception)
            {
            }
        }

        void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_innerDragStarted)
            {
                _innerDragStarted = false;
            }

            _point = new Point(0, 0);
        }

        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _point = e.GetPosition(null);
        }

        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (_dfa == null)
            {
                // The adorner is created once per behavior instance. Its drop callback performs
                // the rearrangement, and its hide callback clears the adorner layer.
                _dfa = new DropAdorner(AssociatedObject, DropWizard_Drop,
                                       TranslationManager.Instance.TranslateOrSetDefault("Energy_DropWizardHereMessage",
                                                                                         "Drop widget here"));
                _dfa.HideAdorner = () =>
                                   { 
                                       HideAdorner();
                                   };
            }
        }

        void DropWizard_Drop(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data is DataObject)
            {
                try
                {
                    HideAdorner();

                    CustomWidgetBaseViewModel widgetFromDrag = (e.Data as DataObject).GetData(
                        typeof(CustomWidgetBaseViewModel)) as CustomWidgetBaseViewModel;
                    // A drop without a widget, or onto the widget's own element, changes nothing.
                    if (widgetFromDrag == null || widgetFromDrag == AssociatedObject.DataContext)
                    {
                        return;
                    }

                    CustomWidgetBaseViewModel widgetFromDrop = AssociatedObject.DataContext as CustomWidgetBaseViewModel;

                    try
                    {
                        // Within one row the dragged widget moves to the target's index. For
                        // example, [A, B, C] with A dropped on C becomes Move(0, 2), giving [B, C,
                        // A].
                        if (widgetFromDrag.RowParent == widgetFromDrop.RowParent)
                        {
                            int moveToIndex = widgetFromDrag.RowParent.CurrentWidgets.IndexOf(widgetFromDrag);
                            int indexToPlace = widgetFromDrag.RowParent.CurrentWidgets.IndexOf(widgetFromDrop);
                            if (moveToIndex >= 0)
                            {
                                widgetFromDrag.RowParent.CurrentWidgets.Move(moveToIndex, indexToPlace);
                            }
                        }
                        else
                        {
                            int dragIndex = widgetFromDrag.RowParent.CurrentWidgets.IndexOf(widgetFromDrag);
                            int dropIndex = widgetFromDrop.RowParent.CurrentWidgets.IndexOf(widgetFromDrop);
                            // When the target row is full, the two widgets swap places. For
                            // example, row one [A, B] is full and row two is [C]; dropping C on B
                            // gives row one [A, C] at index 1 and row two [B].
                            if (widgetFromDrop.RowParent.IsFull())
                            {
                                widgetFromDrop.RowParent.CurrentWidgets.Remove(widgetFromDrop);
                                widgetFromDrag.RowParent.CurrentWidgets.Remove(widgetFromDrag);
                                widgetFromDrop.RowParent.CurrentWidgets.Add(widgetFromDrag);
                                widgetFromDrop.RowParent.CurrentWidgets.Move(
                                    widgetFromDrop.RowParent.CurrentWidgets.Count - 1, dropIndex);
                                widgetFromDrag.RowParent.CurrentWidgets.Add(widgetFromDrop);
                                // With a single widget in the row, the added one is already at
                                // index 0, so no move is needed.
                                if (widgetFromDrag.RowParent.CurrentWidgets.Count > 1)
                                {
                                    widgetFromDrag.RowParent.CurrentWidgets.Move(
                                        widgetFromDrag.RowParent.CurrentWidgets.Count - 1, dragIndex);
                                }

                                // The RowParent references are swapped only after the collection
                                // edits, because each edit reaches its row through the old
                                // RowParent.
                                CustomWidgetContainerViewModel model = widgetFromDrag.RowParent;
                                CustomWidgetContainerViewModel model1 = widgetFromDrop.RowParent;
                                widgetFromDrop.RowParent = model;
                                widgetFromDrag.RowParent = model1;
                                widgetFromDrag.Refresh();
                                widgetFromDrop.Refresh();
                            }
                            else
                            {
                                // When the target row has room, the dragged widget is appended to
                                // its end. The source row is removed if it becomes empty.
                                widgetFromDrag.RowParent.CurrentWidgets.Remove(widgetFromDrag);
                                CustomWidgetContainerViewModel container = widgetFromDrag.RowParent;
                                widgetFromDrag.RowParent = widgetFromDrop.RowParent;
                                widgetFromDrop.RowParent.CurrentWidgets.Add(widgetFromDrag);

                                if (container.IsEmpty())
                                {
                                    container.Remove();
                                }

                                widgetFromDrag.Refresh();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception exception)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(exception);
                }

                HideAdorner();
            }
        }

        void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // A virtual hook through which derived behaviors can refuse to show the drop target.
            if (!DragAllowed())
            {
                return;
            }

            if (e.Data != null && e.Data is DataObject)
            {
                CustomWidgetBaseViewModel widget = (e.Data as DataObject).GetData(typeof(CustomWidgetBaseViewModel)) as CustomWidgetBaseViewModel;
                if (widget == null ||widget == AssociatedObject.DataContext)
                {
                    return;
                }

                try
                {
                    // The adorner layer is looked up on first use and then cached in the field.
                    if (_adornerLayer == null)
                    {
                        _adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                    }

                    if (_adornerLayer != null)
                    {
                        // The adorner is added on every DragEnter; HideAdorner removes it again.
                        _adornerLayer.Add(_dfa);
                        _adornerLayer.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception exception)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(exception);
                    HideAdorner();
                }
            }
        }

        protected virtual bool DragAllowed()
        {
            return true;
        }

        protected void HideAdorner()
        {
            try
            {
                if (_adornerLayer != null)
                {
                    ClearAdornerLayer();
                    
                    _adornerLayer.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception exception)
            {
                CommonUI.Utils.UILoggerUtils.LogException(exception);
            }
        }

        private void ClearAdornerLayer()
        {
            if (_adornerLayer != null)
            {
                // GetAdorners returns null when the element has no adorners, and only the first
                // adorner is removed.
                Adorner[] children = _adornerLayer.GetAdorners(AssociatedObject);

                if (children != null)
                {
                    Adorner control = children[0];
                    _adornerLayer.Remove(control);
                }
            }
        }

        protected override void OnDetaching()
        {
            // Only the DragEnter handler is removed on detach.
            AssociatedObject.DragEnter -= AssociatedObject_DragEnter;
            base.OnDetaching();
        }
    }
}
