/*
 * Describes an export that writes periodic records only: the parameter set to write and the
 * resolution to write it at. Assigning the resolution, either in the constructor or later,
 * recomputes the matching sync interval straight away. LowResSyncInterval therefore always follows
 * the latest resolution. GetAllParameters returns the stored parameter set itself.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Tasks.ExportPQZTask.Data {
    class PeriodOnlyOutputRecordsTypePQZ : OutputRecordsTypeData {
        /// <summary>
        /// Holds the interval mapped from the resolution; it is written only by
        /// SetLowResSyncIntervalAccordingToResType.
        /// </summary>
        private SyncInterval _lowSyncInterval;
        private ResolutionTypeData _lowResolutionType;

        public HashSet<MeasurementParameterBase> LowResolutionParameters { get; set; }

        public ResolutionTypeData LowResolutionType {
            get { return _lowResolutionType; }
            set {
                _lowResolutionType = value;
                SetLowResSyncIntervalAccordingToResType();
            }
        }

        public SyncInterval LowResSyncInterval { get { return _lowSyncInterval; } private set { } }

        public PeriodOnlyOutputRecordsTypePQZ(HashSet<MeasurementParameterBase> lowResolutionParameters, ResolutionTypeData lowResolutionType) {
            LowResolutionParameters = lowResolutionParameters;
            // This goes through the property rather than the field, so the setter runs and the
            // sync interval exists once construction ends.
            LowResolutionType = lowResolutionType;
            TypeOfExportDataRecords = ExportDataRecordsType.PeriodicOnly;
        }

        private void SetLowResSyncIntervalAccordingToResType() {


            // This is the fallback for any resolution not matched below. For example, a resolution
            // outside the four listed cases yields a one-minute interval.
            IntervalSynchronized syncType = IntervalSynchronized.IS1MIN;
            switch( _lowResolutionType ) {

                case ResolutionTypeData.TenMinutes:

                    syncType = IntervalSynchronized.IS10MIN;

                    break;
                case ResolutionTypeData.FifteenMinutes:

                    syncType = IntervalSynchronized.IS15MIN;

                    break;
                case ResolutionTypeData.ThirtyMinutes:

                    syncType = IntervalSynchronized.IS30MIN;

                    break;
                case ResolutionTypeData.IS2HOUR:

                    syncType = IntervalSynchronized.IS2HOUR;

                    break;

            }
            // A new SyncInterval replaces the previous one on each recomputation.
            _lowSyncInterval = new SyncInterval( syncType );
        }

        public override HashSet<MeasurementParameterBase> GetAllParameters() {
            // Returns the same set instance that was assigned, not a copy, so it is null if null
            // was supplied.
            return LowResolutionParameters;
        }
    }
}
