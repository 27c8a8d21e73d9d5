/*
 * Base for investigation view models, providing an overridable no-op cleanup hook, a selection
 * flag that raises change notification, and a lock flag set only for the home investigation type.
 */
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class InvestigationViewModelBase : BaseNamedViewModel
    {
        private bool _isSelected;

        public InvestigationViewModelBase(): base("") { }

        public virtual void CleanUp()
        {

        }

        public bool IsLocked
        {
            get
            {
                // The `is` check matches by runtime type, so subclasses of
                // HomeInvestigationViewModel also report locked.
                if (this is HomeInvestigationViewModel)
                {
                    return true;
                }
                return false;
            }
        }

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // The notification is raised on every set, even when the value is unchanged.
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
