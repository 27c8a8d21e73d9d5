using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// An entry of the event selection trees. A group entry (made from an event type) holds its
    /// events in Events; an event entry (made from an event class) has Events null, and a custom
    /// event configuration also carries its EventConfigID (0 for a plain event class).
    /// </summary>
    public class SelectedGroupEvent : NotificationObject, ISelectableGroupItem
    {
        private string _displayName;
        private bool _isEnabled;
        private ObservableCollection<SelectedGroupEvent> _events;

        /// <summary>
        /// A group of the given event type, with no events yet.
        /// </summary>
        public SelectedGroupEvent(EventTypesEnum groupEnum, bool isEnabled)
        {
            GroupEnum = groupEnum;
            Group = groupEnum.Description();
            _displayName = Group;
            _isEnabled = isEnabled;
            _events = new ObservableCollection<SelectedGroupEvent>();
        }

        /// <summary>
        /// A plain event class under the given group.
        /// </summary>
        public SelectedGroupEvent(EventClass eventClass, EventTypesEnum groupEnum, bool isEnabled = true)
            : this(eventClass, 0, eventClass.Description(), groupEnum, isEnabled)
        {
        }

        /// <summary>
        /// A custom event configuration of the given class, shown under its own name.
        /// </summary>
        public SelectedGroupEvent(EventClass eventClass, uint eventConfigID, string eventName, EventTypesEnum groupEnum, bool isEnabled = true)
        {
            Class = eventClass;
            EventConfigID = eventConfigID;
            GroupEnum = groupEnum;
            Group = groupEnum.Description();
            _displayName = eventName;
            _isEnabled = isEnabled;
        }

        /// <summary>
        /// A copy of the entry; a group copy gets its own Events list holding the same events, so
        /// clearing the original afterwards leaves the copy filled.
        /// </summary>
        public SelectedGroupEvent(SelectedGroupEvent other)
        {
            Class = other.Class;
            EventConfigID = other.EventConfigID;
            GroupEnum = other.GroupEnum;
            Group = other.Group;
            _displayName = other.DisplayName;
            _isEnabled = other.IsEnabled;
            if (other.Events != null)
            {
                _events = new ObservableCollection<SelectedGroupEvent>(other.Events);
            }
        }

        public EventClass Class { get; private set; }

        public uint EventConfigID { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public string Group { get; set; }

        public EventTypesEnum GroupEnum { get; set; }

        public ObservableCollection<SelectedGroupEvent> Events
        {
            get { return _events; }
            set
            {
                _events = value;
                RaisePropertyChanged("Events");
            }
        }
    }
}
