/*
 * Pairs a device info record with its IO descriptor record in one data record.
 */
using FENROBEX.Server.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;

namespace FENROBEX.PQZIP.Records
{
    public class InfoAndIORecord : DataRecord
    {
        public DeviceInfoRecord InfoRec;
        public DeviceIODescriptorRecord IODescRec;
    }
}
