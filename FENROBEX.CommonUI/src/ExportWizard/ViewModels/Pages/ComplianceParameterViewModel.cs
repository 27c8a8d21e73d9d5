/*
 * Holds one selectable parameter as a code, its display text and a selection flag; the properties
 * raise no change notifications, so values set in code after binding do not reach the view.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Translator;
using System.ComponentModel;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class ComplianceParameterViewModel
    {
        public string DisplayName { get; set; }
        public string ParamCode { get; set; }
        public bool IsSelected { get; set; }


        public ComplianceParameterViewModel(string code, string displayName, bool isSelected = false)
        {
            ParamCode = code;
            DisplayName = displayName;
            IsSelected = isSelected;
        }
    }
}
