/*
 * Draws each cost series as a horizontal band on a DevExpress chart, with a divider at X = 5: cost
 * extends left toward 1 and consumption right toward 9. When the chart loads, the behavior takes a
 * CostVsConsumptionDataSource from the chart's Tag and listens for its DataChanged event. Each
 * change rebuilds the diagram on the dispatcher thread through BuildSeries. BuildSeries calls
 * CreateSeries for each non-empty series and then SetAxisY and SetAxisX. The crosshair handler
 * rewrites point labels from the CostSeries stored in each chart series' Tag, choosing cost or
 * consumption by the side of the divider under the cursor.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class CostVsConsumptionChartBehavior : System.Windows.Interactivity.Behavior<DevExpress.Xpf.Charts.ChartControl>
    {
        /// <summary>
        /// Set from the chart's Tag on each Loaded and read later by the DataChanged handler when
        /// it rebuilds the diagram.
        /// </summary>
        CostVsConsumptionDataSource _dataSource;

        /// <summary>
        /// Keeps a second OnAttached call from adding the crosshair and Loaded handlers twice.
        /// </summary>
        private bool isSubscribed;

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
            // If the Tag is not a CostVsConsumptionDataSource, nothing is subscribed and the chart
            // is never filled by this behavior.
            _dataSource = AssociatedObject.Tag as CostVsConsumptionDataSource;
            if (_dataSource != null)
            {
                // Removing the handler before adding it means a repeated Loaded, such as
                // re-entering the visual tree, still leaves only one subscription.
                _dataSource.DataChanged -= dataSource_DataChanged;
                _dataSource.DataChanged += dataSource_DataChanged;
            }
        }

        private void AssociatedObject_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                // The first branch handles a first group with two or more elements and relabels
                // every element of every group. The else branch covers a first group with exactly
                // one element and relabels only the first element of each group.
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 &&
                    e.CrosshairElementGroups[0].CrosshairElements != null &&
                    e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    CrosshairElementGroup group = e.CrosshairElementGroups[0];

                    var crossHairElement = group.CrosshairElements[0];
                    if (group.HeaderElement != null)
                    {
                        group.HeaderElement.Visible = false;
                    }

                    foreach (CrosshairElementGroup group1 in e.CrosshairElementGroups)
                    {
                        group1.HeaderElement.Visible = false;

                        foreach (CrosshairElement element in group1.CrosshairElements)
                        {
                            // The argument is the point's X position, so FormatValue can use it to
                            // tell the cost side (up to 5) from the consumption side.
                            string text = FormatValue(element, Double.Parse(element.SeriesPoint.Argument));

                            element.LabelElement.Text = element.Series.DisplayName + " : " + text;
                        }
                    }
                }
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 &&
                         e.CrosshairElementGroups[0].CrosshairElements != null &&
                         e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    foreach (CrosshairElementGroup group in e.CrosshairElementGroups)
                    {
                        group.HeaderElement.Visible = false;

                        CrosshairElement element = group.CrosshairElements[0];
                        double value = Double.Parse(element.SeriesPoint.Argument);
                        string text = FormatValue(element, value);
                        element.LabelElement.Text = element.Series.DisplayName + " : " + text;
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are only logged, and the crosshair is still drawn with whatever labels
                // were set before the failure.
                CommonUI.Utils.UILoggerUtils.LogException(exception);
            }
        }

        /// <summary>
        /// The hovered X position only picks the side; the number shown is the series' raw Cost or
        /// Cons, not the mapped position. For example, X 8 shows Cons with a kWh suffix and X 3
        /// shows Cost with the series currency. If the tag is not a CostSeries, the position itself
        /// is printed with no suffix.
        /// </summary>
        private string FormatValue(CrosshairElement crossHairElement, double value)
        {
            string suffix = string.Empty;
            CostSeries costSeries = null;
            if (crossHairElement.Series.Tag is CostSeries)
            {
                costSeries = crossHairElement.Series.Tag as CostSeries;
            }

            if (costSeries != null)
            {
                // Exactly 5, and the 4.99 point, fall on the cost side; 5.01 and above count as
                // consumption.
                if (value > 5) //consumption
                {
                    suffix = Translator.EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.KWh);
                    value = costSeries.Cons;
                }
                else
                {
                    value = costSeries.Cost;
                    suffix = costSeries.Currency;
                }
            }
            else
            {
                suffix = "";
            }

            // A suffix containing "%" selects the percentage decimal places; any other suffix
            // selects the general number decimal places. Both come from the shared localization
            // settings, together with the culture.
            ushort precision = suffix.Contains("%")
                                   ? FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.
                                         NumberFormatSettings.PrecentageDecimalPlaces
                                   : FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.
                                         NumberFormatSettings.NumbersDecimalPlaces;
            return FENROBEX.Data.Common.NumericFormatUtils.Format(value, suffix, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), precision);
        }


        private void dataSource_DataChanged(object sender, EventArgs e)
        {
            // Invoke runs the rebuild synchronously on the chart's dispatcher thread, which is
            // where the chart objects must be changed.
            Dispatcher.Invoke((Action) (() =>
                                            {
                                                try
                                                {
                                                    XYDiagram2D diagram = null;
                                                    // The first build creates the diagram and adds right
                                                    // padding. A rebuild clears the series and secondary
                                                    // axes and sets AxisY to null, so SetAxisY creates a
                                                    // new axis instead of adding its custom labels to
                                                    // the old ones.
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

                                                    BuildSeries(_dataSource, diagram);
                                                }
                                                catch (Exception exception)
                                                {
                                                    CommonUI.Utils.UILoggerUtils.LogException(exception);
                                                }
                                            }));            
        }

        /// <summary>
        /// The Y range is fixed from the number of series: three series give max 8, with bands at
        /// 1–2, 3–4 and 5–6. Skipped series still count toward max but do not advance seriesCount,
        /// so the drawn bands stay packed from the bottom.
        /// </summary>
        private void BuildSeries(CostVsConsumptionDataSource dataSource, XYDiagram2D diagram)
        {
            var localMaximum = new List<double>();
            
            int seriesCount = 0;
            if (dataSource.Series == null)
            {
                return;
            }

            double max = 2*dataSource.Series.Count() + 2;
            double maxXValue = double.MinValue;

            List<CustomAxisLabel> customLabels = new List<CustomAxisLabel>();

            BrushConverter bc = new BrushConverter();
            

            foreach (var series in dataSource.Series)
            {
                // This runs before the empty check, so the currency of the last series in the list
                // becomes the X-axis cost label.
                dataSource.Currency = series.Currency;
                // A series with both Cost and Cons at zero gets no band and takes no Y slot.
                if(series.Cost == 0 && series.Cons == 0)
                    continue;

                RangeAreaSeries2D rare1 = CreateSeries(localMaximum, max, customLabels, series, seriesCount,
                                                       ref maxXValue);
                rare1.Tag = series;
                // An unparsable BrushCode is ignored, and the series keeps its default brush.
                try
                {
                    if (!string.IsNullOrEmpty(series.BrushCode))
                    {
                        SolidColorBrush brush = bc.ConvertFromString(series.BrushCode) as SolidColorBrush;
                        rare1.Brush = brush;
                    }
                }
                catch (Exception)
                {
                }


                diagram.Series.Add(rare1);

                seriesCount++;
            }

            // The axes are set whenever the list has entries, even if every series was skipped as
            // empty.
            if (dataSource.Series.Count() > 0)
            {
                SetAxisY(diagram, max, customLabels);

                SetAxisX(dataSource, diagram, maxXValue);
            }
        }

        /// <summary>
        /// Custom labels are cleared before they are added, so a rebuild does not duplicate them.
        /// The currency label at 1 marks the cost side and the kWh label at 9 the consumption side,
        /// with a constant line at 5 drawn in front as the divider.
        /// </summary>
        private static void SetAxisX(CostVsConsumptionDataSource dataSource, XYDiagram2D diagram, double maxX)
        {
            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D();
                diagram.AxisX.Label = new AxisLabel();
            }

            List<CustomAxisLabel> customLabels = new List<CustomAxisLabel>();
            customLabels.Add(new CustomAxisLabel(1, dataSource.Currency));
            customLabels.Add(new CustomAxisLabel(9, Translator.EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.KWh)));
            diagram.AxisX.CustomLabels.Clear();
            diagram.AxisX.CustomLabels.AddRange(customLabels);


            ConstantLine constantLine1 = new ConstantLine(5d, "")
                                             {
                                                 Brush = Brushes.Gainsboro,
                                                 LineStyle = new LineStyle {Thickness = 2}
                                             };

            diagram.AxisX.ConstantLinesInFront.Add(constantLine1);
        }

        /// <summary>
        /// Each band spans Y from 1 + 2·seriesCount to 2 + 2·seriesCount, and its points run along
        /// X. Cost maps into [1, 5): Cost 50 with MaxCost 200 gives 5 − 1 = 4, and Cost equal to
        /// MaxCost gives 1.
        /// </summary>
        private static RangeAreaSeries2D CreateSeries(List<double> localMaximum, double max,
                                                      List<CustomAxisLabel> customLabels, CostSeries series, int seriesCount,
                                                      ref double maxXValue)
        {
            RangeAreaSeries2D rare1 = new RangeAreaSeries2D();
            rare1.Marker1Visible = rare1.Marker2Visible = false;
            rare1.DisplayName = series.SeriesName;
            double cost = 0;
            double cons = 5.01;

            if (series.Cost != 0 && !Double.IsNaN(series.Cost) && series.MaxCost != 0)
            {
                cost = 5 - ((series.Cost/series.MaxCost)*4);
            }

            if (series.Cons != 0 && !Double.IsNaN(series.Cons) && series.MaxConst != 0)
            {
                // Consumption maps into (5, 9]: for example, Cons 300 with MaxConst 400 gives 5 +
                // 3 = 8. If Cons is zero or NaN, cons stays 5.01, and the last point falls back to
                // the divider.
                cons = 5 + ((series.Cons/series.MaxConst)*4);
            }

            SeriesPoint point;
            CustomAxisLabel customAxisLabel;

            // When cost stays 0 (zero or NaN cost, or MaxCost 0), no cost points are added and the
            // band starts at the divider. The same happens when the result is negative: Cost 250
            // with MaxCost 200 gives 5 − 5 = 0.
            if (cost > 0)
            {
                point = new SeriesPoint(cost, 1 + seriesCount*2);
                RangeAreaSeries2D.SetValue2(point, 2 + seriesCount*2);
                customAxisLabel = new CustomAxisLabel(1 + seriesCount*2, series.SeriesName);
                customLabels.Add(customAxisLabel);
                rare1.Points.Add(point);

                // The points at 4.99, 5 and 5.01 form a narrow step at the divider, so the band
                // runs continuously from the cost side to the consumption side.
                point = new SeriesPoint(4.99, 1 + seriesCount*2);
                RangeAreaSeries2D.SetValue2(point, 2 + seriesCount*2);
                
                rare1.Points.Add(point);
            }

            point = new SeriesPoint(5, 1 + seriesCount*2);
            RangeAreaSeries2D.SetValue2(point, 2 + seriesCount*2);
            customAxisLabel = new CustomAxisLabel(1 + seriesCount*2, series.SeriesName);
            customLabels.Add(customAxisLabel);
            rare1.Points.Add(point);

            point = new SeriesPoint(5.01, 1 + seriesCount*2);
            RangeAreaSeries2D.SetValue2(point, 2 + seriesCount*2);
            
            rare1.Points.Add(point);

            point = new SeriesPoint(cons, 1 + seriesCount*2);
            RangeAreaSeries2D.SetValue2(point, 2 + seriesCount*2);
            customAxisLabel = new CustomAxisLabel(1 + seriesCount*2, series.SeriesName);
            customLabels.Add(customAxisLabel);
            rare1.Points.Add(point);

            localMaximum.Add(max);

            rare1.Tag = series;

            maxXValue = 10;

            return rare1;
        }

        /// <summary>
        /// WholeRange and VisualRange both cover 0 to max so that every band is visible. The labels
        /// put each series name at its band's lower edge, on an axis that the caller has just
        /// reset.
        /// </summary>
        private static void SetAxisY(XYDiagram2D diagram, double max, List<CustomAxisLabel> customLabels)
        {
            if (diagram.AxisY == null)
            {
                diagram.AxisY = new AxisY2D();                
            }

            diagram.AxisY.Label = new AxisLabel();
            if (diagram.AxisY.WholeRange == null)
            {
                diagram.AxisY.WholeRange = new Range();
            }

            if (diagram.AxisY.VisualRange == null)
            {
                diagram.AxisY.VisualRange = new Range();
            }

            diagram.AxisY.WholeRange.SetMinMaxValues(0, max);
            diagram.AxisY.VisualRange.SetMinMaxValues(0, max);
            diagram.AxisY.CustomLabels.AddRange(customLabels);
        }
    }
}
