/*
 * Names the states of deactivating a license, one of which is SaveOffline.
 */
namespace FENROBEX.Client.SystemModule.Enums
{
    public enum DeactivateLicenseState
    {
        SelectDeactivationMode,
        Deactivation,
        Finish,
        SaveOffline
    }
}
