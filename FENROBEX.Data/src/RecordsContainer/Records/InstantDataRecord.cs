/*
 * Wraps a measurement value container as an instant data reply. Two records are equal when their
 * containers are equal and the base record check passes.
 */
using FENROBEX.Data.Measurements;
using System;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class InstantDataRecord : FENROBEXRecordBase
    {
        public MeasurementParameterAndValueContainer MeasurementContainer { get; set; }

        public InstantDataRecord(Guid? objectID, MeasurementParameterAndValueContainer measurementContainer) : base(objectID, RecordType.InstantData)
        {
            this.MeasurementContainer = measurementContainer;
        }

        public override bool Equals(object obj)
        {
            InstantDataRecord other = obj as InstantDataRecord;
            if (other == null)
                return false;

            // The container has a public setter, so a null one, whether set there or passed in,
            // makes this call throw.
            if (!MeasurementContainer.Equals(other.MeasurementContainer))
                return false;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
