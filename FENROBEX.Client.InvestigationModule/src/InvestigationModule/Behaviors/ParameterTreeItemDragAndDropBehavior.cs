/*
 * Lets the user drag a parameter row out of one DevExpress tree list and drop it onto the tree
 * list of another chart with the same chart type. Pressing on a draggable parameter row arms
 * _innerDragStarted. The next mouse move over a row clears the flag and starts a WPF drag, whose
 * DataObject holds a weak reference to the row's view model; releasing the button disarms the flag
 * instead. On drop, the target tree's behavior takes the destination chart from its parent Grid's
 * DataContext. It refuses the source chart itself and charts of another type, adds a clone of the
 * parameter to the destination and removes the value from the source. Every handler is attached to
 * the tree's View, not to the control.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Investigation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class ParameterTreeItemDragAndDropBehavior : Behavior<TreeListControl>
    {
        /// <summary>
        /// Set by a press on a draggable row and cleared by the first mouse move over a row or by
        /// the button release; DragOver reads it as well.
        /// </summary>
        private bool _innerDragStarted = false;
        protected override void OnAttached()
        {
            // Unsubscribing first leaves one copy of each handler if the behavior is attached more
            // than once.
            UnsubscribeFromEvents();
            SubscribeToEvents();
            base.OnAttached();
        }

        void View_Drop(object sender, DragEventArgs e)
        {
            // The destination chart is the DataContext of the tree's parent Grid; when the tree
            // sits in any other kind of parent, every drop is refused.
            Grid grid = AssociatedObject.Parent as Grid;
            if (grid == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            if (e.Data != null && e.Data is DataObject)
            {
                WeakReference<ParameterTreeItemViewmodel> dragReference = (e.Data as DataObject).GetData(typeof(ParameterTreeItemViewmodel)) as WeakReference<ParameterTreeItemViewmodel>;
                if (dragReference == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
                ParameterTreeItemViewmodel dragVM = null;
                // TryGetTarget fails if the dragged row's view model was collected during the
                // drag.
                if (!dragReference.TryGetTarget(out dragVM))
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
                if (dragVM == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // The source chart is reached through the dragged row, not through the tree it was
                // dragged from.
                ParametersChartViewModel SourceChartVM = (ParametersChartViewModel)dragVM.ParentChart;
                ParametersChartViewModel destinationChartVM = grid.DataContext as ParametersChartViewModel;

                if (destinationChartVM == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // Equal IDs mean the row was dropped back onto its own chart, which is refused.
                if (SourceChartVM.ID == destinationChartVM.ID)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // Parameters move only between charts of the same chart type, so a drop onto a
                // chart of another type is refused.
                if (SourceChartVM.ChartType != destinationChartVM.ChartType)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // The destination receives Clone() of the value cast to
                // MeasurementParameterDataSource, while the source removes dragVM.Value itself;
                // adding comes first, so the parameter ends up in exactly one chart.
                destinationChartVM.AddParameter(dragVM.Value.Clone() as FENROBEX.CommonUI.Data.MeasurementParameterDataSource);
                SourceChartVM.RemoveParameter(dragVM.Value);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Sets None only for a missing, foreign or collected payload; for a valid payload it
        /// leaves the effects that WPF proposed.
        /// </summary>
        void View_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data is DataObject)
            {
                WeakReference<ParameterTreeItemViewmodel> dragReference = (e.Data as DataObject).GetData(typeof(ParameterTreeItemViewmodel)) as WeakReference<ParameterTreeItemViewmodel>;
                if (dragReference == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                ParameterTreeItemViewmodel dragVM = null;
                if (!dragReference.TryGetTarget(out dragVM))
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                if (dragVM == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }
        void View_DragOver(object sender, DragEventArgs e)
        {
            // Move is forced only while the flag is set; otherwise the effects set by DragEnter or
            // by WPF stand.
            if (_innerDragStarted)
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release before any move over a row disarms the press, so a later plain mouse move
            // cannot start a drag from it.
            if (this._innerDragStarted)
            {
                _innerDragStarted = false;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                UnsubscribeFromEvents();
            }
            base.OnDetaching();
        }

        /// <summary>
        /// Attached to the View's MouseDown event. A drag is armed only if none is armed yet, there
        /// is a node under the pointer, its content is a parameter row, and IsCanDragAndDrop allows
        /// the row's parent chart type.
        /// </summary>
        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._innerDragStarted)
            {
                return;
            }
            int rowHandle = this.AssociatedObject.View.GetRowHandleByMouseEventArgs(e);

            TreeListNode item = this.AssociatedObject.View.GetNodeByRowHandle(rowHandle);
            // No node for the row handle means the press was not on a row, so nothing is armed.
            if (item == null)
            {
                return;
            }
            else
            {
                if (!(item.Content is ParameterTreeItemViewmodel))
                {
                    return;
                }
            }

            if (!Investigation.Utils.CommonInvestigationUtils.IsCanDragAndDrop((item.Content as ParameterTreeItemViewmodel).ParentChart.ChartType))
            {
                return;
            }

            this._innerDragStarted = true;
        }


        void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The first move with a row handle of zero or more uses up the armed flag, so one
            // press starts at most one drag; a negative handle keeps the flag set and waits for a
            // later move.
            if (this._innerDragStarted)
            {
                int rowHandle = this.AssociatedObject.View.GetRowHandleByMouseEventArgs(e);

                if (rowHandle < 0)
                {
                    return;
                }

                _innerDragStarted = false;
                TreeListNode item = this.AssociatedObject.View.GetNodeByRowHandle(rowHandle);
                if (item.Content is ParameterTreeItemViewmodel)
                {
                    // The row's view model is wrapped in a weak reference and keyed by its type;
                    // every drop and drag-enter handler that reads parameter rows expects exactly
                    // this format.
                    WeakReference<ParameterTreeItemViewmodel> dragItem = new WeakReference<ParameterTreeItemViewmodel>(item.Content as ParameterTreeItemViewmodel);


                    DataObject dataObj = new DataObject(typeof(ParameterTreeItemViewmodel), dragItem);
                    DependencyObject dragElement = this.AssociatedObject.View.GetRowElementByMouseEventArgs(e);

                    // Without a row element there is no drag source, so the drag is dropped, and
                    // the flag has already been cleared.
                    if (dragElement == null)
                    {
                        return;
                    }
                    try
                    {
                        // DoDragDrop blocks until the drop completes or is cancelled; an exception
                        // raised during the drag is logged here instead of leaving the mouse
                        // handler.
                        DragDrop.DoDragDrop(dragElement, dataObj, DragDropEffects.Move | DragDropEffects.Copy);
                    }
                    catch (Exception ex)
                    {
                        FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                    }
                    // The move is marked handled after the drag ends, whether it finished normally
                    // or threw.
                    e.Handled = true;
                }
            }
        }

        void SubscribeToEvents()
        {
            this.AssociatedObject.View.MouseDown += OnPreviewMouseDown;
            this.AssociatedObject.View.PreviewMouseMove += OnPreviewMouseMove;
            this.AssociatedObject.View.PreviewMouseUp += OnPreviewMouseUp;

            this.AssociatedObject.View.DragOver += View_DragOver;
            this.AssociatedObject.View.DragEnter += View_DragEnter;
            this.AssociatedObject.View.Drop += View_Drop;
        }

        /// <summary>
        /// Must remove exactly the handlers that SubscribeToEvents adds, and from the same View, or
        /// handlers stay attached after detaching.
        /// </summary>
        void UnsubscribeFromEvents()
        {
            this.AssociatedObject.View.MouseDown -= OnPreviewMouseDown;
            this.AssociatedObject.View.PreviewMouseMove -= OnPreviewMouseMove;
            this.AssociatedObject.View.PreviewMouseUp -= OnPreviewMouseUp;

            this.AssociatedObject.View.DragOver -= View_DragOver;
            this.AssociatedObject.View.DragEnter -= View_DragEnter;
            this.AssociatedObject.View.Drop -= View_Drop;
        }
    }
}
