using Google.Android.Material.Snackbar;

namespace FENROBEX.Mobile.Core
{
    /// <summary>
    /// How long a device screen's snackbar stays: the short default.
    /// </summary>
    public static class DurationInterval
    {
        public const int DefaultVal = Snackbar.LengthShort;
    }

    /// <summary>
    /// The fraction digits a device time is shown with.
    /// </summary>
    public static class PQWordDataService
    {
        public static class PrefixSuffixAccessPoint
        {
            public const int Suffix = 0;
        }
    }

    /// <summary>
    /// The channels of a portable device's voltage inputs; the reference voltage is set on the neutral's.
    /// </summary>
    public enum ChannelsEnum
    {
        Neutro = 4
    }
}
