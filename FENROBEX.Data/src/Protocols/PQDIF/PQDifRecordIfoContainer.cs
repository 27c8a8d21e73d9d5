/*
 * Holds the result of listing the records of a PQDIF source by name: either a list of per-record
 * summaries, or an error flag with a message. Each summary carries a name, the distinct
 * measurement parameters, an events flag and a start and end in ticks.
 */
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using TelroLor;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public class PQDifRecordIfoContainer
    {
        public bool isError;
        public string ErrorMessage;
        public List<PQDifRecordInfo> Records { get; set; }
        public String PQDIFName { get; set;}

        public PQDifRecordIfoContainer()
        {
            Records = new List<PQDifRecordInfo>();
            
        }

        /// <summary>
        /// The error constructor still runs the default one, so Records is an empty list rather
        /// than null.
        /// </summary>
        public PQDifRecordIfoContainer(string errorMessage) : this()
        {
            isError = true;
            ErrorMessage = errorMessage;
        }

        public void Add(PQDifRecordInfo record)
        {
            Records.Add(record);
        }

    }

    public class PQDifRecordInfo
    {
        public string Name { get; set; }
        public HashSet<MeasurementParameterBase> Parameters { get; set; }
        public bool IsContainsEvents { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        
        public PQDifRecordInfo()
        {
            Parameters = new HashSet<MeasurementParameterBase>();
            // Starts as an inverted empty range: any real timestamp is earlier than StartTime and
            // later than EndTime.
            StartTime = PQZDateTime.MaxValue.TicksTelroLor;
            EndTime = PQZDateTime.MinValue.TicksTelroLor;
            IsContainsEvents = false;
        }

    }
}
