/*
 * Draws a bar chart on a DevExpress ChartControl from an IRTDataSource found in the control's Tag.
 * On load it subscribes to the source's DataChanged, and each change rebuilds the XYDiagram2D on
 * the UI thread: one side-by-side bar series of the values indexed from zero, a Y range covering
 * the values and the current energy limits, and red and orange strips marking the low and high
 * limits. The series keeps the data source in its Tag so the crosshair can look up the unit and
 * timestamp of the hovered bar.
 */
using DevExpress.Xpf.Charts;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using System.Windows.Interactivity;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System.Windows.Controls;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class RTChartBehavior : Behavior<ChartControl>
    {
        /// <summary>
        /// Keeps OnAttached from subscribing the handlers twice on the same instance.
        /// </summary>
        private bool isSubscribed = false;
        /// <summary>
        /// Set from Tag on each load and read by the DataChanged handler to rebuild the chart.
        /// </summary>
        private IRTDataSource _dataSource;

        protected override void OnAttached()
        {
            base.OnAttached();
            if (!isSubscribed)
            {
                AssociatedObject.CustomDrawCrosshair += AssociatedObject_CustomDrawCrosshair;
                AssociatedObject.Loaded += AssociatedObject_Loaded;
                isSubscribed = true;
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            _dataSource = AssociatedObject.Tag as IRTDataSource;
            if (_dataSource != null)
            {
                // Remove-before-add keeps one subscription when Loaded fires repeatedly.
                _dataSource.DataChanged -= _dataSource_DataChanged;
                _dataSource.DataChanged += _dataSource_DataChanged;
            }
        }

        /// <summary>
        /// Only the first element of the first crosshair group is relabelled; the nested checks
        /// skip drawing when there are no groups or elements.
        /// </summary>
        private void AssociatedObject_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            if (e.CrosshairElementGroups != null)
                if (e.CrosshairElementGroups.Count > 0)
                    if (e.CrosshairElementGroups[0].CrosshairElements != null)
                        if (e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                        {
                            var element = e.CrosshairElementGroups[0].CrosshairElements[0];
                            var index = 0;
                            // Bars are added with integer arguments, so the argument parses back
                            // to the bar's index; if parsing fails TryParse leaves index at 0.
                            int.TryParse(element.SeriesPoint.Argument, out index);
                            var formattedvalue = FormatValue(element, element.SeriesPoint.Value, index);
                            element.LabelElement.Text = element.Series.DisplayName + " : " + formattedvalue;
                        }
        }

        /// <summary>
        /// The unit follows the aggregation type: Wh for active energy in and out, varh for
        /// reactive, STD_VA for apparent, and empty for any other type or when the series Tag holds
        /// no data source. The result is the value formatted with the localization culture, a space
        /// and the timestamp for the index.
        /// </summary>
        private string FormatValue(CrosshairElement crossHairElement, double value, int index)
        {
            var kindOfParameter = string.Empty;
            var tStamp = string.Empty;
            if (crossHairElement.Series.Tag is IRTDataSource)
            {
                IRTDataSource dataSource = crossHairElement.Series.Tag as IRTDataSource;
                tStamp = dataSource.GetTimeStamp(index);
                switch (dataSource.AggregateBy)
                {
                    case RTAggregationType.ActiveEnergyOut:
                    case RTAggregationType.ActiveEnergyIn:
                        kindOfParameter = FENROBEX.Translator.EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.Wh);
                        break;
                    case RTAggregationType.ReactiveEnergyIn:
                    case RTAggregationType.ReactiveEnergyOut:
                        kindOfParameter = FENROBEX.Translator.EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.varh);
                        break;
                    case RTAggregationType.ApparentEnergy:
                        kindOfParameter = FENROBEX.Translator.EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.STD_VA);
                        break;

                }
            }

            // A unit containing "%" uses the percentage decimal places; every other unit,
            // including an empty one, uses the general number setting.
            ushort decimalPlaces = kindOfParameter.Contains("%") ?
                       FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces :
                                          FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            string finalVal = NumericFormatUtils.Format(value, kindOfParameter, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, null);
            return finalVal + " " + tStamp;
        }

        public RTChartBehavior()
        {
        }

        /// <summary>
        /// On later rebuilds series and secondary axes are cleared and AxisY is set to null, so
        /// BuildBarSeries creates a new Y axis without the previous strips or range; the X axis is
        /// kept.
        /// </summary>
        private void _dataSource_DataChanged(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    XYDiagram2D diagram;
                    if (AssociatedObject.Diagram == null)
                    {
                        AssociatedObject.Padding = new Thickness(0, 0, 5, 0);
                        diagram = new XYDiagram2D();
                        AssociatedObject.Diagram = diagram;
                    }
                    else
                    {
                        diagram = AssociatedObject.Diagram as XYDiagram2D;
                        diagram.Series.Clear();
                        diagram.SecondaryAxesY.Clear();
                        diagram.AxisY = null;
                    }
                    BuildBarSeries(_dataSource, diagram);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            });
        }

        private void BuildBarSeries(IRTDataSource dataSource, XYDiagram2D diagram)
        {
            // Starting the minimum at 0 keeps zero inside the Y range whenever all values are
            // positive.
            double minP = 0; //min value of active diagram
            XYSeries2D series = new BarSideBySideSeries2D();
            // With no values maxP stays at double.MinValue unless a limit raises it, and the axis
            // range is then left as it is.
            double maxP = double.MinValue;
            series.DisplayName = FENROBEX.Translator.EnumHelper.Description(dataSource.AggregateBy);

            var currentEnergyLimit = dataSource.CurrentEnergyLimit;

            var index = 0;
            foreach (var value in dataSource.Values)
            {
                if (maxP < value)
                {
                    maxP = value;
                }
                if (minP > value)
                {
                    minP = value;
                }

                // Arguments run 0, 1, 2, … in value order; the crosshair handler turns them back
                // into the index passed to GetTimeStamp.
                series.Points.Add(new SeriesPoint(index, value));
                index++;
            }
            // Lets FormatValue reach the data source from the hovered series.
            series.Tag = dataSource;

            diagram.Series.Add(series);

            //axis Y
            if (diagram.AxisY == null)
            {
                // Y axis labels are hidden; the range and limit strips are set on this axis below.
                diagram.AxisY = new AxisY2D();
                diagram.AxisY.Label = new AxisLabel();
                diagram.AxisY.Label.Visible = false;
            }

            // Limits widen the range: values 3 to 8 with Low 2 and High 10 give maxP 10 and minP
            // 0, since 0 is already below 2. A NaN High makes maxP NaN, and the range is then left
            // unchanged.
            if (currentEnergyLimit != null)
            {
                maxP = (maxP > currentEnergyLimit.High) ? maxP : currentEnergyLimit.High;
                minP = (minP < currentEnergyLimit.Low) ? minP : currentEnergyLimit.Low;
            }

            // The visual range is read only after it is set, so the strips below use the new
            // bounds.
            SetAxisY2DMinMax(diagram.AxisY, maxP, minP);
            var axisY2d = diagram.AxisY;
            var range = axisY2d.VisualRange;


            if (currentEnergyLimit != null)
            {
                // Red strip from the bottom of the visible range up to Low; a NaN or zero Low
                // draws none.
                if (!Double.IsNaN(currentEnergyLimit.Low) && currentEnergyLimit.Low != 0)
                {
                    Strip strip = new Strip((double)range.ActualMinValue, currentEnergyLimit.Low);
                    strip.Brush = System.Windows.Media.Brushes.Red;
                    axisY2d.Strips.Add(strip);
                }

                if (!Double.IsNaN(currentEnergyLimit.High) && currentEnergyLimit.High != 0)
                {
                    // Orange strip between High and the top of the visible range, whichever is
                    // lower to whichever is higher: High 10 with a visible top of 10.5 spans 10 to
                    // 10.5.
                    Strip strip = new Strip(currentEnergyLimit.High < (double)range.ActualMaxValue ? currentEnergyLimit.High : (double)range.ActualMaxValue,
                        currentEnergyLimit.High > (double)range.ActualMaxValue ? currentEnergyLimit.High : (double)range.ActualMaxValue);
                    strip.Brush = System.Windows.Media.Brushes.Orange;
                    axisY2d.Strips.Add(strip);
                }
            }

            // The X axis is created once with hidden labels and then kept across rebuilds.
            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D();
                diagram.AxisX.Label = new AxisLabel();
                diagram.AxisX.Label.Visible = false;
            }
        }

        /// <summary>
        /// Sets both ranges to min × 0.95 through max × 1.05 when maxP is a real value: min 0 and
        /// max 10 give 0 to 10.5. An existing whole-range maximum is kept unless maxP exceeds it.
        /// Side margins are turned off so the axis shows exactly these bounds.
        /// </summary>
        private void SetAxisY2DMinMax(AxisY2D axisY2D, double maxP, double min)
        {
            if (axisY2D.WholeRange == null)
            {
                axisY2D.WholeRange = new Range();
            }
            if (axisY2D.VisualRange == null)
            {
                axisY2D.VisualRange = new Range();
            }

            var changeRange = false;

            // A maxP still at double.MinValue or NaN means no value and no limit set it, so both
            // ranges are left as they are.
            if (maxP != double.MinValue && !double.IsNaN(maxP))
            {
                double maximumXValue;
                if (axisY2D.WholeRange.MaxValue != null)
                {
                    maximumXValue = (double)axisY2D.WholeRange.MaxValue;
                    if (maxP > maximumXValue)
                    {
                        maximumXValue = maxP;
                        changeRange = true;
                    }
                }
                else
                {
                    maximumXValue = maxP;
                    changeRange = true;
                }

                if (changeRange)
                {
                    axisY2D.WholeRange.SetMinMaxValues(min * 0.95, maximumXValue * 1.05);
                    axisY2D.VisualRange.SetMinMaxValues(min * 0.95, maximumXValue * 1.05);
                }

                axisY2D.WholeRange.AutoSideMargins = false;
                axisY2D.WholeRange.SideMarginsValue = 0;
                axisY2D.VisualRange.AutoSideMargins = false;
                axisY2D.VisualRange.SideMarginsValue = 0;
            }
        }
    }
}
