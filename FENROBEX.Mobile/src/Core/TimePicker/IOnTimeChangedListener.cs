namespace FENROBEX.Mobile.Core.TimePicker
{
    // The callback interface used to indicate the time has been adjusted.
    public interface IOnTimeChangedListener
    {
        /// <summary>
        /// Seconds are reported as well, which the platform listener does not provide.
        /// </summary>
        void OnTimeChanged(TimePicker view, int hourOfDay, int minute, int seconds);
    }
}
