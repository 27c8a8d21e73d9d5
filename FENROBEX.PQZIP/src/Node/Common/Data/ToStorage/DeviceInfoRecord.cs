using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// A class holding all the data sent by the device.
    /// </summary>
    public class DeviceInfoRecord : DataRecord
    {
        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <value>
        /// The device information.
        /// </value>
        public readonly DeviceInfo Info;
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfoRecord"/> class.
        /// </summary>
        /// <param name="Info">The device information.</param>
        public DeviceInfoRecord(DeviceInfo Info)
        {
            // The reference is stored as given and is not null-checked.
            this.Info = Info;
        }

    }
}
