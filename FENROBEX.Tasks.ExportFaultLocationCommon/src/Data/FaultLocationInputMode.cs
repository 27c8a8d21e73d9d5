/*
 * A byte-backed choice of how impedances are entered, where only the first four members carry
 * localized report descriptions.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public enum FaultLocationInputMode : byte
    {
        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultLocationInputMode_R1_X1_R0_X0", "R1,X1,R0,X0")]
        R1_X1_R0_X0 = 1,

        /// <summary>
        /// K_Z_Mode has no explicit value, so it takes 2, one more than the member before it.
        /// </summary>
        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultLocationInputMode_K_Z_Mode", "K,Z")]
        K_Z_Mode,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultLocationInputMode_Z1_Z0", "Z1,Z0")]
        Z1_Z0 = 3,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_FaultLocationInputMode_R_X_Rn_Rx", "R,X,RN/R,RX/R")]
        R_X_Rn_Rx = 4,
        // Names the server and other parts use.
        SecondaryAsPercent = 7,
        IMPEDANCE_LOOP = 8,
        K_ANGLE = 9,
        RN_RX = 10,
    }
}
