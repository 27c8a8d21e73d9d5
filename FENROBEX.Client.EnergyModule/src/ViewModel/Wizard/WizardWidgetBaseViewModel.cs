/*
 * Base for the wizard's widget pages, holding the dashboard data, the parent page and the widget
 * data source that a derived page assigns. Setting WidgetSelected also writes the type into that
 * data source, so _widgetDataSource must be set first. IsValid returns true unless a page
 * overrides it.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class WizardWidgetBaseViewModel : BaseNamedViewModel
    {
        protected CustomDashboardDatasource _customDashboardDatasource;
        protected WidgetDataSource _widgetDataSource;
        private Data.Enums.WidgetType _widgetSelected;
        protected SelectWidgetPageWizardViewModel _parent;

        public WizardWidgetBaseViewModel( CustomDashboardDatasource customDashboardDatasource, SelectWidgetPageWizardViewModel parent ) : base(string.Empty)
        {
            _customDashboardDatasource = customDashboardDatasource;
            _parent = parent;
        }

        public Data.Enums.WidgetType WidgetSelected
        {
            get { return _widgetSelected; }
            set
            {
                _widgetSelected = value; 
                _widgetDataSource.WidgetType = value;
            } 
        }

        /// <summary>
        /// Returns the data source instance the page edits, not a copy.
        /// </summary>
        public WidgetDataSource GetOriginWidgetDataSource()
        {
            return _widgetDataSource;
        }

        public virtual bool IsValid()
        {
            return true;
        }
    }
}
