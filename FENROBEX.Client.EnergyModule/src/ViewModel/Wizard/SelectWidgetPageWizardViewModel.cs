/*
 * Backs the widget page, where the user picks a widget type. Each pick builds a fresh
 * type-specific workspace view model that shares the dashboard data source and is given this page.
 * The page is valid only while a workspace exists and reports itself valid. The owning wizard
 * reads the configured widget from that workspace when it finishes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectWidgetPageWizardViewModel : WizardPageBase
    {
        private CustomDashboardDatasource _customDashboardDatasource;
        private WidgetDataSource _widgetDataSource;
        private WidgetType _widgetType;
        /// <summary>
        /// Set once in the constructor to the wizard that created this page.
        /// </summary>
        public AddEnergyWizardViewModel Parent { get; private set; }

        public bool ParameterEditingMode { get; private set; }



        /// <summary>
        /// An existing widget source selects its own WidgetType, which builds the matching
        /// workspace; without one a trends widget is assumed. The source kept here is not replaced
        /// when the type changes later.
        /// </summary>
        public SelectWidgetPageWizardViewModel(CustomDashboardDatasource ds, WidgetDataSource widgetDataSource, AddEnergyWizardViewModel parent, bool parameterEditingMode = false) :
            base(TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_AddEnergyWizard_Widgets", "Widgets"))
        {
            this._customDashboardDatasource = ds;
            Parent = parent;

            if (widgetDataSource != null)
            {
                this._widgetDataSource = widgetDataSource;
                this.SelectedWidget = widgetDataSource.WidgetType;
            }
            else
            {
                widgetDataSource = new WidgetTrendsData();
                this._widgetDataSource = widgetDataSource;
                this.SelectedWidget = WidgetType.Trends;
            }

            // Parameter editing only changes the page caption here.
            if (parameterEditingMode == true)
            {
                this.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Inf_MenuCommandType_AddRemoveParameters", "Add/Remove parameters");
            }

            ParameterEditingMode = !parameterEditingMode;
            RaisePropertyChanged("ParameterEditingMode");
        }



        /// <summary>
        /// All WidgetType values except Library, built as a new list on each get.
        /// </summary>
        public IEnumerable<ValueAndDescription> WidgetsTypes
        {
            get
            {
                var all = EnumHelper.GetAllValuesAndDescriptions<WidgetType>().ToList();
                all.RemoveAll(x => (WidgetType)x.Value == WidgetType.Library);
                return all;
            }
        }

        /// <summary>
        /// Returns the source given to the constructor, or the trends default, whatever
        /// SelectedWidget is now.
        /// </summary>
        public WidgetDataSource GetOriginalWidgetDataSource()
        {
            return this._widgetDataSource;
        }

        public WidgetType SelectedWidget
        {
            get
            {
                return this._widgetType;
            }
            // Every assignment, even of the same type, discards the previous workspace and its
            // settings. Only Workspace is announced, not SelectedWidget.
            set
            {
                this._widgetType = value;
                this.Workspace = CreateWorkspace(this._widgetType);
                RaisePropertyChanged("Workspace");
            }
        }

        /// <summary>
        /// Library and any unlisted type give null, which makes IsValid return false.
        /// </summary>
        private WizardWidgetBaseViewModel CreateWorkspace(WidgetType widgetType)
        {
            switch (widgetType)
            {
                case WidgetType.Trends:
                    return new WizardTrendsWidgetViewModel(this._customDashboardDatasource, this);
                case WidgetType.Bars:
                    return new WizardBarsWidgetViewModel(this._customDashboardDatasource, this);
                case WidgetType.Pie:
                    return new WizardPieWidgetViewModel(this._customDashboardDatasource, this);
                case WidgetType.Table:
                    return new WizardTableWidgetViewModel(this._customDashboardDatasource, this);
                case WidgetType.Billing:
                    return new WizardBillingWidgetViewModel(this._customDashboardDatasource, this);
                default:
                    return null;
            }
        }

        public WizardWidgetBaseViewModel Workspace { get; private set; }

        #region Base

        public override bool IsValid()
        {
            // Short-circuits, so a null workspace is never asked to validate.
            return base.IsValid() && Workspace != null && Workspace.IsValid();
        }

        #endregion


    }

}
