/*
 * Wraps one PhaseMeasurementEnum value for selection lists, using its translated Description as
 * the display name.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets
{
    public class PhaseViewModel : BaseNamedViewModel
    {
        public PhaseViewModel(PhaseMeasurementEnum phase) : base(phase.Description())
        {
            Phase = phase;
        }

        public PhaseMeasurementEnum Phase { get; private set; }
    }
}
