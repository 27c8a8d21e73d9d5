/*
 * Places where a toolbar or its buttons can sit. None is 0, so an unset value means no location;
 * Left, Center and Right follow as 1–3.
 */
namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ToolBarLocation
    {
        None,
        Left,
        Center,
        Right,
        // Names the server and other parts use.
        OverTree,
        /// <summary>
        /// Numbering continues implicitly from OverTree (4) through ByCustomGroup at the end.
        /// </summary>
        Bottom,
        Navigation,
        LeftAligned,
        Submodule_of_MultiSubmoduleSelector,
        LeftBar,
        RightBar,
        MeasurementSortingType_FeederNetwork,
        MeasurementSortingType_Channel,
        MeasurementSortingType_Custom,
        Map,
        Graphics,
        Map2,
        Both,
        Top,
        ModuleButton,
        ByFeeder,
        ByChannel,
        ByCustomGroup
    }
}
