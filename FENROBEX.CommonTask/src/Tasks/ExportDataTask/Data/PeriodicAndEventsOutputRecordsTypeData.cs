/*
 * Combines a periodic part and an events part into one export setting of type PeriodicAndEvents.
 * One constructor takes every setting of both parts and builds each part itself. The other wraps
 * two parts built elsewhere.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Data.Tasks.ExportDataTask.Data
{
    public class PeriodicAndEventsOutputRecordsTypeData : OutputRecordsTypeData
    {
        #region Property

        public EventsOnlyOutputRecordsTypeData EventsPart { get; set; }

        public PeriodOnlyOutputRecordsTypeData PeriodicPart { get; set; }

        #endregion Property

        #region C'tor

        public PeriodicAndEventsOutputRecordsTypeData(Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> lowResolutionParameters, Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highPeriodResolutionParameters,
            HashSet<MeasurementParameterBase> waveformPeriodResolutionParameters, ResolutionTypeData? waveformResolutionPeriodParametersType, HashSet<MeasurementParameterBase> energyPeriodResolutionParameters, EnergyResolutionTypeData? energyResolutionPeriodParametersType,
            List<EventClass> requestedEventsRecords, List<Tuple<EventClass, uint>> customEvents, long preEventMarginPQZTimeSpanTicks, long postEventMarginPQZTimeSpanTicks, Dictionary<ResolutionTypeData,
                HashSet<MeasurementParameterBase>> highEventsResolutionParameters, HashSet<MeasurementParameterBase> waveformEventsResolutionParameters, ResolutionTypeData? waveformResolutionEventsParametersType)
        {
            // Reorders its arguments to fit PeriodOnlyOutputRecordsTypeData, which takes the
            // energy set before the waveform type. Each part's own constructor sets that part's
            // record type to PeriodicOnly or EventsOnly, while this object reports
            // PeriodicAndEvents.
            PeriodicPart = new PeriodOnlyOutputRecordsTypeData(lowResolutionParameters, highPeriodResolutionParameters, waveformPeriodResolutionParameters, energyPeriodResolutionParameters,
                waveformResolutionPeriodParametersType, energyResolutionPeriodParametersType);
            EventsPart = new EventsOnlyOutputRecordsTypeData(requestedEventsRecords, customEvents, preEventMarginPQZTimeSpanTicks, postEventMarginPQZTimeSpanTicks,
                highEventsResolutionParameters, waveformEventsResolutionParameters, waveformResolutionEventsParametersType);

            TypeOfExportDataRecords = ExportDataRecordsType.PeriodicAndEvents;
        }

        /// <summary>
        /// TypeOfExportDataRecords is not assigned here, but its default value 0 is
        /// PeriodicAndEvents, the first member of ExportDataRecordsType, so it reads the same as
        /// after the other constructor. Both parts are kept as given, null included.
        /// </summary>
        public PeriodicAndEventsOutputRecordsTypeData(PeriodOnlyOutputRecordsTypeData periodicPart, EventsOnlyOutputRecordsTypeData eventsPart)
        {
            PeriodicPart = periodicPart;
            EventsPart = eventsPart;
        }

        #endregion C'tor

        #region Override

        /// <summary>
        /// Any call throws NotSupportedException, so parameters are read through PeriodicPart and
        /// EventsPart.
        /// </summary>
        public override HashSet<MeasurementParameterBase> GetAllParameters()
        {
            throw new NotSupportedException();
        }

        #endregion Override
    }
}
