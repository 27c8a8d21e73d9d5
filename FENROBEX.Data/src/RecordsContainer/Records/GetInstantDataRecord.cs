/*
 * Requests instant values for a list of measurement parameters. Two requests are equal when each
 * parameter list contains every item of the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class GetInstantDataRecord : FENROBEXRecordBase
    {
        public IEnumerable<MeasurementParameterBase> Parameters { get; set; }

        public GetInstantDataRecord(Guid? objectID, IEnumerable<MeasurementParameterBase> parameters) : base(objectID, RecordType.GetInstantData)
        {
            // Copies the sequence into a new list, so it is enumerated once here. A null sequence
            // makes the List constructor throw.
            this.Parameters = new List<MeasurementParameterBase>(parameters);
        }

        public override bool Equals(object obj)
        {
            GetInstantDataRecord other = obj as GetInstantDataRecord;
            if (other == null)
                return false;

            foreach (MeasurementParameterBase param in other.Parameters)
            {
                if (!Parameters.Contains(param))
                    return false;
            }

            // This is the second direction of the check. Duplicates don't count, so [A, A, B]
            // equals [A, B].
            if (Parameters.Any(param => !other.Parameters.Contains(param)))
                return false;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
