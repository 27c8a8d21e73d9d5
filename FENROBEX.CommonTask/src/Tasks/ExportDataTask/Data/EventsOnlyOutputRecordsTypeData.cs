/*
 * Holds the settings for exporting event records only: the event classes to export, custom events
 * each paired with a uint, margins before and after each event as long tick counts, and the
 * parameters to read at high and at waveform resolution. The constructor stores each argument as
 * given and fixes TypeOfExportDataRecords to EventsOnly. PeriodicAndEventsOutputRecordsTypeData
 * builds one of these as its events part.
 */
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Tasks.ExportDataTask.Data
{
    public class EventsOnlyOutputRecordsTypeData : OutputRecordsTypeData
    {
        #region Property

        public List<EventClass> RequestedEventsRecords { get; set; }

        public List<Tuple<EventClass, uint>> RequestedCustomEvents { get; set; }

        public long PreEventMarginPQZTicks { get; set; }

        public long PostEventMarginPQZTicks { get; set; }

        public Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> HighResolutionParameters { get; set; }

        public HashSet<MeasurementParameterBase> WaveformResolutionParameters { get; set; }

        /// <summary>
        /// Null when no waveform resolution type is given.
        /// </summary>
        public ResolutionTypeData? WaveformResolutionParametersType { get; set; }

        #endregion Property

        #region C'tor

        public EventsOnlyOutputRecordsTypeData(List<EventClass> requestedEventsRecords, List<Tuple<EventClass, uint>> customEvents, long preEventMarginPQZTimeSpanTicks, long postEventMarginPQZTimeSpanTicks,
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResolutionParameters, HashSet<MeasurementParameterBase> waveformResolutionParameters, ResolutionTypeData? waveformResolutionParametersType)
        {
            RequestedEventsRecords = requestedEventsRecords;
            RequestedCustomEvents = customEvents;
            PreEventMarginPQZTicks = preEventMarginPQZTimeSpanTicks;
            PostEventMarginPQZTicks = postEventMarginPQZTimeSpanTicks;
            HighResolutionParameters = highResolutionParameters;
            WaveformResolutionParameters = waveformResolutionParameters;
            WaveformResolutionParametersType = waveformResolutionParametersType;
            TypeOfExportDataRecords = ExportDataRecordsType.EventsOnly;
        }

        #endregion C'tor

        #region Override

        /// <summary>
        /// Every call throws NotSupportedException, so the parameter sets can be read only through
        /// the properties above.
        /// </summary>
        public override HashSet<MeasurementParameterBase> GetAllParameters()
        {
            throw new NotSupportedException();
        }

        #endregion Override
    }
}
