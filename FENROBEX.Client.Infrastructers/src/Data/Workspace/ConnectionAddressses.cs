/*
 * XML-serialisable list of connection addresses, kept with the most recent first and capped at ten
 * entries. Add places new addresses at the front, and Remove deletes by URL and connection type.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Client.Infrastructers.Enums;

using System.Linq;

using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    [Serializable]
    [XmlType]
    public class ConnectionAddressses
    {
        private const int MAX_NUMBER_OF_CONNECTIONS = 10;

        public ConnectionAddressses()
        {
            this.ConnectionAddress = new List<ConnectionAddress>();
        }

        [XmlElement]
        public List<ConnectionAddress> ConnectionAddress { get; set; }

        internal void Add(ConnectionAddress connectionAddress)
        {
            // Contains uses the element type's equality. An address that is already present keeps
            // its position and is not moved to the front.
            if (!this.ConnectionAddress.Contains(connectionAddress))
            {
                this.ConnectionAddress.Insert(0, connectionAddress);

                // With ten entries, adding a new address raises the count to 11, and the last
                // (oldest) item is dropped.
                if (this.ConnectionAddress.Count > MAX_NUMBER_OF_CONNECTIONS)
                {
                    this.ConnectionAddress.RemoveAt(this.ConnectionAddress.Count - 1);
                }
            }
        }

        internal void Remove(ConnectionType connectionType, string url)
        {
            // The match uses the URL together with the connection type stored in PrefixURL. Only
            // the first match is removed, and an unmatched pair changes nothing.
            int index = this.ConnectionAddress.FindIndex(p => p.URL == url && p.PrefixURL == connectionType);
            if (index >= 0)
                this.ConnectionAddress.RemoveAt(index);
        }
    }
}
