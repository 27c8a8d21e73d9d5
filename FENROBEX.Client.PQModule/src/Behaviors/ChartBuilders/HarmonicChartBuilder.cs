/*
 * Customises a DevExpress chart for harmonic measurements, where each X argument is a harmonic
 * order. It rewrites crosshair tooltips so the header and labels show the harmonic number, each
 * series' formatted values, or a translated "Harmonic limit" caption. It draws limit lines as
 * short horizontal segments centred on each harmonic, either for selected rules (in red) or for
 * all limits (one series per limit percentage). It also adds one matching legend entry per
 * percentage. The threshold and legend methods group limits by HighLimit.Percentage and call the
 * same colour helper, so lines and legend entries get the same colours.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Charts;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;
using System;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    /// <summary>
    /// Overrides the base builder's axis, tooltip, threshold and legend steps. Every limit series
    /// it adds is tagged with a tuple of the first data source and true.
    /// </summary>
    public class HarmonicChartBuilder : MeasurementParametersChartBuilder
    {
        public HarmonicChartBuilder(ChartControl chart) : base(chart)
        {
            // Marks this builder's data as harmonic so the base class can tell it apart from other
            // chart types.
            DataSourceType = ChartTypeEnum.Harmonic;
        }

        /// <summary>
        /// Harmonic charts get no custom axis labels; an empty list is returned whatever the range
        /// is.
        /// </summary>
        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue,
            ComplianceParameterDatasource complianceParameterDatasource)
        {
            return new List<CustomAxisLabel>();
        }

        protected override void SetXAxisMinMaxValues(ComplianceParameterDatasource complianceParameterDatasource, XYDiagram2D diagram)
        {
           
        }

        /// <summary>
        /// Rewrites crosshair labels in place. The branch depends on whether the first group holds
        /// several elements or just one. Values are formatted by FormatValue. A non-zero, non-NaN
        /// second value from the range bar is appended after the first, so a point showing 2 to 3
        /// reads "Name : 2 3" in formatted form.
        /// </summary>
        protected override void SetToolTip(CustomDrawCrosshairEventArgs e)
        {
            // Several elements in the first group: the shared header names the harmonic, and each
            // element gets its own label line.
            if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null &&
                e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
            {

                CrosshairElementGroup crosshairElementGroup = e.CrosshairElementGroups[0];

                CrosshairElement crosshairElement = crosshairElementGroup.CrosshairElements[0];
                var harmonicText = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");
                // The numerical argument is the harmonic order, so a point at argument 5 produces
                // the header "Harmonic 5".
                crosshairElement.LabelElement.HeaderText = harmonicText + " " + crosshairElement.SeriesPoint.NumericalArgument;

                if (crosshairElementGroup.HeaderElement != null)
                {
                    // The group header is hidden so the rewritten text is not shown beside the
                    // chart's default header.
                    crosshairElementGroup.HeaderElement.Visible = false;
                }

                foreach (CrosshairElement ce in crosshairElementGroup.CrosshairElements)
                {

                    string text = FormatValue(ce, ce.SeriesPoint.Value);

                    // Data series carry a MeasurementParameterDataSource tag. Any other tag (for
                    // example the tuple set on limit lines) is labelled as a harmonic limit.
                    if (ce.Series.Tag is MeasurementParameterDataSource)
                    {
                        ce.LabelElement.Text = ce.Series.DisplayName + " : " + text;
                    }
                    else
                    {
                        var harmonicLimit = TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_HarmonicLimit", "Harmonic limit");
                        ce.LabelElement.Text = harmonicLimit + " : " + text;
                    }

                    // In this first group the second value is appended for limit series as well as
                    // data series.
                    var value = RangeBarSeries2D.GetValue2(ce.SeriesPoint);

                    if (!double.IsNaN(value) && value != 0)
                    {
                        string secondValueText = FormatValue(ce, value);
                        ce.LabelElement.Text += " " + secondValueText;
                    }
                }

                // A second group is relabelled the same way, but only data series there get the
                // appended second value.
                if (e.CrosshairElementGroups.Count > 1)
                {
                    if (e.CrosshairElementGroups[1].HeaderElement != null)
                    {
                        e.CrosshairElementGroups[1].HeaderElement.Visible = false;
                    }

                    foreach (CrosshairElement ce in e.CrosshairElementGroups[1].CrosshairElements)
                    {
                        string text = FormatValue(ce, ce.SeriesPoint.Value);

                        if (ce.Series.Tag is MeasurementParameterDataSource)
                        {
                            ce.LabelElement.Text = ce.Series.DisplayName + " : " + text;

                            var value = RangeBarSeries2D.GetValue2(ce.SeriesPoint);

                            if (!double.IsNaN(value) && value != 0)
                            {
                                string secondValueText = FormatValue(ce, value);
                                ce.LabelElement.Text += " " + secondValueText;
                            }
                        }
                        else
                        {
                            var harmonicLimit = TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_HarmonicLimit", "Harmonic limit");
                            ce.LabelElement.Text = harmonicLimit + " : " + text;
                        }
                    }
                }
            }
            else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null &&
                e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
            {
                // Exactly one element in the first group: the harmonic number goes into the label
                // itself, because no header text is set.
                CrosshairElement element = e.CrosshairElementGroups[0].CrosshairElements[0];

                if (element.Series.Tag is MeasurementParameterDataSource)
                {
                    string number = element.SeriesPoint.NumericalArgument.ToString();
                    string text = FormatValue(element, element.SeriesPoint.Value);
                    element.LabelElement.Text = element.Series.DisplayName + " " + number + " : " + text;

                    var value = RangeBarSeries2D.GetValue2(element.SeriesPoint);

                    if (!double.IsNaN(value) && value != 0)
                    {
                        string textAdd = FormatValue(element, value);
                        element.LabelElement.Text += " " + textAdd;
                    }

                    if (e.CrosshairElementGroups.Count > 0)
                    {
                        // With two groups the second one is relabelled. With only one group, group
                        // 0 is processed again using the same label format.
                        int z = e.CrosshairElementGroups.Count > 1 ? 1 : 0;

                        if (e.CrosshairElementGroups[z].HeaderElement != null)
                        {
                            e.CrosshairElementGroups[z].HeaderElement.Visible = false;
                        }

                        foreach (CrosshairElement ce in e.CrosshairElementGroups[z].CrosshairElements)
                        {
                            text = FormatValue(ce, ce.SeriesPoint.Value);

                            if (ce.Series.Tag is MeasurementParameterDataSource)
                            {
                                ce.LabelElement.Text = ce.Series.DisplayName + " " + number + " : " + text;

                                value = RangeBarSeries2D.GetValue2(element.SeriesPoint);

                                if (!double.IsNaN(value) && value != 0)
                                {
                                    string secondValueText = FormatValue(ce, value);
                                    ce.LabelElement.Text += " " + secondValueText;
                                }
                            }
                            else
                            {
                                var harmonicLimit = TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_HarmonicLimit", "Harmonic limit");
                                ce.LabelElement.Text = harmonicLimit + " : " + text;
                            }
                        }
                    }
                }
                else
                {
                    // A lone limit element shows only the translated caption and its value.
                    string text = FormatValue(element, element.SeriesPoint.Value);
                    var harmonicLimit = TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_HarmonicLimit", "Harmonic limit");
                    element.LabelElement.Text = harmonicLimit + " : " + text;
                }


               
            }
        }

        /// <summary>
        /// Adds one red step line of high limits for the rules in scsi.RuleIDList. It widens max so
        /// the largest limit fits and sets min to 0. Existing Y-axis constant lines are cleared
        /// first, even when nothing is drawn.
        /// </summary>
        protected override void BuildThrescholds(ComplianceParameterDatasource complianceParameterDatasource, XYDiagram2D diagram,
            MeasurementParameterDataSource first, ref float min, ref float max, StatisticChartSummaryInfo scsi)
        {
            diagram.AxisY.ConstantLinesInFront.Clear();

            // Returning here leaves min and max untouched.
            if (scsi.RuleIDList.Count == 0)
            {
                return;
            }

            IEnumerable<HighLowLimits> limits = complianceParameterDatasource.ComplianceParameter.GetMeasurementsLimits(scsi.RuleIDList);

            // Zero is set only once limits are requested, so the Y range starts at the baseline.
            min = 0;

            Dictionary<int, HighLowLimits> dict = new Dictionary<int, HighLowLimits>();

            foreach (var r in limits)
            {
                // One limit is kept per harmonic order; a later limit with the same GroupCode
                // replaces an earlier one.
                dict[r.GroupCode] = r;
            }

            if (dict.Count == 0)
            {
                return;
            }

            // The highest group code sets how far the line runs along the X axis.
            var maxGroupCode = new List<int>(dict.Keys).Max();

            var lineSeries2D = new LineSeries2D();

            // Starts from the axis's current maximum when both ends of its range are set;
            // otherwise starts from 0. Either way it is only raised afterwards.
            if (diagram.AxisY.WholeRange.MinValue != null && diagram.AxisY.WholeRange.MaxValue != null)
            {
                max = (float)diagram.AxisY.WholeRange.MaxValue;
            }
            else
            {
                max = 0;
            }

            // Harmonics 0 and 1 get NaN points, so no limit is drawn for the fundamental or below.
            lineSeries2D.Points.Add(new SeriesPoint(0, double.NaN));
            lineSeries2D.Points.Add(new SeriesPoint(1, double.NaN));

            // If the highest group code is below 2, this loop adds no points.
            for (int i = 2; i <= maxGroupCode; i++)
            {
                if (dict.TryGetValue(i, out var limit))
                {
                    // Each limit becomes a segment 0.6 wide centred on its harmonic. A limit of
                    // 5.0 at group code 3 runs from 2.7 to 3.3 at 5.0. The next point, which has
                    // no value, breaks the line before the next harmonic.
                    lineSeries2D.Points.Add(new SeriesPoint(i - 0.3, limit.HighLimit.AbsoluteValue));
                    lineSeries2D.Points.Add(new SeriesPoint(i + 0.3, limit.HighLimit.AbsoluteValue));
                    lineSeries2D.Points.Add(new SeriesPoint(i + 0.3));

                    // For example, an axis maximum of 4 with a limit of 5.0 raises max to 5.0.
                    if (max < (float)limit.HighLimit.AbsoluteValue)
                    {
                        max = (float)limit.HighLimit.AbsoluteValue;
                    }
                }
                else
                {
                    lineSeries2D.Points.Add(new SeriesPoint(i, double.NaN));
                }
            }


            SeriesLabel lbl = new SeriesLabel();
            lineSeries2D.Label = lbl;
            lineSeries2D.Tag = new Tuple<MeasurementParameterDataSource, bool>(first, true);
            lineSeries2D.Brush = Brushes.Red;
            diagram.Series.Add(lineSeries2D);
        }

        /// <summary>
        /// Draws every measurement limit with one step line per distinct high-limit percentage, and
        /// reports the Y range through fmin and fmax. If there are no limits, no series is added
        /// and fmin and fmax stay at float.MaxValue and float.MinValue.
        /// </summary>
        protected override void BuildThresholds(ComplianceParameterDatasource complianceParameterDatasource, XYDiagram2D diagram,
            MeasurementParameterDataSource first , out float fmin, out float fmax)
        {
            

            IEnumerable<HighLowLimits> limits = complianceParameterDatasource.ComplianceParameter.GetMeasurementsLimits();

           
            fmin = float.MaxValue;
            fmax = float.MinValue;

            // Limits sharing a percentage share one series and one colour, matching the groups
            // built by BuildLegend.
            var limitsGrouped = limits.GroupBy(p => p.HighLimit.Percentage);

            foreach (var g in limitsGrouped)
            {
                Dictionary<int, HighLowLimits> dict = new Dictionary<int, HighLowLimits>();

                foreach (var r in g)
                {
                    dict[r.GroupCode] = r;
                }

                var maxGroupCode = new List<int>(dict.Keys).Max();

                // The X extent is at least 10, so empty NaN points reach harmonic 10 even when
                // limits stop earlier.
                if (maxGroupCode < 10)
                {
                    maxGroupCode = 10;
                }

                var lineSeries2D = new LineSeries2D();

                // fmax is reset here at the start of each percentage group.
                if (diagram.AxisY.WholeRange.MinValue != null && diagram.AxisY.WholeRange.MaxValue != null)
                {
                    fmax = (float)diagram.AxisY.WholeRange.MaxValue;
                }
                else
                {
                    fmax = float.MinValue;
                }

                lineSeries2D.Points.Add(new SeriesPoint(0, double.NaN));
                lineSeries2D.Points.Add(new SeriesPoint(1, double.NaN));

                for (int i = 2; i <= maxGroupCode; i++)
                {
                    if (dict.TryGetValue(i, out var limit))
                    {
                        lineSeries2D.Points.Add(new SeriesPoint(i - 0.3, limit.HighLimit.AbsoluteValue));
                        lineSeries2D.Points.Add(new SeriesPoint(i + 0.3, limit.HighLimit.AbsoluteValue));
                        lineSeries2D.Points.Add(new SeriesPoint(i + 0.3, double.NaN));

                        if (fmax < (float)limit.HighLimit.AbsoluteValue)
                        {
                            fmax = (float)limit.HighLimit.AbsoluteValue;
                        }

                        // A lower limit below the current minimum lowers fmin. Any other limit,
                        // including one with no lower limit, sets fmin to 0.
                        if (limit.LowLimit != null && limit.LowLimit.AbsoluteValue < fmin)
                        {
                            fmin = (float)limit.LowLimit.AbsoluteValue;
                        }
                        else
                        {
                            fmin = 0;
                        }
                    }
                    else
                    {
                        lineSeries2D.Points.Add(new SeriesPoint(i, double.NaN));
                    }
                }


                SeriesLabel lbl = new SeriesLabel();
                lineSeries2D.Label = lbl;
                lineSeries2D.Tag = new Tuple<MeasurementParameterDataSource, bool>(first, true);
                // Percentages of 95 or less are drawn in red; higher ones are drawn in black.
                lineSeries2D.Brush = GetColor(g.Key);
                diagram.Series.Add(lineSeries2D);

            }
        }

        /// <summary>
        /// Adds one custom legend item per distinct high-limit percentage, using the same grouping
        /// and colours as BuildThresholds.
        /// </summary>
        protected override void BuildLegend(ComplianceParameterDatasource complianceParameterDatasource)
        {
            var limitsGrouped = complianceParameterDatasource.ComplianceParameter.GetMeasurementsLimits().GroupBy(p => p.HighLimit.Percentage);

            foreach (var g in limitsGrouped)
            {
                CustomLegendItem item = new CustomLegendItem();

                DataTemplate template = new DataTemplate();

                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
                // A 6 by 1.5 coloured TextBlock serves as the marker, giving a short bar that
                // looks like the limit line.
                factory.SetValue(FrameworkElement.WidthProperty, 6D);
                factory.SetValue(FrameworkElement.HeightProperty, 1.5);
                factory.SetValue(TextBlock.BackgroundProperty, GetColor(g.Key));

                template.VisualTree = factory;

                var measurementLimitsText = TranslationManager.Instance.TranslateOrSetDefault("PQ_Chart_LegendBox_Limit", "Limits");

                // A group at 95 percent yields the text "Limits 95%", using the translated
                // caption.
                var text = measurementLimitsText + " " + g.Key.ToString() + "%";

                item.MarkerTemplate = template;
                item.Text = text;
                item.MarkerBrush = GetColor(g.Key);
                _chart.Legend.CustomItems.Add(item);
            }

            // Manual mode is set so the legend shows items by their own visibility settings rather
            // than automatically.
            _chart.Legend.ItemVisibilityMode = LegendItemVisibilityMode.Manual;
        }

        /// <summary>
        /// Maps a limit percentage to a line colour: at or below 95 gives red (95 gives red), above
        /// 95 gives black (100 gives black).
        /// </summary>
        private static SolidColorBrush GetColor(float percentage)
        {
            if (percentage <= 95)
            {
                return Brushes.Red;
            }

            return Brushes.Black;
        }
    }
}
