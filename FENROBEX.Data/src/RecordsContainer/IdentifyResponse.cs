/*
 * Extends the Guid identity with a product Version, a server Guid and a running status, all
 * settable after construction. Equality requires an IdentifyResponse whose three extra fields
 * match, then defers to the base ID check. Hashing keeps only the ID, which equal objects
 * necessarily share.
 */
using System;
using FENROBEX.Data.Common.Statuses;

namespace FENROBEX.Data.RecordsContainer
{
    public class IdentifyResponse:IdentifyBase
    {
        public Version ProductVersion { get; set; }
        public Guid ServerGuid { get; set; }
        public RunningStatus Status { get; set; }

        public IdentifyResponse
            (
                Guid id, 
                Version productVersion, 
                Guid serverGuid, 
                RunningStatus status
            )
            :base(id)
        {
            ProductVersion = productVersion;
            ServerGuid = serverGuid;
            Status = status;
        }

        public override bool Equals(object obj)
        {
            IdentifyResponse idResponse = obj as IdentifyResponse;

            if (idResponse == null)
            {
                return false;
            }

            // Called on this instance's ProductVersion, so it must be non-null; a null on the
            // other side just gives false.
            if (!ProductVersion.Equals(idResponse.ProductVersion))
            {
                return false;
            }

            if (!ServerGuid.Equals(idResponse.ServerGuid))
            {
                return false;
            }

            if (!Status.Equals(idResponse.Status))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
