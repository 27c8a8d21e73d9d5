using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// A class holding all the data sent by the device.
    /// </summary>
    public class DeviceIODescriptorRecord : DataRecord
    {
        /// <summary>
        /// Keyed by channel number; each channel can hold only one descriptor.
        /// </summary>
        private Dictionary<int, DescriptorIOChannel> _IODescriptors;

        /// <summary>
        /// The descriptor of the specified channel.
        /// </summary>
        /// <param name="Channel">The channel the descriptor was sent on.</param>
        /// <value>
        /// The descriptor.
        /// </value>
        public DescriptorIOChannel this[int Channel]
        {
            get
            {
                // Throws KeyNotFoundException for a channel that was never added; check with
                // Contains first.
                return _IODescriptors[Channel];
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceIODescriptorRecord"/> class.
        /// </summary>
        public DeviceIODescriptorRecord()
        {
            _IODescriptors = new Dictionary<int, DescriptorIOChannel>();
        }
        /// <summary>
        /// Adds the a descriptor for the specified channel.
        /// </summary>
        /// <param name="Channel">The channel.</param>
        /// <param name="Descriptor">The descriptor.</param>
        /// <exception cref="ArgumentException">
        /// Channel must be possitve.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Descriptor
        /// </exception>
        public void AddDescriptor(int Channel, DescriptorIOChannel Descriptor)
        {

            // Channel 0 is accepted; only negative numbers are rejected.
            if (Channel < 0)
                throw new ArgumentException("Channel must be possitve.");

            if (Descriptor == null)
                throw new ArgumentNullException("Descriptor");

            // Dictionary.Add throws ArgumentException if the channel already has a descriptor, so
            // a descriptor cannot be replaced.
            _IODescriptors.Add(Channel, Descriptor);
        }
        /// <summary>
        /// Gets all the channels this record holds.
        /// </summary>
        /// <value>
        /// The channel keys.
        /// </value>
        public ICollection<int> Channels
        {
            get
            {
                // This is a live view of the keys and reflects descriptors added later.
                return _IODescriptors.Keys;
            }
        }

        /// <summary>
        /// Determines whether the specified channel exists.
        /// </summary>
        /// <param name="Channel">The channel.</param>
        /// <returns>
        ///   <c>true</c> if the specified channel exists; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(int Channel)
        {
            return _IODescriptors.ContainsKey(Channel);
        }


    }
}
