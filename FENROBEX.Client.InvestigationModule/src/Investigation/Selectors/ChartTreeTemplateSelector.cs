/*
 * Chooses the template for a chart view model's node in a tree view, using the same type-test
 * chain as the chart selector but with its own set of tree templates. Several view-model kinds
 * share a template here, and no property exists for Unipede or IEEE1366 charts. Templates are
 * settable properties filled from markup, and unmatched items get null.
 */
using FENROBEX.Client.Investigation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FENROBEX.Client.Investigation.Selectors {
    public class ChartTreeTemplateSelector : DataTemplateSelector {
        //trend chart template =================
        public DataTemplate TrendTreeChartDataTemplate { get; set; }

        //spectrum =======
        public DataTemplate SpectrumTreeChartDataTemplate { get; set; }

        //events =======
        public DataTemplate EventsTreeChartDataTemplate { get; set; }

        //statistics =====
        public DataTemplate StatisticsTreeChartDataTemplate { get; set; }

        //scatter =======
        public DataTemplate ScatterParametersTreeChartDataTemplate { get; set; }
        /// <summary>
        /// As in the chart selector, parameter and event scatter charts have separate tree
        /// templates.
        /// </summary>
        public DataTemplate ScatterEventsTreeChartDataTemplate { get; set; }

        //Grid =====
        public DataTemplate GridTreeChartDataTemplate { get; set; }

        //Phasor =====
        public DataTemplate PhasorTreeChartDataTemplate { get; set; }
        //Cyclic histogram =====
        public DataTemplate CyclicHistogramTreeChartDataTemplate { get; set; }

        //Summary =====
        public DataTemplate SummaryTreeChartDataTemplate { get; set; }
        //Energy =====
        public DataTemplate EnergyTreeChartDataTemplate { get; set; }
        //Real time trend =====
        public DataTemplate RealTimeTrendTreeChartDataTemplate { get; set; }
        /// <summary>
        /// Real-time phasor and spectrum nodes have dedicated tree templates, while the waveform
        /// kind reuses the real-time trend one.
        /// </summary>
        public DataTemplate RealTimePhasorTreeChartDataTemplate { get; set; }
        public DataTemplate RealTimeSpectrumTreeChartDataTemplate { get; set; }

        /// <summary>
        /// The first matching type test decides the template, and the container is not consulted.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is TrendChartViewModel) {
                return TrendTreeChartDataTemplate;
            } else if (item is SpectrumChartViewModel) {
                return SpectrumTreeChartDataTemplate;
            } else if (item is EventsChartViewModel || item is UnipedeChartViewModel || item is IEEE1366ChartViewModel) {
                return EventsTreeChartDataTemplate;
            } else if (item is StatisticsChartViewModel) {
                return StatisticsTreeChartDataTemplate;
            } else if (item is ScatterParametersChartViewModel) {
                return ScatterParametersTreeChartDataTemplate;
            } else if (item is ScatterEventsChartViewModel) {
                return ScatterEventsTreeChartDataTemplate;
            } else if (item is GridChartViewModel) {
                return GridTreeChartDataTemplate;
            } else if (item is PhasorChartViewModel) {
                return PhasorTreeChartDataTemplate;
            } else if (item is CyclicHistogramChartViewModel) {
                return CyclicHistogramTreeChartDataTemplate;
            }
            else if (item is SummaryChartViewModel)
            {
                return SummaryTreeChartDataTemplate;
            }
            else if (item is EnergyChartViewModel)
            {
                return EnergyTreeChartDataTemplate;
            }
            else if (item is RealTimeTrendChartViewModel) {
                return RealTimeTrendTreeChartDataTemplate;
            } else if (item is RealTimeWaveFormChartViewModel) {
                // Waveform nodes reuse the real-time trend tree template.
                return RealTimeTrendTreeChartDataTemplate;
            } else if (item is RealTimePhasorChartViewModel) {
                return RealTimePhasorTreeChartDataTemplate;
            } else if (item is RealTimeSpectrumChartViewModel) {
                return RealTimeSpectrumTreeChartDataTemplate;
            }

            // Null or unknown items get no template from this selector.
            return null;
        }
    }
}
