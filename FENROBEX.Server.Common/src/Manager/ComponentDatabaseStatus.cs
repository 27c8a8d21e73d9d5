/*
 * Serializable snapshot of one component's database state: status, last good connection time,
 * nullable fault period and the component's physical name.
 */
using System;
using System.Runtime.Serialization;
using FENROBEX.DBFramework;

namespace FENROBEX.Server.Common.Manager
{
    [DataContract()]
    public class ComponentDatabaseStatus
    {
        [DataMember()]
        public DatabaseStatus Status;

        [DataMember()]
        public DateTime? LastGoodConnection;

        [DataMember()]
        public TimeSpan? FaultPeriod;

        [DataMember()]
        public string ComponentPhysicalName;
    }
}
