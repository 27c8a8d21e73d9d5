/*
 * Picks the WPF DataTemplate for a chart view model by testing the item's runtime type against a
 * fixed chain of view-model classes and returning the template property set for that kind. Every
 * template is a settable property, so the selector can be declared as a markup resource with its
 * templates filled in there. WPF calls SelectTemplate for each item it renders. Any type not in
 * the chain gets null, so no template comes from this selector.
 */
using FENROBEX.Client.Investigation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace FENROBEX.Client.Investigation.Selectors
{
    public class ChartTemplateSelector : DataTemplateSelector
    {
        //trend chart template =================
        public DataTemplate TrendChartDataTemplate { get; set; }

        //spectrum =======
        public DataTemplate SpectrumChartDataTemplate { get; set; }

        //events =======
        public DataTemplate EventsChartDataTemplate { get; set; }

        //statistics =====
        public DataTemplate StatisticsChartDataTemplate { get; set; }

        //scatter =======
        public DataTemplate ScatterParametersChartDataTemplate { get; set; }
        /// <summary>
        /// Scatter charts come in two kinds, parameters and events, and each has its own template.
        /// </summary>
        public DataTemplate ScatterEventsChartDataTemplate { get; set; }

        //Grid =====
        public DataTemplate GridChartDataTemplate { get; set; }

        //Phasor =====
        public DataTemplate PhasorChartDataTemplate { get; set; }
        //Cyclic histogram =====
        public DataTemplate CyclicHistogramChartDataTemplate { get; set; }

        //Summary =====
        public DataTemplate SummaryChartDataTemplate { get; set; }
        //Energy =====
        public DataTemplate EnergyChartDataTemplate { get; set; }
        //Real time trend =====
        public DataTemplate RealTimeTrendChartDataTemplate { get; set; }
        /// <summary>
        /// The real-time phasor and spectrum templates belong to the real-time block. The real-time
        /// waveform view model has no property of its own and is given
        /// RealTimeTrendChartDataTemplate.
        /// </summary>
        public DataTemplate RealTimePhasorChartDataTemplate { get; set; }
        public DataTemplate RealTimeSpectrumChartDataTemplate { get; set; }

        //Unipad =====
        public DataTemplate UnipadChartDataTemplate { get; set; }

        //IEEE1366 =====
        public DataTemplate IEEE1366ChartDataTemplate { get; set; }

        /// <summary>
        /// The first matching `is` test wins, so the order matters if one listed view-model class
        /// derives from another. The container argument is never read.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is TrendChartViewModel)
            {
                return TrendChartDataTemplate;
            }
            else if (item is SpectrumChartViewModel)
            {
                return SpectrumChartDataTemplate;
            }
            else if (item is EventsChartViewModel)
            {
                return EventsChartDataTemplate;
            }
            else if (item is UnipedeChartViewModel)
            {
                // UnipedeChartViewModel is served by the property named UnipadChartDataTemplate.
                return UnipadChartDataTemplate;
            }
            else if (item is StatisticsChartViewModel)
            {
                return StatisticsChartDataTemplate;
            }
            else if (item is ScatterParametersChartViewModel)
            {
                return ScatterParametersChartDataTemplate;
            }
            else if (item is ScatterEventsChartViewModel)
            {
                return ScatterEventsChartDataTemplate;
            }
            else if (item is GridChartViewModel)
            {
                return GridChartDataTemplate;
            }
            else if (item is PhasorChartViewModel)
            {
                return PhasorChartDataTemplate;
            }
            else if (item is CyclicHistogramChartViewModel)
            {
                return CyclicHistogramChartDataTemplate;
            }
            else if (item is SummaryChartViewModel)
            {
                return SummaryChartDataTemplate;
            }
            else if (item is EnergyChartViewModel)
            {
                return EnergyChartDataTemplate;
            }
            else if (item is RealTimeTrendChartViewModel)
            {
                return RealTimeTrendChartDataTemplate;
            }
            else if (item is RealTimePhasorChartViewModel)
            {
                return RealTimePhasorChartDataTemplate;
            }
            else if (item is RealTimeSpectrumChartViewModel)
            {
                return RealTimeSpectrumChartDataTemplate;
            }
            else if (item is RealTimeWaveFormChartViewModel)
            {
                // Waveform view models reuse the real-time trend template.
                return RealTimeTrendChartDataTemplate;
            }
            else if (item is IEEE1366ChartViewModel)
            {
                return IEEE1366ChartDataTemplate;
            }

            // Any other item gets no template, including null, because `null is T` is false for
            // every type.
            return null;
        }
    }
}
