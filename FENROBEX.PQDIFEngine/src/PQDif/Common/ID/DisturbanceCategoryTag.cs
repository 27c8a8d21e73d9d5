namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Disturbance category tag for IEEE 1159
    /// </summary>
    public enum DisturbanceCategoryTag
    {
        /// <summary>
        /// No disturbance
        /// </summary>
        ID_DISTURB_1159_NONE = 0,
        /// <summary>
        /// Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT,
        /// <summary>
        /// 2 Elemenet Delta
        /// </summary>
        ID_2ELEMENT_DELTA,
        /// <summary>
        /// Impulsive
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE,
        /// <summary>
        ///  Impulsive-Nanosecond-Range Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO,
        /// <summary>
        ///  Impulsive-Microsecond-Range Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO,
        /// <summary>
        /// Impulsive-Millisecond-Range Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI,
        /// <summary>
        /// Impulsive-Microsecond-DurationRange Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO1,
        /// <summary>
        /// Impulsive-Miillisecond-Duration-Range Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI1,
        /// <summary>
        /// Oscillatory
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY,
        /// <summary>
        /// Oscillatory-Low-Frequency-Range (&lt; 5Khz) Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ,
        /// <summary>
        /// Oscailatory-Medium-Frequency-Range (5-500kHz) Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ,
        /// <summary>
        /// Oscillatory-High-Frequency-Range (500kHz-5MHz) Transient
        /// </summary>
        ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ,
        /// <summary>
        /// Shortdur
        /// </summary>
        ID_DISTURB_1159_SHORTDUR,
        /// <summary>
        /// Shortdur-Instant
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_INSTANT,
        /// <summary>
        /// Shortdur-Instant-Sag
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_INSTANT_SAG,
        /// <summary>
        /// Shortdur-Instant-Swell
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL,
        /// <summary>
        /// Shortdur-Moment
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_MOMENT,
        /// <summary>
        /// Shortdur-Moment-Interrupt
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT,
        /// <summary>
        /// Shortdur-Moment-Sag
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_MOMENT_SAG,
        /// <summary>
        /// Shortdur-Moment-Swell
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL,
        /// <summary>
        /// Shortdur-Temporary
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_TEMP,
        /// <summary>
        /// Shortdur-Temporary-Interrupt
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT,
        /// <summary>
        /// Shortdur-Temporary-Saga
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_TEMP_SAG,
        /// <summary>
        /// SHortdur-Temporary-Swell
        /// </summary>
        ID_DISTURB_1159_SHORTDUR_TEMP_SWELL,
        /// <summary>
        /// Longdur
        /// </summary>
        ID_DISTURB_1159_LONGDUR,
        /// <summary>
        /// Longdur-Interrupt
        /// </summary>
        ID_DISTURB_1159_LONGDUR_INTERRUPT,
        /// <summary>
        /// Longdur-Sag
        /// </summary>
        ID_DISTURB_1159_LONGDUR_SAG,
        /// <summary>
        /// Longdur-Swell
        /// </summary>
        ID_DISTURB_1159_LONGDUR_SWELL,
        /// <summary>
        /// Imbalance
        /// </summary>
        ID_DISTURB_1159_IMBALANCE,
        /// <summary>
        /// PowerFreqVariation
        /// </summary>
        ID_DISTURB_1159_POWERFREQVARIATION,
        /// <summary>
        /// VoltageFluctuation
        /// </summary>
        ID_DISTURB_1159_VOLTAGEFLUCTUATION,
        /// <summary>
        /// WaveDistort
        /// </summary>
        ID_DISTURB_1159_WAVEDISTORT,
        /// <summary>
        /// WaveDistort-DCOffset
        /// </summary>
        ID_DISTURB_1159_WAVEDISTORT_DCOFFSET,
        /// <summary>
        /// WaveDistortion-Harmonic
        /// </summary>
        ID_DISTURB_1159_WAVEDISTORT_HARMONIC,
        /// <summary>
        /// Wavedistortion-Interhharmonic
        /// </summary>
        ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC,
        /// <summary>
        /// Wavedistortion-Noise
        /// </summary>
        ID_DISTURB_1159_WAVEDISTORT_NOISE,
        /// <summary>
        /// Wavedistoriton-Notching
        /// </summary>
        ID_DISTURB_1159_WAVEDISTORT_NOTCHING
    }
}
