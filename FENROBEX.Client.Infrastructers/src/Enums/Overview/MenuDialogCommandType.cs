/*
 * Commands offered by an overview menu dialog. The first six members carry a resource key and
 * English label, so they can be shown as choices. The last three members have no description
 * attribute. Members number implicitly from AddRemoveParameters (0) to Cancel (5).
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums.Overview
{
    public enum MenuDialogCommandType
    {
        [LocalizedDescription("Inf_MenuCommandType_AddRemoveParameters", "Add/Remove parameters")]
        AddRemoveParameters,
        [LocalizedDescription("Inf_MenuCommandType_GroupBlock", "Group block")]
        GroupBlock,
        [LocalizedDescription("Inf_MenuCommandType_UngroupBlock", "Ungroup block")]
        UngroupBlock,
        [LocalizedDescription("Inf_MenuCommandType_ShowConnectingLine", "Show connecting line")]
        ShowConnectingLine,
        [LocalizedDescription("Inf_MenuCommandType_HideConnectingLine", "Hide connecting line")]
        HideConnectingLine,
        [LocalizedDescription("Inf_MenuCommandType_Cancel", "Cancel")]
        Cancel,
        // Names the server and other parts use.
        OverviewElectricalDiagramAddRemoveParameter,
        /// <summary>
        /// Numbering continues implicitly, so OverviewElectricalDiagramAddRemoveParameter is 6 and
        /// this member is 7.
        /// </summary>
        OverviewElectricalDiagramSetConnectingLine,
        OverviewElectricalDiagramHideConnectingLine
    }
}
