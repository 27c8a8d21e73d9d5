/*
 * Two calculation modes, Auto and Manual, with fixed values 0 and 1 and localized display
 * descriptions.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public enum CalcMode
    {
        [LocalizedDescription("Inf_ComponentConfiguration_PQ_Energy_CalcMode_Auto", "Auto")]
        Auto = 0,
        [LocalizedDescription("Inf_ComponentConfiguration_PQ_Energy_CalcMode_Manual", "Manual")]
        Manual = 1
    }
}
