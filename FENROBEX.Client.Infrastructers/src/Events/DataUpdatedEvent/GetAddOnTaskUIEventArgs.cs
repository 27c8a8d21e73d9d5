/*
 * Hands an add-on task UI factory together with a configuration string to the handler, and both
 * properties stay settable after construction.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.AddOn.TaskUI.HostView;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class GetAddOnTaskUIEventArgs
    {
        public TaskUIFactory_HostView UIFactory { get; set; }
        public string Configuration { get; set; }

        public GetAddOnTaskUIEventArgs(TaskUIFactory_HostView uiFactory, string configuration)
        {
            UIFactory = uiFactory;
            Configuration = configuration;
        }
    }
}
