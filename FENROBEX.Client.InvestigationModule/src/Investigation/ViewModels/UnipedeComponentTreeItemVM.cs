/*
 * Component tree item that adds no members to InvestigationComponentTreeItemViewModel; its
 * constructor passes every argument straight to the base and keeps isCheckSettings optional.
 */
using System;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Investigation.Services;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class UnipedeComponentTreeItemVM : InvestigationComponentTreeItemViewModel
    {
        public UnipedeComponentTreeItemVM(string serverURL, Guid compID, string compName, Guid chartID, Guid viewID, IInvestigationService investigationService, IsCheckSettings isCheckSettings = null)
            : base(serverURL, compID, compName, chartID, viewID, investigationService, isCheckSettings)
        {
        }
    }
}
