/*
 * Add-on kinds with explicit values: Task 0, Converter 1, Gateway 2.
 */
namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers
{
    public enum AddOnType
    {
        Task = 0,
        Converter = 1,
        Gateway = 2
    }
}
