/*
 * Lets a scatter-event tree item be dropped onto an items control, moving it out of its chart into
 * a newly created chart. The drag payload is a DataObject holding a WeakReference to a
 * ScatterEventTreeViewModel, the same format ScatterEventTreeItemDragAndDropBehavior builds. Drop
 * unwraps it and refuses drops that land on an existing chart. Otherwise it asks the
 * InvestigationViewViewModelBase data context to create the chart, then removes the series from
 * the source chart.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using FENROBEX.Client.Investigation.ViewModels;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class CreateNewChartFromScatterEventsBehaivior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            AssociatedObject.AllowDrop = true;
            // Unsubscribing first keeps a repeated attach from adding the Drop handler twice;
            // removing a handler that is not attached does nothing.
            UnsubscribeFromEvents();
            SubscribeToEvents();
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                UnsubscribeFromEvents();
            }
            base.OnDetaching();
        }

        #region Events

        private void View_Drop(object sender, DragEventArgs e)
        {
            if (e.Data == null || !(e.Data is DataObject))
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            // GetData keyed by the type gives null when that format is absent, and the as-cast
            // turns a payload of any other type into null as well.
            WeakReference<ScatterEventTreeViewModel> vmRef = (e.Data as DataObject).GetData(typeof(ScatterEventTreeViewModel)) as WeakReference<ScatterEventTreeViewModel>;
            if (vmRef == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            ScatterEventTreeViewModel vm = null;
            // The reference is weak, so the tree item may already be collected by the time of the
            // drop; in that case nothing happens.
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
            Point point = e.GetPosition(sender as UIElement);
            // Hit-tests the items control at the drop point, and if the data found there is a
            // ScatterEventsChartViewModel the drop is refused here.
            object target = FENROBEX.CommonUI.Utils.Common.GetObjectDataFromPoint(AssociatedObject, point);
            if (target != null && target is ScatterEventsChartViewModel)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            // This is an explicit cast, so a parent chart of any other type throws
            // InvalidCastException, which this handler does not catch.
            ScatterEventsChartViewModel sourceParentChart = (ScatterEventsChartViewModel)(vm.ParentChart);
            InvestigationViewViewModelBase investigationViewVM = AssociatedObject.DataContext as InvestigationViewViewModelBase;
            if (investigationViewVM == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            // Feeders for the item's component are fetched from the source chart before the new
            // chart is created, and the same set is handed to RemoveEventsSeries afterwards.
            var res = sourceParentChart.ScatterEventsChartDataSource.GetEventsSeriesFeedersByCompenentID(vm.Value.ComponentID);
            investigationViewVM.CreateNewChartFromDataSourceItem(vm.Value, sourceParentChart);
            sourceParentChart.RemoveEventsSeries(vm.Value, res);
        }

        #endregion

        #region Private methods

        private void SubscribeToEvents()
        {
            AssociatedObject.Drop += View_Drop;
        }

        private void UnsubscribeFromEvents()
        {
            AssociatedObject.Drop -= View_Drop;
        }
        #endregion
    }
}
