/*
 * Holds DescriptorIOChannel entries keyed by channel number, added one at a time through
 * AddDescriptor and read through the indexer, Channels and Contains. AddDescriptor rejects
 * negative numbers and null descriptors, and a repeated channel number makes Dictionary.Add throw
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    public class DeviceIODescriptorRecord : DataRecord
    {
        private Dictionary<int, DescriptorIOChannel> _IODescriptors;

        /// <summary>
        /// A channel that was never added throws KeyNotFoundException.
        /// </summary>
        public DescriptorIOChannel this[int Channel] 
        {
            get { return _IODescriptors[Channel]; } 
        }

        public DeviceIODescriptorRecord()
        {
            _IODescriptors = new Dictionary<int, DescriptorIOChannel>();
        }

        public void AddDescriptor(int Channel, DescriptorIOChannel Descriptor)
        {
            if (Channel < 0)
            {
                throw new ArgumentException("Channel must be possitve.");
            }

            if (Descriptor == null)
            {
                throw new ArgumentNullException("Descriptor");
            }

            _IODescriptors.Add(Channel, Descriptor);
        }

        public ICollection<int> Channels
        {
            get { return _IODescriptors.Keys; }
        }

        public bool Contains(int Channel)
        {
            return _IODescriptors.ContainsKey(Channel);
        }
    }
}
