/*
 * Byte-backed fetch mode with fixed values Pull = 0 and Push = 1. Its translation keys reuse the
 * ConnectionState prefix.
 */
using FENROBEX.Translator.Utils;
namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Device Fetch Mode
    /// </summary>
    public enum FetchModeEnum : byte
    {
        [LocalizedDescription("Inf_ConnectionState_Pull", "Pull")]
        Pull = 0,
        [LocalizedDescription("Inf_ConnectionState_Push", "Push")]
        Push = 1
    }
}
