/*
 * Holds the request parameters that compliance requests and report settings share: which server,
 * component, network and feeder, and which time range. The constructor only copies its arguments.
 * Every property stays writable afterwards, and nothing checks that start comes before end.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.PQModule.Data
{
    public class BaseParameterObject
    {
        public BaseParameterObject(ServerCompositeKey serverKey,
                                   Guid component,
                                   uint network,
                                   uint feeder,
                                   DateTime start,
                                   DateTime end)
        {
            ServerKey = serverKey;
            Component = component;
            Network = network;
            Feeder = feeder;
            Start = start;
            End = end;
        }

        public ServerCompositeKey ServerKey { get; set; }

        public Guid Component { get; set; }

        public uint Network { get; set; }

        public uint Feeder { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }
}
