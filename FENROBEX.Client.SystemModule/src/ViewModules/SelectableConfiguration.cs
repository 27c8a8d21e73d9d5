/*
 * Wraps a dynamic configuration for a selection list, adding IsSelected and IsEnabled flags that
 * raise change notifications on every set.
 */
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.ViewModules;
using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class SelectableConfiguration : NotificationObject
    {
        private bool isSelected;
        private bool isEnabled = true;

        public SelectableConfiguration(IDynamicConfiguration configuration, bool isSelected = false, bool isEnabled = true)
        {
            Configuration = configuration;
            IsSelected = isSelected;
            IsEnabled = isEnabled;
            // DisplayName is captured once here, so it does not follow later changes to the
            // configuration or a reassigned Configuration. A null configuration throws at this
            // dereference.
            DisplayName = configuration.DisplayName;
        }

        public IDynamicConfiguration Configuration
        { 
            get;
            set;
        }

        public string DisplayName
        {
            get;
            private set;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
    }
}
