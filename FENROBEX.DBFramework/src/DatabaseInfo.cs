using System;
using System.Runtime.Serialization;

namespace FENROBEX.DBFramework
{
    /// <summary>
    /// Only members marked DataMember are serialized by the WCF data contract. A field added
    /// without the attribute is silently left out of transfers.
    /// </summary>
    [DataContract]
    public class DatabaseInfo
    {
        /// <summary>
        /// Tipo: SQL Express, SQL Server, FireBird, Etc.
        /// </summary>
        [DataMember]
        public DataSourceType Type;
        /// <summary>
        /// Base de Datos a la que está apuntando
        /// </summary>
        [DataMember]
        public string DatabaseName;
        [DataMember]
        public string ComponentType;
        /// <summary>
        /// Nombre físico según la fuente.
        /// </summary>
        [DataMember]
        public string PhysicalName;
        /// <summary>
        /// Nombre virtual según el vínculo que está empleando.
        /// </summary>
        [DataMember]
        public string VirtualName;
        [DataMember]
        public Version Version;
    }
}
