/*
 * Holds a remote configuration's ID and display name from the constructor. ServerKey is not set by
 * the constructor and stays at its default until a caller assigns it.
 */
using FENROBEX.Client.Infrastructers.Data;
using System;

namespace FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages
{
    public class RemoteConfiguration
    {
        public RemoteConfiguration(Guid id, string name)
        {
            ID = id;
            DisplayName = name;
        }

        public Guid ID { get; set; }

        public string DisplayName { get; set; }

        public ServerCompositeKey ServerKey { get; set; }

    }
}
