using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// Asks the instant quantities of an object (null: the server itself); it goes out as an instant-data request
    /// without a parameter list. ClippedRms asks the RMS values clipped to the nominal range.
    /// </summary>
    public class GetInstantQuantitiesValuesRecord : GetInstantDataRecord
    {
        public bool ClippedRms { get; private set; }

        public GetInstantQuantitiesValuesRecord(Guid? objectID, bool clippedRms = false)
            : base(objectID, new List<MeasurementParameterBase>())
        {
            ClippedRms = clippedRms;
        }
    }
}
