using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// View Model used to display a selectable Event type.
    /// </summary>
    public class SelectedEventViewModel : SelectableItem
    {
        /// <summary>
        /// Construcotr.
        /// </summary>
        /// <param name="value">Event type for the ViewModel.</param>
        public SelectedEventViewModel(EventClass value) : base("", true, false)
        {
            // The base is given an empty name, and DisplayName is then set from the enum's
            // description, so the list shows the descriptive text.
            Value = value;
            DisplayName = EnumHelper.Description(value);
        }

        public EventClass Value { get; set; }
    }
}
