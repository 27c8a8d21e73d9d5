/*
 * Data contract describing a SolsaVel component: its names, type, parents, path, description,
 * versions, status and database connection details. It can be filled from a network SolsaVelInfo,
 * and it provides a display name that prefers the virtual name.
 */
using System;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.SolsaVel
{
    [DataContract]
    public class SolsaVelDescriptor
    {
        [DataMember]
        public String PhysicalName;
        [DataMember]
        public String VirtualName;
        [DataMember]
        public SolsaVelType ComponentType;
        [DataMember]
        public String LogicalParent;
        [DataMember]
        public String PhysicalParent;
        [DataMember]
        public String FullPath;
        [DataMember]
        public String Description;
        [DataMember]
        public Version Version;
        [DataMember]
        public Version DatabaseVersion;
        [DataMember]
        public SolsaVelStatus Status;
        [DataMember]
        public FENROBEX.DBFramework.DataSourceType DataSourceType;
        [DataMember]
        public String DatabaseConnectionString;

        public SolsaVelDescriptor() { }

        /// <summary>
        /// Copies the version, names, description and data source details from the info object.
        /// LogicalParent, PhysicalParent, FullPath, DatabaseVersion and Status stay unset. Only the
        /// Node and Site types are mapped, with Node becoming PNode; any other type leaves
        /// ComponentType at its enum default.
        /// </summary>
        public SolsaVelDescriptor(FENROBEX.Server.Common.Network.SolsaVel.SolsaVelInfo Info)
            : this()
        {
            this.Version = Info.Version;
            this.PhysicalName = Info.PhysicalName;
            this.VirtualName = Info.VirtualName;
            this.Description = Info.Description;
            this.DataSourceType = Info.DataSourceType;
            this.DatabaseConnectionString = Info.DatabaseConnectionString;
            switch (Info.Type)
            {
                case FENROBEX.Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Node:
                    this.ComponentType = SolsaVelType.PNode;
                    break;
                case FENROBEX.Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Site:
                    this.ComponentType = SolsaVelType.Site;
                    break;
            }
        }

        /// <summary>
        /// This link has no DataMember attribute, so the data contract serializer skips it and the
        /// parent object is only held in memory.
        /// </summary>
        private SolsaVelDescriptor _PhysicalParentDescriptor = null;
        public SolsaVelDescriptor PhysicalParentDescriptor
        {
            get
            {
                return _PhysicalParentDescriptor;
            }
            set
            {
                _PhysicalParentDescriptor = value;
            }
        }

        /// <summary>
        /// Falls back to PhysicalName when VirtualName is null or empty.
        /// </summary>
        public String Name
        {
            get
            {
                if (String.IsNullOrEmpty(VirtualName))
                {
                    return PhysicalName;
                }
                return VirtualName;
            }
        }

        /// <summary>
        /// Returns "P" when there is no virtual name and "P - V" when there is one, where P is the
        /// physical name and V the virtual name.
        /// </summary>
        public override string ToString()
        {
            if (String.IsNullOrEmpty(VirtualName))
            {
                return PhysicalName;
            }
            else
            {
                return PhysicalName + " - " + VirtualName;
            }
        }
    }
}
