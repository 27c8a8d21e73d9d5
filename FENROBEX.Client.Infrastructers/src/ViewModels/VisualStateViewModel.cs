/*
 * Holds a wizard's visual state and a notification message for binding, and raises a change
 * notification on every set; the state starts as Closed.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public class VisualStateViewModel : NotificationObject
    {
        public VisualStateViewModel()
        {
            _wizardVisualState = WizardVisualState.Closed;
        }
        
        /// <summary>
        /// VisualState
        /// </summary>
        protected WizardVisualState _wizardVisualState;
        public WizardVisualState VisualState
        {
            get
            {
                return _wizardVisualState;
            }
            set
            {
                // Raises the notification even when the new value equals the old one;
                // NotificationMessage below behaves the same way.
                _wizardVisualState = value;
                this.RaisePropertyChanged("VisualState");
            }
        }

        /// <summary>
        /// NotificationMessage
        /// </summary>
        protected string _notificationMessage;
        public string NotificationMessage
        {
            get
            {
                return _notificationMessage;
            }
            set
            {
                _notificationMessage = value;
                this.RaisePropertyChanged("NotificationMessage");
            }
        }
    }
}
