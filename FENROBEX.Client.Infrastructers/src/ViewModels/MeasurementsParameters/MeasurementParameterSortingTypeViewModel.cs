/*
 * Describes one sorting option for measurement parameters: a label, the toolbar location it
 * belongs to and the sorting type it applies. The label and the enabled state raise change
 * notifications when set. The location and the sorting type are fixed by the constructor.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters
{
    using FENROBEX.CommonUI.Enums;
    using Microsoft.Practices.Prism.ViewModel;
    using FENROBEX.Client.Infrastructers.Enums;

    public class MeasurementParameterSortingTypeViewModel : NotificationObject
    {
        private string _displayName;
        /// <summary>
        /// Starts true, so an option is enabled until a caller turns it off.
        /// </summary>
        private bool _isEnabled = true;

        public MeasurementParameterSortingTypeViewModel(string displayName, ToolBarLocation location, 
            MeasurementParameterSortingType sortingType)         
        {
            // This goes through the property setter, so a change notification is raised even
            // during construction.
            this.DisplayName = displayName;
            this.Location = location;
            this.SortingType = sortingType;
        }

        public string DisplayName 
        {
            get
            {
                return this._displayName;
            }

            set
            {
                this._displayName = value;
                this.RaisePropertyChanged("DisplayName");
            }
        }

        public bool IsEnabled 
        {
            get
            {
                return this._isEnabled;
            }

            set
            {
                this._isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        public ToolBarLocation Location { get; private set; }
      
        public MeasurementParameterSortingType SortingType { get; private set; }
    }
}
