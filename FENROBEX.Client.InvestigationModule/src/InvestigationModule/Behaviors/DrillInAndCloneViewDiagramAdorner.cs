/*
 * Draws a faint red vertical band over a chart diagram while the user drags with the right mouse
 * button, and publishes each stage of the drag (StartDraw, Moving, Finished, Reset) through the
 * chart view model's event aggregator. Every instance also subscribes to that event and mirrors
 * the band when the sender is a different chart of the same chart type in the same parent view.
 * StartLisining must be called to hook right button down and up; the down handler then adds mouse
 * move, mouse leave and Escape key handlers, which release, leave or Escape remove again. Fields
 * hold X in the adorned element's coordinates, while published X values add the parent chart's
 * left padding and receivers subtract their own. CleanUp unhooks the buttons and unsubscribes.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Investigation.Utils;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.CommonUI.Enums.Investigation;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// All drawing state is the start X, the current X and the validity flag; OnRender draws only
    /// when the flag is set and the two X values differ.
    /// </summary>
    public class DrillInAndCloneViewDiagramAdorner : Adorner
    {
        #region Variables
        /// <summary>
        /// Drag anchor in adorned-element X coordinates, without the chart padding that published
        /// values carry.
        /// </summary>
        double _startXpoint;
        double _currentXpoint;
        /// <summary>
        /// Set by a drag that starts inside the diagram, by a mirrored StartDraw, or by
        /// ResizeDiagramAdorner; it gates rendering and the move and button-up handlers.
        /// </summary>
        bool _isValid;
        /// <summary>
        /// Created in the constructor only when the diagram's DataContext is a ChartViewModelBase.
        /// </summary>
        Brush _brush;
        XYDiagram2D _diagram;
        ChartViewModelBase _chartViewModel;
        #endregion

        #region Properties
        /// <summary>
        /// Its Padding.Left is read by the mouse handlers and by mirrored StartDraw and Moving
        /// events, so it has to be assigned before the adorner receives any of them.
        /// </summary>
        public ChartControl ParentChart { get; set; }
        #endregion

        public DrillInAndCloneViewDiagramAdorner(XYDiagram2D diagram)
            : base(diagram)
        {
            //Predefined Not_Hit_Testing
            IsHitTestVisible = false;
            // Being focusable lets the Focus() calls in the mouse handlers direct keyboard input
            // here, so the Escape handler can get KeyDown, while hit testing stays off so mouse
            // events still reach the diagram underneath.
            Focusable = true;

            _diagram = diagram;
            // Without a ChartViewModelBase the constructor returns early with no subscription and
            // no brush, yet the handlers and CleanUp later dereference _chartViewModel.
            _chartViewModel = _diagram.DataContext as ChartViewModelBase;
            if (_chartViewModel == null)
            {
                return;
            }
            //Clone Same Diagram On Different Chart
            _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Subscribe(CloneViewOnDifferentChart);


            //Added To Solve Level Of Opacties Over Each Other!
            _brush = new SolidColorBrush(Colors.Red);
            // Opacity is set on the fill brush only, so the fill stays faint while the one-pixel
            // red outline in OnRender is drawn fully opaque.
            _brush.Opacity = 0.1;
        }

        //Hide Show Adorner
        public void HideShowAdorner(bool showHide)
        {
            // Hidden hides the adorner but keeps its layout slot, unlike Collapsed.
            Visibility = showHide ? Visibility.Visible : Visibility.Hidden;
        }

        #region Adorned Element Events
        /// <summary>
        /// Refused while a query runs on the view or when the chart type cannot be cloned;
        /// otherwise it shows and focuses the adorner and starts a drag only if the pressed point
        /// maps into the diagram.
        /// </summary>
        private void adornedElement_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //In Case A Query Is Being Running On View[Lock IT]
            if (_chartViewModel.IsQueryRunningOnView)
            {
                return;
            }

            //To Solve CrossHair Overlapping 
            if (!CommonInvestigationUtils.IsCanCloneView(_chartViewModel.ChartType))
            {
                return;
            }

            //Pridefined Show Diagram Adorner
            ShowDiagramAdorner();

            //To Unify All Views
            Focus();

            //Check If Diagram Is Valid
            double padding = 0;
            //padding for grid left
            if (ParentChart.Padding != null)
            {
                padding = ParentChart.Padding.Left;
            }
            // The mouse X is shifted right by the chart's left padding before the hit test; for
            // example X 40 with padding 10 tests diagram point 50.
            Point adornedPoint = Mouse.GetPosition(AdornedElement);
            Point diagramPoint = new Point(adornedPoint.X + padding, adornedPoint.Y);
            // A drag starts only when PointToDiagram returns non-empty coordinates for the padded
            // point.
            if (!_diagram.PointToDiagram(diagramPoint).IsEmpty)
            {
                _isValid = true;

                // Both fields store the unpadded X, so OnRender can draw in the adorner's own
                // space; only the published values below add the padding.
                _startXpoint = adornedPoint.X;
                _currentXpoint = adornedPoint.X;

                DrillInAndCloneViewEventArgs args = new DrillInAndCloneViewEventArgs();
                args.SourceChartID = _chartViewModel.ID;
                args.SourceViewID = _chartViewModel.ParentViewID;
                args.ChartType = _chartViewModel.ChartType;
                args.Action = DrillInAndCloneViewAction.StartDraw;
                //To Set Value Number Args For start Mouse Down
                args.XStartValue = adornedPoint.X + padding;
                args.XCurrentValue = adornedPoint.X + padding;
                _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Publish(args);
            }

            // Mouse Listining
            _diagram.MouseMove += new MouseEventHandler(adornedElement_PreviewMouseMove);
            _diagram.MouseLeave += new MouseEventHandler(_diagram_MouseLeave);
            KeyDown += _adorner_KeyDown;

        }

        //To Raise Escape On Adorner
        private void _adorner_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the drag: the per-drag handlers are removed, Reset is published so
            // mirrored charts clear their band, and the local band is cleared.
            if (e.Key == Key.Escape)
            {
                //Remove Listining
                _diagram.MouseMove -= new MouseEventHandler(adornedElement_PreviewMouseMove);
                // A new delegate over the same method and target compares equal to the one added
                // earlier, so each -= removes one earlier subscription.
                _diagram.MouseLeave -= new MouseEventHandler(_diagram_MouseLeave);
                KeyDown -= _adorner_KeyDown;

                //Fire Event
                DrillInAndCloneViewEventArgs args = new DrillInAndCloneViewEventArgs();
                args.SourceChartID = _chartViewModel.ID;
                args.SourceViewID = _chartViewModel.ParentViewID;
                args.ChartType = _chartViewModel.ChartType;
                args.Action = DrillInAndCloneViewAction.Reset;
                _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Publish(args);

                //Reset Adorner Here
                ResetDiagramAdorner();

            }
        }

        /// <summary>
        /// Leaving the diagram cancels the drag the same way Escape does, even while the right
        /// button is still held.
        /// </summary>
        void _diagram_MouseLeave(object sender, MouseEventArgs e)
        {
            //Remove Listining
            _diagram.MouseMove -= new MouseEventHandler(adornedElement_PreviewMouseMove);
            _diagram.MouseLeave -= new MouseEventHandler(_diagram_MouseLeave);
            KeyDown -= _adorner_KeyDown;

            //Fire Event
            DrillInAndCloneViewEventArgs args = new DrillInAndCloneViewEventArgs();
            args.SourceChartID = _chartViewModel.ID;
            args.SourceViewID = _chartViewModel.ParentViewID;
            args.ChartType = _chartViewModel.ChartType;
            args.Action = DrillInAndCloneViewAction.Reset;
            _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Publish(args);

            //Reset Adorner Here
            ResetDiagramAdorner();
        }


        private void adornedElement_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves count only while the right button is held and a drag was started inside the
            // diagram.
            if (e.RightButton == MouseButtonState.Pressed && _isValid)
            {

                //Focus On View
                Focus();

                //Fire Method
                DrillInAndCloneViewEventArgs args = new DrillInAndCloneViewEventArgs();
                args.Action = DrillInAndCloneViewAction.Moving;
                args.SourceChartID = _chartViewModel.ID;
                args.SourceViewID = _chartViewModel.ParentViewID;
                args.ChartType = _chartViewModel.ChartType;

                try
                {
                    double padding = 0;
                    //padding for grid left
                    if (ParentChart.Padding != null)
                    {
                        padding = ParentChart.Padding.Left;
                    }
                    Point adornedPoint = Mouse.GetPosition(AdornedElement);
                    Point diagramPoint = new Point(adornedPoint.X + padding, adornedPoint.Y);
                    // A move whose padded point falls outside the diagram is ignored, so the band
                    // keeps its last width.
                    if (!_diagram.PointToDiagram(diagramPoint).IsEmpty)
                    {
                        _currentXpoint = adornedPoint.X;
                        // Nothing is redrawn or published while the pointer is still at the start
                        // X.
                        if (_startXpoint != _currentXpoint)
                        {
                            this.InvalidateVisual();

                            // Both edges are converted at the current Y into the diagram's
                            // numerical argument values, so receivers get axis values as well as
                            // pixel positions.
                            Point sPoint = new Point(_startXpoint + padding, adornedPoint.Y);
                            DiagramCoordinates sCoord = _diagram.PointToDiagram(sPoint);

                            Point cPoint = new Point(_currentXpoint + padding, adornedPoint.Y);
                            DiagramCoordinates cCoord = _diagram.PointToDiagram(cPoint);

                            //To Set Value Number Args
                            args.XStartValue = _startXpoint + padding;
                            args.XCurrentValue = adornedPoint.X + padding;
                            args.XDiagramStartValue = sCoord.NumericalArgument;
                            args.XDiagramCurrentValue = cCoord.NumericalArgument;
                            // The end of the interval comes from the last point of the first
                            // non-empty series, or the start value when no series has points.
                            args.XEndIntervalValue = GetMaxPointNumericalArgument(sCoord.NumericalArgument);


                            _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Publish(args);
                        }
                    }
                }
                catch
                {
                    // Any failure during the conversion cancels the drag everywhere: Reset is
                    // published and the local band is cleared.
                    args.Action = DrillInAndCloneViewAction.Reset;
                    _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Publish(args);

                    //Reset Diagram
                    ResetDiagramAdorner();
                }
            }
        }
        private void adornedElement_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releases with no drag started inside the diagram are ignored, including leaving the
            // per-drag handlers in place.
            if (_isValid)
            {
                //Fire Method
                DrillInAndCloneViewEventArgs args = new DrillInAndCloneViewEventArgs();
                args.SourceChartID = _chartViewModel.ID;
                args.SourceViewID = _chartViewModel.ParentViewID;
                args.ChartType = _chartViewModel.ChartType;

                // A click without horizontal movement publishes Reset instead of Finished.
                if (_startXpoint == _currentXpoint)
                {
                    args.Action = DrillInAndCloneViewAction.Reset;
                }
                else
                {
                    try
                    {
                        double padding = 0;
                        //padding for grid left
                        if (ParentChart.Padding != null)
                        {
                            padding = ParentChart.Padding.Left;
                        }
                        // The end edge uses the stored _currentXpoint from the last valid move,
                        // not the X at release; only the Y is taken from the current mouse
                        // position.
                        Point adornedPoint = Mouse.GetPosition(AdornedElement);
                        Point sPoint = new Point(_startXpoint + padding, adornedPoint.Y);
                        DiagramCoordinates sCoord = _diagram.PointToDiagram(sPoint);

                        Point cPoint = new Point(_currentXpoint + padding, adornedPoint.Y);
                        DiagramCoordinates cCoord = _diagram.PointToDiagram(cPoint);


                        args.Action = DrillInAndCloneViewAction.Finished;

                        //To Set Value Number Args
                        args.XStartValue = _startXpoint + padding;
                        args.XCurrentValue = _currentXpoint + padding;
                        args.XDiagramStartValue = sCoord.NumericalArgument;
                        args.XDiagramCurrentValue = cCoord.NumericalArgument;
                        args.XEndIntervalValue = GetMaxPointNumericalArgument(sCoord.NumericalArgument);

                    }
                    catch
                    {
                        // A conversion failure downgrades the outcome to Reset, which is still
                        // published below.
                        args.Action = DrillInAndCloneViewAction.Reset;

                    }
                }

                //Stop Listining
                _diagram.MouseMove -= new MouseEventHandler(adornedElement_PreviewMouseMove);
                // The per-drag handlers are removed before publishing, so no further move or leave
                // events arrive for this drag.
                _diagram.MouseLeave -= new MouseEventHandler(_diagram_MouseLeave);
                KeyDown -= _adorner_KeyDown;

                _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Publish(args);

                //Added For Drill In And Clone View On Master Slave Investigation
                if (_chartViewModel.ParentInvestigationView.ViewDataSource.ViewType == ViewDisplayType.MasterSlave)
                {
                    InvestigationViewViewModel investigationViewViewModel = _chartViewModel.ParentInvestigationView as InvestigationViewViewModel;
                    if (investigationViewViewModel != null)
                    {
                        // In a master-slave view, a master pane whose slave is visible flags
                        // IsMasterAdornerExist and returns before the reset, so the band stays
                        // drawn; any other master pane clears the flag and resets.
                        if (investigationViewViewModel.DualPaneViewType == Infrastructers.Enums.DualPaneViewType.Master
                            && investigationViewViewModel.ParentVM.IsSlaveVisible)
                        {
                            //Don't Clear It Hold Diagram If Dual Pane Master Is Expanded Please Refer Bug #26708
                            investigationViewViewModel.ParentVM.IsMasterAdornerExist = true;
                            return;
                        }
                        else
                        {
                            if (investigationViewViewModel.DualPaneViewType == Infrastructers.Enums.DualPaneViewType.Master)
                            {
                                investigationViewViewModel.ParentVM.IsMasterAdornerExist = false;
                            }
                        }
                    }
                }

                //Reset Diagram
                ResetDiagramAdorner();

            }
        }
        #endregion

        #region Override Adorner
        /// <summary>
        /// Draws a rectangle from the start X at the top to the current X at the diagram's full
        /// height; Rect normalizes its corners, so a leftward drag from 120 to 80 yields X 80 and
        /// width 40.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_diagram == null)
            {
                return;
            }
            if (!_isValid)
            {
                return;
            }
            //To Avoid Final Drawing On Diagram
            if (_chartViewModel != null)
            {
                // A view model that is not visible suppresses drawing even while a drag or
                // mirrored band is active.
                if(!_chartViewModel.IsVisible)
                {
                    return;
                }
            }
            if (_startXpoint == _currentXpoint)
            {
                return;
            }

            Point sPoint = new Point(_startXpoint, 0);
            Point cPoint = new Point(_currentXpoint, _diagram.ActualHeight);
            Rect rect = new Rect(sPoint, cPoint);

            drawingContext.DrawGeometry(_brush, new Pen(Brushes.Red, 1), new RectangleGeometry(rect));

            //Base Call
            base.OnRender(drawingContext);
        }
        #endregion

        #region Main Helpers
        /// <summary>
        /// Zeroes both X values and clears the flag, then invalidates so OnRender runs again and
        /// draws nothing.
        /// </summary>
        public void ResetDiagramAdorner()
        {
            //Default Values
            _startXpoint = 0;
            _currentXpoint = 0;
            _isValid = false;
            this.InvalidateVisual();
        }

        public void ShowDiagramAdorner()
        {
            // Searches every adorner on the same adorned element and changes the last one of this
            // type it finds, which need not be this instance.
            Adorner[] adorners = AdornerLayer.GetAdornerLayer(this).GetAdorners(AdornedElement);
            DrillInAndCloneViewDiagramAdorner adorner = null;
            if (adorners != null)
            {
                foreach (Adorner item in adorners)
                {
                    if (item is DrillInAndCloneViewDiagramAdorner)
                    {
                        adorner = item as DrillInAndCloneViewDiagramAdorner;
                    }
                }
            }
            if (adorner != null)
            {
                adorner.Visibility = Visibility.Visible;
            }

        }

        public void HideDiagramAdorner()
        {
            // Same search as ShowDiagramAdorner, but hides the adorner it finds.
            Adorner[] adorners = AdornerLayer.GetAdornerLayer(this).GetAdorners(AdornedElement);
            DrillInAndCloneViewDiagramAdorner adorner = null;
            if (adorners != null)
            {
                foreach (Adorner item in adorners)
                {
                    if (item is DrillInAndCloneViewDiagramAdorner)
                    {
                        adorner = item as DrillInAndCloneViewDiagramAdorner;
                    }
                }
            }
            if (adorner != null)
            {
                adorner.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The values go straight into the fields OnRender uses, so callers pass adorned-element X
        /// coordinates without padding.
        /// </summary>
        public void ResizeDiagramAdorner(double xStartValue, double xCurrentValue)
        {
            //Resset First
            ResetDiagramAdorner();

            //Get Values
            _isValid = true;
            _startXpoint = xStartValue;
            _currentXpoint = xCurrentValue;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Removing before adding keeps one subscription per handler however often this is called;
        /// release uses the tunnelling Preview event, so it fires before descendants of the diagram
        /// see it.
        /// </summary>
        public void StartLisining()
        {
            //To Avoid Repeatation
            _diagram.MouseRightButtonDown -= new MouseButtonEventHandler(adornedElement_PreviewMouseRightButtonDown);
            _diagram.PreviewMouseRightButtonUp -= new MouseButtonEventHandler(adornedElement_PreviewMouseRightButtonUp);

            _diagram.MouseRightButtonDown += new MouseButtonEventHandler(adornedElement_PreviewMouseRightButtonDown);
            _diagram.PreviewMouseRightButtonUp += new MouseButtonEventHandler(adornedElement_PreviewMouseRightButtonUp);
        }



        public void StopLisining()
        {
            _diagram.MouseRightButtonDown -= new MouseButtonEventHandler(adornedElement_PreviewMouseRightButtonDown);
            _diagram.PreviewMouseRightButtonUp -= new MouseButtonEventHandler(adornedElement_PreviewMouseRightButtonUp);
        }

        public void CleanUp()
        {
            StopLisining();
            // Uses _chartViewModel directly, so it relies on the constructor having found a
            // ChartViewModelBase.
            _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Unsubscribe(CloneViewOnDifferentChart);

        }
        #endregion

        #region Helpers
        //Clone View
        void CloneViewOnDifferentChart(DrillInAndCloneViewEventArgs cloneViewEventArgs)
        {
            //Not On Same Chart
            if (cloneViewEventArgs.SourceChartID == _chartViewModel.ID)
            {
                // Events this instance published itself carry its own chart ID and are ignored
                // here.
                return;
            }
            //Only With The Same Type
            if (cloneViewEventArgs.ChartType != _chartViewModel.ChartType)
            {
                return;
            }

            //Only On The Same View
            if (cloneViewEventArgs.SourceViewID != _chartViewModel.ParentViewID)
            {
                return;
            }

            // Only events from another chart of the same type in the same parent view reach this
            // point, and they replay the sender's drag on this chart.
            switch (cloneViewEventArgs.Action)
            {

                case DrillInAndCloneViewAction.StartDraw:
                    {
                        double padding = 0;
                        //padding for grid left
                        if (ParentChart.Padding != null)
                        {
                            padding = ParentChart.Padding.Left;
                        }

                        // Subtracting this chart's padding converts the sender's padded X into
                        // local coordinates; XStartValue 150 with padding 20 gives 130, and no
                        // redraw is needed because start equals current.
                        _startXpoint = _currentXpoint = cloneViewEventArgs.XStartValue - padding;
                        _isValid = true;
                    }
                    break;
                case DrillInAndCloneViewAction.Moving:
                    {

                        double padding = 0;
                        //padding for grid left
                        if (ParentChart.Padding != null)
                        {
                            padding = ParentChart.Padding.Left;
                        }

                        // Only the moving edge follows the sender; the start edge stays where
                        // StartDraw put it.
                        _currentXpoint = cloneViewEventArgs.XCurrentValue - padding;
                        this.InvalidateVisual();
                    }
                    break;
                case DrillInAndCloneViewAction.Finished:
                case DrillInAndCloneViewAction.Reset:
                    {

                        //Added For Drill In And Clone View On Master Slave Investigation
                        if (_chartViewModel.ParentInvestigationView.ViewDataSource.ViewType == ViewDisplayType.MasterSlave)
                        {
                            InvestigationViewViewModel investigationViewViewModel = _chartViewModel.ParentInvestigationView as InvestigationViewViewModel;
                            if (investigationViewViewModel != null)
                            {
                                // Finished on a master pane with a visible slave keeps the
                                // mirrored band, while Reset always clears it.
                                if (cloneViewEventArgs.Action == DrillInAndCloneViewAction.Finished && investigationViewViewModel.DualPaneViewType == Infrastructers.Enums.DualPaneViewType.Master
                                    && investigationViewViewModel.ParentVM.IsSlaveVisible)
                                {
                                    //Don't Clear It Hold Diagram If Dual Pane Master Is Expanded Please Refer Bug #26708
                                    return;
                                }
                            }
                        }


                        ResetDiagramAdorner();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the NumericalArgument of the last point in the first series that has any points,
        /// stopping at that series; defaultValue is returned when every series is empty.
        /// </summary>
        private double GetMaxPointNumericalArgument(double defaultValue)
        {
            double maxNumericalArgumentValue = defaultValue;

            //Number Range
            foreach (Series item in _diagram.Series)
            {
                if (item.Points.Count > 0)
                {
                    maxNumericalArgumentValue = item.Points[item.Points.Count - 1].NumericalArgument;
                    break;
                }

            }

            return maxNumericalArgumentValue;
        }
        #endregion

    }
}
