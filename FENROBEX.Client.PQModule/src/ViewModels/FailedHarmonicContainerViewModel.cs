/*
 * Pairs a harmonic number with the table of rule rows for that harmonic, so each harmonic can be
 * listed in its own section.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class FailedHarmonicContainerViewModel
    {
        public FailedHarmonicContainerViewModel(int harmonic, RuleTableBaseViewModel harmonics)

        {
            Harmonic = harmonic;
            Harmonics = harmonics;
        }
        public int Harmonic { get; set; }

        public RuleTableBaseViewModel Harmonics { get; set; }
    }
}
