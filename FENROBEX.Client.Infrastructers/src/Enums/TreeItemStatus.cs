/*
 * Status of a tree item; Valid is 0, the default.
 */
namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum TreeItemStatus
    {
        Valid, Warning, Error
    }
}
