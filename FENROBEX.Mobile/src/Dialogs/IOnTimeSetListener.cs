using FENROBEX.Mobile.Core.TimePicker;

namespace FENROBEX.Mobile.Dialogs
{
    // A callback interface used to indicate the time has been adjusted.
    public interface IOnTimeSetListener
    {
        /// <summary>
        /// Fired when the user confirms a time, seconds included.
        /// </summary>
        void OnTimeSet(TimePicker view, int hourOfDay, int minute, int seconds);
    }
}
