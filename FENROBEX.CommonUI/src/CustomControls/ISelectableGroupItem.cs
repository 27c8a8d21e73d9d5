/*
 * Selectable item that also carries a group name, a group event type and an observable list of
 * events for binding.
 */
using System.Collections.ObjectModel;

namespace FENROBEX.CommonUI.CustomControls
{
    public interface ISelectableGroupItem
    {
        string DisplayName { get; set; }
        bool IsEnabled { get; set; }
        string Group { get; set; }
        FENROBEX.Data.Events.Enums.EventTypesEnum GroupEnum { get; set; }
        ObservableCollection<SelectedGroupEvent> Events { get; set; }
    }
}
