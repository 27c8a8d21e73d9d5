/*
 * Visual states for items. No values are explicit, so Deleted is 0 and the default, and None is 3.
 */
namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ItemVisualState
    {
        Deleted,
        Added,
        Changed,
        None,
        // Names the server and other parts use.
        NewItem,
        Removed,
        Updated,
        Normal,
        NotChanged,
        DataModified,
        Unpermitted,
        Invalid,
        Standard,
        New,
        Modified,
        Delete,
        Edited,
        Editable
    }
}
