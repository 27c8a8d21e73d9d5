/*
 * Contract for the energy module's dashboard and export actions: adding a widget through the
 * dashboard wizard, creating a custom dashboard, and export commands that take layout providers
 * and an export data type and return a PQZStatus.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.EnergyModule
{
    public interface IEnergyController
    {
        bool AddWidgetToDashboardWizard(CustomDashboardDatasource customDashboardDatasource, Guid? widgetID = null);

        CustomDashboardDatasource AddNewCustomDashboard();

        Func<IChartLayoutProvider, ExportDataType, PQZStatus> ExportChartDataCommand { get; }
        Func<List<IChartLayoutProvider>, List<IWidgetBillingLayoutProvider>, List<IWidgetTableLayoutProvider>, List<IWidgetCommonLayoutProvider>, List<int>, ExportDataType, PQZStatus> ExportWidgetDataCommand { get; }
    }
}
