/*
 * Component tree item with no behaviour of its own: the constructor passes every argument,
 * including the optional check settings, straight to InvestigationComponentTreeItemViewModel.
 */
using System;
using FENROBEX.Client.Investigation.Services;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class IEEE1366ComponentTreeItemVM : InvestigationComponentTreeItemViewModel
    {
        public IEEE1366ComponentTreeItemVM(string serverURL, Guid compID, string compName, Guid chartID, Guid viewID, IInvestigationService investigationService, IsCheckSettings isCheckSettings = null) : base(serverURL, compID, compName, chartID, viewID, investigationService, isCheckSettings)
        {
        }
    }
}
