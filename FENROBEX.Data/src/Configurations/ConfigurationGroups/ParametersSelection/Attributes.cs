using System;
using System.Collections.Generic;
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection
{
    /// <summary>
    ///     Each Parameter in Parameters Selection configuration has several attributes through  them can be define different
    ///     features and characteristics of each PQ parameter.
    ///     Attributes class contains all attributes that a Parameter may have.
    ///     As the same as PQsof a Parameter is configurable by the enabling and disabling them using this attributes class.
    /// </summary>
    public enum Attributes
    {
        /// <summary>
        ///  Main Header of the configuration. 
        /// </summary>
        ParametersSelection,
        /// <summary>
        ///  Each Group contains all PQParameters that has the same source. The source can be Calculated or Fetched.
        /// </summary>
        Group,
        /// <summary>
        ///  Code of each Parameter.
        /// </summary>
        ParameterCode,
        /// <summary>
        /// Holds an AvailableFetchingMethodsEnum value.
        /// </summary>
        AvailableFetchingMethods,
        /// <summary>
        ///  Define if a Parameter is enabled 
        /// </summary>
        IsChecked,
        /// <summary>
        ///  Define if the source of a Parameter is Fetch or Calculated.
        /// </summary>
        SourceType,
        /// <summary>
        ///  Define if a Parameter configuration on/off (true/false)
        /// </summary>
        IsEnabled,
        /// <summary>
        /// Has no summary. It sits between IsEnabled and Type in the attribute order.
        /// </summary>
        Child,
        /// <summary>
        ///  Define if a Parameter must be fetched or calculated. 
        /// </summary>
        Type
    }


    /// <summary>
    /// Covers all four combinations of fetching and calculating, from neither to both.
    /// </summary>
    public enum AvailableFetchingMethodsEnum
    {
        NoFetchNoCalc,
        OnlyFetch,
        OnlyCalc,
        FetchAndCalc,
    }

    /// <summary>
    ///  Type of source of data used in Parameters Selection.
    /// </summary>
    public enum DataSourceTypeEnum
    {
        /// <summary>
        ///  PQ Parameters must be calculated from Binary or Historical Data.
        /// </summary>
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_Sunday", "Calculate")]
        Calc,

        /// <summary>
        ///  PQ Parameters must be Fetched from BlackBox.
        /// </summary>
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_Sunday", "Fetch")]
        Fetch,
        // Names the server and other parts use.
        Summary,
        Wave
    }



    /// <summary>
    ///  List of all types of PQ parameters represented in Parameters Selection tree.
    /// </summary>
    public enum ParameterGroupTypeEnum
    {
        /// <summary>
        ///  RMS cycle by cycle fetched or calculated from binary or historical data.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_GCyByCy", "Cycle By Cycle")]
        GCyByCy,


        #region SubHeders of Cycle By Cycle. These Subheaders was not implemented as this species not allowed sub options

        /// <summary>
        ///  SubHeader Waveform and Crest Factor
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCWavCrestFactor", "Waveform and Crest Factor")]
        CBCWavCrestFactor, //General Waveform  and Crest Facto

        /// <summary>
        ///  SubHeader Frequency.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCFreq", "Frequency")]
        CBCFreq,

        /// <summary>
        ///  SubHeader Harmonic.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCHarmonicsHeader", "Harmonics")]
        CBCHarmonicsHeader,

        #region Sub Header of CBCHarmonicsHeader

        /// <summary>
        ///  Subheader of CBCHarmonicsHeader
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCVoltCurrentHar", "Voltage + Current")]
        CBCVoltCurrentHar,

        /// <summary>
        ///  Subheader of CBCHarmonicsHeader
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCActiveReActHar", "Active + Reactive")]
        CBCActiveReActHar,
        #endregion

        /// <summary>
        ///  SubHeader Power
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCPowerHeader", "Power")]
        CBCPowerHeader, //CBC Power

        #region Sub Header of CBCPowerHeader

        /// <summary>
        ///  Subheader of CBCPowerHeader
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCFundHarmoPow", "Fundamental + Harmonics")]
        CBCFundHarmoPow,

        /// <summary>
        ///  Subheader of CBCPowerHeader
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCHarmonicsOnlyPow", "Harmonics only")]
        CBCHarmonicsOnlyPow,

        /// <summary>
        ///  Subheader of CBCPowerHeader
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_CBCFundamentalOnlyPow", "Fundamental only")]
        CBCFundamentalOnlyPow, 
        #endregion

        #endregion SubHeaders of Cycle By Cycle
        /// <summary>
        ///  RMS calculated in 200ms and 10 minutes aggregations.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_GB200M", "IEC61000-4-30")]
        GB200M,

        #region Sub Header of GB200M

        /// <summary>
        ///  SubHeader aggregation.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200AggregationHeader", "Aggregation")]
        B200AggregationHeader,

        /// <summary>
        ///  SubHeader 3 seconds aggregation of GB200M.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B2003Sec", "3 seconds")]
        B2003Sec, //Aggregation 3 seconds

        /// <summary>
        ///  SubHeader 10 minutes aggregation of GB200M.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B20010Min2Hours", "10 minutes")]
        B20010Min, 

        /// <summary>
        ///  SubHeader Current of GB200M.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200Current", "Current")]
        B200Current, //General Current

        /// <summary>
        ///  SubHeader Power of GB200M.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200PowerHeader", "Power")]
        B200PowerHeader,

        #region Sub Header of B200PowerHeader
        /// <summary>
        ///  SubHeader of B200PowerHeader.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200FundHarmoPow", "Fundamental + Harmonics")]
        B200FundHarmoPow,

        /// <summary>
        ///  SubHeader of B200PowerHeader.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200HarmonicsOnlyPow", "Harmonics only")]
        B200HarmonicsOnlyPow,

        /// <summary>
        ///  SubHeader of B200PowerHeader.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200FundOnlyPow", "Fundamental only")]
        B200FundOnlyPow, 
        #endregion
        
        /// <summary>
        ///  SubHeader Inter Harmonics of GB200M.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200InterHarmonics", "Inter Harmonics")]
        B200InterHarmonics,

        /// <summary>
        ///  SubHeader Phasors and Inter Harmonics Angle of GB200M.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200PhasorsInterHarmAngle", "Phasors and Inter Harmonics Angle")]
        B200PhasorsInterHarmAngle,

        /// <summary>
        ///  SubHeader Harmonics of GB200M.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_B200Harmonics", "Harmonics")]
        B200Harmonics,
        #endregion Sub Header of GB200M

        /// <summary>
        ///  Final PQ statistics.
        /// </summary>
        [LocalizedDescription("Common_ParametersSelection_ParameterType_GStatistics", "Statistics")]
        GStatistics,
        // Names the server and other parts use.
        CBC,
        SMART,
        GB200MFrequency3SecWLessThan21,
        GB200MFrequency10Min
    }


    /// <summary>
    ///  Type of lines in Parameter Selection tree. This classification is used to classified SubHeaders parameters and PQ Parameters.
    /// </summary>
    public enum ParametersSelectionTreeItemTypeEnum
    {
        /// <summary>
        ///  Parameter is a PQ parameter.
        /// </summary>
        Parameter,

        /// <summary>
        ///  Parameter is used in the tree like a sub header.
        /// </summary>
        SubHeader

    }
}
