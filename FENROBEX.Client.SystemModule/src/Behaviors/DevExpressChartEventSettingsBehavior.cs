/*
 * Draws sample curves on a DevExpress chart to show how the event settings being edited
 * (threshold, hysteresis, cancel limits, transient type) sit against a sample waveform. On Loaded
 * it walks up the logical tree to the nearest UserControl, takes its
 * CreateStandardEventPageViewModel data context and listens to that view model's two settings
 * events. A type-change event records the event type and sets the Y-axis range. A data-change
 * event copies the numeric settings into fields, then UpdateChart rebuilds the series for the
 * recorded type. Point labels are intercepted while drawing: labels at some arguments are blanked,
 * and the point at 9.7 shows the steady-state delta.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace FENROBEX.Client.SystemModule.Behaviors
{
    public class DevExpressChartEventSettingsBehavior : Behavior<ChartControl>
    {
        /// <summary>
        /// Set on each Loaded from the parent UserControl's DataContext. It is null when that
        /// context is of another type; then no settings events arrive and the chart keeps what it
        /// already shows.
        /// </summary>
        private CreateStandardEventPageViewModel _attachedVM = null;

        /// <summary>
        /// These are copies of the last EventSettingsDataChangedEventArgs values. UpdateChart and
        /// every redraw helper read only these fields, so they must be assigned before a redraw.
        /// </summary>
        double _threshold;
        double _hysteresis;
        double _cancelCondition;
        double _cancelSwell;
        double _deltaSS;
        EventTransientTypeEnum _selectedTransientType;
        /// <summary>
        /// Set by the type-change event. UpdateChart switches on it, so a data change is drawn for
        /// the type carried by the most recent type event.
        /// </summary>
        private EventClassEventConfigEnum _eventType;
        /// <summary>
        /// Last type handled by ReDrawChartByType. It starts at the enum's default value, so a
        /// first type event carrying that value returns early without changing the axis.
        /// </summary>
        EventClassEventConfigEnum _lastEventType;


        /// <summary>
        /// Threshold and transient type used by the last RedrawTransientChart call; UpdateChart
        /// compares against them to skip an identical rebuild.
        /// </summary>
        double _oldThreshold = 0;

        EventTransientTypeEnum _oldTransientType;


        public DevExpressChartEventSettingsBehavior()
        {


        }

        /// <summary>
        /// Only the chart's own events are hooked here. The view-model subscription happens in
        /// Loaded, which can run more than once, and Unloaded undoes it.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            AssociatedObject.CustomDrawSeriesPoint += Chart_CustomDrawSeriesPoint;

            base.OnAttached();
        }

        /// <summary>
        /// Runs for every point as it is drawn, and arguments are compared as text. 1, 2 and 5.5
        /// are the left ends of the threshold, cancel and hysteresis segments. Blanking them leaves
        /// one label per segment, at its right end (3.5, 7 and 8). The single point at 9.7 from
        /// RedrawBlackChartRVC shows the steady-state delta instead of its y value of 100.
        /// </summary>
        private void Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            if (e.SeriesPoint.Argument == "5.5" || e.SeriesPoint.Argument == "2" || e.SeriesPoint.Argument == "1")
            {
                e.LabelText = "";
            }
            if (e.SeriesPoint.Argument == "9.7")
            {
                e.LabelText = _deltaSS.ToString();
            }
        }

        /// <summary>
        /// Removing the view-model handlers stops settings changes from redrawing a chart that has
        /// left the tree; Loaded adds them again if the chart is loaded again. Any exception is
        /// swallowed.
        /// </summary>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AssociatedObject != null)
                {
                    // CustomDrawCrosshair is never subscribed in this class, so this removal has
                    // no effect; Loaded, CustomDrawSeriesPoint and Unloaded stay attached until the
                    // behavior is detached.
                    AssociatedObject.CustomDrawCrosshair -= Chart_CustomDrawCrosshair;
                    if (_attachedVM != null)
                    {
                        _attachedVM.EventSettingsDataChangedEvent -= OnEventSettingsDataChangedEvent;
                        _attachedVM.EventSettingsTypeChangedEvent -= OnEventSettingsTypeChangedEvent;
                    }



                }            

            }
            catch { }
        }

        /// <summary>
        /// Removes the Loaded handler and the view-model handlers when the behavior is taken off
        /// the chart. Exceptions are swallowed.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            try
            {
                if (AssociatedObject != null)
                {
                    AssociatedObject.Loaded -= AssociatedObject_Loaded;
                    AssociatedObject.CustomDrawCrosshair -= Chart_CustomDrawCrosshair;
                    if (_attachedVM != null)
                    {
                        _attachedVM.EventSettingsDataChangedEvent -= OnEventSettingsDataChangedEvent;
                        _attachedVM.EventSettingsTypeChangedEvent -= OnEventSettingsTypeChangedEvent;

                    }

                    


                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// The view model is resolved again on every load, so a reloaded chart follows whatever
        /// DataContext its UserControl has at that time.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no UserControl ancestor, userControl is null and reading DataContext
                // throws. The empty catch swallows that exception, and _attachedVM keeps its
                // previous value.
                var userControl = FindLogicalParent<UserControl>(AssociatedObject);
                _attachedVM = userControl.DataContext as CreateStandardEventPageViewModel;

                if (_attachedVM != null)
                {
                    _attachedVM.EventSettingsDataChangedEvent -= OnEventSettingsDataChangedEvent;//先-,再+,确保仅注册一个
                    _attachedVM.EventSettingsDataChangedEvent += OnEventSettingsDataChangedEvent;

                    _attachedVM.EventSettingsTypeChangedEvent -= OnEventSettingsTypeChangedEvent;//先-,再+,确保仅注册一个
                    _attachedVM.EventSettingsTypeChangedEvent += OnEventSettingsTypeChangedEvent;
                }



                var chartControl = AssociatedObject;

                if (chartControl != null)
                {
                    XYDiagram2D diagram = chartControl.Diagram as XYDiagram2D;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps only the text after the first colon in the first element of each crosshair group.
        /// For example, "Threshold : 20" becomes " 20". It assumes each group has at least one
        /// element and that its label contains a colon.
        /// </summary>
        private void Chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            foreach (CrosshairElementGroup group in e.CrosshairElementGroups)
            {
                group.CrosshairElements[0].LabelElement.Text = group.CrosshairElements[0].LabelElement.Text.Split(':')[1];

            }
        }

        /// <summary>
        /// Recursively walks LogicalTreeHelper parents and returns the nearest ancestor of type T.
        /// It returns null once the root is passed.
        /// </summary>
        private static T FindLogicalParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = LogicalTreeHelper.GetParent(child);
            if (parentObject == null) return null;

            var parent = parentObject as T;
            // The child itself is never tested. For a chart in a Grid inside a UserControl, the
            // Grid is checked first and the UserControl is returned next.
            return parent ?? FindLogicalParent<T>(parentObject);
        }

        /// <summary>
        /// Redraws the settings picture for the type recorded in _eventType from the cached setting
        /// fields. It does nothing unless the diagram is an XYDiagram2D.
        /// </summary>
        private void UpdateChart()
        {
            if (AssociatedObject.Diagram is XYDiagram2D diagram)
            {
                switch (_eventType)
                {
                    // No drawing for these types, so the chart keeps its previous series and
                    // constant lines.
                    case EventClassEventConfigEnum.回路跌落://没有暂态特性
                    case EventClassEventConfigEnum.供电电压跌落/*直流*/://没有暂态特性
                    case EventClassEventConfigEnum.直流暂升://没有暂态特性
                    case EventClassEventConfigEnum.直流暂降://没有暂态特性
                    case EventClassEventConfigEnum.短时中断://没有暂态特性
                        break;
                    case EventClassEventConfigEnum.电压暂升://电压暂升特性
                        // Clearing first makes each data event replace the picture instead of
                        // adding a second copy of every series.
                        diagram.Series.Clear();
                        diagram.AxisY.ConstantLinesInFront.Clear();
                        // The Y range is widened before drawing, so a cancel value outside 0 to
                        // 700 stays visible.
                        ChartSwellResizingByCancel(diagram);
                        // Sample waveform at 100 that rises to 500 between x 2 and 3, holds to x
                        // 6, and returns to 100 at x 7.
                        RedrawBlackChart(diagram, 100, 500, 100);
                        RedrawThreshold(diagram);
                        RedrawHysteresis(diagram);
                        RedrawCancel(diagram);

                        break;
                    case EventClassEventConfigEnum.电压暂降://电压暂降特性
                        diagram.Series.Clear();
                        diagram.AxisY.ConstantLinesInFront.Clear();
                        // Same shape as above, but dipping to 15 instead of rising.
                        RedrawBlackChart(diagram, 100, 15, 100);
                        RedrawThreshold(diagram);
                        RedrawHysteresis(diagram);
                        RedrawCancel(diagram);

                        break;
                    case EventClassEventConfigEnum.瞬变://瞬变特性
                        diagram.Series.Clear();
                        diagram.AxisY.ConstantLinesInFront.Clear();

                        // Reuses the dip waveform and draws threshold and hysteresis, but no
                        // cancel line.
                        RedrawBlackChart(diagram, 100, 15, 100);
                        RedrawThreshold(diagram);
                        RedrawHysteresis(diagram);

                      
                        break;

                    case EventClassEventConfigEnum.RVC://RVC事件
                        diagram.Series.Clear();
                        diagram.AxisY.ConstantLinesInFront.Clear();

                        // The range is set from the cancel values before the lines that use them
                        // are added.
                        ChartRVCResizingByCancelations(diagram);
                        RedrawBlackChartRVC(diagram);

                        // Threshold band: green segments from x 2 to 5 at 100 plus and minus the
                        // threshold. A threshold of 10 gives lines at 110 and 90.
                        LineSeries2D line1 = new LineSeries2D();
                        line1.Brush = new SolidColorBrush(Color.FromRgb(0, 128, 0));
                        line1.Points.Add(new SeriesPoint(2, 100 + _threshold));
                        line1.Points.Add(new SeriesPoint(5, 100 + _threshold));
                        line1.ToolTipEnabled = false;
                        diagram.Series.Add(line1);

                        LineSeries2D line2 = new LineSeries2D();
                        line2.Brush = new SolidColorBrush(Color.FromRgb(0, 128, 0));
                        line2.Points.Add(new SeriesPoint(2, 100 - _threshold));
                        line2.Points.Add(new SeriesPoint(5, 100 - _threshold));
                        line2.ToolTipEnabled = false;
                        diagram.Series.Add(line2);


                        LineSeries2D line3 = new LineSeries2D();
                        line3.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                        // Hysteresis band centred on 105, from x 5 to 8. A hysteresis of 2 gives
                        // lines at 107 and 103.
                        line3.Points.Add(new SeriesPoint(5, 100 + 5 + _hysteresis));
                        line3.Points.Add(new SeriesPoint(8, 100 + 5 + _hysteresis));
                        line3.ToolTipEnabled = false;
                        diagram.Series.Add(line3);

                        LineSeries2D line4 = new LineSeries2D();
                        line4.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                        line4.Points.Add(new SeriesPoint(5, 100 + 5 - _hysteresis));
                        line4.Points.Add(new SeriesPoint(8, 100 + 5 - _hysteresis));
                        line4.ToolTipEnabled = false;
                        diagram.Series.Add(line4);

                        // Each cancel limit is drawn as a dashed line across the whole width, plus
                        // a one-point series at x 10 whose label shows the value. That label stays
                        // visible because 10 is not among the blanked arguments.
                        ConstantLine constantLineCancel1 = new ConstantLine();
                        constantLineCancel1.Value = _cancelCondition;
                        constantLineCancel1.Brush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                        constantLineCancel1.LineStyle = new LineStyle() { Thickness = 2, DashStyle = new System.Windows.Media.DashStyle { Dashes = new DoubleCollection(new double[] { 5 }) } };
                        diagram.AxisY.ConstantLinesInFront.Add(constantLineCancel1);


                        LineSeries2D line5 = new LineSeries2D();
                        line5.Brush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                        line5.Points.Add(new SeriesPoint(10, _cancelCondition));
                        line5.Label = new SeriesLabel();
                        line5.LabelsVisibility = true;

                        diagram.Series.Add(line5);

                        ConstantLine constantLineCancel2 = new ConstantLine();
                        constantLineCancel2.Value = _cancelSwell;
                        constantLineCancel2.Brush = new SolidColorBrush(Color.FromRgb(128, 0, 128));
                        constantLineCancel2.LineStyle = new LineStyle() { Thickness = 2, DashStyle = new System.Windows.Media.DashStyle { Dashes = new DoubleCollection(new double[] { 5 }) } };
                        diagram.AxisY.ConstantLinesInFront.Add(constantLineCancel2);

                        LineSeries2D line6 = new LineSeries2D();
                        line6.Brush = new SolidColorBrush(Color.FromRgb(128, 0, 128));
                        line6.Points.Add(new SeriesPoint(10, _cancelSwell));
                        line6.Label = new SeriesLabel();
                        line6.LabelsVisibility = true;

                        diagram.Series.Add(line6);
                        break;
                    case EventClassEventConfigEnum.门槛窗:
                    case EventClassEventConfigEnum.自定义门槛窗:
                    case EventClassEventConfigEnum.限制电压:
                        // The transient chart is only rebuilt when the threshold or the transient
                        // type actually changed, so repeated updates with the same values keep the
                        // existing series. Both cached values are set by RedrawTransientChart,
                        // and the cached threshold is reset when the type changes.
                        if (_threshold != _oldThreshold || _selectedTransientType != _oldTransientType)
                        {
                            RedrawTransientChart(diagram);
                        }

                        break;
                    default:

                        break;
                }
            }
        }

        /// <summary>
        /// 修改XY曲线AxisY的范围：默认0-700，cancel 超出时扩展 50
        /// </summary>
        /// <param name="diagram"></param>
        private void ChartSwellResizingByCancel(XYDiagram2D diagram)
        {
            // For example, a cancel of -10 gives a range of -60 to 700, and a cancel of 800 gives
            // 0 to 850. Values from 0 to 700 keep the default range.
            var min = 0.0;
            var max = 700.0;

            if (_cancelCondition < 0)
            {
                min = _cancelCondition - 50;
            }
            if (_cancelCondition > 700)
            {
                max = _cancelCondition + 50;
            }
            diagram.AxisY.Range.SetMinMaxValues(min, max);
        }

        /// <summary>
        ///  修改XY曲线AxisY的范围：RVC默认80-120，cancel 超出时扩展 5
        /// </summary>
        /// <param name="diagram"></param>
        private void ChartRVCResizingByCancelations(XYDiagram2D diagram)
        {
            // The lower bound follows the cancel condition and the upper bound follows the cancel
            // swell. A cancel of 75 with a swell of 125 gives a range of 70 to 130.
            double min = 80;
            double max = 120;
            if (_cancelCondition < 80)
            {
                min = _cancelCondition - 5;
            }
            if (_cancelSwell > 120)
            {
                max = _cancelSwell + 5;
            }
            diagram.AxisY.Range.SetMinMaxValues(min, max);
        }

        /// <summary>
        /// Red segment at the cancel value from x 2 to 7. The tooltip text has the value fixed in
        /// at draw time, which is why the series is rebuilt on every update. Only the label at x 7
        /// is shown.
        /// </summary>
        private void RedrawCancel(XYDiagram2D diagram)
        {
            LineSeries2D line6 = new LineSeries2D();
            line6.Brush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            line6.Points.Add(new SeriesPoint(2, _cancelCondition));
            line6.Points.Add(new SeriesPoint(7, _cancelCondition));
            line6.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_Chart_CancelHint", "Cancel Condition");
            line6.ToolTipSeriesPattern = "{S} : " + _cancelCondition;

            line6.Label = new SeriesLabel();
            line6.LabelsVisibility = true;

            diagram.Series.Add(line6);
        }

        /// <summary>
        /// Blue segment at the hysteresis value from x 5.5 to 8. Its left label is blanked by
        /// CustomDrawSeriesPoint.
        /// </summary>
        private void RedrawHysteresis(XYDiagram2D diagram)
        {
            LineSeries2D line5 = new LineSeries2D();
            line5.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 255));
            line5.Points.Add(new SeriesPoint(5.5, _hysteresis));
            line5.Points.Add(new SeriesPoint(8, _hysteresis));
            line5.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_Chart_HysteresisHint", "Hysteresis");
            line5.ToolTipSeriesPattern = "{S} : " + _hysteresis;

            line5.Label = new SeriesLabel();
            line5.LabelsVisibility = true;

            diagram.Series.Add(line5);
        }

        /// <summary>
        /// Green segment at the threshold from x 1 to 3.5. Only the label at 3.5 is shown.
        /// </summary>
        private void RedrawThreshold(XYDiagram2D diagram)
        {
            LineSeries2D line4 = new LineSeries2D();
            line4.Brush = new SolidColorBrush(Color.FromRgb(0, 128, 0));
            line4.Points.Add(new SeriesPoint(1, _threshold));
            line4.Points.Add(new SeriesPoint(3.5, _threshold));
            line4.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_ThresholdHint", "Threshold");
            line4.ToolTipSeriesPattern = "{S} : " + _threshold;
            

            line4.Label = new SeriesLabel();
            line4.LabelsVisibility = true;

            diagram.Series.Add(line4);
        }

        /// <summary>
        /// The parameter has the same name as the field and hides it inside this method. Only the Y
        /// range changes here; the series stay until the next data event calls UpdateChart. The
        /// early return keeps a repeated report of the same type from resetting the transient
        /// cache.
        /// </summary>
        private void ReDrawChartByType(EventClassEventConfigEnum _eventType)
        {
            if (_eventType == _lastEventType)
            {
                return;
            }
            var diagram = AssociatedObject.Diagram as XYDiagram2D;
            if (diagram != null)
            {
                switch (_eventType)
                {
                    case EventClassEventConfigEnum.回路跌落:
                    case EventClassEventConfigEnum.供电电压跌落:
                    case EventClassEventConfigEnum.直流暂升:
                    case EventClassEventConfigEnum.直流暂降:
                    case EventClassEventConfigEnum.短时中断:
                        break;
                    case EventClassEventConfigEnum.电压暂升://坐标轴
                        diagram.AxisY.Range.SetMinMaxValues(0, 700);

                        break;
                    case EventClassEventConfigEnum.电压暂降:
                        // This range uses whatever cancel condition is cached at that moment,
                        // which may still come from the previous type's settings.
                        ChartSwellResizingByCancel(diagram);
                        break;
                    case EventClassEventConfigEnum.RVC://RVC暂态-通用事件
                        diagram.AxisY.Range.SetMinMaxValues(80, 120);

                        break;
                    case EventClassEventConfigEnum.门槛窗:
                    case EventClassEventConfigEnum.自定义门槛窗:
                    case EventClassEventConfigEnum.限制电压:
                        diagram.AxisY.Range.SetMinMaxValues(-200, 200);
                        // NaN never equals any double, so the next UpdateChart rebuilds the
                        // transient chart even if the threshold matches the value cached before
                        // the type change.
                        _oldThreshold = double.NaN;
                        break;

                    default:
                        
                        break;           
                }


            }
            // Recorded even when the diagram is not an XYDiagram2D, so a later call with the same
            // type returns early.
            _lastEventType = _eventType;
        }

        /// <summary>
        /// Replaces all series and constant lines with a sine sample, one extra point chosen by the
        /// transient type, and threshold bands above and below it. It then caches the inputs used.
        /// </summary>
        private void RedrawTransientChart(XYDiagram2D diagram)
        {
            diagram.Series.Clear();
            diagram.AxisY.ConstantLinesInFront.Clear();

            //黑色曲线
            LineSeries2D line0 = new LineSeries2D();
            line0.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            line0.LineStyle = new LineStyle() { Thickness = 1 };

            // Samples 100·sin(x) for x from 0.0 to 9.9 in steps of 0.1, skipping i 58 to 62, so
            // the curve runs straight from x 5.7 to 6.3. For example, i = 30 gives x 3.0 and y ≈
            // 29.6.
            for (int i = 0; i < 100; i++)
            {
                if (i <= 57 || i >= 63)
                {
                    double xValue = i / 10.0;
                    double yValue = 100 * Math.Sin(xValue);
                    line0.Points.Add(new SeriesPoint(xValue, yValue));
                }
            }


            // One extra point at x 3, added after the sampled points: y is 120 for Overvoltage and
            // -100 for any other transient type.
            if (_selectedTransientType == EventTransientTypeEnum.Overvoltage)
            {
                line0.Points.Add(new SeriesPoint(3, 120));

            }
            else
            {
                line0.Points.Add(new SeriesPoint(3, -100));

            }

            diagram.Series.Add(line0);

            //绿色曲线-1
            for (int x = 0; x < 100; x += 4)
            {
                LineSeries2D line1 = new LineSeries2D();
                line1.Brush = new SolidColorBrush(Color.FromRgb(0, 128, 0));

                for (int i = 0; i < 2; i++)
                {
                    double xValue = (x + i) / 10.0;
                    double yValue = 100 * Math.Sin(xValue) + _threshold;
                    line1.Points.Add(new SeriesPoint(xValue, yValue));
                }
                diagram.Series.Add(line1);

            }
            //绿色曲线-2
            for (int x = 0; x < 100; x += 4)
            {
                LineSeries2D line2 = new LineSeries2D();
                line2.Brush = new SolidColorBrush(Color.FromRgb(0, 128, 0));

                for (int i = 0; i < 2; i++)
                {
                    double xValue = (x + i) / 10.0;
                    double yValue = 100 * Math.Sin(xValue) - _threshold;
                    line2.Points.Add(new SeriesPoint(xValue, yValue));
                }
                diagram.Series.Add(line2);
            }
            // Stored last, so UpdateChart skips a rebuild only after a complete draw with these
            // inputs.
            _oldThreshold = _threshold;
            _oldTransientType = _selectedTransientType;

        }

        /// <summary>
        /// Fixed RVC sample waveform around 100 that ends at 105, with a dashed reference line at
        /// 100. None of it depends on the settings.
        /// </summary>
        private void RedrawBlackChartRVC(XYDiagram2D diagram)
        {

            LineSeries2D line0 = new LineSeries2D();
            line0.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            line0.LineStyle = new LineStyle() { Thickness = 1 };

            line0.Points.Add(new SeriesPoint(0, 100));
            line0.Points.Add(new SeriesPoint(2.2, 100));
            line0.Points.Add(new SeriesPoint(2.6, 101));
            line0.Points.Add(new SeriesPoint(3.2, 98));
            line0.Points.Add(new SeriesPoint(3.6, 102));
            line0.Points.Add(new SeriesPoint(4, 94));
            line0.Points.Add(new SeriesPoint(5.5, 109));
            line0.Points.Add(new SeriesPoint(6, 102));
            line0.Points.Add(new SeriesPoint(6.4, 107));
            line0.Points.Add(new SeriesPoint(6.9, 104));
            line0.Points.Add(new SeriesPoint(7.1, 105));
            line0.Points.Add(new SeriesPoint(10, 105));
            line0.ToolTipEnabled = false;
            diagram.Series.Add(line0);

            ConstantLine constantLine1 = new ConstantLine();
            constantLine1.Value = 100;
            constantLine1.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            constantLine1.LineStyle = new LineStyle() { Thickness = 1, DashStyle = new System.Windows.Media.DashStyle { Dashes = new DoubleCollection(new double[] { 3 }) } };
            diagram.AxisY.ConstantLinesInFront.Add(constantLine1);


            // Single labelled point at (9.7, 100). CustomDrawSeriesPoint replaces its label text
            // with the steady-state delta.
            LineSeries2D line7 = new LineSeries2D();
            line7.Brush = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            line7.Points.Add(new SeriesPoint(9.7, 100));
            line7.Label = new SeriesLabel();
            line7.Label.ConnectorVisible = false;
            line7.LabelsVisibility = true;
            diagram.Series.Add(line7);

            // Short fixed magenta strokes between y 100 and 105 around x 9.3 to 9.7, with tooltips
            // off.
            LineSeries2D line8 = new LineSeries2D();
            line8.Brush = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            line8.LineStyle = new LineStyle() { Thickness = 1 };
            line8.Points.Add(new SeriesPoint(9.3, 104));
            line8.Points.Add(new SeriesPoint(9.5, 105));
            line8.Points.Add(new SeriesPoint(9.5, 100));
            line8.Points.Add(new SeriesPoint(9.7, 101));
            line8.ToolTipEnabled = false;
            diagram.Series.Add(line8);

            LineSeries2D line9 = new LineSeries2D();
            line9.Brush = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            line9.LineStyle = new LineStyle() { Thickness = 1 };
            line9.Points.Add(new SeriesPoint(9.7, 104));
            line9.Points.Add(new SeriesPoint(9.5, 105));
            line9.ToolTipEnabled = false;
            diagram.Series.Add(line9);

            LineSeries2D line10 = new LineSeries2D();
            line10.Brush = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            line10.LineStyle = new LineStyle() { Thickness = 1 };
            line10.Points.Add(new SeriesPoint(9.3, 101));
            line10.Points.Add(new SeriesPoint(9.5, 100));
            line10.ToolTipEnabled = false;
            diagram.Series.Add(line10);

        }

        /// <summary>
        /// Six-point waveform: flat at baseValue to x 2, sloping to hiLowValue at x 3, held to x 6,
        /// sloping to base2Value at x 7, then held to x 9. Tooltips are off, so only the setting
        /// lines report values.
        /// </summary>
        private void RedrawBlackChart(XYDiagram2D diagram, int baseValue, int hiLowValue, int base2Value)
        {

            //黑色曲线
            LineSeries2D line0 = new LineSeries2D();
            line0.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            line0.LineStyle = new LineStyle() { Thickness = 1 };

            line0.Points.Add(new SeriesPoint(0, baseValue));
            line0.Points.Add(new SeriesPoint(2, baseValue));
            line0.Points.Add(new SeriesPoint(3, hiLowValue));
            line0.Points.Add(new SeriesPoint(6, hiLowValue));
            line0.Points.Add(new SeriesPoint(7, base2Value));
            line0.Points.Add(new SeriesPoint(9, base2Value));
            line0.ToolTipEnabled = false;

            diagram.Series.Add(line0);

        }

        /// <summary>
        /// Copies every setting before calling UpdateChart, so all lines come from one set of
        /// values. Nothing is copied unless the diagram is an XYDiagram2D. Exceptions are
        /// swallowed.
        /// </summary>
        private void OnEventSettingsDataChangedEvent(object sender, EventSettingsDataChangedEventArgs e)
        {
            if (e != null)
            {
                try
                {
                    var chartControl = AssociatedObject;

                    if (chartControl != null)
                    {
                        if (chartControl.Diagram is XYDiagram2D diagram)
                        {
                            _threshold = e.Threshold;
                            _hysteresis = e.Hysteresis;
                            _cancelCondition = e.CancelCondition;
                            _selectedTransientType = e.SelectedTransientType;
                            _cancelSwell = e.CancelSwell;

                            _deltaSS = e.DeltaSteadyState;


                            UpdateChart();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Records the type and adjusts only the Y range. Series for the new type appear after the
        /// next data event.
        /// </summary>
        private void OnEventSettingsTypeChangedEvent(object sender, EventSettingsTypeChangedEventArgs e)
        {
            if (e != null)
            {
                try
                {
                    var chartControl = AssociatedObject;

                    if (chartControl != null)
                    {
                        if (chartControl.Diagram is XYDiagram2D diagram)
                        {
                            _eventType = e.EventType;

                            ReDrawChartByType(_eventType);
                        }
                    }
                }
                catch
                {
                }
            }
        }
    }
}
