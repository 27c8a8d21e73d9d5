/*
 * A byte-backed fault classification by the phases and ground involved. Values 0 to 11 have
 * localized report descriptions and values 12 to 16 have none.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public enum FaultType : byte
    {
        /// <summary>
        /// Auto is 0, so a FaultType that was never assigned reads as Auto.
        /// </summary>
        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_Auto", "Auto")]
        Auto = 0,
        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_aTog", "A to G")]
        aTog = 1,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_bTog", "B to G")]
        bTog = 2,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_cTog", "C to G")]
        cTog = 3,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_aTob", "A to B")]
        aTob = 4,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_bToc", "B to C")]
        bToc = 5,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_cToa", "C to A")]
        cToa = 6,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_aTobTog", "A to B to G")]
        aTobTog = 7,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_bTocTog", "B to C to G")]
        bTocTog = 8,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_cToaTog", "C to A to G")]
        cToaTog = 9,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_aTobToc", "A to B to C")]
        aTobToc = 10,

        /// <summary>
        /// The description reads A to B to C to G, as the member name lists all three phases to
        /// ground.
        /// </summary>
        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultType_aTobTocTog", "A to B to C to G")]
        aTobTocTog = 11,
        /// <summary>
        /// None has no description attribute, like the members after it.
        /// </summary>
        None = 12,
        // Names the server and other parts use.
        BCGCA = 13,
        BCGAB = 14,
        AA0 = 15,
        /// <summary>
        /// Auto_Detect (16) is a separate value from Auto (0), so a comparison against one does not
        /// match the other.
        /// </summary>
        Auto_Detect = 16,
    }
}
