using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the types of event highlight areas in Scatter event chart
    /// </summary>
    public enum ScatterEventChartTypeEnum
    {
        /// <summary>
        /// CBEMA
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartType_CBEMA", "CBEMA")]
        CBEMA,

        /// <summary>
        /// NRS
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartType_NRS", "NRS")]
        NRS,

        /// <summary>
        /// ITIC
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartType_ITIC", "ITIC")]
        ITIC,

        /// <summary>
        /// IEEE 1668
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartType_IEEE1668", "IEEE1668")]
        IEEE1668,

        /// <summary>
        /// SEMI F47-0706
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartTypeSEMI_F47_0706", "SEMI F47-0706")]
        SEMI_F47_0706,

        /// <summary>
        /// AS 61000 max
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartTypeAS61000Type", "AS 61000.3.100")]
        AS61000,

        /// <summary>
        /// AS 61000 til 1kV
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartTypeAS61000LessThan1KV", "AS 61000.3.100 less than 1 kV")]
        AS61000UNDER1KV,

         /// <summary>
        /// AS 61000 1kV - 6.6kV
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartTypeASFrom1To66KV", "AS 61000.3.100 1-6.6 kV")]
        AS61000FROM1TO66,

        /// <summary>
        /// AS 61000 11kV
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartTypeAS11KV", "AS 61000.3.100 11 kV")]
        AS61000_11,

        /// <summary>
        /// AS 61000 22kV
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartTypeAS22KV", "AS 61000.3.100 22 kV")]
        AS61000_22,

        /// <summary>
        /// AS 61000 66kV
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartTypeAS66KV", "AS 61000.3.100 66 kV")]
        AS61000_66,

        /// <summary>
        /// CUSTOM
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ScatterEventChartType_CUSTOM", "Custom")]
        CUSTOM,
        IEEE1159,
        SemiF47CbemaViolations,
        SemiF47CurveViolations,
        // Names the server and other parts use.
        CBEM,
        AS61000_3100_B1,
        AS61000_3100_B2_B3,
        AS61000_3100_B4,
        AS61000_3107_B1,
        AS61000_330_B2,
        F47_0706,
        SEMI_F47,
        NRS048,
        AS61000_LVD,
        AS61000_MVD_1KV,
        AS61000_MVD_6_6KV,
        AS61000_MVD_11KV,
        AS61000_MVD_66KV,
        IEEE_P1668,
        CustomOption,
        Burst,
        Flicker,
        All,
        CBEMA2,
        ITIC2,
        Interruptions,
        Interruptions2,
        Other,
        CustomScatter,
        Event,
        Sags,
        Swells,
        Unbalances,
        VoltageChanges,
        RapidVoltageChanges,
        Transients,
        Harmonics,
        Inrush,
        Unknown,
        Disturbances,
        DisturbanceDirection,
        AS6100,
        CustomDefinition,
        AllEvents,
        EventsBelow1000V,
        EventsBetween1000V11000V,
        EventsBetween11000V22000V,
        EventAbove66000V,
        Performance,
        Sag,
        Swell,
        Interrupt
    }

    /// <summary>
    /// Specifies list of Scatter event parameter DataGrid column types
    /// </summary>
    public enum ScatterParameterDataGridColumnType
    {
        /// <summary>
        /// Parameter name
        /// </summary>
        [LocalizedDescription("Investigation_ScatterParameterDataGridColumnType_ParameterName", "Parameter Name")]
        ParameterName,

        /// <summary>
        /// Value
        /// </summary>
        [LocalizedDescription("Investigation_ScatterParameterDataGridColumnType_Value", "Value")]
        Value,
    }
}
