/*
 * Enumerates three usage states: Standard, UsedByComponents and None.
 */
namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public enum TagValueUsedState
    {
        Standard,
        UsedByComponents,
        None
    }
}
