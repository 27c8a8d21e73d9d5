using System.Collections.Generic;

using System.Linq;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;

namespace FENROBEX.Node.DataCoordinator
{
    /// <summary>
    /// This class will manage a collection of summary records from the same data type
    /// All data is the same resolution
    /// </summary>
    public abstract class SummaryRecordsCollectionBase<RecordType> : System.Collections.Generic.IEnumerable<RecordType>       
        where  RecordType : SummaryRecordBase
    {
        SummaryResolution _SummaryResolution;
        /// <summary>
        /// Keyed by each bin's start time, so every bin holds at most one aggregated bucket record.
        /// </summary>
        Dictionary<long, RecordType> _Data;

        public SummaryRecordsCollectionBase(SummaryResolution prmSummaryResolution)
        {
            _SummaryResolution = prmSummaryResolution;
            _Data = new Dictionary<long, RecordType>();
        }      

        public int BinsCount
        {
            get { return this._Data.Count; }            
        }

        /// <summary>
        /// Assumes all records has the same resolution as the list
        /// </summary>
        public void AddSummary(RecordType prmSummaryRecord)
        {
            // A null record is ignored rather than rejected.
            if (prmSummaryRecord == null)
                return;  

            // Get bins
            var bins = SummaryRecordCollectionHelper.GetSummaryBins(prmSummaryRecord.StartTimeTicks, 
                prmSummaryRecord.EndTimeTicks, _SummaryResolution);     

            // A record spanning several bins is merged into each bin it overlaps, so one input can
            // update many buckets.
            foreach(var b in bins)
            {
                // UpdateBucket the relevant bin
                UpdateBucket(b, prmSummaryRecord);
            }          
        }
        
        /// <summary>
        /// This method does not check whether summary record is in bin limits...
        /// </summary>
        private void UpdateBucket(SummaryBin Bin, RecordType prmSummaryRecord)
        {
            RecordType BucketRecord;

            // The first record that falls into a bin seeds its bucket through CreateBucketRecord
            // and is then merged into it by the abstract UpdateBucket below.
            if (_Data.ContainsKey(Bin.StartTime))
            {
                BucketRecord = _Data[Bin.StartTime];
            }
            else
            {
                BucketRecord = CreateBucketRecord(Bin , prmSummaryRecord);
                _Data.Add(Bin.StartTime, BucketRecord);
            }

            UpdateBucket(BucketRecord, prmSummaryRecord);            
        }

        protected abstract RecordType CreateBucketRecord(SummaryBin Bin, RecordType prmSummaryRecord);
      

        protected  abstract void UpdateBucket(RecordType prmBucketRecord, RecordType prmSummaryRecord); 
        
        public SummaryResolution Resolution
        {
            get { return _SummaryResolution; }
        }

       #region IEnumerable<RecordType> Members

        public IEnumerator<RecordType> GetEnumerator()
        {
            // Enumeration follows the dictionary's own order, which is not guaranteed to be sorted
            // by bin start time.
            return (IEnumerator<RecordType>)_Data.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Data.Values.GetEnumerator();
        }

        #endregion
    }
}
