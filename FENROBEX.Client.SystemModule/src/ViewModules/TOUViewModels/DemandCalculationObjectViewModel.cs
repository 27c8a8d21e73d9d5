/*
 * Base view model for demand calculation objects; it adds nothing to ViewModelBase.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class DemandCalculationObjectViewModel : ViewModelBase
    {
        public DemandCalculationObjectViewModel()
        {
        }
    }
}
