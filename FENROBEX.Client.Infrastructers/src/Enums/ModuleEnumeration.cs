/*
 * Four application modules with implicit values, PQ = 0 through Tasks = 3.
 */
namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ModuleEnumeration
    {
        PQ,
        Setup,
        Investigation,
        Tasks
    }
}
