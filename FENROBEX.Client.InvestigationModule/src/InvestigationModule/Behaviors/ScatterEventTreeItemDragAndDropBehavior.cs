/*
 * Lets scatter-event items be dragged from one chart's tree list and dropped on another chart of
 * the same type, moving the event series between them. A mouse down on an eligible node sets
 * _innerDragStarted. The next mouse move over a row clears the flag and starts DragDrop.DoDragDrop
 * with a DataObject wrapping a WeakReference to the item, and a mouse up clears the flag if no
 * move came. On Drop, the target chart is read from the data context of the Expander that directly
 * parents the tree list. The series moves only when source and target differ in ID and share a
 * ChartType.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class ScatterEventTreeItemDragAndDropBehavior : Behavior<TreeListControl>
    {
        /// <summary>
        /// True between a mouse down on a draggable node and either the next mouse move over a row
        /// or a mouse up; it gates both starting a drag and the Move effect in DragOver.
        /// </summary>
        private bool _innerDragStarted = false;
        
        protected override void OnAttached()
        {
            // Unsubscribing first keeps a second attach from doubling every handler. All
            // subscriptions go through AssociatedObject.View, so the view must already exist when
            // the behavior attaches.
            UnsubscribeFromEvents();

            SubscribeToEvents();

            base.OnAttached();
        }

        #region Events

        private void View_Drop(object sender, DragEventArgs e)
        {
            // Only a tree list placed directly inside an Expander can accept drops, because the
            // Expander's DataContext is what names the target chart.
            var parentControl = AssociatedObject.Parent;
            System.Windows.Controls.Expander expander = parentControl as System.Windows.Controls.Expander;
            if (expander == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            if (e.Data == null || !(e.Data is DataObject))
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            WeakReference<ScatterEventTreeViewModel> vmRef = (e.Data as DataObject).GetData(typeof(ScatterEventTreeViewModel)) as WeakReference<ScatterEventTreeViewModel>;
            if (vmRef == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            ScatterEventTreeViewModel vm = null;
            if (!vmRef.TryGetTarget(out vm))
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            if (vm == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // This explicit cast throws if the item's parent chart is not a
            // ScatterEventsChartViewModel.
            ScatterEventsChartViewModel sourceParentChart = (ScatterEventsChartViewModel)(vm.ParentChart);
            ScatterEventsChartViewModel targetChart = expander.DataContext as ScatterEventsChartViewModel;
            if (targetChart == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // An equal ID means the drop landed on the item's own chart, so nothing moves.
            if (sourceParentChart.ID == targetChart.ID)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // Series move only between charts with the same ChartType.
            if (sourceParentChart.ChartType != targetChart.ChartType)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // Feeders for the item's component are read from the source before anything changes,
            // and the same set is added to the target and then removed from the source.
            var res = sourceParentChart.ScatterEventsChartDataSource.GetEventsSeriesFeedersByCompenentID(vm.Value.ComponentID);
            targetChart.AddEventsSeries(vm.Value, res);
            sourceParentChart.RemoveEventsSeries(vm.Value, res);
        }

        /// <summary>
        /// Marks only unusable payloads with no effect; a valid payload leaves Effects unchanged.
        /// </summary>
        private void View_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data == null || !(e.Data is DataObject))
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            WeakReference<ScatterEventTreeViewModel> vmRef = (e.Data as DataObject).GetData(typeof(ScatterEventTreeViewModel)) as WeakReference<ScatterEventTreeViewModel>;
            if (vmRef == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            ScatterEventTreeViewModel vm = null;
            if (!vmRef.TryGetTarget(out vm))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            if (vm == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
        }

        /// <summary>
        /// Shows the Move effect only while _innerDragStarted is set; otherwise Effects stay as
        /// provided.
        /// </summary>
        private void View_DragOver(object sender, DragEventArgs e)
        {
            if(_innerDragStarted)
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// A release with no move in between cancels the armed drag, so a later move does not start
        /// one.
        /// </summary>
        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_innerDragStarted)
            {
                _innerDragStarted = false;
            }
        }

        #endregion

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                UnsubscribeFromEvents();
            }
            base.OnDetaching();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A drag that is already armed is kept, and a second press does not re-evaluate it.
            if (_innerDragStarted)
            {
                return;
            }
            var handle = AssociatedObject.View.GetRowHandleByMouseEventArgs(e);
            TreeListNode curNode = AssociatedObject.View.GetNodeByRowHandle(handle);
            // Clicks outside any node, or on nodes whose content is not a
            // ScatterEventTreeViewModel, never arm a drag.
            if (curNode == null)
                return;
            if (curNode.Content is ScatterEventTreeViewModel == false)
            {
                return;
            }

            #region Check events are not allowed

            ScatterEventTreeViewModel item = curNode.Content as ScatterEventTreeViewModel;
            // Feeder series stay in place; only non-feeder items, in chart types that
            // IsCanDragAndDrop accepts, arm a drag.
            if (item.Value != null && item.Value.IsFeederSeries)
            {
                return;
            }
            bool isAllowed = CommonInvestigationUtils.IsCanDragAndDrop(item.ParentChart.ChartType);
            if (!isAllowed)
            {
                return;
            }
            #endregion

            _innerDragStarted = true;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_innerDragStarted)
            {
                #region prepare data for drag\drop

                var handle = AssociatedObject.View.GetRowHandleByMouseEventArgs(e);
                // A negative handle means the pointer is not over a data row, and the drag stays
                // armed until it is.
                if (handle < 0)
                {
                    return;
                }
                // The flag is cleared before DoDragDrop, which blocks until the drag ends, so a
                // finished or cancelled drag does not restart on the next move.
                _innerDragStarted = false;
                TreeListNode curNode = AssociatedObject.View.GetNodeByRowHandle(handle);
                if (curNode.Content is ScatterEventTreeViewModel)
                {
                    // The weak reference keeps the drag payload from holding the tree item alive,
                    // so receivers must check TryGetTarget.
                    WeakReference<ScatterEventTreeViewModel> item = new WeakReference<ScatterEventTreeViewModel>(curNode.Content as ScatterEventTreeViewModel);
                    DataObject data = new DataObject(typeof(ScatterEventTreeViewModel), item);

                    var dependencyObject = AssociatedObject.View.GetRowElementByMouseEventArgs(e);
                    if (dependencyObject == null)
                    {
                        return;
                    }

                    try
                    {
                        DragDrop.DoDragDrop(dependencyObject, data, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Move);
                    }
                    catch(Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                   

                    // Set after DoDragDrop returns, including when it threw and the exception was
                    // logged.
                    e.Handled = true;
                }
                #endregion
            }
        }

        private void SubscribeToEvents()
        {
            // MouseDown is the bubbling event, unlike the Preview events used for move and up, so
            // this handler fires only if the view has not already handled the press.
            AssociatedObject.View.MouseDown += OnPreviewMouseDown;
            AssociatedObject.View.PreviewMouseMove += OnPreviewMouseMove;
            AssociatedObject.View.PreviewMouseUp += OnPreviewMouseUp;
            AssociatedObject.View.DragOver += View_DragOver;
            AssociatedObject.View.DragEnter += View_DragEnter;
            AssociatedObject.View.Drop += View_Drop;
        }

        private void UnsubscribeFromEvents()
        {
            AssociatedObject.View.MouseDown -= OnPreviewMouseDown;
            AssociatedObject.View.PreviewMouseMove -= OnPreviewMouseMove;
            AssociatedObject.View.PreviewMouseUp -= OnPreviewMouseUp;
            AssociatedObject.View.DragOver -= View_DragOver;
            AssociatedObject.View.DragEnter -= View_DragEnter;
            AssociatedObject.View.Drop -= View_Drop;
        }
    }
}
