/*
 * Enumerations for export-wizard file grouping, metric prefixes, protocol choice and start-event
 * triggering; some members carry LocalizedDescription and others do not, and none of the types
 * holds logic.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Common.Enums
{
    /// <summary>
    /// Values run implicitly from 0: FilePerComponent = 0, FileForAllComponents = 1,
    /// FilePerComponentAllFeedersTogether = 2, FilePerFeeder = 3, Component = 4; only the first two
    /// carry LocalizedDescription.
    /// </summary>
    public enum FilePerComponentSettingEnum : byte
    {
        [LocalizedDescription("Common_ExportWizard_AddTaskWizard_FilePerComponent", "Create file per component")]
        FilePerComponent,

        [LocalizedDescription("Common_ExportWizard_AddTaskWizard_FileforAllComponents", "Create one file for all components")]
        FileForAllComponents,
        // Names the server and other parts use.
        FilePerComponentAllFeedersTogether,
        FilePerFeeder,
        Component
    }

    /// <summary>
    /// Each value matches the power of 1000 of its SI prefix: Kilo = 1 is 1000^1, Mega = 2 is 10^6,
    /// and Pico = -4 is 1000^-4 = 10^-12; Default = 0 stands for a factor of 1 and is also what an
    /// unassigned field holds.
    /// </summary>
    public enum MetricPrefix : int
    {
        [LocalizedDescription("Common_MetricPrefix_Pico", "p")]
        Pico = -4,
        [LocalizedDescription("Common_MetricPrefix_Nano", "n")]
        Nano = -3,
        [LocalizedDescription("Common_MetricPrefix_Micro", "μ")]
        Micro = -2,
        [LocalizedDescription("Common_MetricPrefix_Milli", "m")]
        Milli = -1,
        [LocalizedDescription("Common_MetricPrefix_Default", "")]
        Default = 0,
        [LocalizedDescription("Common_MetricPrefix_Kilo", "k")]
        Kilo = 1,
        [LocalizedDescription("Common_MetricPrefix_Mega", "M")]
        Mega = 2,
        [LocalizedDescription("Common_MetricPrefix_Giga", "G")]
        Giga = 3,
        [LocalizedDescription("Common_MetricPrefix_Tera", "T")]
        Tera = 4,
        [LocalizedDescription("Common_MetricPrefix_Peta", "P")]
        Peta = 5,
        [LocalizedDescription("Common_MetricPrefix_Exa", "E")]
        Exa = 6,
        [LocalizedDescription("Common_MetricPrefix_Zetta", "Z")]
        Zetta = 7,
        [LocalizedDescription("Common_MetricPrefix_Yotta", "Y")]
        Yotta = 8,
    }

    /// <summary>
    /// Binary is implicitly 1, so an unassigned ProtocolType reads as XML.
    /// </summary>
    public enum ProtocolType
    {
        XML = 0,
        Binary
    }

    /// <summary>
    /// Start = 0, End = 1 and Both = 2 carry descriptions; the rest continue implicitly from
    /// AllTriggers = 3 to TripFlagAndValue = 9.
    /// </summary>
    public enum StartEventTriggerType : byte
    {
        [LocalizedDescription("Common_ExportWizard_AddTaskWizard_RunOnlyOnStartEvent", "Run only on start event")]
        Start,
        [LocalizedDescription("Common_ExportWizard_AddTaskWizard_RunOnlyOnEndEvent", "Run only on end event")]
        End,
        [LocalizedDescription("Common_ExportWizard_AddTaskWizard_RunOnStartAndEndEvent", "Run on both")]
        Both,
        AllTriggers,
        UseFirstEvent,
        // Names the server and other parts use.
        Threshold,
        WithoutStartEvent,
        OnlyStartEvent,
        All,
        TripFlagAndValue
    }
}
