/*
 * Provides the same drag-and-drop between tree lists for scatter charts, with scatter series rows
 * in place of plain parameter rows. A press on a draggable series row arms _innerDragStarted, the
 * next mouse move over a row starts a WPF drag carrying a weak reference to the row's view model,
 * and the tree that receives the drop moves the series into its own chart. Besides requiring a
 * different chart of the same type, a drop is accepted only when IsCanMerge finds that the first
 * series of both charts use the same X and Y parameters and quantities. A refused merge shows a
 * modal message. The series value object is added to the destination as it is and then removed
 * from the source. Every handler is attached to the tree's View.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Investigation.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class ScatterParameterTreeItemDragAndDropBehavior : Behavior<TreeListControl>
    {
        /// <summary>
        /// Set by a press on a draggable series row; cleared by the first mouse move over a row or
        /// by the button release, and read by DragOver.
        /// </summary>
        private bool _innerDragStarted = false;
        protected override void OnAttached()
        {
            // Unsubscribing before subscribing keeps a repeated attach from doubling every
            // handler.
            UnsubscribeFromEvents();
            SubscribeToEvents();
            base.OnAttached();
        }

        void View_Drop(object sender, DragEventArgs e)
        {
            // The destination chart comes from the DataContext of the tree's parent Grid; with any
            // other parent every drop is refused.
            Grid grid = AssociatedObject.Parent as Grid;
            if (grid == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            if (e.Data != null && e.Data is DataObject)
            {
                // The key type differs from the one used for plain parameter rows, so a row
                // dragged from a plain parameter tree gives null here and is refused.
                WeakReference<ScatterParameterSeriesTreeViewModel> dragReference = (e.Data as DataObject).GetData(typeof(ScatterParameterSeriesTreeViewModel)) as WeakReference<ScatterParameterSeriesTreeViewModel>;
                if (dragReference == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
                ScatterParameterSeriesTreeViewModel dragVM = null;
                // Fails if the dragged series view model was collected while the drag was in
                // progress.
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


                ScatterParametersChartViewModel SourceChartVM = (ScatterParametersChartViewModel)dragVM.ParentChart;
                // A parent Grid bound to anything other than a scatter chart gives null and the
                // drop is refused.
                ScatterParametersChartViewModel destinationChartVM = grid.DataContext as ScatterParametersChartViewModel;

                if (destinationChartVM == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // Equal IDs mean the series was dropped back onto its own chart, which is refused.
                if (SourceChartVM.ID == destinationChartVM.ID)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // Only charts of the same chart type can exchange series.
                if (SourceChartVM.ChartType != destinationChartVM.ChartType)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
                // On a failed merge, Effects is set to None first; then a modal OK dialog, titled
                // with the Scatter display type's description, shows the translated text or the
                // given default. ShowDialog blocks the drop handler until the user closes it.
                if (!IsCanMerge(SourceChartVM, destinationChartVM))
                {
                   
                    e.Effects = DragDropEffects.None;
                    FENROBEX.Client.Infrastructers.View.Dialogs.MessageWindow messageWindow =
                        new FENROBEX.Client.Infrastructers.View.Dialogs.MessageWindow(
                           FENROBEX.Translator.EnumHelper.Description(FENROBEX.CommonUI.Enums.ChartDisplayType.Scatter),
                           FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault(
                             "Investigation_ScatterParametersChart_DragAndDrop_ErrorMsg",
                             "Only charts with the same parameters can be merged!"), FENROBEX.Client.Infrastructers.Enums.MessageWindowButtonType.OK);
                    messageWindow.ShowDialog();
                    return;
               
                }

                // The same value instance is added to the destination and then removed from the
                // source, so the series is moved without a copy.
                destinationChartVM.AddXYParameter(dragVM.Value);
                SourceChartVM.RemoveXYParameter(dragVM.Value);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        void View_DragEnter(object sender, DragEventArgs e)
        {
            // Sets None only when the payload is missing, of another kind or collected; a valid
            // payload keeps the effects that WPF proposed.
            if (e.Data != null && e.Data is DataObject)
            {
                WeakReference<ScatterParameterSeriesTreeViewModel> dragReference = (e.Data as DataObject).GetData(typeof(ScatterParameterSeriesTreeViewModel)) as WeakReference<ScatterParameterSeriesTreeViewModel>;
                if (dragReference == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                ScatterParameterSeriesTreeViewModel dragVM = null;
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
            // Move is forced only while the flag is set; otherwise earlier effects stand.
            if (_innerDragStarted)
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release before any move over a row disarms the press, so a later mouse move cannot
            // start a drag from it.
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
        /// Attached to the View's MouseDown event. Arming requires that no drag is armed yet, a
        /// node is under the pointer, its content is a scatter series row, and IsCanDragAndDrop
        /// accepts the row's parent chart type.
        /// </summary>
        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._innerDragStarted)
            {
                return;
            }
            int rowHandle = this.AssociatedObject.View.GetRowHandleByMouseEventArgs(e);

            TreeListNode item = this.AssociatedObject.View.GetNodeByRowHandle(rowHandle);
            // No node for the handle means the press was not on a row, so nothing is armed.
            if (item == null)
            {
                return;
            }
            else
            {
                if (!(item.Content is ScatterParameterSeriesTreeViewModel))
                {
                    return;
                }
            }

            if (!Investigation.Utils.CommonInvestigationUtils.IsCanDragAndDrop((item.Content as ScatterParameterSeriesTreeViewModel).ParentChart.ChartType))
            {
                return;
            }

            this._innerDragStarted = true;
        }


        void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The first move with a row handle of zero or more uses up the flag, so one press
            // starts at most one drag; a negative handle keeps the flag set and waits.
            if (this._innerDragStarted)
            {
                int rowHandle = this.AssociatedObject.View.GetRowHandleByMouseEventArgs(e);

                if (rowHandle < 0)
                {
                    return;
                }

                _innerDragStarted = false;
                TreeListNode item = this.AssociatedObject.View.GetNodeByRowHandle(rowHandle);
                if (item.Content is ScatterParameterSeriesTreeViewModel)
                {
                    // The series view model is wrapped in a weak reference under its own type as
                    // key, which is the format View_Drop and View_DragEnter read back.
                    WeakReference<ScatterParameterSeriesTreeViewModel> dragItem = new WeakReference<ScatterParameterSeriesTreeViewModel>(item.Content as ScatterParameterSeriesTreeViewModel);

                    DataObject dataObj = new DataObject(typeof(ScatterParameterSeriesTreeViewModel), dragItem);
                    DependencyObject dragElement = this.AssociatedObject.View.GetRowElementByMouseEventArgs(e);

                    // Without a row element there is nothing to drag from, so no drag starts, and
                    // the flag is already clear.
                    if (dragElement == null)
                    {
                        return;
                    }
                    try
                    {
                        // DoDragDrop blocks until the drop completes or is cancelled, which
                        // includes any merge dialog shown by the target; exceptions during the
                        // drag are logged rather than thrown from the mouse handler.
                        DragDrop.DoDragDrop(dragElement, dataObj, DragDropEffects.Move | DragDropEffects.Copy);
                    }
                    catch (Exception ex)
                    {
                        FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                    }
                    // The move is marked handled after the drag ends, whether or not DoDragDrop
                    // threw.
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
        /// Must mirror SubscribeToEvents handler for handler on the same View, or handlers survive
        /// detaching.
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
        /// <summary>
        /// Compares only the first series of each chart. The X parameters and Y parameters must
        /// both be equal, then the X quantities, then the Y quantities; any mismatch returns false.
        /// For example, source X=A,Y=B against destination X=A,Y=B with equal quantities gives
        /// true, but against X=B,Y=A it gives false, because axis order matters. First() throws
        /// when either chart has no series.
        /// </summary>
        private bool IsCanMerge(ScatterParametersChartViewModel sourceChartVM, ScatterParametersChartViewModel destinationChartVM)
        {
            var sourceSeries = sourceChartVM.ScatterParametersChartDataSource.XYDataSourceList.First();
            var destinationSeries = destinationChartVM.ScatterParametersChartDataSource.XYDataSourceList.First();

            if (sourceSeries.XDataSource.Parameter.Equals(destinationSeries.XDataSource.Parameter) && sourceSeries.YDataSource.Parameter.Equals(destinationSeries.YDataSource.Parameter))
            {
                if (sourceSeries.XDataSource.Quantity.Equals(destinationSeries.XDataSource.Quantity))
                {
                    if (sourceSeries.YDataSource.Quantity.Equals(destinationSeries.YDataSource.Quantity))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
