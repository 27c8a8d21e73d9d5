/*
 * Base for secret codes whose identity is the UniqueID string: two codes are equal exactly when
 * their UniqueIDs are equal, whatever their dates or license link.
 */
using System;
using System.ComponentModel;

namespace FENROBEX.Data.License.Common
{
    public abstract class SecretCodeBase
    {
        public string UniqueID { get; protected set; }
        public DateTime ActivationDate { get; set; }
        public DateTime DeactivationDate { get; set; }
        public Guid? LicenseID { get; set; }

        public SecretCodeBase(string uniqueID)
        {
            UniqueID = uniqueID;
            // Both dates start at DateTime.MinValue passed through ToUniversalTime and keep that
            // value until a caller assigns them.
            ActivationDate = DateTime.MinValue.ToUniversalTime();
            DeactivationDate = DateTime.MinValue.ToUniversalTime();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is SecretCodeBase))
                return false;
            else
            {
                SecretCodeBase code = (SecretCodeBase)obj;
                // string.Equals compares ordinally and is case-sensitive, so IDs that differ only
                // in case make different codes.
                if (!code.UniqueID.Equals(this.UniqueID))
                {
                    return false;
                }
                return true;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ UniqueID.GetHashCode();
        }
    }
}
