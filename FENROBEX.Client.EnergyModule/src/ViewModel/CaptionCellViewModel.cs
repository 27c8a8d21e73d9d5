/*
 * Keeps one caption string for a consumption cell: the constructor sets it, and the Caption
 * property reads or replaces it without raising any change notification.
 */
namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class CaptionCellViewModel : ConsumptionCellBaseViewModel
    {
        private string _caption;

        public CaptionCellViewModel(string caption)
        {
            _caption = caption;
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
            }
        }
    }
}
