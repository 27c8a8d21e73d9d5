/*
 * Holds the settings for exporting periodic records only, grouped by resolution. Low and high
 * resolution parameters are sets keyed by ResolutionTypeData, while waveform and energy parameters
 * are single sets, each with its own nullable resolution type. The constructor assigns every
 * property from its arguments and fixes TypeOfExportDataRecords to PeriodicOnly.
 * PeriodicAndEventsOutputRecordsTypeData builds one of these as its periodic part.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Data.Tasks.ExportDataTask.Data
{
    public class PeriodOnlyOutputRecordsTypeData : OutputRecordsTypeData
    {
        #region Field

        private SyncInterval _lowSyncInterval;

        private SyncInterval _highSyncInterval;

        private SyncInterval _waveformSyncInterval;

        #endregion Field

        #region Property

        public Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> LowResolutionParameters { get; set; }

        public Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> HighResolutionParameters { get; set; }

        public HashSet<MeasurementParameterBase> WaveformResolutionParameters { get; set; }

        public ResolutionTypeData? WaveformResolutionParametersType { get; set; }

        public HashSet<MeasurementParameterBase> EnergyResolutionParameters { get; set; }

        public EnergyResolutionTypeData? EnergyResolutionParametersType { get; set; }

        #endregion Property

        #region C'tor

        /// <summary>
        /// period type only C'tor
        /// </summary>
        /// <param name="lowResolutionParameters">low resolution parameters</param>
        /// <param name="highResolutionParameters">high resolution parameters</param>
        /// <param name="waveformResolutionParameters">waveform resolution parameters</param>
        /// <param name="energyResolutionParameters">energy resolution parameters</param>
        /// <param name="waveformResolutionParametersType">waveform resolution type</param>
        /// <param name="energyResolutionParametersType">energy resolution type</param>
        public PeriodOnlyOutputRecordsTypeData(Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> lowResolutionParameters, Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResolutionParameters,
            HashSet<MeasurementParameterBase> waveformResolutionParameters, HashSet<MeasurementParameterBase> energyResolutionParameters, ResolutionTypeData? waveformResolutionParametersType, EnergyResolutionTypeData? energyResolutionParametersType)
        {
            // The collections are stored by reference with no null checks. A null argument stays
            // null, and later changes the caller makes to a passed set or dictionary show through
            // these properties.
            LowResolutionParameters = lowResolutionParameters;
            HighResolutionParameters = highResolutionParameters;
            WaveformResolutionParameters = waveformResolutionParameters;
            // The constructor takes both parameter sets before both types, an order unlike the
            // property order, so arguments must follow the signature and not the listing above.
            EnergyResolutionParameters = energyResolutionParameters;
            WaveformResolutionParametersType = waveformResolutionParametersType;
            EnergyResolutionParametersType = energyResolutionParametersType;
            TypeOfExportDataRecords = ExportDataRecordsType.PeriodicOnly;
        }

        #endregion C'tor

        #region Override

        /// <summary>
        /// Any call throws NotSupportedException.
        /// </summary>
        public override HashSet<MeasurementParameterBase> GetAllParameters()
        {
            throw new NotSupportedException();
        }

        #endregion Override
    }
}
