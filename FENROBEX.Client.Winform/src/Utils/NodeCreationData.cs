/*
 * Plain field bag describing a node to create: names, parent, database connection values, device
 * IP and GMT offset.
 */
namespace FENROBEX.Client.Winform.Utils
{
    public class NodeCreationData
    {
        public string ParentPhysicalName;
        public string DatabaseName;
        public string DatabaseServerName;
        public string DatabaseUserID;
        public string DatabasePassword;
        public string PhysicalName;
        public string NodeName;
        public string DeviceIP;
        public long GMTOffset;
    }
}
