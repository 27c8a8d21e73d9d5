/*
 * Byte-backed time sync modes; Automatic is 0, so it is the default.
 */
namespace FENROBEX.Mobile.Core.Communication
{
    public enum SyncTimeModeEnum : byte { Automatic = (byte)0, Manually = (byte)1 }
}
