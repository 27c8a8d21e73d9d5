/*
 * Trigger kinds shown with localized text, numbered Immediate 0, Schedule 1, Event 2 and
 * Continuous 3. TaskTriggerType orders these kinds differently, with Continuous at 0, so
 * converting between the two enums must go by kind and not by number.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Triggers
{
    public enum FENROBEXTriggerType
    {
        [LocalizedDescriptionAttribute("Common_Tasks_FENROBEXTriggerType_Immediate", "Immediate")]
        Immediate = 0,
        [LocalizedDescriptionAttribute("Common_Tasks_FENROBEXTriggerType_Schedule", "Schedule")]
        Schedule,
        [LocalizedDescriptionAttribute("Common_Tasks_FENROBEXTriggerType_Event", "Event")]
        Event,
        [LocalizedDescriptionAttribute("Common_Tasks_FENROBEXTriggerType_Continuous", "Continuous")]
        Continuous
    }
}
