/*
 * Two refresh states for the system service: Normal or Ignore.
 */
namespace FENROBEX.Client.SystemModule.Enums
{
    public enum SystemServiceRefreshState
    {
        Normal,
        Ignore
    }
}
