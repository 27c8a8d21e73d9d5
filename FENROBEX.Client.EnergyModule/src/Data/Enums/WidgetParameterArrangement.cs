/*
 * Ways to arrange widget parameters: by time, tariff, shifts or feeders, or stacked versus side by
 * side. The labelled members reuse resource keys from other screens, while Month, Week, Day and
 * Hour carry no label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    /// <summary>
    /// Values are implicit: Time is 0, SideBySide 5, Hour 9.
    /// </summary>
    public enum WidgetParameterArrangement
    {
        [LocalizedDescription("Investigation_Wizard_SelectTimeAndResolutionCaption", "Time")]
        Time,
        [LocalizedDescription("System_TOU_Tariff", "Tariff")]
        Tariff,
        [LocalizedDescription("System_TOU_ShiftsTab_Title", "Shifts")]
        Shifts,
        [LocalizedDescription("Inf_AdvancedSettings_Feeders", "Feeders")]
        Feeders,        
        [LocalizedDescription("EnergyModule_Wizard_WidgetParameterArrangement_Stacked", "Stacked")]
        Stacked,
        [LocalizedDescription("EnergyModule_Wizard_WidgetParameterArrangement_SideBySide", "Side by side")]
        SideBySide,
        // Names the server and other parts use.
        Month,
        Week,
        Day,
        Hour
    }
}
