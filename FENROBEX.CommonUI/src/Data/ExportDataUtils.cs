/*
 * Builds the text that PowerQuality exports write: column headers for measurement, phasor and
 * statistics parameters, row counts for grids, one EventItem of strings per event, and value
 * powers used to size numeric columns. All methods are static and share only the read-only format
 * constants below. At call time they also read the localization settings and the current thread
 * culture. GetEventData converts event times from UTC, shortens them for Excel and swaps the '.'
 * for the culture's decimal separator. It formats durations with the constants below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using FENROBEX.Translator;

using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using TelroLor;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Defines utilities for export data from PowerQuality view.
    /// </summary>
    public static class ExportDataUtils
    {
        #region Constants

        /// <summary>
        /// Custom numeric format: at least one integer digit and up to six decimals, with trailing
        /// zeros dropped, e.g. 1.5f gives "1.5" and 2f gives "2".
        /// </summary>
        private static readonly string VALUE_FORMAT = "0.######"; 
        /// <summary>
        /// The character that ReplaceDateSeparatorToCultureSeparatorIfNeeded looks for in formatted
        /// times and swaps for the culture's decimal separator.
        /// </summary>
        private static readonly char DEFAULT_NUMBER_SEPARATOR = '.';
        private static readonly string DEVIATION_FORMAT = "0.######";
        /// <summary>
        /// Minutes, seconds and six fraction digits, with escaped separators, e.g. 1 min 2.5 s
        /// gives "01:02.500000".
        /// </summary>
        private static readonly string EVENT_DURATION_FORMAT = "mm\\:ss\\.ffffff";
        /// <summary>
        /// Seconds part only; it follows a separately printed whole-minute count for durations over
        /// an hour, so minutes above 59 are not lost, e.g. 75 min 3.25 s gives "75" + ":03.250000".
        /// </summary>
        private static readonly string EVENT_DURATION_SECONDS_PART_FORMAT = @"\:ss\.ffffff";

        #endregion

        #region Methods - Export Data Source

        /// <summary>
        /// Header is "[units] legend quantity component". A units bracket is added only for
        /// percent, radians, or a non-empty unitsPrefix; frequency never gets one.
        /// </summary>
        public static string CreateColumnHeaderNameForMeasurementParameter(IChartLayoutProvider chartLayoutProvider,
            MeasurementParameterDataSource paramDataSource, string compName, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, string unitsPrefix = "")
        {
            string measurementUnits = string.Empty;
            string paramUnits = paramDataSource.Units;

            // When normalization applies, the header shows percent whatever units the parameter
            // has.
            if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, paramDataSource.GetUnitsCode()))
            {
                paramUnits = UnitsEnum.STD_PERCENT.Description();
            }

            // Tested on the units code before the percent branch, so a Hz parameter gets no units
            // even when normalization switched paramUnits to percent.
            if (paramDataSource.GetUnitsCode() == UnitsEnum.STD_HERTZ.ToString())//Frequency units should be ignored.
            {
                measurementUnits = string.Empty;
            }
            else if (paramUnits == UnitsEnum.STD_PERCENT.Description())
            {
                measurementUnits = "[" + unitsPrefix + paramUnits + "] ";
            }
            else if (paramUnits == UnitsEnum.STD_RADIANS.Description())
            {
                // Used when the provider gives no angle-mode data; data that is present is parsed
                // with Enum.TryParse.
                Enums.AngleModeEnum angleMode = AngleModeEnum.From0ToTwoPiRadians;

                // The null-conditional operator leaves additionalData null when GetAdditionalData
                // returns null.
                var additionalData = chartLayoutProvider.GetAdditionalData(Enums.ExportAdditionalDataType.AngleMode)?.Result;
                if (additionalData != null)
                {
                    Enum.TryParse<AngleModeEnum>(additionalData.ToString(), out angleMode);
                }
                measurementUnits = "[" + FENROBEX.CommonUI.Utils.CommonChartUtils.GetAngleDescription(angleMode) + "] ";
            }
            else if (!string.IsNullOrEmpty(unitsPrefix))
            {
                measurementUnits = "[" + unitsPrefix + paramUnits + "] ";
            }

            string headerText = CommonChartUtils.CreateParameterLegendName(chartLayoutProvider.ChartDataSource, paramDataSource, false, true, true);

            return measurementUnits + headerText + " " + quantity.Description() + " " + compName;
        }

        /// <summary>
        /// Only BIN and InterHarmonicsBIN groups get a header; any other group returns an empty
        /// string. The result is "[units] ", a part chosen by parameter type, then the calculation
        /// base in parentheses, then compName.
        /// </summary>
        public static string CreateColumnHeaderForPhasorParameter(MeasurementParameterDataSource paramDataSource, string compName, string group, string units)
        {
            string header = string.Empty;
            if (paramDataSource.Parameter.GroupCode != FENROBEX.Data.Measurements.Enums.Group.BIN.ToString() &&
                paramDataSource.Parameter.GroupCode != FENROBEX.Data.Measurements.Enums.Group.InterHarmonicsBIN.ToString())
            {
                return header;
            }

            header = "[" + units + "] ";
            if (paramDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter param = paramDataSource.Parameter as NetworkFeederMeasurementParameter;
                header += group + " " + param.Phase.Description();
            }
            else if (paramDataSource.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter param = paramDataSource.Parameter as ChannelMeasurementParameter;
                // Falls back to the word "Channel" when the key has no translation.
                string channel = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel");
                header += channel + " " + param.ChannelNumber.ToString() + " " + group;
            }
            else if (paramDataSource.Parameter is CustomMeasurementParameter)
            {
                header += group + " (" + paramDataSource.Parameter.CalcultionBase.Description() + ")";
            }

            header += " (" + paramDataSource.Parameter.CalcultionBase.Description() + ")" + compName;
            return header;
        }

        /// <summary>
        /// Hz columns omit the units bracket and use the default GetLegendName overload; all others
        /// get "[units] " and the legend built with false, true.
        /// </summary>
        public static string CreateColumnHeaderNameForStatisticsParameter(MeasurementParameterDataSource paramDataSource,
            string compName, string postfix, string units)
        {
            if (units == UnitsEnum.STD_HERTZ.Description())
            {
                return paramDataSource.GetLegendName(compName) + " " + postfix;
            }

            return "[" + units + "] " + paramDataSource.GetLegendName(compName, false, true) + " " + postfix;
        }

        /// <summary>
        /// Row count is the largest point count of any SeriesData parameter; other data types are
        /// skipped, and an empty sequence gives 0. E.g. series of 10 and 24 points give 24.
        /// </summary>
        public static int CalculateNumberOfRows(IEnumerable<MeasurementParameterDataSource> parameters)
        {
            int numberOfRows = 0;

            foreach (var param in parameters)
            {
                var data = param.Data as SeriesData;
                if (data != null)
                {
                    if (data.Points.Count > numberOfRows)
                    {
                        numberOfRows = data.Points.Count;
                    }
                }
            }

            return numberOfRows;
        }

        public static EventItem GetEventData(EventDataSource eventDS, string compName, ExportDataType exportDataType)
        {
            EventItem eventItem = new EventItem();
            eventItem.ID = eventDS.Event.SystemIndex.ToString();
            eventItem.Name = eventDS.Event.Class.Description();
            // Name and Type both start as the class description; a PQ event with a description
            // overwrites both further down.
            eventItem.Type = eventDS.Event.Class.Description();
            eventItem.Severity = eventDS.Event.Severity.ToString();

            string dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.WithoutMicroseconds, true);
            PQZDateTime eventFinalStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(eventDS.Event.StartTime);
            int momentsPartToRemove = 0;

            // Excel exports pass 3 as the second ToString argument for start and end times; other
            // exports pass 0.
            if (exportDataType == ExportDataType.Excel)
            {
                momentsPartToRemove = 3;
            }

            eventItem.StartTime = eventFinalStartTime.ToString(dateTimeFormat, momentsPartToRemove);
            eventItem.StartTime = ReplaceDateSeparatorToCultureSeparatorIfNeeded(eventItem.StartTime);

            PQZDateTime eventFinalEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(eventDS.Event.EndTime);
            // An end time of MinValue gives an empty string, which the separator replacement
            // leaves unchanged.
            eventItem.EndTime = eventDS.Event.EndTime.Equals(PQZDateTime.MinValue) ? string.Empty : eventFinalEndTime.ToString(dateTimeFormat, momentsPartToRemove);
            eventItem.EndTime = ReplaceDateSeparatorToCultureSeparatorIfNeeded(eventItem.EndTime);

            string nanoSeconds = string.Empty;
            if (exportDataType == ExportDataType.Excel)
            {
                // A zero nanosecond count is written as "000" so the appended part always has
                // three characters. Counts of one or two digits are zero-padded to three.
                nanoSeconds = eventDS.Event.Duration.Nanoseconds == 0 ? "000" : eventDS.Event.Duration.Nanoseconds.ToString("000");
            }

            // A zero duration is written as an empty cell.
            if (eventDS.Event.Duration.Equals(PQZTimeSpan.Zero))
            {
                eventItem.Duration = string.Empty;
            }
            else
            {
                // Strictly over one hour, the whole total minutes are printed before the seconds
                // part.
                if (eventDS.Event.Duration > PQZTimeSpan.FromHours(1))
                {
                    eventItem.Duration = ((int)eventDS.Event.Duration.TotalMinutes).ToString() + eventDS.Event.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_SECONDS_PART_FORMAT) + nanoSeconds;
                }
                else
                {
                    eventItem.Duration = eventDS.Event.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_FORMAT) + nanoSeconds;
                }
            }

            GeneratedByEnum eventSourceEnum;
            // GeneratedBy text that parses to GeneratedByEnum is shown by its description; other
            // text is copied as is.
            if (Enum.TryParse<GeneratedByEnum>(eventDS.Event.GeneratedBy, out eventSourceEnum))
            {
                eventItem.EventSource = eventSourceEnum.Description();
            }
            else
            {
                eventItem.EventSource = eventDS.Event.GeneratedBy;
            }

            eventItem.ComponentName = compName;

            ConfigurationParameterAndValueContainer translatedContainer;
            // Message is the translated composite message when the event message converts to
            // configurations, else the raw message of a SystemEvent, else empty.
            if (eventDS.Event.TryConvertMessageToConfigurations(out translatedContainer))
            {
                eventItem.Message = AttributeHelper.GetTranslatedCompositeMessage(eventDS.Event.Class, translatedContainer);
            }
            else
            {
                SystemEvent eventOfFirmware = eventDS.Event as SystemEvent;
                if (eventOfFirmware != null)
                {
                    eventItem.Message = eventOfFirmware.Message;
                }
                else
                {
                    eventItem.Message = string.Empty;
                }
            }

            // Only PQ events fill Phase, Value and Deviation, and only when VoltagePhases is not
            // null; a NaN value is written as an empty string.
            if (eventDS.Event is PQEvent)
            {
                PQEvent pqEvent = eventDS.Event as PQEvent;

                if (pqEvent.VoltagePhases != null)
                {
                    eventItem.Phase = PQUtils.ConvertPhasesToString(pqEvent);
                    eventItem.Value = float.IsNaN(pqEvent.Value) ? string.Empty : pqEvent.Value.ToString(VALUE_FORMAT);
                    eventItem.Deviation = pqEvent.Deviation.ToString(DEVIATION_FORMAT);
                }

                if (!string.IsNullOrEmpty(pqEvent.Description))
                {
                    eventItem.Name = pqEvent.Description;
                    eventItem.Type = pqEvent.Description;
                }
            }

            return eventItem;
        }

        /// <summary>
        /// Replaces every '.' in a non-empty string with the culture's decimal separator, e.g.
        /// under a comma culture "12:30:05.123" becomes "12:30:05,123". Convert.ToChar throws
        /// FormatException when the separator string is not exactly one character.
        /// </summary>
        private static string ReplaceDateSeparatorToCultureSeparatorIfNeeded(string value)
        {
            if (value != string.Empty)
            {
                char cultureSeparator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                if (cultureSeparator != DEFAULT_NUMBER_SEPARATOR)
                {
                    value = value.Replace(DEFAULT_NUMBER_SEPARATOR, cultureSeparator);
                }
            }

            return value;
        }
        #endregion

        #region Methods - Export Data Energy

        /// <summary>
        /// Energy grids take their row count from the first series alone; a null or empty Series
        /// gives 0.
        /// </summary>
        internal static int CalculateNumberOfRows(CustomWidgetChartDataSourceBase energyDS)
        {
            if (energyDS.Series != null && energyDS.Series.Count() > 0)
            {
                return energyDS.Series[0].Points.Count();
            }

            return 0;
        }

        /// <summary>
        /// One row per billing entry; a null or empty BillingExcelData gives 0.
        /// </summary>
        internal static int CalculateGridBillingNumberOfRows(CustomWidgetChartDataSourceBase energyDS)
        {
            if (energyDS.BillingExcelData != null && energyDS.BillingExcelData.Count() > 0)
            {
                return energyDS.BillingExcelData.Count();
            }

            return 0;
        }
        #endregion

        #region Methods - Auxliary

        /// <summary>
        /// Returns (power of the largest point value, power of the largest max-point value). The
        /// second item is computed only for MinMax quantities, and a null result or NaN maximum
        /// gives 0. Data that is not SeriesData returns (0, 0).
        /// </summary>
        public static Tuple<int,int> GetMaxPowerForMinMaxParameter(MeasurementParameterDataSource parameterDataSource)
        {
            Tuple<float, float> minMaxOfPointsValues = null;
            int maxValuePowerForPoints = 0;
            int maxValueForMaxPoints = 0;

            var data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                // Item2 of the returned pair is the maximum, which is the only item used.
                minMaxOfPointsValues = data.GetMinMaxOfPointsValues();
                if (minMaxOfPointsValues != null && !float.IsNaN(minMaxOfPointsValues.Item2))
                {
                    maxValuePowerForPoints = NumericFormatUtils.GetValuePower(minMaxOfPointsValues.Item2);
                }
                else
                {
                    maxValuePowerForPoints = 0;
                }

                if (parameterDataSource.Quantity == QuantityType.MinMax)
                {
                    minMaxOfPointsValues = data.GetMinMaxOfMaxPointsValues();
                    if (minMaxOfPointsValues != null && !float.IsNaN(minMaxOfPointsValues.Item2))
                    {
                        maxValueForMaxPoints = NumericFormatUtils.GetValuePower(minMaxOfPointsValues.Item2);
                    }
                    else
                    {
                        maxValueForMaxPoints = 0;
                    }
                }
            }

            return new Tuple<int, int>(maxValuePowerForPoints,maxValueForMaxPoints);
        }

        #endregion

    }
}
