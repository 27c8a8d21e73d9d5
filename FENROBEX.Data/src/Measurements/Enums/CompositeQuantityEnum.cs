namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Enumerated representation of composite quantity types.
    /// </summary>
    public enum CompositeQuantityEnum : byte
    {
        /// <summary>Only the sample</summary>
        QSAMPLE,
        /// <summary>Only maximum</summary>
        QMAX,
        /// <summary>Only minimum</summary>
        QMIN,
        /// <summary>Only average</summary>
        QAVG,
        /// <summary>Minimum and maximum</summary>
        QMIN_QMAX,
        /// <summary>Minimum and average</summary>
        QMIN_QAVG,
        /// <summary>Maximum and average</summary>
        QMAX_QAVG,
        /// <summary>Minimum, maximum and average</summary>
        QMIN_QMAX_QAVG,
        /// <summary>Sample, minimum, maximum, and average </summary>
        QSAMPLE_QMIN_QMAX_QAVG,
        /// <summary>Sample, minimum, and maximum</summary>
        QSAMPLE_QMIN_QMAX,
        /// <summary>Sample and average  </summary>
        QSAMPLE_QAVG,
        /// <summary>Only sum</summary>
        QSUM,
        /// <summary>Sum and sample</summary>
        QSUM_QSAMPLE,
        // Names the server and other parts use.
        EnergyOnly,
        MEAN,
        MAX,
        MIN,
        MAX_MEAN,
        MAX_MIN,
        MEAN_MIN,
        MAX_MEAN_MIN,
        SAMPLE,
        SAMPLE_MAX_MEAN,
        SAMPLE_MAX_MEAN_MIN,
        SAMPLE_MIN,
        SUM_SIGN,
        SUM,
        ACTIVE,
        All,
        None,
        UIV,
        UCV,
        UCR,
        UIR,
        UI,
        UIP,
        P,
        V,
        Binary,
        Custom
    };
}
