/*
 * Wraps one DeviceInfo as a data record; the reference is fixed at construction.
 */
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    public class DeviceInfoRecord : DataRecord
    {
        public readonly DeviceInfo Info;

        public DeviceInfoRecord(DeviceInfo Info) 
        {
            this.Info = Info;
        }
    }
}
