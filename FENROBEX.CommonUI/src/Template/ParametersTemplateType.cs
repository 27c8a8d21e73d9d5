/*
 * Lists template types; only Event, File, Report and Investigation carry LocalizedDescription
 * labels, and File's key reads Unit while Event's reads Events.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    /// Template types
    /// </summary>
    public enum ParametersTemplateType
    {
        [LocalizedDescription("Common_TemplateType_Events", "Events")]
        Event,
        [LocalizedDescription("Common_TemplateType_Unit", "File")]
        File, 
        [LocalizedDescription("Common_TemplateType_Report", "Report")]
        Report,
        [LocalizedDescription("Common_TemplateType_Investigation", "Investigation")]
        Investigation,
        /// <summary>
        /// Unlabeled members follow implicitly, so LibraryTemplate is 4 and PQEvent is 15.
        /// </summary>
        LibraryTemplate,
        // Names the server and other parts use.
        Parameters,
        DisturbancesParameters,
        Channels,
        Touples,
        Feeder,
        EventTemplate,
        StatisticTemplate,
        GraphTemplate,
        FileExtentions,
        InvestigationObject,
        PQEvent
    }
}
