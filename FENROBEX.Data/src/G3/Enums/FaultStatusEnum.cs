/*
 * Ushort fault codes: 0 means no fault, and each other value equals the error number in its member
 * name.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum FaultStatusEnum : ushort
    {
        [LocalizedDescription("Common_G3_FaultStatus_NoFaults", "No faults")]
        NoFaults = 0,
        /// <summary>
        /// All error members share the Errors label, so displays can't tell them apart; values are
        /// sparse, so 4 or 8 are not members.
        /// </summary>
        [LocalizedDescription("Common_G3_FaultStatus_Errors", "Errors")]
        Error3 = 3,
        [LocalizedDescription("Common_G3_FaultStatus_Errors", "Errors")]
        Error5 = 5,
        [LocalizedDescription("Common_G3_FaultStatus_Errors", "Errors")]
        Error6 = 6,
        [LocalizedDescription("Common_G3_FaultStatus_Errors", "Errors")]
        Error7 = 7,
        [LocalizedDescription("Common_G3_FaultStatus_Errors", "Errors")]
        Error10 = 10
    }
}
