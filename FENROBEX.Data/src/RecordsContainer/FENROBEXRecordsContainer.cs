/*
 * Holds an ordered list of protocol records behind one private lock and offers ways to add, read,
 * remove, reorder and merge them. Adders that favour configuration records put them at the front,
 * and Sort moves both configuration kinds ahead of all other records. The two merge passes rebuild
 * the list under the lock. Base data records are grouped by sampling interval, start time and
 * parameter set, then folded into combined records. PQZ chunk records are folded into one base
 * record and one file record. GetRecords hands out snapshot copies, so callers can iterate while
 * other threads add.
 */
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using System.Numerics;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Binary.Chunks.Data;

namespace FENROBEX.Data.RecordsContainer
{
    public class FENROBEXRecordsContainer
    {
        /// <summary>
        /// Position matters: AddRecordWithIndex, GetRecord and RemoveRecord address records by
        /// index, and the list may hold null slots left by AddRecordWithIndex.
        /// </summary>
        protected List<FENROBEXRecordBase> _records;
        /// <summary>
        /// Lock object taken by the members that read or change _records; each container has its
        /// own, so two containers never block each other.
        /// </summary>
        private object _recordsLock;

        public FENROBEXRecordsContainer()
        {
            _records = new List<FENROBEXRecordBase>();
            _recordsLock = new object();
        }

        public FENROBEXRecordsContainer(List<FENROBEXRecordBase> records)
        {
            // Copies the list, so later changes to the caller's list do not reach this container,
            // though the record objects are shared.
            this._records = new List<FENROBEXRecordBase>(records);
            this._recordsLock = new object();
        }

        public FENROBEXRecordsContainer(FENROBEXRecordsContainer records)
        {
            this._records = new List<FENROBEXRecordBase>();
            // Instant configuration records are inserted at index 0 as they are met, so several of
            // them end up reversed, e.g. [A, I1, B, I2] becomes [I2, I1, A, B]; base configuration
            // records keep their place.
            foreach (FENROBEXRecordBase rec in records.GetRecords())
            {
                if (rec is InstantConfigurationRecord)
                {
                    this._records.Insert(0, rec);
                    continue;
                }
                this._records.Add(rec);
            }
            this._recordsLock = new object();
        }

        public void AddRecordWithIndex(FENROBEXRecordBase rec, int index)
        {
            // Pads the list with nulls until the index exists, then overwrites that slot and
            // stamps the record with its index. With 2 records and index 4, nulls fill slots 2 to
            // 4, then slot 4 is replaced. A negative index skips the padding, and the list indexer
            // throws.
            lock (_recordsLock)
            {
                while(this._records.Count <= index)
                {
                    _records.Add(null);
                }
                _records[index] = rec;
                rec.RecordIndex = index;
            }
        }

        public void AddRecord(FENROBEXRecordBase rec)
        {
            lock (_recordsLock)
            {
                this._records.Add(rec);
            }
        }

        public void AddRecords(List<FENROBEXRecordBase> records)
        {
            lock (_recordsLock)
            {
                this._records.AddRange(records);
            }
        }

        public void AddRecords(FENROBEXRecordsContainer records)
        {
            lock (_recordsLock)
            {
                // Both configuration kinds are inserted at index 0 one by one, so they land ahead
                // of existing records in reverse of their incoming order; other records are
                // appended in order.
                foreach (FENROBEXRecordBase rec in records.GetRecords())
                {
                    if (rec is InstantConfigurationRecord)
                    {
                        this._records.Insert(0, rec);
                    }
                    else if (rec is BaseConfigurationRecord)
                    {
                        this._records.Insert(0, rec);
                    }
                    else
                    {
                        this._records.Add(rec);
                    }
                }
            }

        }

        /// <summary>
        /// Applies the same placement to one record: configuration records go to the very front and
        /// all others to the end.
        /// </summary>
        public void AddRecordWithPriorityToConfigurationRecord(FENROBEXRecordBase rec)
        {
            lock (_recordsLock)
            {
                if (rec is InstantConfigurationRecord)
                {
                    this._records.Insert(0, rec);
                }
                else if (rec is BaseConfigurationRecord)
                {
                    this._records.Insert(0, rec);
                }
                else
                {
                    this._records.Add(rec);
                }
            }
        }

        public List<FENROBEXRecordBase> GetRecords()
        {
            List<FENROBEXRecordBase> records = new List<FENROBEXRecordBase>();
            lock (_recordsLock)
            {
                // The copy is made under the lock, so enumerating it cannot clash with concurrent
                // adds; the records in it are the same objects.
                records = new List<FENROBEXRecordBase>(_records);
            }
            return records;
        }

        public FENROBEXRecordBase GetRecord(int index)
        {
            FENROBEXRecordBase ret = null;
            lock (_recordsLock)
            {
                // An index at or past the end gives null instead of throwing; a null slot from
                // AddRecordWithIndex also gives null.
                if (this._records.Count > index)
                {
                    ret = this._records[index];
                }
            }
            return ret;
        }

        public void RemoveBasePQZRecords()
        {
            // Removes every BasePQZRecord, including subclasses, and keeps the rest in order.
            this._records.RemoveAll(p => p is BasePQZRecord);
        }

        public void RemoveRecord(int index)
        {
            lock (_recordsLock)
            {
                // An index at or past the end is ignored; later records shift down one slot, so
                // indexes held elsewhere change.
                if (this._records.Count > index)
                {
                    this._records.RemoveAt(index);
                }
            }
        }

        public int RecordsCount
        {
            get
            {
                int count = 0;
                lock (_recordsLock)
                {
                    count = this._records.Count;
                }
                return count;
            }
        }

        public void Sort()
        {
            // Sorts configuration records (base or instant) first, other records next and null
            // slots last. List.Sort is not stable, so records in the same group may change their
            // relative order.
            this._records.Sort((x, y) =>
            {
                //null sorts after non-null.
                if (x == null)
                {
                    if (y == null)
                    {
                        //both are null
                        return 0;
                    }
                    return 1;
                }

                if (y == null)
                {
                    return -1;
                }
                //Configuration records are first
                if (x.RecordType == FENROBEX.Data.RecordsContainer.RecordType.BaseConfiguration || x.RecordType == FENROBEX.Data.RecordsContainer.RecordType.InstantConfiguration)
                {
                    if (y.RecordType == FENROBEX.Data.RecordsContainer.RecordType.BaseConfiguration || y.RecordType == FENROBEX.Data.RecordsContainer.RecordType.InstantConfiguration)
                    {
                        //both are Configuration records
                        return 0;
                    }
                }

                // Reached with at most one configuration record among x and y, so that one sorts
                // first.
                if (x.RecordType == FENROBEX.Data.RecordsContainer.RecordType.BaseConfiguration || x.RecordType == FENROBEX.Data.RecordsContainer.RecordType.InstantConfiguration)
                {
                    return -1;
                }

                if (y.RecordType == FENROBEX.Data.RecordsContainer.RecordType.BaseConfiguration || y.RecordType == FENROBEX.Data.RecordsContainer.RecordType.InstantConfiguration)
                {
                    return 1;
                }

                return 0;
            });
        }



        public void ClearRecords()
        {
            lock (_recordsLock)
            {
                this._records.Clear();
            }
        }

        public double GetSizeInBytes()
        {
            double sizeInBytes = 0;
            // Adds up each record's own size estimate; an empty container gives 0.
            foreach (FENROBEXRecordBase rec in this._records)
            {
                sizeInBytes += rec.GetSizeInBytes();
            }
            return sizeInBytes;
        }

        public override bool Equals(object obj)
        {
            FENROBEXRecordsContainer reqRecords = obj as FENROBEXRecordsContainer;
            if (reqRecords == null)
                return false;

            // Containers are equal when they hold the same number of records and each pair at the
            // same position is equal by the record's Equals, so order matters.
            if (this._records.Count != reqRecords.RecordsCount)
                return false;
            List<FENROBEXRecordBase> reqRecs = reqRecords.GetRecords();
            for (int i = 0; i < reqRecs.Count; i++)
            {
                FENROBEXRecordBase rec1 = this._records[i];
                FENROBEXRecordBase rec2 = reqRecs[i];
                if (!rec1.Equals(rec2))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns how many base data records disappeared: the count removed minus the count put
        /// back. For example, five base data records that end up as two give 3.
        /// </summary>
        public int MergeBaseDataRecords()
        {

            int records = 0;
            int mergedRecords = 0;
            lock (_recordsLock)
            {
                // This query is deferred and is enumerated once, below, before _records is
                // cleared.
                IEnumerable<FENROBEXRecordBase> baseDataRecords = _records.Where(p => p is BaseDataRecord);

                Dictionary<double, List<BaseDataRecord>> syncToBaseDataRecords = new Dictionary<double, List<BaseDataRecord>>();

                foreach (FENROBEXRecordBase rec in baseDataRecords)
                {
                    BaseDataRecord baseDataRec = rec as BaseDataRecord;
                    // Records with no measurements are not grouped, so they are left out when the
                    // list is rebuilt and count toward the returned number.
                    if (baseDataRec.MeasurementContainer.Count > 0)
                    {
                        // Records are first keyed by the time interval of their first measurement
                        // parameter. A NaN interval still works as a key, since double.Equals
                        // treats NaN as equal to NaN.
                        double syncTo = baseDataRec.MeasurementContainer.GetTimeIntervalOfFirstParam();
                        List<BaseDataRecord> dataRecords;
                        if (!syncToBaseDataRecords.TryGetValue(syncTo, out dataRecords))
                        {
                            dataRecords = new List<BaseDataRecord>();
                            syncToBaseDataRecords.Add(syncTo, dataRecords);
                        }
                        dataRecords.Add(baseDataRec);
                    }
                }

                List<List<BaseDataRecord>> baseDataRecordsPacket = new List<List<BaseDataRecord>>();
                foreach (KeyValuePair<double, List<BaseDataRecord>> rec in MergeBaseDataInSameTime(syncToBaseDataRecords))
                {
                    Dictionary<int, List<BaseDataRecord>> recordsByMeasurement = new Dictionary<int, List<BaseDataRecord>>();
                    // Records sharing a start time have already been folded into one. An interval
                    // that still has several records and is not NaN is split by parameter-set
                    // hash, so only records measuring the same parameters are merged.
                    if (rec.Value.Count > 1 && !double.IsNaN(rec.Key))
                    {
                        foreach (BaseDataRecord baseDataRec in rec.Value)
                        {
                            int paramHashCode = baseDataRec.MeasurementContainer.GetMeasurementsParameterHashCode();
                            List<BaseDataRecord> dataRecords;
                            if (!recordsByMeasurement.TryGetValue(paramHashCode, out dataRecords))
                            {
                                dataRecords = new List<BaseDataRecord>();
                                recordsByMeasurement.Add(paramHashCode, dataRecords);
                            }
                            dataRecords.Add(baseDataRec);
                        }
                        baseDataRecordsPacket.AddRange(recordsByMeasurement.Values);
                    }
                    else
                    {
                        // A lone record, or any record with a NaN interval, becomes a one-record
                        // packet that is kept unchanged.
                        foreach (BaseDataRecord baseDataRec in rec.Value)
                            baseDataRecordsPacket.Add(new List<BaseDataRecord> { baseDataRec });
                    }
                }

                List<BaseDataRecord> baseTimeRecordsToAdd = new List<BaseDataRecord>();

                foreach (List<BaseDataRecord> basic in baseDataRecordsPacket)
                {
                    if (basic.Count > 1)
                    {

                        // Builds a new record; the source records of the packet are dropped.
                        BaseDataRecord mergedBaseDataRecord = MergeBaseDataRecord(basic);
                        baseTimeRecordsToAdd.Add(mergedBaseDataRecord);
                    }
                    else
                    {
                        baseTimeRecordsToAdd.AddRange(basic);
                    }
                }

                // The rebuild keeps non-base-data records in their existing order and appends the
                // resulting base data records at the end, so base data records move behind
                // everything else.
                List<FENROBEXRecordBase> recordsOld = new List<FENROBEXRecordBase>(_records);
                _records.Clear();
                foreach (FENROBEXRecordBase rec in recordsOld)
                {
                    if (!(rec is BaseDataRecord))
                        _records.Add(rec);
                    else
                        records++;
                }
                _records.AddRange(baseTimeRecordsToAdd);

                mergedRecords = records - baseTimeRecordsToAdd.Count;
            }
            return mergedRecords;
        }

        /// <summary>
        /// Within each interval group, folds records with equal StartTime into the first of them by
        /// adding the others' measurements to its container. That first record is changed in place,
        /// and the others are dropped from the result.
        /// </summary>
        private Dictionary<double, List<BaseDataRecord>> MergeBaseDataInSameTime(Dictionary<double, List<BaseDataRecord>> syncToBaseDataRecords)
        {
            Dictionary<double, List<BaseDataRecord>> ret = new Dictionary<double, List<BaseDataRecord>>();
            foreach (KeyValuePair<double, List<BaseDataRecord>> rec in syncToBaseDataRecords)
            {
                var grouppedRecords = rec.Value.GroupBy(x => x.StartTime);
                List<BaseDataRecord> listRet = new List<BaseDataRecord>();
                ret.Add(rec.Key, listRet);
                foreach (var groupRecord in grouppedRecords)
                {
                    List<BaseDataRecord> basicRecords = groupRecord.ToList();
                    BaseDataRecord firstRecord = basicRecords.First();

                    for (int i = 1; i < basicRecords.Count; i++)
                    {
                        firstRecord.AddMeasurementsToContainer(basicRecords[i].MeasurementContainer);
                    }
                    listRet.Add(firstRecord);
                }
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the list to combine PQZ chunk records. Chunks from every PQZFileRecord go into
        /// one new file record. BasePQZRecords whose first chunk is not flagged IsGeneratedByServer
        /// are folded into the first such record met. Example: three file records plus two local
        /// base records return 3 + 1 = 4 and leave one of each.
        /// </summary>
        public int MergePQZIPRecords()
        {
            int retRecors = 0;

            lock (_recordsLock)
            {
                List<FENROBEXRecordBase> recordsOld = new List<FENROBEXRecordBase>(_records);
                _records.Clear();

                BasePQZRecord firsPqzRec = null;
                // Created with a null object ID; it is added only if at least one chunk was
                // collected.
                PQZFileRecord pqzFileRecord = new PQZFileRecord(null);

                foreach (FENROBEXRecordBase rec in recordsOld)
                {
                    if (!(rec is BasePQZRecord) && !(rec is PQZFileRecord))
                        _records.Add(rec);
                    else
                    {
                        PQZFileRecord pqzFileRec = rec as PQZFileRecord;
                        if (pqzFileRec != null)
                        {
                            pqzFileRecord.Chunks.AddRange(pqzFileRec.Chunks);
                            // Every file record counts, since the new combined record replaces
                            // them all.
                            retRecors++;
                            continue;
                        }

                        BasePQZRecord basePQZRec = rec as BasePQZRecord;
                        if (basePQZRec != null)
                        {
                            // A base record whose first chunk is flagged IsGeneratedByServer stays
                            // a separate entry. One with null or empty chunks falls through and
                            // can become, or join, the accumulator.
                            if (basePQZRec.Chunks != null 
                                && basePQZRec.Chunks.Count > 0 
                                && basePQZRec.Chunks.First().IsGeneratedByServer)
                            {
                                _records.Add(rec);
                                continue;
                            }
                            else if (firsPqzRec == null)
                                firsPqzRec = rec as BasePQZRecord;
                            else
                            {
                                // Widens the accumulator's time span to cover the folded record
                                // and grows its chunk list in place.
                                if (firsPqzRec.StartTime > basePQZRec.StartTime)
                                    firsPqzRec.StartTime = basePQZRec.StartTime;
                                if (firsPqzRec.EndTime < basePQZRec.EndTime)
                                    firsPqzRec.EndTime = basePQZRec.EndTime;
                                firsPqzRec.Chunks.AddRange(basePQZRec.Chunks);
                                retRecors++;
                            }
                        }
                    }
                }

                // The combined records are appended after all other records, the base record
                // before the file record.
                if (firsPqzRec != null)
                {
                    _records.Add(firsPqzRec);
                }
                if (pqzFileRecord.Chunks.Count > 0)
                {
                    _records.Add(pqzFileRecord);
                }
            }
            return retRecors;
        }


        /// <summary>
        /// Merges a packet into one record spanning the earliest start to the latest end. Each
        /// record needs at least one data timestamp, because Last() throws on an empty sequence.
        /// Timestamps are joined record by record, and each parameter's values are padded with NaN
        /// REAL4 values so that value positions line up with timestamp positions.
        /// </summary>
        private BaseDataRecord MergeBaseDataRecord(List<BaseDataRecord> baseDataRecords)
        {
            List<PQZDateTime> timeStamps = new List<PQZDateTime>();
            PQZDateTime startTimeStamps = PQZDateTime.MaxValue;
            PQZDateTime endTimeStamps = PQZDateTime.MinValue;
            PQZDateTime lastTimeStamp = PQZDateTime.MinValue;
            Dictionary<MeasurementParameterBase, MeasurementParameterAndValues> mpToMv = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValues>();
            foreach (BaseDataRecord rec in baseDataRecords)
            {
                if (rec.StartTime < startTimeStamps)
                    startTimeStamps = rec.StartTime;
                if (rec.EndTime > endTimeStamps)
                    endTimeStamps = rec.EndTime;

                PQZDateTime currentLast = rec.DataTimeStamps.Last();

                foreach (MeasurementParameterAndValues measAndValue in rec.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                {
                    MeasurementParameterAndValues emptyValue;
                    if (!mpToMv.TryGetValue(measAndValue.MeasurementParameter, out emptyValue))
                    {
                        emptyValue = new MeasurementParameterAndValues(measAndValue.MeasurementParameter, PQZStatus.OK);
                        emptyValue.MeasurementValues = new List<BaseValue>();
                        mpToMv.Add(measAndValue.MeasurementParameter, emptyValue);
                    }

                    // Pads the parameter up to the timestamps gathered so far before appending
                    // this record's values. Example: record A has [t1, t2] with parameter P and
                    // record B has [t3] with Q; Q gets two NaNs, then its value, giving three.
                    if(lastTimeStamp != currentLast)
                    {
                        for(int i=emptyValue.MeasurementValues.Count; i < timeStamps.Count; i++)
                        {
                            emptyValue.MeasurementValues.Add(new FENROBEXValue<float>(float.NaN, Data.Configurations.Enums.FENROBEXType.REAL4));
                        }
                    }


                    if (measAndValue.MeasurementValues != null)
                        emptyValue.MeasurementValues.AddRange(measAndValue.MeasurementValues);
                }

                // A record whose last timestamp equals the previous record's last adds no
                // timestamps, and its values were appended without padding.
                if (lastTimeStamp != currentLast)
                {

                    timeStamps.AddRange(rec.DataTimeStamps);
                    lastTimeStamp = rec.DataTimeStamps.Last();
                }
            }

            // This final pass pads parameters that are missing from later records, so in the
            // example P gets one NaN for t3.
            foreach (MeasurementParameterAndValues measAndValue in mpToMv.Values)
            {
                for (int i = measAndValue.MeasurementValues.Count; i < timeStamps.Count; i++)
                {
                    measAndValue.MeasurementValues.Add(new FENROBEXValue<float>(float.NaN, Data.Configurations.Enums.FENROBEXType.REAL4));
                }
            }

            MeasurementParameterAndValuesContainer mpToMvContainer = new MeasurementParameterAndValuesContainer(mpToMv);
            BaseDataRecord mergedBaseDataRecord = new BaseDataRecord(null, PQZStatus.OK, startTimeStamps, endTimeStamps, startTimeStamps, endTimeStamps, timeStamps, mpToMvContainer);

            return mergedBaseDataRecord;
        }
    }
}
