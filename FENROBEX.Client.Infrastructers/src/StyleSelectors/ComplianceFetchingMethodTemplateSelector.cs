/*
 * Picks the template for a grid cell from the value held in its edit cell data. A missing value,
 * or an empty MeasurementParameterSettingsViewModel, gets the empty template. Settings that are
 * auto-calculated or have a single option get the auto template, and any other settings model gets
 * the full fetching-method template. A SelectCalculateParameterViewModule gets the recalculation
 * indicator. Each template is found by key in the resources reachable from the container element.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup;

namespace FENROBEX.Client.Infrastructers.StyleSelectors
{
    public class ComplianceFetchingMethodTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var containerElement = container as System.Windows.FrameworkElement;
            
            var measurementParameterSettingsViewModel = item as EditGridCellData;

            // The branches test the cell's bound Value, not the item itself, so the template
            // follows whatever the row currently holds in this column.
            if (measurementParameterSettingsViewModel.Value == null)
            {
                if (containerElement != null)
                    return containerElement.FindResource("EmptyFetchingMethodTemplate") as System.Windows.DataTemplate;
            }
            else if (measurementParameterSettingsViewModel.Value is MeasurementParameterSettingsViewModel)
            {
                var configurationComplianceViewModel = measurementParameterSettingsViewModel.Value as MeasurementParameterSettingsViewModel;
                if (containerElement != null)
                {
                    if (configurationComplianceViewModel.IsEmpty)
                    {
                        return containerElement.FindResource("EmptyFetchingMethodTemplate") as System.Windows.DataTemplate;
                    }
                    else if (configurationComplianceViewModel.IsAutoCalc || configurationComplianceViewModel.HasOnlyOneOption)
                    {
                        return containerElement.FindResource("FetchingAutoMethodTemplate") as System.Windows.DataTemplate;
                    }

                    return containerElement.FindResource("FetchingMethodTemplate") as System.Windows.DataTemplate;
                }
            }
            else if (measurementParameterSettingsViewModel.Value is SelectCalculateParameterViewModule)
            {
                return containerElement.FindResource("RecalcDataIndicatorDataTemplate") as System.Windows.DataTemplate;
            }

            // Any other value type, or a container that is not a FrameworkElement in the first two
            // branches, yields null, so no template is chosen here.
            return null;
        }
    }
}
