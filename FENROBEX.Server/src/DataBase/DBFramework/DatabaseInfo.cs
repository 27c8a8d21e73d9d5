/*
 * Plain holder of public fields describing one database: its type, names, component type and
 * version. It has no behaviour of its own.
 */
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.Server.DataBase.DBFramework
{
    public class DatabaseInfo
    {
        public DataBaseType Type;
        public string DatabaseName;
        public string ComponentType;
        public string PhysicalName;
        public string VirtualName;
        public Version Version;
    }

}
