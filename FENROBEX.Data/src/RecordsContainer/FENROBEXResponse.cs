/*
 * Pairs a record container with a response ID; two responses are equal when their IDs match and
 * their records match position by position.
 */
using FENROBEX.Data.RecordsContainer.Records;
using System;

namespace FENROBEX.Data.RecordsContainer
{
    public class FENROBEXResponse : FENROBEXRecordsContainer
    {
        public Guid ID { get; set; }

        public FENROBEXResponse(Guid id)
        {
            this.ID = id;
        }

        public FENROBEXResponse()
        {
            this.ID = Guid.Empty;
        }

        public override bool Equals(object obj)
        {
            FENROBEXResponse req = obj as FENROBEXResponse;
            if (req == null)
                return false;

            if (ID != req.ID)
                return false;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
