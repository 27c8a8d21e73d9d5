/*
 * Contract for a selectable item with position offsets; IsSelected is read-only here and changes
 * through SetSelection.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public interface ISelectable
    {
        bool IsSelected { get; }

        void SetSelection(bool selectFlag);

        double OffsetX { get; set; }
        double OffsetY { get; set; }

        bool IsSelectedFromUserControl { get; set; }
    }
}
