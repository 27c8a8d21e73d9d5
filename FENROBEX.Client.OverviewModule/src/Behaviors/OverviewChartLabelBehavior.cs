/*
 * Customizes a DevExpress chart that plots the selected parameter of an overview component, which
 * it reads from the chart's Tag as an OverviewComponentViewModel. Each time the bound data
 * changes, the Y axis gets two custom labels, at the parameter's Min and Max, and the X axis
 * labels are hidden. A crosshair that shows a single series point has its label rewritten using
 * the parameter's own value formatting. SetAxisY2DMinMax is a protected helper that widens an axis
 * range to cover new bounds and sets fixed side margins.
 */
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Xpf.Charts;
using System.Windows.Threading;

namespace FENROBEX.Client.OverviewModule.Behaviors
{
    public class OverviewChartLabelBehavior : Behavior<DevExpress.Xpf.Charts.ChartControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.BoundDataChanged += AssociatedObject_BoundDataChanged;
            AssociatedObject.CustomDrawCrosshair += AssociatedObject_CustomDrawCrosshair;
        }

        private void AssociatedObject_BoundDataChanged(object sender, RoutedEventArgs e)
        {

            // The Tag must hold the component's view model. Without it, the chart keeps its
            // default axis labels.
            OverviewComponentViewModel vm = AssociatedObject.Tag as OverviewComponentViewModel;
            if (vm == null)
            {
                return;
            }

            RealTimeValueViewModel param = vm.SelectedParameter;
            if (param != null)
            {
                XYDiagram2D diagram = AssociatedObject.Diagram as XYDiagram2D;
                if (diagram != null && diagram.ActualAxisY != null)
                {

                    double max = param.Max;
                    double min = param.Min;
                    List<CustomAxisLabel> list = new List<CustomAxisLabel>();
                    CustomAxisLabel minval = new CustomAxisLabel(min, param.GetFormattedMinValue());
                    CustomAxisLabel maxval = new CustomAxisLabel(max, param.GetFormattedMaxValue());

                    // Clearing first keeps the Y axis at exactly two labels instead of adding
                    // another pair on every data refresh.
                    diagram.ActualAxisY.CustomLabels.Clear();
                    diagram.ActualAxisY.CustomLabels.AddRange(new List<CustomAxisLabel>() { minval, maxval });
                    if (diagram.ActualAxisX != null)
                    {
                        // A Label object is created when it is missing, so that its Visible flag
                        // can be turned off.
                        if (diagram.ActualAxisX.Label == null)
                        {
                            diagram.ActualAxisX.Label = new AxisLabel();
                        }

                        diagram.ActualAxisX.Label.Visible = false;
                    }
                }
            }
        }

        private void AssociatedObject_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0)
            {
                if (e.CrosshairElementGroups[0].CrosshairElements != null)
                {
                    OverviewComponentViewModel vm = AssociatedObject.Tag as OverviewComponentViewModel;
                    // Only the single-element case is reformatted. When the first group holds
                    // several elements, the default crosshair text is kept.
                    if (e.CrosshairElementGroups[0].CrosshairElements.Count == 1 )
                    {
                        if (vm.SelectedParameter != null)
                        {
                            // The point's raw value goes through the parameter's
                            // GetFormattedValue, so the crosshair text comes from the parameter
                            // instead of the chart's default format.
                            e.CrosshairElementGroups[0].CrosshairElements[0].LabelElement.Text = vm.SelectedParameter.GetFormattedValue(e.CrosshairElementGroups[0].CrosshairElements[0].SeriesPoint.Value);
                        }

                    }

                }
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Vm_RealTimeParameterUpdated(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// Widens the axis whole and visual ranges so they cover minP to maxP without ever
        /// shrinking them, then sets fixed side margins. A minP of float.MaxValue, a maxP of
        /// float.MinValue, or NaN in either one counts as unset, and the axis is left untouched.
        /// </summary>
        protected void SetAxisY2DMinMax(AxisY2D axisY2D,float minP, float maxP)
        {
            // Missing ranges are created so that their MinValue and MaxValue can be read and set
            // below.
            if (axisY2D.WholeRange == null)
            {
                axisY2D.WholeRange = new Range();
            }
            if (axisY2D.VisualRange == null)
            {
                axisY2D.VisualRange = new Range();
            }
            bool needChanging = false;
            if (minP != float.MaxValue && !float.IsNaN(minP) && maxP != float.MinValue && !float.IsNaN(maxP))
            {
                float minForWholeRange;
                // An existing bound is kept unless the new value lies outside it, and an unset
                // bound takes the new value. Example: a whole range of 0..50 with minP 10 and maxP
                // 80 becomes 0..80.
                if (axisY2D.WholeRange.MinValue != null)
                {
                    minForWholeRange = (float)axisY2D.WholeRange.MinValue;
                    if (minP < minForWholeRange)
                    {
                        minForWholeRange = minP;
                        needChanging = true;
                    }
                }
                else
                {
                    minForWholeRange = minP;
                    needChanging = true;
                }
                float maxForWholeRange;
                if (axisY2D.WholeRange.MaxValue != null)
                {
                    maxForWholeRange = (float)axisY2D.WholeRange.MaxValue;
                    if (maxP > maxForWholeRange)
                    {
                        maxForWholeRange = maxP;
                        needChanging = true;
                    }
                }
                else
                {
                    maxForWholeRange = maxP;
                    needChanging = true;
                }
                // The visual range is reset to the full whole range only when a bound actually
                // moved.
                if (needChanging)
                {
                    axisY2D.WholeRange.SetMinMaxValues(minForWholeRange, maxForWholeRange);
                    axisY2D.VisualRange.SetMinMaxValues(minForWholeRange, maxForWholeRange);
                }
                //postavljanje margina WholeRange-a
                float marginP = Math.Abs(maxForWholeRange - minForWholeRange) * 0.01f;
                // The margin defaults to 1% of the span, so 0..80 gives 0.8. A zero span would
                // give no margin, so a flat value of 0 or 1 gets a margin of 1, and any other flat
                // value v gets 0.1 × v (50 gives 5).
                if (maxForWholeRange == minForWholeRange)
                {
                    //ako je vrednost 1 ili 0 stavljam marginu 1
                    if (maxForWholeRange == 0 || maxForWholeRange == 1)
                    {
                        marginP = 1;
                    }
                    else
                    {
                        marginP = 0.1f * maxForWholeRange;
                    }
                }
                // Automatic side margins are switched off so that the computed margin is applied
                // to both ranges.
                axisY2D.WholeRange.AutoSideMargins = false;
                axisY2D.WholeRange.SideMarginsValue = marginP;
                //postavljanje margina VisualRange-a

                axisY2D.VisualRange.AutoSideMargins = false;
                axisY2D.VisualRange.SideMarginsValue = marginP;

            }
        }
    }
}
