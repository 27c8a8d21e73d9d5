/*
 * Contract a wizard uses to save and load component groups through delegates, so the wizard can
 * call them without knowing the dialog-handling class.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Controllers
{
    public interface IWizardDialogController
    {
        Action<IEnumerable<SelectedComponent>, List<ConfigurationParameterBase>, List<ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup.TagViewModel>> SaveComponentsGroupCommand { get; }
        Func<IEnumerable<SelectedComponent>> LoadComponentsGroupCommand { get; }
    }
}
