/*
 * View model for one sorting choice of measurement parameters. Its display name and enabled flag
 * raise PropertyChanged through Prism's NotificationObject so that bound views refresh. Its
 * toolbar location and sorting type are fixed once in the constructor.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup
{
    public class MeasurementParameterSortingTypeViewModelCUI : NotificationObject
    {
        private string _displayName;
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                // Raised on every set, even when the new value equals the old one.
                RaisePropertyChanged("DisplayName");
            }
        }
        /// <summary>
        /// Starts enabled, and the constructor takes no flag, so only a later set can disable it.
        /// </summary>
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        public ToolBarLocation Location { get; private set; }
        public MeasurementParameterSortingType SortingType { get; private set; }

        public MeasurementParameterSortingTypeViewModelCUI(string displayName, ToolBarLocation location, MeasurementParameterSortingType sortingType)
        {
            // Goes through the setter, so PropertyChanged fires during construction before any
            // listener can have subscribed.
            DisplayName = displayName;
            Location = location;
            SortingType = sortingType;
        }
    }
}
