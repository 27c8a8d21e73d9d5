/*
 * Carries two lists for one virtual signal, the signal identifiers needed to build it and the
 * physical channel numbers needed, both started empty by the constructor rather than null.
 */
using FENROBEX.Server.MathProcessor.Data;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor
{
    public class VirtualSignalInfo
    {

        public List<SignalIdentifier> NeededSignalsToBuildVirtualSignal { get; set; }

        public List<uint> PhisicalChannelsNeeded { get; set; }

        public VirtualSignalInfo()
        {
            NeededSignalsToBuildVirtualSignal = new List<SignalIdentifier>();
            PhisicalChannelsNeeded = new List<uint>();
        }



    }
}
