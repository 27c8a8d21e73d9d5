using FENROBEX.PQDIFEngine.Common.Data;
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.Public
{
    /// <summary>
    /// Strucutre of one PQDIF fiel record
    /// </summary>
    public class PQDIFRecord
    {
        // Each record contains only one container
        public PQDIFContainerRecord ContainerRecord { get; private set; }
        // More than one data source is avilable that's why we have List!
        // More data sources means that some part for RECORD LENGTH in container are changing!
        public List<PQDIFDataSourceRecord> DataSourceRecords { get; private set; }
        // Determinate if data source section for this object will be written or not
        public bool IsNewDataSourceRecords { get; private set; }


        /// <summary>
        /// Builds one record with a single data source whose inner list is the monitor record
        /// followed by the observations, in that order.
        /// </summary>
        public PQDIFRecord(PQDIFContainerRecord containerRecord, PQDIFDataSourceRecord dataSourceRecord,
            PQDIFMonitorRecord monitorRecord,
           List<PQDIFObservationRecord> observationRecords, bool isNewDataSourceRecords)
        {
            if (containerRecord == null)
                throw new ArgumentException("containerRecord cannot be null");

            if (dataSourceRecord == null)
                throw new ArgumentException("dataSourceRecord cannot be null");

            if (observationRecords == null && observationRecords.Count == 0)
                throw new ArgumentException("observationRecord cannot be null or empty");

            this.ContainerRecord = containerRecord;


            this.DataSourceRecords = new List<PQDIFDataSourceRecord>();
            this.DataSourceRecords.Add(dataSourceRecord);
            this.DataSourceRecords[0].InnerDataSourceDataAndInfo.Add(monitorRecord);
            // Observations are appended after the monitor, so the monitor always sits at index 0
            // of the inner list.
            this.DataSourceRecords[0].InnerDataSourceDataAndInfo.AddRange(observationRecords);

            this.IsNewDataSourceRecords = isNewDataSourceRecords;
        }

        public void AddDataSource(PQDIFDataSourceRecord dataSourceRecord, 
            PQDIFMonitorRecord monitorRecord, List<PQDIFObservationRecord> observationRecords)
        {
            DataSourceRecords.Add(dataSourceRecord);
            // The new data source is the last element, so its monitor and observations are added
            // to that entry.
            int index = DataSourceRecords.Count - 1;
            DataSourceRecords[index].InnerDataSourceDataAndInfo.Add(monitorRecord);
            DataSourceRecords[index].InnerDataSourceDataAndInfo.AddRange(observationRecords);
        }
    }
}
