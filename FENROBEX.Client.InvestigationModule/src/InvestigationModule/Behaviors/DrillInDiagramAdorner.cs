/*
 * Draws a translucent highlight band on a chart diagram while the user drags sideways with the
 * left button held down, and shares each step of the drag over the view model's event aggregator
 * so that matching charts can mirror it. StartLisining hooks left-button down and up on the
 * diagram. Button-down records the start x and hooks MouseMove, MouseLeave and the adorner's
 * KeyDown. Button-up, Escape and leaving the diagram unhook them. Each step publishes an
 * InvestigationDrillInEventArgs with the action Start, Move, Drill, Nothing or ResetDiagrame.
 * DrillNavigationModeOnDifferentChart applies those events from other charts to the same
 * _startXpoint, _currentXpoint and _isValid fields that OnRender draws from. Published pixel x
 * values include ParentChart's left padding, and receivers subtract their own padding. CleanUp
 * removes both the mouse hooks and the subscription.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels;
using Microsoft.Practices.Prism;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class DrillInDiagramAdorner : Adorner
    {
        /// <summary>
        /// The two x fields are pixel positions relative to the adorned diagram, without padding;
        /// when they are equal, nothing is drawn and a button-up counts as a click.
        /// </summary>
        private double _startXpoint = 0;
        private double _currentXpoint = 0;
        /// <summary>
        /// True from a drag start, local or mirrored, until ResetDiagramAdorner clears it; the move
        /// and button-up handlers and OnRender all check it.
        /// </summary>
        private bool _isValid = false;
        private Brush _brush;
        private XYDiagram2D _diagram;
        private ChartViewModelBase _chartViewModel;
        /// <summary>
        /// ParentChart's Padding.Left is read on button-down, on move, on button-up and on mirrored
        /// Start and Move, so ParentChart must be set before any of these run.
        /// </summary>
        public ChartControl ParentChart { get; set; }

        public DrillInDiagramAdorner(XYDiagram2D diagram) : base(diagram)
        {
            // Not hit-testable, so mouse input falls through to the diagram whose events drive the
            // handlers; focusable so Focus() can route Escape to KeyDown.
            IsHitTestVisible = false;
            Focusable = true;
            _diagram = diagram;
            _chartViewModel = _diagram.DataContext as ChartViewModelBase;
            // Without a ChartViewModelBase DataContext, no subscription is made, so this adorner
            // never mirrors other charts.
            if (_chartViewModel == null) return;

            _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Subscribe(DrillNavigationModeOnDifferentChart);

            // The 10% opacity fill keeps the data visible beneath the band; OnRender adds a solid
            // one-pixel highlight outline.
            _brush = new SolidColorBrush(SystemColors.HighlightColor) { Opacity = 0.1 };
        }

        void adornedElement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_chartViewModel.IsQueryRunningOnView)
                return;
            if (!CommonInvestigationUtils.IsCanDrillIn(_chartViewModel.ChartType))
                return;
            // Taking focus is what lets the Escape key reach _adorner_KeyDown.
            this.Focus();

            var lefPadding = 0.0;
            var padding = ParentChart.Padding;
            lefPadding = ParentChart.Padding.Left;

            var point = Mouse.GetPosition(AdornedElement);
            var pointInDiagram = new Point(point.X + lefPadding, point.Y);

            // An empty diagram point means the press is outside the plot area, so no drag starts.
            // Example: a press at x=120 with Padding.Left 10 is tested and published at 130 but
            // stored as 120.
            if (!_diagram.PointToDiagram(pointInDiagram).IsEmpty)
            {
                _isValid = true;
                _startXpoint = point.X;
                _currentXpoint = point.X;
                var drillInEventArgs = new InvestigationDrillInEventArgs();
                drillInEventArgs.SourceChartID = _chartViewModel.ID;
                drillInEventArgs.SourceViewID = _chartViewModel.ParentViewID;
                drillInEventArgs.ChartType = _chartViewModel.ChartType;
                drillInEventArgs.Action = DrillInAction.Start;
                drillInEventArgs.XStartValue = point.X + lefPadding;
                drillInEventArgs.XCurrentValue = point.X + lefPadding;
                _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Publish(drillInEventArgs);
            }

            // These stay attached until a button-up after a valid start, an Escape key, or leaving
            // the diagram removes them.
            _diagram.MouseMove += adornedElement_PreviewMouseMove;
            _diagram.MouseLeave += _diagram_MouseLeave;
            this.KeyDown += _adorner_KeyDown;
        }

        void _adorner_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the drag: it unhooks, tells mirroring charts to reset, and then
            // clears this chart's own band.
            if (e.Key == Key.Escape)
            {
                _diagram.MouseMove -= adornedElement_PreviewMouseMove;
                _diagram.MouseLeave -= _diagram_MouseLeave;
                this.KeyDown -= _adorner_KeyDown;

                var drillInEventArgs = new InvestigationDrillInEventArgs();
                drillInEventArgs.SourceChartID = _chartViewModel.ID;
                drillInEventArgs.SourceViewID = _chartViewModel.ParentViewID;
                drillInEventArgs.ChartType = _chartViewModel.ChartType;
                drillInEventArgs.Action = DrillInAction.ResetDiagrame;
                _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Publish(drillInEventArgs);
                ResetDiagramAdorner();
            }
        }

        void _diagram_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the diagram cancels the drag exactly as Escape does.
            _diagram.MouseMove -= adornedElement_PreviewMouseMove;
            _diagram.MouseLeave -= _diagram_MouseLeave;
            this.KeyDown -= _adorner_KeyDown;
            var drillInEventArgs = new InvestigationDrillInEventArgs();
            drillInEventArgs.SourceChartID = _chartViewModel.ID;
            drillInEventArgs.SourceViewID = _chartViewModel.ParentViewID;
            drillInEventArgs.ChartType = _chartViewModel.ChartType;
            drillInEventArgs.Action = DrillInAction.ResetDiagrame;
            _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Publish(drillInEventArgs);
            ResetDiagramAdorner();
        }

        void adornedElement_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves count only while the button is still held and the drag began inside the plot
            // area.
            if (e.LeftButton == MouseButtonState.Pressed && _isValid)
            {
                this.Focus();
                var drillInEventArgs = new InvestigationDrillInEventArgs();
                drillInEventArgs.Action = DrillInAction.Move;
                drillInEventArgs.SourceChartID = _chartViewModel.ID;
                drillInEventArgs.SourceViewID = _chartViewModel.ParentViewID;
                drillInEventArgs.ChartType = _chartViewModel.ChartType;
                try
                {
                    var lefPadding = 0.0;
                    var padding = ParentChart.Padding;
                    lefPadding = ParentChart.Padding.Left;

                    var point = Mouse.GetPosition(AdornedElement);
                    var pointInDiagram = new Point(point.X + lefPadding, point.Y);
                    // Positions outside the plot area are skipped, so the band keeps its last
                    // in-plot edge.
                    if (!_diagram.PointToDiagram(pointInDiagram).IsEmpty)
                    {
                        _currentXpoint = point.X;
                        // Nothing is redrawn or published while the band has zero width.
                        if (_startXpoint != _currentXpoint)
                        {
                            InvalidateVisual();
                            var startDiagramPoint = _diagram.PointToDiagram(new Point(_startXpoint + lefPadding, point.Y));
                            var currentDiagramPoint = _diagram.PointToDiagram(new Point(_currentXpoint + lefPadding, point.Y));
                            drillInEventArgs.XStartValue = _startXpoint + lefPadding;
                            drillInEventArgs.XCurrentValue = point.X + lefPadding;
                            // The diagram values are axis arguments at the two edges;
                            // XEndIntervalValue is the argument of the last point in the first
                            // non-empty series.
                            drillInEventArgs.XDiagramStartValue = startDiagramPoint.NumericalArgument;
                            drillInEventArgs.XDiagramCurrentValue = currentDiagramPoint.NumericalArgument;
                            drillInEventArgs.XEndIntervalValue = GetMaxPointNumericalArgument(startDiagramPoint.NumericalArgument);
                            _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Publish(drillInEventArgs);
                        }
                    }
                }
                catch
                {
                    // Any failure in padding, conversion or publishing resets both the listening
                    // charts and this one.
                    drillInEventArgs.Action = DrillInAction.ResetDiagrame;
                    _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Publish(drillInEventArgs);
                    ResetDiagramAdorner();
                }

            }
        }

        void adornedElement_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isValid)
            {
                var drillInEventArgs = new InvestigationDrillInEventArgs();
                drillInEventArgs.SourceChartID = _chartViewModel.ID;
                drillInEventArgs.SourceViewID = _chartViewModel.ParentViewID;
                drillInEventArgs.ChartType = _chartViewModel.ChartType;
                // A press and release at the same x is a click, so Nothing is published and no
                // drill happens.
                if (_startXpoint == _currentXpoint)
                {
                    drillInEventArgs.Action = DrillInAction.Nothing;
                }
                else
                {
                    try
                    {
                        var lefPadding = 0.0;
                        var padding = ParentChart.Padding;
                        lefPadding = ParentChart.Padding.Left;

                        var point = Mouse.GetPosition(AdornedElement);
                        var startDiagramPoint = _diagram.PointToDiagram(new Point(_startXpoint + lefPadding, point.Y));
                        var currentDiagramPoint = _diagram.PointToDiagram(new Point(_currentXpoint + lefPadding, point.Y));

                        // Drill carries both edges as padded pixels and as axis arguments, in the
                        // same form as a Move.
                        drillInEventArgs.Action = DrillInAction.Drill;
                        drillInEventArgs.XStartValue = _startXpoint + lefPadding;
                        drillInEventArgs.XCurrentValue = _currentXpoint + lefPadding;
                        drillInEventArgs.XDiagramStartValue = startDiagramPoint.NumericalArgument;
                        drillInEventArgs.XDiagramCurrentValue = currentDiagramPoint.NumericalArgument;
                        drillInEventArgs.XEndIntervalValue = GetMaxPointNumericalArgument(startDiagramPoint.NumericalArgument);
                    }
                    catch
                    {
                        drillInEventArgs.Action = DrillInAction.ResetDiagrame;
                    }
                }
                // Handlers are removed before publishing, so any later mouse move cannot act on
                // the finished drag.
                _diagram.MouseMove -= adornedElement_PreviewMouseMove;
                _diagram.MouseLeave -= _diagram_MouseLeave;
                this.KeyDown -= _adorner_KeyDown;
                _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Publish(drillInEventArgs);
                ResetDiagramAdorner();
            }
        }

        /// <summary>
        /// The band spans from the start x to the current x over the full diagram height. Rect
        /// normalises reversed corners, so start 200 and current 120 give x=120 with width 80.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_diagram == null) return;
            if (!_isValid) return;
            // A chart whose view model is not visible draws no band, even when it is mirroring.
            if (_chartViewModel != null && !_chartViewModel.IsVisible) return;
            if (_startXpoint == _currentXpoint) return;
            var startPoint = new Point(_startXpoint, 0);
            var endPoint = new Point(_currentXpoint, _diagram.ActualHeight);

            var rect = new Rect(startPoint, endPoint);

            drawingContext.DrawGeometry(_brush, new Pen(SystemColors.HighlightBrush, 1), new RectangleGeometry(rect));
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Zeroing both x values and clearing _isValid makes the next OnRender draw nothing.
        /// </summary>
        void ResetDiagramAdorner()
        {
            _startXpoint = 0;
            _currentXpoint = 0;
            _isValid = false;
            InvalidateVisual();
        }

        public void StartLisining()
        {
            // Removing first keeps repeated calls from attaching the handlers twice.
            _diagram.MouseLeftButtonDown -= adornedElement_PreviewMouseLeftButtonDown;
            _diagram.PreviewMouseLeftButtonUp -= adornedElement_PreviewMouseLeftButtonUp;
            _diagram.MouseLeftButtonDown += adornedElement_PreviewMouseLeftButtonDown;
            _diagram.PreviewMouseLeftButtonUp += adornedElement_PreviewMouseLeftButtonUp;
        }

        public void StopLisining()
        {
            _diagram.MouseLeftButtonDown -= adornedElement_PreviewMouseLeftButtonDown;
            _diagram.PreviewMouseLeftButtonUp -= adornedElement_PreviewMouseLeftButtonUp;
        }

        public void CleanUp()
        {
            StopLisining();
            // The event-aggregator subscription is removed here, so callers should use CleanUp
            // rather than StopLisining alone when they discard the adorner.
            _chartViewModel.EventAggregator.GetEvent<InvestigationDrillInEvent>().Unsubscribe(DrillNavigationModeOnDifferentChart);
        }

        void DrillNavigationModeOnDifferentChart(InvestigationDrillInEventArgs drillInEventArgs)
        {
            // Only events from other charts of the same type in the same parent view are mirrored,
            // and PowerQualityScorecard charts never mirror.
            if (drillInEventArgs.SourceChartID == _chartViewModel.ID) return;
            if (drillInEventArgs.ChartType != _chartViewModel.ChartType) return;
            if (drillInEventArgs.SourceViewID != _chartViewModel.ParentViewID) return;
            if (_chartViewModel.ChartType == ChartDisplayType.PowerQualityScorecard) return;
            switch (drillInEventArgs.Action)
            {
                case DrillInAction.Start:
                    {
                        var lefPadding = 0.0;
                        var padding = ParentChart.Padding;
                        lefPadding = ParentChart.Padding.Left;

                        // The sender's padded pixel is converted to this chart's local x. Example:
                        // 130 published, receiver padding 20 gives 110.
                        _startXpoint = _currentXpoint = drillInEventArgs.XStartValue - lefPadding;
                        _isValid = true;
                    }
                    break;
                case DrillInAction.Move:
                    {
                        var lefPadding = 0.0;
                        var padding = ParentChart.Padding;
                        lefPadding = ParentChart.Padding.Left;

                        // Move does not check _isValid, but OnRender does, so a Move without a
                        // prior Start draws nothing.
                        _currentXpoint = drillInEventArgs.XCurrentValue - lefPadding;
                        InvalidateVisual();
                    }
                    break;
                case DrillInAction.ResetDiagrame:
                case DrillInAction.Drill:
                    // When the source chart finishes or cancels its drag, the mirrored band is
                    // cleared.
                    ResetDiagramAdorner();
                    break;
                default:
                    break;
            }
        }

        private double GetMaxPointNumericalArgument(double defaultValue)
        {
            // The fallback is the start argument when every series is empty; otherwise the result
            // is the last point of the first series that has any points.
            double result = defaultValue;

            foreach (var item in _diagram.Series)
            {
                if (item.Points.Count > 0)
                {
                    result = item.Points[item.Points.Count - 1].NumericalArgument;
                    break;
                }
            }

            return result;
        }
    }
}
