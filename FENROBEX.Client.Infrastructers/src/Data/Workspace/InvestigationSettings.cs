/*
 * Holds an investigation's chart, export and analysis options as properties for XML serialization.
 * The parameterless constructor sets most defaults, while PercentileValue and BasedOnResolution
 * get theirs from initializers. Properties the constructor leaves alone, such as ChartsCurveMode,
 * FlaggingApproach, EnablePercentileValuesInGridChart and ShowIEEE1366Chart, keep their type
 * defaults. BasedOnResolution is stored as text and converted to a CalculationBase by
 * GetBasedOnResolution, the class's only method.
 */
using System;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements.Enums;
using System.Xml.Serialization;
using FENROBEX.Data.RecordsContainer;
using System.Windows.Media;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    /// <summary>
    /// Chart and analysis defaults; the constructor values apply only to fields missing from the
    /// serialized XML.
    /// </summary>
    [Serializable]
    [XmlType]
    public class InvestigationSettings
    {
        private const int GEOCLASS_NATION = 16;

        [XmlElement]
        public float TrendChartAutoSyncAllParamPercentageFromScreenResolution { get; set; }

        /// <summary>
        /// Caps the points fetched per query for trend charts; the constructor sets 2000, against
        /// 100000 for grid charts in the next property.
        /// </summary>
        [XmlElement]
        public int TrendAutoSyncChartMaxNumOfPointsPerQuery { get; set; }

        [XmlElement]
        public int GridAutoSyncChartMaxNumOfPointsPerQuery { get; set; }

        /// <summary>
        /// Measured in whole hours; the constructor sets 6.
        /// </summary>
        [XmlElement]
        public int MaxDurationHoursForResolutionsLessThanOneMinute { get; set; }

        [XmlElement]
        public ChartDisplayMode ChartsDisplayMode { get; set; }

        /// <summary>
        /// The constructor does not set this, so a new instance holds the enum's zero value until
        /// the XML supplies one.
        /// </summary>
        [XmlElement]
        public ChartCurveMode ChartsCurveMode { get; set; }

        /// <summary>
        /// Unsigned, so a negative count cannot be stored; the constructor sets 20.
        /// </summary>
        [XmlElement]
        public uint NumberOfRanges { get; set; }

        /// <summary>
        /// Set by an initializer, not the constructor; default 95.
        /// </summary>
        [XmlElement]
        public double PercentileValue { get; set; } = 95;

        /// <summary>
        /// Kept as a string so that an unknown name in the XML does not break deserialization; read
        /// it through GetBasedOnResolution.
        /// </summary>
        [XmlElement]
        public string BasedOnResolution { get; set; } = CalculationBase.B10MIN.ToString();

        [XmlElement]
        public TrendChartHorizontalCrosshairMode TrendChartsHorizontalCrosshairMode { get; set; }

        [XmlElement]
        public EnergyChartLayoutType EnergyChartLayout { get; set; }

        [XmlElement]
        public FlaggedDataMode FlaggedDataMode { get; set; }

        [XmlElement]
        public AngleModeEnum AngleMode { get; set; }

        [XmlElement]
        public CalculationBaseMode CalculationBaseMode { get; set; }

        /// <summary>
        /// The constructor sets 2 here and 10 for the scatter chart factor below.
        /// </summary>
        [XmlElement]
        public float PhasorChartAggregationFactor { get; set; }

        [XmlElement]
        public float ScatterParametersChartAggregationFactor { get; set; }

        /// <summary>
        /// The constructor sets the exported image to 600 by 400 pixels and the exported view to
        /// 600 by 800.
        /// </summary>
        [XmlElement]
        public int ExportImageWidthInPx { get; set; }

        [XmlElement]
        public int ExportImageHeightInPx { get; set; }

        [XmlElement]
        public int ExportViewImageWidthInPx { get; set; }

        [XmlElement]
        public int ExportViewImageHeightInPx { get; set; }

        [XmlElement]
        public PowerFactorDisplayModeEnum PowerFactorDisplayMode { get; set; }

        [XmlElement]
        public Color DefaultChartsBackgroundColor { get; set; }

        /// <summary>
        /// Also not set by the constructor, so it starts at the enum's zero value, as the two flags
        /// after ScaleUnits start at false.
        /// </summary>
        [XmlElement]
        public FlaggingApproachEnum FlaggingApproach { get; set; }

        [XmlElement]
        public bool ScaleUnits { get; set; }

        [XmlElement]
        public bool EnablePercentileValuesInGridChart { get; set; }

        [XmlElement]
        public bool ShowIEEE1366Chart { get; set; }

        public InvestigationSettings()
        {
            // 100 means the whole screen resolution is used.
            TrendChartAutoSyncAllParamPercentageFromScreenResolution = 100;
            TrendAutoSyncChartMaxNumOfPointsPerQuery = 2000;
            GridAutoSyncChartMaxNumOfPointsPerQuery = 100000;
            MaxDurationHoursForResolutionsLessThanOneMinute= 6;
            ChartsDisplayMode = ChartDisplayMode.FENROBEX;
            NumberOfRanges = 20;
            TrendChartsHorizontalCrosshairMode = TrendChartHorizontalCrosshairMode.ShowCurrentPointBorder;
            AngleMode = AngleModeEnum.Degrees;
            CalculationBaseMode = CalculationBaseMode.Calculate;
            EnergyChartLayout = EnergyChartLayoutType.Combined;
            FlaggedDataMode = FlaggedDataMode.ExcludeFlaggedData;
            PhasorChartAggregationFactor = 2;
            ScatterParametersChartAggregationFactor = 10;
            ExportImageWidthInPx = 600;
            ExportImageHeightInPx = 400;
            ExportViewImageWidthInPx = 600;
            ExportViewImageHeightInPx = 800;
            PowerFactorDisplayMode = PowerFactorDisplayModeEnum.Numerical;
            DefaultChartsBackgroundColor = Colors.White;
            ScaleUnits = true;
        }
        
        /// <summary>
        /// Falls back to B10MIN when the stored text is not a CalculationBase name.
        /// </summary>
        public CalculationBase GetBasedOnResolution()
        {
            CalculationBase basedOnResolution = CalculationBase.B10MIN;
            // On failure TryParse writes default(CalculationBase) to the out value, so B10MIN has
            // to be assigned again. For example, "B10MIN" parses as is, while null or an unknown
            // name such as "X" yields B10MIN. This overload is case-sensitive, and a numeric
            // string parses even when no member has that value.
            if (!Enum.TryParse<CalculationBase>(BasedOnResolution, out basedOnResolution))
                basedOnResolution = CalculationBase.B10MIN;
            return basedOnResolution;
        }
    }
}
