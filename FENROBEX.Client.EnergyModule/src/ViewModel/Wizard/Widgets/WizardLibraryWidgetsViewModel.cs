/*
 * Parameter selection page for a Library widget: it reuses SelectParametersViewModel with the
 * given datasource and parent and marks the selected widget type as Library.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets
{
    public class WizardLibraryWidgetsViewModel : SelectParametersViewModel
    {
        public WizardLibraryWidgetsViewModel(CustomDashboardDatasource customDashboardDatasource,
            WidgetDataSource widgetDataSource,
            SelectWidgetPageWizardViewModel parent) : base(customDashboardDatasource, parent)
        {
            WidgetSelected = WidgetType.Library;
        }
    }
}
