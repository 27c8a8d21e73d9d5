/*
 * Value key that identifies a server by its tree root's URL together with the server's own ID. Two
 * keys are equal only when both parts match, and the hash combines both parts with XOR.
 */
using System;

namespace FENROBEX.CommonUI.Data
{
    public struct ServerCompositeKeyCUI : IEquatable<ServerCompositeKeyCUI>
    {
        public readonly string RootURL;
        public readonly Guid ID;
        public ServerCompositeKeyCUI(string rootUrl, Guid id)
        {
            this.RootURL = rootUrl;
            this.ID = id;
        }

        #region IEquatable<ServerCompositeKey>
        public bool Equals(ServerCompositeKeyCUI other)
        {
            // String != compares contents ordinally, so URLs that differ only in letter case give
            // different keys.
            if (other.RootURL != this.RootURL)
            {
                return false;
            }
            if (other.ID != this.ID)
            {
                return false;
            }
            return true;
        }
        #endregion
        public override int GetHashCode()
        {
            return this.RootURL.GetHashCode() ^ this.ID.GetHashCode();
        }
    }
}
