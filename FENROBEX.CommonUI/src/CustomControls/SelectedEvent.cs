/*
 * Holds one selectable event entry for ISelectableItem consumers: a display name plus three
 * independent flags for enabled state, trigger request and event-log request. The constructor
 * fills all four values, and afterwards each property reads and writes its own backing field
 * directly, with no change notification.
 */
namespace FENROBEX.CommonUI.CustomControls
{
    public class SelectedEvent : ISelectableItem
    {
        private string _displayName;
        private bool _isEnabled;
        private bool _isTriggerRequested;
        private bool _isEventLogRequested;

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
            }
        }
        /// <summary>
        /// Setting this flag leaves IsEventLogRequested and IsEnabled unchanged, so callers must
        /// set each flag on its own.
        /// </summary>
        public bool IsTriggerRequested
        {
            get
            {
                return _isTriggerRequested;
            }
            set
            {
                _isTriggerRequested = value;
            }
        }
        public bool IsEventLogRequested
        {
            get
            {
                return _isEventLogRequested;
            }
            set
            {
                _isEventLogRequested = value;
            }
        }

        //default is enabled.
        public SelectedEvent(string displayName,bool isTriggerRequested,
            bool isEventLogRequested, bool isEnabled = true)
        {
            // Each value goes through its property setter, which stores it unchecked, so a null or
            // empty display name is kept as given.
            DisplayName = displayName;
            IsEnabled = isEnabled;
            IsTriggerRequested = isTriggerRequested;
            IsEventLogRequested = isEventLogRequested;
        }
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void CheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
