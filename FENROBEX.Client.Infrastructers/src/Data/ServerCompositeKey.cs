/*
 * An immutable key that pairs a root server's URL with a server's InnerID, used by
 * ServersContainer to find servers.
 */
using System;

namespace FENROBEX.Client.Infrastructers.Data
{
    public struct ServerCompositeKey : IEquatable<ServerCompositeKey>
    {
        public static ServerCompositeKey Empty
        {
            get
            {
                return new ServerCompositeKey(string.Empty, Guid.Empty);
            }
        }

        public readonly string RootURL;
        public readonly Guid InnerID;

        public ServerCompositeKey(string rootUrl, Guid innerID)
        {
            this.RootURL = rootUrl;
            this.InnerID = innerID;
        }

        /// <summary>
        /// Equality and hashing use only InnerID, so keys with different RootURL but the same
        /// InnerID are equal. Empty equals any key whose InnerID is Guid.Empty.
        /// </summary>
        public bool Equals(ServerCompositeKey other)
        {
            if (other.InnerID != this.InnerID)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return this.InnerID.GetHashCode();
        }

        public override string ToString()
        {
            return "URL " + RootURL + " ID " + InnerID.ToString();
        }
    }
}
