using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Tasks.Enums
{
    /// <summary>
    /// Stored as a byte, numbered 0 to 4 in declaration order. Its order differs from
    /// FENROBEXTriggerType, so the two cannot be converted by numeric value.
    /// </summary>
    public enum TaskTriggerType : byte
    {
        [LocalizedDescriptionAttribute("Common_Tasks_TaskTriggerType_Continuous", "Continuous")]
        Continuous,
        [LocalizedDescriptionAttribute("Common_Tasks_TaskTriggerType_EventBase", "Event")]
        EventBase,
        [LocalizedDescriptionAttribute("Common_Tasks_TaskTriggerType_Schedule", "Schedule")]
        Schedule,
        /// <summary>
        /// Shown to the user as "No trigger".
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Tasks_TaskTriggerType_Immediate", "No trigger")]
        Immediate,
        [LocalizedDescriptionAttribute("Common_Tasks_TaskTriggerType_None", "None")]
        None,
        // Names the server and other parts use.
        Event,
        Scheduled,
        Nothing,
        Undifined,
        SCHEDULED,
        Manual,
        Time,
        Background,
        OnInstrumentDataReceived,
        Calendar,
        SingleInstance,
        ProfilerTriggered,
        EventTrigger
    }

}
