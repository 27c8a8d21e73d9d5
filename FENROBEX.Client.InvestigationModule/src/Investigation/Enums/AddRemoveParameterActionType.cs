/*
 * Direction of a parameter change, shared by the add/remove argument structs.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum AddRemoveParameterActionType {
        Add,
        Remove
    }
}
