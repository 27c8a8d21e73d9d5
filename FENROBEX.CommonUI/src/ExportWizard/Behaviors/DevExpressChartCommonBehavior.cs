/*
 * Draws a timeline around a task's next execution time on a DevExpress chart and labels its X axis
 * with the matching dates. When the chart loads, the behavior finds the
 * DataIntervalConfigurationViewModel that is the DataContext of the enclosing UserControl. It
 * subscribes to that view model's DataDurationChangedEvent and builds the series points and axis
 * labels once from the view model's values. Each later event stores its five values in fields and
 * rebuilds the same layout. The crosshair handler reads those fields, so hover labels only change
 * after the first event has arrived.
 */
using System;
using System.Globalization;
using System.Windows;
using DevExpress.Xpf.Charts;
using FENROBEX.CommonUI.ExportWizard.Events;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Translator;
using System.Windows.Interactivity;

namespace FENROBEX.CommonUI.ExportWizard.Behaviors
{
    public class DevExpressChartCommonBehavior : Behavior<ChartControl>
    {
        #region Attributes

        public event EventHandler<DataDurationChangedEventArgs> DataDurationChangedEvent;

        /// <summary>
        /// Stays -1 until OnDataDurationChangedEvent stores a real value; the crosshair handler
        /// does nothing while it is -1.
        /// </summary>
        private double _dataDurationAccordingToDataLengthType = -1;

        private System.Boolean _handleCustomDraw = true;
        /// <summary>
        /// Hours before the next execution time at which the data window ends; -1 means no event
        /// has been received yet.
        /// </summary>
        private double _shiftFromExecution = -1; // TimeShiftFromExe
        private const int MINUTES_IN_HOUR = 60;
        private const int HOURS_IN_A_DAY = 24;
        private const int DAYS_IN_WEEK = 7;
        private const int HOURS_IN_A_WEEK = HOURS_IN_A_DAY * DAYS_IN_WEEK;
        private const int HOURS_IN_A_MONTH = 674;
        /// <summary>
        /// Used as (11 - MARGIN_IN_CHART) / 2 = 5 in BuildCustomLabels, the base distance of the
        /// next-run marker from the axis start.
        /// </summary>
        private const int NUMBER_OF_DISPLAYING_POINTS_ON_AXIS_X = 11;

        // Mainly for calculate the hunder in CustomDrawCrosshaire
        private DataDurationLength _dataLengthType;

        private DateTime _nextExeTime;
        /// <summary>
        /// The gap between coordinates is total hours × 1.2 / 10, so 24 hours gives 2.88 hours per
        /// chart unit before scaling.
        /// </summary>
        private const double GAP_BETWEEN_COORDS = 1.2;
        private double _waitForDataInHours;
        private const float CHART_AXISY_THRESHOLD = 0.01f;
        private const int TOTAL_NUM_OF_POINTS_IN_CHART = 10;
        private const int NUM_OF_POINTS_ALLOWED_IN_THE_CHART = 8;
        private const int MARGIN_IN_CHART = 1;
        /// <summary>
        /// Kept so the unload and detach handlers can unsubscribe from the same view model they
        /// subscribed to on load.
        /// </summary>
        private DataIntervalConfigurationViewModel _attachedVM;

        #endregion Attributes

        #region Methods

        /// <summary>
        /// Loaded and CustomDrawCrosshair are removed again on unload and on detach, so they stay
        /// subscribed only while the chart is shown.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.CustomDrawCrosshair += chartControl_CustomDrawCrosshair;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            base.OnAttached();
        }

        /// <summary>
        /// Removes the Loaded handler as well, so if the same chart is loaded again,
        /// AssociatedObject_Loaded does not run and the labels are not rebuilt from the view model.
        /// Any exception here is swallowed.
        /// </summary>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AssociatedObject != null)
                {
                    AssociatedObject.Loaded -= AssociatedObject_Loaded;
                    AssociatedObject.CustomDrawCrosshair -= chartControl_CustomDrawCrosshair;
                    if (_attachedVM != null)
                    {
                        _attachedVM.DataDurationChangedEvent -= OnDataDurationChangedEvent;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does the same cleanup as the Unloaded handler, for when the behavior is removed while
        /// the chart is still loaded.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            try
            {
                if (AssociatedObject != null)
                {
                    this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
                    AssociatedObject.CustomDrawCrosshair -= chartControl_CustomDrawCrosshair;
                    if (_attachedVM != null)
                    {
                        _attachedVM.DataDurationChangedEvent -= OnDataDurationChangedEvent;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any exception, including the one thrown when the DataContext is not a
        /// DataIntervalConfigurationViewModel and NextExeTime is read from a null reference, is
        /// swallowed, and the chart stays unlabelled.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.UserControl parentUC = this.AssociatedObject.FindLogicalParent<System.Windows.Controls.UserControl>();
                _attachedVM = parentUC.DataContext as DataIntervalConfigurationViewModel;
                if (_attachedVM != null)
                {
                    // Removing before adding keeps a single subscription if Loaded fires more than
                    // once for the same view model.
                    _attachedVM.DataDurationChangedEvent -= OnDataDurationChangedEvent;
                    _attachedVM.DataDurationChangedEvent += OnDataDurationChangedEvent;
                }

                ChartControl _chartControl = this.AssociatedObject;
                if (_chartControl != null)
                {
                    XYDiagram2D diagram = _chartControl.Diagram as XYDiagram2D;
                    if (diagram != null)
                    {
                        DateTime _nextExeTimeCache = _attachedVM.NextExeTime;
                        // A default DateTime means no next execution time is set, so nothing is
                        // drawn.
                        if (_nextExeTimeCache != null && _nextExeTimeCache != default(DateTime))
                        {
                            double shiftFromExecution = 0.0;
                            // TryParse leaves 0 on failure, so unreadable or empty text acts as a
                            // zero shift; the invariant culture means a dot is the decimal
                            // separator.
                            double.TryParse(_attachedVM.TimeShiftFromExe, NumberStyles.Any, CultureInfo.InvariantCulture, out shiftFromExecution);
                            double DataDurationAccordingToDataLengthTypeCache;
                            double.TryParse(_attachedVM.DataDurationAccordingToDataLengthType, NumberStyles.Any, CultureInfo.InvariantCulture, out DataDurationAccordingToDataLengthTypeCache);
                            DataDurationLength _dataLengthTypeCache = _attachedVM.DataLengthType;
                            double _waitForDataInHoursCache = _attachedVM.WaitForData;
                            {
                                // This path passes the values straight through without storing
                                // them in fields, so the crosshair handler stays inactive until
                                // the first DataDurationChangedEvent.
                                BuildCustomLabels(_nextExeTimeCache, shiftFromExecution, DataDurationAccordingToDataLengthTypeCache, _dataLengthTypeCache, _waitForDataInHoursCache, diagram.AxisX.CustomLabels);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns the X argument of the first hovered point into a date: start at next run minus the
        /// shift in hours, then add argument × duration in the stored unit. Example: shift 2,
        /// duration 3 Hours and argument 0.5 give next run − 2 h + 1.5 h. Month has no case, so its
        /// label stays at the shifted start.
        /// </summary>
        private void chartControl_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            if (!_handleCustomDraw || _nextExeTime == null || _shiftFromExecution == -1 || _dataDurationAccordingToDataLengthType == -1)
                return;

            // Only the first element of the first group is relabelled; the guards avoid indexing
            // into empty collections.
            if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
            {
                double relativeDateTimePointTimeDistanceFromStart = e.CrosshairElementGroups[0].CrosshairElements[0].SeriesPoint.NumericalArgument;
                DateTime emmitedDateTime = _nextExeTime.AddHours(-1.0 * _shiftFromExecution);
                switch (_dataLengthType)
                {
                    case DataDurationLength.Minutes: emmitedDateTime = emmitedDateTime.AddMinutes(relativeDateTimePointTimeDistanceFromStart * this._dataDurationAccordingToDataLengthType); break;
                    case DataDurationLength.Hours: emmitedDateTime = emmitedDateTime.AddHours(relativeDateTimePointTimeDistanceFromStart * this._dataDurationAccordingToDataLengthType); break;
                    case DataDurationLength.Days: emmitedDateTime = emmitedDateTime.AddDays(relativeDateTimePointTimeDistanceFromStart * this._dataDurationAccordingToDataLengthType); break;
                    // Weeks are added as 7 days each, since DateTime has no AddWeeks.
                    case DataDurationLength.Weeks: emmitedDateTime = emmitedDateTime.AddDays(DAYS_IN_WEEK * relativeDateTimePointTimeDistanceFromStart * this._dataDurationAccordingToDataLengthType); break;
                }
                // ToString() with no format uses the current culture's general date and time
                // pattern.
                e.CrosshairElementGroups[0].CrosshairElements[0].LabelElement.Text = emmitedDateTime.ToString();
            }
        }

        private void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Copies all five values into fields before rebuilding, which enables the crosshair
        /// handler. Nothing is stored when the chart's diagram is not an XYDiagram2D, and
        /// exceptions, including the NotSupportedException for an unknown unit, are swallowed.
        /// </summary>
        private void OnDataDurationChangedEvent(object sender, DataDurationChangedEventArgs e)
        {
            if (e == null)
                return;

            try
            {
                ChartControl _chartControl = this.AssociatedObject;
                if (_chartControl != null)
                {
                    XYDiagram2D diagram = _chartControl.Diagram as XYDiagram2D;
                    if (diagram != null)
                    {
                        this._nextExeTime = e.NextExeTime;
                        this._shiftFromExecution = e.ShiftFromExecution;
                        this._dataDurationAccordingToDataLengthType = e.DataDurationAccordingToDataLengthType;
                        this._dataLengthType = e.DataLengthType;
                        this._waitForDataInHours = e.WaitForDataInHours;
                        BuildCustomLabels(_nextExeTime, _shiftFromExecution, _dataDurationAccordingToDataLengthType, _dataLengthType, _waitForDataInHours, diagram.AxisX.CustomLabels);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts the duration to hours and picks a scale factor and a coordinate gap from the
        /// total span. It places the next run at a center coordinate, with the wait-for-data end to
        /// its right and the shift and duration ends to its left. Then it refills series 0 to 2 and
        /// the X-axis custom labels at those coordinates.
        /// </summary>
        private void BuildCustomLabels(DateTime nextExeTime, double shiftFromExecution, double dataDurationAccordingToDataLengthType, DataDurationLength dataLengthType, double waitForDataInHours, CustomAxisLabelCollection customAxisLabelCollection)
        {
            double dataDurationAccordingToDataLengthTypeInHours = 0;
            switch (dataLengthType)
            {
                case DataDurationLength.Minutes:
                    dataDurationAccordingToDataLengthTypeInHours = dataDurationAccordingToDataLengthType / MINUTES_IN_HOUR;
                    break;

                case DataDurationLength.Hours:
                    dataDurationAccordingToDataLengthTypeInHours = dataDurationAccordingToDataLengthType;
                    break;

                case DataDurationLength.Days:
                    dataDurationAccordingToDataLengthTypeInHours = dataDurationAccordingToDataLengthType * HOURS_IN_A_DAY;
                    break;

                case DataDurationLength.Weeks:
                    dataDurationAccordingToDataLengthTypeInHours = dataDurationAccordingToDataLengthType * HOURS_IN_A_WEEK;
                    break;

                case DataDurationLength.Month:
                    // Months use the real calendar difference, so the hours vary with month
                    // length; the cast drops any fraction, so 1.5 months counts as 1.
                    DateTime startOfExe = nextExeTime.AddMonths(-1 * (int)dataDurationAccordingToDataLengthType);
                    dataDurationAccordingToDataLengthTypeInHours = (nextExeTime - startOfExe).TotalHours;
                    break;

                default:
                    // Callers catch this exception, so an unsupported unit leaves the chart as it
                    // was.
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataDurationLengthTypeNotSupported", "Data duration length type not supported"));
            }

            // Total span in hours; for example, duration 3 h, shift 1 and wait 2 give 6.
            double originalTotalHours = dataDurationAccordingToDataLengthTypeInHours + shiftFromExecution + waitForDataInHours;
            double fator = 1;
            if (originalTotalHours < NUM_OF_POINTS_ALLOWED_IN_THE_CHART)
            {
                // Short spans grow in steps of 0.5 while they still fit in 8: 4 hours gives factor
                // 2 (4 × 2.5 = 10 > 8). An empty span keeps factor 1.
                while (originalTotalHours > 0 && (originalTotalHours * (fator + 0.5)) <= NUM_OF_POINTS_ALLOWED_IN_THE_CHART)
                {
                    fator += 0.5;
                }
            }
            else
            {
                // Long spans halve the factor until total × factor ≤ 8: 24 hours tries 0.5 (12)
                // and then 0.25 (6), ending at 0.25; exactly 8 ends at 0.5.
                fator = fator / 2;
                while ((originalTotalHours * fator) > NUM_OF_POINTS_ALLOWED_IN_THE_CHART)
                {
                    fator = fator / 2;
                }
            }

            double gapBetweenCoords = (originalTotalHours * GAP_BETWEEN_COORDS) / TOTAL_NUM_OF_POINTS_IN_CHART;

            double waitForDataDivider;
            // With no wait, the divisor becomes 1, so the ratio is simply the duration plus the
            // shift in hours.
            if (waitForDataInHours == 0)
            {
                waitForDataDivider = 1;
            }
            else
            {
                waitForDataDivider = waitForDataInHours;
            }
            double ratio = (((dataDurationAccordingToDataLengthTypeInHours + shiftFromExecution) / waitForDataDivider));

            // ALLWAYS MIDDLE IN GRAPH  CENTER HERE IS THE NEXT RUNTIME  
            // in waitforData == 0 - we display just shift and dataduration
            int center = (int)System.Math.Ceiling(((NUMBER_OF_DISPLAYING_POINTS_ON_AXIS_X - MARGIN_IN_CHART) / 2.0) * ratio);
            // Example: duration 3, shift 1, wait 2 gives ratio 4 / 2 = 2 and center ceil(5 × 2) =
            // 10. That is clamped to 8, or to 9 when there is no wait, and any result below 2 is
            // raised to 2.
            if (center > NUM_OF_POINTS_ALLOWED_IN_THE_CHART)
            {
                if (waitForDataInHours == 0)
                {
                    center = (int)(NUM_OF_POINTS_ALLOWED_IN_THE_CHART + MARGIN_IN_CHART);
                }
                else
                {
                    center = (int)(NUM_OF_POINTS_ALLOWED_IN_THE_CHART);
                }
            }
            if (center < (MARGIN_IN_CHART*2))
            {
                center = (int)(MARGIN_IN_CHART*2);
            }

            // Example continued: the total of 6 keeps factor 1 (6 × 1.5 = 9 > 8) and the gap is
            // 0.72. The wait point lands at 8 + 2 / 0.72 ≈ 10.78, the shift point at 8 − 1 / 0.72
            // ≈ 6.61 and the duration start at 8 − 4 / 0.72 ≈ 2.44.
            double waitForDataInHoursMultiple = waitForDataInHours * fator;
            double shiftFromExecutionMultiple = shiftFromExecution * fator;
            double dataDurationAccordingToDataLengthTypeInHoursMultiple = dataDurationAccordingToDataLengthTypeInHours * fator;

            double coordToPoint = center;
            double coordWaitForDataPoint = center + (double)(waitForDataInHoursMultiple / gapBetweenCoords);
            double coordShiftFromExecutionPoint = center - (double)(shiftFromExecutionMultiple / gapBetweenCoords);
            double coordDataDurationAccordingToDataLengthTypeInHoursPoint = center - (double)((shiftFromExecutionMultiple + dataDurationAccordingToDataLengthTypeInHoursMultiple) / gapBetweenCoords);

            XYDiagram2D _chartDiagram = (this.AssociatedObject.Diagram) as XYDiagram2D;
            // Series index 2 is accessed, so at least three series are required. Series 2 gets a
            // segment at y = 2 from center to the wait point, series 1 a vertical segment at
            // center from y = 0 to 5, and series 0 a segment at y = 2 from the shift point to the
            // duration start.
            if (_chartDiagram != null && _chartDiagram.Series.Count > 2)
            {
                _chartDiagram.Series[2].Points.Clear();
                _chartDiagram.Series[2].Points.Add(new SeriesPoint(coordToPoint, 2));
                _chartDiagram.Series[2].Points.Add(new SeriesPoint(coordWaitForDataPoint, 2));

                _chartDiagram.Series[1].Points.Clear();
                _chartDiagram.Series[1].Points.Add(new SeriesPoint(coordToPoint, 0));
                _chartDiagram.Series[1].Points.Add(new SeriesPoint(coordToPoint, 5));

                _chartDiagram.Series[0].Points.Clear();
                _chartDiagram.Series[0].Points.Add(new SeriesPoint(coordShiftFromExecutionPoint, 2));
                _chartDiagram.Series[0].Points.Add(new SeriesPoint(coordDataDurationAccordingToDataLengthTypeInHoursPoint, 2));
            }

            // Labels are rebuilt from scratch on every call. The wait and shift labels are added
            // only when those values are set, while the next-run and duration-start labels are
            // always added.
            _chartDiagram.AxisX.CustomLabels.Clear();

            // According the seting in the TextBoxes - Start Coordinated Time
            if (waitForDataInHours > 0)
            {
                // The wait label shows next run plus the wait hours, at the coordinate right of
                // center.
                DateTime wfdRunTime = nextExeTime.AddHours(waitForDataInHours);
                _chartDiagram.AxisX.CustomLabels.Add(new CustomAxisLabel(coordWaitForDataPoint, CreateDateTimeCoordFormat(wfdRunTime)));
            }

            // According the seting in the TextBoxes - Data-Start-End .
            if (shiftFromExecution != 0)
            {
                DateTime shiftStartRunTime = nextExeTime.AddHours(-1.0 * shiftFromExecution);
                _chartDiagram.AxisX.CustomLabels.Add(new CustomAxisLabel(coordShiftFromExecutionPoint, CreateDateTimeCoordFormat(shiftStartRunTime)));
            }

            // The center label stacks the next-run date and time over the translated "- Next run
            // time" text.
            _chartDiagram.AxisX.CustomLabels.Add(new CustomAxisLabel(coordToPoint, CreateDateTimeCoordFormat(nextExeTime) + Environment.NewLine + BuildNextExeTimeSTR()));
            // The earliest time is next run minus shift and duration in hours; for Month, this
            // equals the calendar start minus the shift.
            DateTime shiftEndRunTime = nextExeTime.AddHours(-1.0 * (shiftFromExecution + dataDurationAccordingToDataLengthTypeInHours));
            _chartDiagram.AxisX.CustomLabels.Add(new CustomAxisLabel(coordDataDurationAccordingToDataLengthTypeInHoursPoint, CreateDateTimeCoordFormat(shiftEndRunTime)));
        }

        /// <summary>
        /// Produces "- Next", a line break, then "run time", each translated with an English
        /// fallback.
        /// </summary>
        private string BuildNextExeTimeSTR()
        {
            string output = "- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Title_Next", "Next") + Environment.NewLine + TranslationManager.Instance.TranslateOrSetDefault("Common_Title_RunTime", "run time");
            return output;
        }

        /// <summary>
        /// Returns two lines: the date-only format first, then the date-and-time format without
        /// milliseconds and microseconds, both taken from the shared localization settings.
        /// </summary>
        private string CreateDateTimeCoordFormat(DateTime input)
        {
            string formatVersion = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.WithoutMilliSecondsMicroseconds, true);
            string formatDate = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateOnly, true);

            string formatTimeForChartAxisX = formatDate;
            string formatDateForChartAxisX = formatVersion;
            return input.ToString(formatTimeForChartAxisX) + Environment.NewLine + input.ToString(formatDateForChartAxisX);
        }

        #endregion Methods
    }
}
