using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// General control mode of the reactive power compensation (RPC) unit
    /// </summary>
    public enum ControlModeEnum : ushort
    {
        /// <summary>
        /// Stop is 1 and Running is 0, so the declared order does not match the numeric order. Code
        /// must compare by name or value, never by position.
        /// </summary>
        [LocalizedDescription("Common_G3_ControlMode_Stop", "Stop")]
        Stop = 1,
        [LocalizedDescription("Common_G3_ControlMode_Running", "Running")]
        Running = 0
    }
}
