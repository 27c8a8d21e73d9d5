/*
 * Empty Prism notification view model whose constructor takes no arguments and sets no state.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class DaysCaptionRowViewModel : NotificationObject
    {
        public DaysCaptionRowViewModel()
        {
        }
    }
}
