/*
 * Base Prism event for client settings changes, whose args carry only a Source string set once at
 * construction; derived events reuse these args.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents
{
    public class ClientSettingsChangedArgs:EventArgs
    {
        public ClientSettingsChangedArgs(string source)
        {
            Source = source;
        }

        public String Source { get; private set; }
    }
    
    public class ClientSettingsChangedEventBase:CompositePresentationEvent<ClientSettingsChangedArgs>
    {

    }
}
