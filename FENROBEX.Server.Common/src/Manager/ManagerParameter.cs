/*
 * Names manager parameters for the data contract; both members carry EnumMember and are numbered 0
 * and 1.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Manager
{
    [DataContract]
    public enum ManagerParameter
    {
        [EnumMember]
        Manager_GetAllComponentsDatabaseStatuses,
        [EnumMember]
        Gen_Version
    }
}
