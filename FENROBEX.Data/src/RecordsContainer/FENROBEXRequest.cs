/*
 * Extends the record container with request metadata: request and session identifiers, a priority,
 * sender details and an optional target device. Equality combines these fields with the
 * position-by-position record comparison of the base container.
 */
using FENROBEX.Data.RecordsContainer.Records;
using System;

namespace FENROBEX.Data.RecordsContainer
{
    public class FENROBEXRequest : FENROBEXRecordsContainer
    {

        public Guid ID { get; set; }
        public RequestPriority RequestPriority { get; set; }
        public Guid SessionID { get; set; }

        // info about request sender
        public string SenderName { get; set; }
        public string SenderVendor { get; set; }
        public string SenderVersion { get; set; }

        // if the request is dedicated to special device, send here its GUID
        public Guid? DeviceID { get; set; }

        /// <summary>
        /// Both constructors set the priority to Medium; DeviceID and the sender strings stay null
        /// unless set.
        /// </summary>
        public FENROBEXRequest()
        {

            ID = Guid.Empty;
            RequestPriority = RequestPriority.Medium;
            SessionID = Guid.Empty;
        }

        public FENROBEXRequest(Guid id, Guid sessionID)
        {
            ID = id;
            SessionID = sessionID;
            RequestPriority = RequestPriority.Medium;
        }

        /// <summary>
        /// Compares the IDs, session IDs, each sender string (null equals only null, otherwise
        /// ordinal string equality) and the priority, then the records by position through the base
        /// class; DeviceID takes no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            FENROBEXRequest req = obj as FENROBEXRequest;
            if (req == null)
                return false;

            if (ID != req.ID)
                return false;
            if (!SessionID.Equals(req.SessionID))
                return false;

            if (SenderName == null || req.SenderName == null)
            {
                if (SenderName != null || req.SenderName != null)
                    return false;
            }
            else if (!SenderName.Equals(req.SenderName))
                return false;

            if (SenderVendor == null || req.SenderVendor == null)
            {
                if (SenderVendor != null || req.SenderVendor != null)
                    return false;
            }
            else if (!SenderVendor.Equals(req.SenderVendor))
                return false;

            if (SenderVersion == null || req.SenderVersion == null)
            {
                if (SenderVersion != null || req.SenderVersion != null)
                    return false;
            }
            else if (!SenderVersion.Equals(req.SenderVersion))
                return false;

            if (!RequestPriority.Equals(req.RequestPriority))
                return false;

            return base.Equals(req);
        }

        /// <summary>
        /// Hashes the request and session identifiers, which Equals compares, so equal requests hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode() ^ SessionID.GetHashCode();
        }
    }
}
