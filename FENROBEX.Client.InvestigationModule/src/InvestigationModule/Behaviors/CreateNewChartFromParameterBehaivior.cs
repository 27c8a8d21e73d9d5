/*
 * Makes an ItemsControl accept drops of parameter tree rows and turns a drop onto empty space into
 * a new chart for that parameter. The drop handler unwraps the weak reference that the tree drag
 * behaviors put in the DataObject. It refuses drops that land on an existing chart item. It then
 * asks whichever of the master or slave view model is selected to create the chart, and removes
 * the parameter from the chart it came from. A statistics source chart is then told to detect its
 * range again and reload its data.
 */
using FENROBEX.Client.Investigation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class CreateNewChartFromParameterBehaivior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            // WPF raises Drop on this control only while AllowDrop is true, so without this line
            // the handler below never runs.
            AssociatedObject.AllowDrop = true;

            // Unsubscribing first means a repeated attach leaves one handler, not two; removing a
            // handler that was never added does nothing.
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

        void View_Drop(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data is DataObject)
            {
                // The payload is keyed by the row view model type and stored as a weak reference,
                // which is the format the tree drag behaviors create; any other payload gives null
                // and the drop is refused.
                WeakReference<ParameterTreeItemViewmodel> dragReference = (e.Data as DataObject).GetData(typeof(ParameterTreeItemViewmodel)) as WeakReference<ParameterTreeItemViewmodel>;
                if (dragReference == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
                ParameterTreeItemViewmodel dragVM = null;
                // TryGetTarget returns false if the dragged row's view model was collected while
                // the drag was in progress.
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
                Point targetPoint = e.GetPosition(sender as UIElement);

                // If the item under the drop point is a chart view model, the drop is refused
                // here, so dropping onto an existing chart does not also create a new one.
                Object targetData = FENROBEX.CommonUI.Utils.Common.GetObjectDataFromPoint(AssociatedObject, targetPoint);
                if (targetData != null && targetData is ParametersChartViewModel)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                ParametersChartViewModel SourceChartVM = (ParametersChartViewModel)dragVM.ParentChart;
                InvestigationViewContainerViewModel investigationViewContainerVM =this.AssociatedObject.DataContext as InvestigationViewContainerViewModel; 
                if (investigationViewContainerVM == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // The new chart goes to the master view model when it is selected; in every other
                // case the slave view model gets it.
                if (investigationViewContainerVM.MasterVM.IsSelected)
                {
                    investigationViewContainerVM.MasterVM.CreateNewChartFromDataSourceItem(dragVM.Value, SourceChartVM);
                }
                else
                {
                    investigationViewContainerVM.SlaveVM.CreateNewChartFromDataSourceItem(dragVM.Value, SourceChartVM);
                }

                // The parameter is removed from its source only after the new chart is created, so
                // the drop moves the parameter rather than copying it.
                SourceChartVM.RemoveParameter(dragVM.Value);
                if (SourceChartVM is StatisticsChartViewModel)
                {
                    ((StatisticsChartViewModel)SourceChartVM).AutoDetectRange = true;
                    // For a statistics chart, the range is switched back to automatic detection
                    // and its data is requested again after the parameter is gone.
                    SourceChartVM.ISNeedSendRequestForDataOnLoading = true;
                    SourceChartVM.GetInvestigationViewChartData(true,true);
                }              
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        void SubscribeToEvents()
        {
            this.AssociatedObject.Drop += View_Drop;
        }

        void UnsubscribeFromEvents()
        {
            this.AssociatedObject.Drop -= View_Drop;
        }
    }
}
