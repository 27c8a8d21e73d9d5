/*
 * Groups SelectedGroupEvent items under one EventTypesEnum value, starting with an empty
 * collection and a DisplayName taken from the value's Description() at construction. Changing
 * EventType later does not update DisplayName.
 */
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using System.Collections.ObjectModel;

namespace FENROBEX.CommonUI.CustomControls.SelectItems
{
    public class EventTypeGroup
    {
        private string _displayName;

        public EventTypesEnum EventType { get; set; }
        public ObservableCollection<SelectedGroupEvent> Events { get; set; }

        public string DisplayName { get { return _displayName; } set { _displayName = value; } }


        public EventTypeGroup(EventTypesEnum eventType)
        {
            EventType = eventType;
            DisplayName = eventType.Description();

            Events = new ObservableCollection<SelectedGroupEvent>();
        }
    }
}
