/*
 * Carries measurement data for a target object: the start and end times, the list of data
 * timestamps and the measurement container. All four values are set once in the constructor and
 * have private setters, but the list and container are held by reference. Equals compares each of
 * them and then the base fields; the hash stays index-only.
 */
using System;
using FENROBEX.Data.Configurations;
using System.Collections.Generic;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Measurements;
using TelroLor;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class SetBaseDataRecord : FENROBEXRecordBase
    {
       
        public PQZDateTime StartTime { get; private set; }
        public PQZDateTime EndTime { get; private set; }
        public List<PQZDateTime> DataTimeStamps { get; private set; }
        public MeasurementParameterAndValuesContainer MeasurementContainer { get; private set; }
        public SetBaseDataRecord(Guid? objectID,PQZDateTime startTime, PQZDateTime endTime, List<PQZDateTime> dataTimeStamps, MeasurementParameterAndValuesContainer measurementContainer) : base(objectID, RecordType.SetBaseData)
        {
            StartTime = startTime;
            EndTime = endTime;
            // The list is stored as given, not copied, so the caller's later changes appear in
            // DataTimeStamps.
            DataTimeStamps = dataTimeStamps;
            MeasurementContainer = measurementContainer;          

        }

        public override bool Equals (object obj)
        {
            SetBaseDataRecord setBaseDataRecord = obj as SetBaseDataRecord;
            if (setBaseDataRecord == null) {

                return false;

            }

            if (!StartTime.Equals(setBaseDataRecord.StartTime)) {
                return false;

            }

            if (!EndTime.Equals(setBaseDataRecord.EndTime)) {
                return false;
            }

            // Matching counts plus containment make the check order-insensitive: timestamps [t1,
            // t2] equal [t2, t1].
            if (DataTimeStamps.Count != setBaseDataRecord.DataTimeStamps.Count) {
                return false;
            }

            foreach (var timeStamp in setBaseDataRecord.DataTimeStamps) {
                if (!DataTimeStamps.Contains (timeStamp)) {
                    return false;
                }           
            }

            if (!MeasurementContainer.Equals(setBaseDataRecord.MeasurementContainer))
                return false;

            // Passing obj here is the same reference as setBaseDataRecord, so the base sees the
            // same record.
            return base.Equals (obj);

        }

        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }


    }

}
