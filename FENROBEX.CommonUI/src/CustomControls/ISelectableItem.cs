/*
 * Minimal contract for a list item with a label and an enabled flag.
 */
namespace FENROBEX.CommonUI.CustomControls
{
    public interface ISelectableItem
    {
        string DisplayName { get; set; }
        bool IsEnabled { get; set; }
    }
}
