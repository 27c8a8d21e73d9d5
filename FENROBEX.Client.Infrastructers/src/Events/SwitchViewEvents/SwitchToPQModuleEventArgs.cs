/*
 * Switch-view payload that always targets ModuleEnumeration.PQ. It carries a component ID, server
 * key, network and feeder numbers and a compliance code, all set in the constructor. It also has
 * an optional start and end time that the publisher assigns afterwards.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using TelroLor;
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwitchToPQModuleEventArgs : SwitchViewArgs
    {
        /// <summary>
        /// ctor.
        /// </summary>
        public SwitchToPQModuleEventArgs(
            Guid id,
            ServerCompositeKey serverKey,
            uint network,
            uint feeder,
            string complianceCode
            ) : base(ModuleEnumeration.PQ)
        {
            ComponentID = id;
            ServerKey = serverKey;
            Network = network;
            Feeder = feeder;
            ComplianceCode = complianceCode;
        }

        /// <summary>
        /// Component ID, server key and compliance code are fixed by the constructor, while Network
        /// and Feeder have public setters and can still be changed.
        /// </summary>
        public Guid ComponentID { get; private set; }

        public ServerCompositeKey ServerKey { get; private set; }

        public uint Network { get; set; }

        public uint Feeder { get; set; }

        /// <summary>
        /// End and Start are not set by the constructor; they keep their default value unless the
        /// publisher assigns them before publishing.
        /// </summary>
        public PQZDateTime End { get; set; }

        public PQZDateTime Start { get; set; }

        public string ComplianceCode { get; private set; }
    }
}
