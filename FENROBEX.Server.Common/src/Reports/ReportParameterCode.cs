namespace FENROBEX.Server.Common.Reports
{
    /// <summary>
    /// Codes for report parameters at the FENROBEX level.
    /// </summary>
    public enum ReportParameterCode
    {
        /// <summary>
        /// Software version number.
        /// </summary>
        VERSION,
        /// <summary>
        /// Service URL.
        /// </summary>
        URL,
        /// <summary>
        /// Virtual component name.
        /// </summary>
        VIRTUAL_NAME,
        /// <summary>
        /// Time zone offset.
        /// </summary>
        UTC_OFFSET,
        /// <summary>
        /// Report start time.
        /// </summary>
        START_TIME,
        /// <summary>
        /// Report end time.
        /// </summary>
        END_TIME,
        /// <summary>
        /// Target child report components.
        /// </summary>
        TARGET_COMPONENTS,
        /// <summary>
        /// Nominal voltage value.
        /// </summary>
        NOMINAL_VOLTAGE,
        /// <summary>
        /// Base frequency.
        /// </summary>
        BASE_FREQUENCY,
        /// <summary>
        /// Report font family name.
        /// </summary>
        REPORT_FONT_FAMILY_NAME,
        /// <summary>
        /// Primary voltage value.
        /// </summary>
        PRIMARY_VOLTAGE_VALUE,
        /// <summary>
        /// Primary current value.
        /// </summary>
        PRIMARY_CURRENT_VALUE,
        /// <summary>
        /// Report purpose.
        /// </summary>
        PURPOSE,
        /// <summary>
        /// List of customers.
        /// </summary>
        CUSTOMERS,
        /// <summary>
        /// Event type code selection.
        /// </summary>
        EVENT_TYPE_CODE,
        /// <summary>
        /// Event max deviation.
        /// </summary>
        EVENT_MAX_DEVIATION,
        /// <summary>
        /// Event max value.
        /// </summary>
        EVENT_MAX_VALUE,
        /// <summary>
        /// Event severity level.
        /// </summary>
        EVENT_SEVERITY,
        /// <summary>
        /// Event ID.
        /// </summary>
        EVENT_ID,
        /// <summary>
        /// Phase descriptor.
        /// </summary>
        PHASES_MASK,
        /// <summary>
        /// Type of network.
        /// </summary>
        NETWORK_TYPE,
        /// <summary>
        /// Monitor phase.
        /// </summary>
        MONITOR_PHASE,
        /// <summary>
        /// Monitor line.
        /// </summary>
        MONITOR_LINE,
        /// <summary>
        /// Monitor place.
        /// </summary>
        MONITOR_PLACE,
        /// <summary>
        /// Time of site monitoring.
        /// </summary>
        MONITOR_TIME,
        /// <summary>
        /// Minimum short circuit capacity.
        /// </summary>
        MIN_SHORT_CAPACITY,
        /// <summary>
        /// Customer agreement capacity.
        /// </summary>
        CUSTOMER_AGREEMENT_CAPACITY,
        /// <summary>
        /// Daily compliance section flag.
        /// </summary>
        SECTION_DAILY_COMPLIANCE,
        /// <summary>
        /// Frequency section flag.
        /// </summary>
        SECTION_FREQUENCY_ON,
        /// <summary>
        /// Flicker section flag.
        /// </summary>
        SECTION_FLICKER_ON,
        /// <summary>
        /// Unbalance section flag.
        /// </summary>
        SECTION_UNBALANCE_ON,
        /// <summary>
        /// Harmonics section flag.
        /// </summary>
        SECTION_HARMONICS_ON,
        /// <summary>
        /// Events section flag.
        /// </summary>
        SECTION_EVENTS_ON,
        /// <summary>
        /// Voltage section flag.
        /// </summary>
        SECTION_VOLTAGE_ON,
        /// <summary>
        /// Instrumentation and measurements section flag.
        /// </summary>
        SECTION_INSTRUMENT_AND_MEASUREMENT_ON,
        /// <summary>
        /// Supply reliability section flat.
        /// </summary>
        SECTION_SUPPLY_RELIABILITY_ON,
        /// <summary>
        /// Name of site monitored.
        /// </summary>
        SITE_VIRTUAL_NAME,
        /// <summary>
        /// PT (potential transformer) ratio.
        /// </summary>
        PT,
        /// <summary>
        /// CT (current transformer) ratio.
        /// </summary>
        CT,
        /// <summary>
        /// List of supplied devices.
        /// </summary>
        SUPPLIED_DEVICE_CAPACITY,
        /// <summary>
        /// Measurement units.
        /// </summary>
        UNITS,
        /// <summary>
        /// Unknown parameter code.
        /// </summary>
        Unknown
    }
}
