/*
 * Lists template topologies; the first six members take implicit values 0 to 5 and carry
 * LocalizedDescription labels.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    /// Define the topology types.
    /// </summary>
    public enum TemplateTopologyEnum
    {
        [LocalizedDescription("Common_TemplateTopologyEnum_NO_TOPOLOGY", "No topology")] NO_TOPOLOGY,
        [LocalizedDescription("Common_TemplateTopologyEnum_SINGLE_LN", "Single LN")] SINGLE_LN,
        [LocalizedDescription("Common_TemplateTopologyEnum_TRSPLIT_LLN", "2 Phase TR")] TRSPLIT_LLN,
        [LocalizedDescription("Common_TemplateTopologyEnum_WYE", "Wye")] WYE,
        [LocalizedDescription("Common_TemplateTopologyEnum_SINGLE_LL", "Single LL")] SINGLE_LL,
        [LocalizedDescription("Common_TemplateTopologyEnum_DELTA", "Delta")] DELTA,
        /// <summary>
        /// DEFAULT is set to 7, leaving 6 unassigned; its label key ends in ALL and reads Any, yet
        /// ALL below is the separate value 10.
        /// </summary>
        [LocalizedDescription("Common_TemplateTopologyEnum_ALL", "Any")] DEFAULT = 7,
        // Names the server and other parts use.
        FEEDER = 8,
        V = 9,
        ALL = 10
    }
}
