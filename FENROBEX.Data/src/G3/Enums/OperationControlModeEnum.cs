/*
 * Ushort codes for the control target: PF, kVAr or voltage, with values 3 and 4 adding voltage
 * margins to PF or kVAr.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum OperationControlModeEnum : ushort
    {
        /// <summary>
        /// Resource keys use the CompensationMode prefix even though this enum is separate from
        /// CompensationModeEnum.
        /// </summary>
        [LocalizedDescription("Common_G3_CompensationMode_PFControl", "PF Control")]
        PFControl = 0,
        [LocalizedDescription("Common_G3_CompensationMode_kVArControl", "kVAr control")]
        kVArControl = 1,
        [LocalizedDescription("Common_G3_CompensationMode_VoltageControl", "Voltage control")]
        VoltageControl = 2,
        [LocalizedDescription("Common_G3_CompensationMode_PFVoltage", "PF + Voltage Margins")]
        PFVoltage = 3,
        [LocalizedDescription("Common_G3_CompensationMode_KVArVoltage", "KVAr + Voltage Margins")]
        KVArVoltage = 4
    }
}
