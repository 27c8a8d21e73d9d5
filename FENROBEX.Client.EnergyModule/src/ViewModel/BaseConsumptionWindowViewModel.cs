/*
 * Base view model for consumption window entries: a display name, an enabled flag and a billing
 * error tooltip. Each of them raises a property change when set.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class BaseConsumptionWindowViewModel : VisualStateViewModel
    {
        protected string _name;
        private string _billingErrorToolTip;
        private bool _isEnabled = true;


        public BaseConsumptionWindowViewModel()
        {
            
        }

        public BaseConsumptionWindowViewModel(string ViewModuleName)
        {
            DisplayName = ViewModuleName;
        }

        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public virtual string DisplayName

        {
           
            get => _name;
            set
            {
                _name = value;

                RaisePropertyChanged("DisplayName");
            }



        }

      
        public bool IsEnabled
        {
            get => _isEnabled;
            // Enabling clears the tooltip first, so the tooltip's change is raised before
            // IsEnabled's own change. Disabling leaves any existing tooltip in place.
            set
            {
                _isEnabled = value;

                if (_isEnabled)
                {
                    BillingErrorToolTip = string.Empty;
                }

                RaisePropertyChanged("IsEnabled");
            }
        }

        public string BillingErrorToolTip
        {
            get => _billingErrorToolTip;
            set
            {
                _billingErrorToolTip = value;
                RaisePropertyChanged("BillingErrorToolTip");
            }
        }
    }
}
