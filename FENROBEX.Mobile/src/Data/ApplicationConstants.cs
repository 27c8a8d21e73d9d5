using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Mobile.Data
{
    /// <summary>
    /// The parameter the real-time grid asks for to learn whether the component sends real-time data: an RMS
    /// value, refreshed every second, in the calculation the app's grids use.
    /// </summary>
    public static class ApplicationConstants
    {
        public const Group GROUP = Group.RMS;
        public const double RTGridDataSyncInterval = 1;
        public const CalculationBase RT_DATA_RESOLUTION = CalculationBase.SPACIAL_CAlCULATE;
        public const QuantityEnum RT_CALCULATION = QuantityEnum.Prm;
    }

    /// <summary>
    /// Where the statistics parameters sit: channel 1 on a device, network 1 / feeder 1 on a server component.
    /// </summary>
    public static class MeasurementCenter
    {
        public static class StatisticChn
        {
            public const uint Rms1 = 1;
        }

        public static class Networks
        {
            public const uint StatisticsParameters = 1;
        }

        public static class NetworkFeeders
        {
            public const uint Statistics = 1;
        }
    }
}
