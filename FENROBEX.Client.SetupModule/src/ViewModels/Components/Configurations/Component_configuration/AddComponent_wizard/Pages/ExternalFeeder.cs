/*
 * Holds a feeder's 64-bit ID and a display name with the ID appended in parentheses, for example
 * name "Main" and id 7 give "Main(7)".
 */
using System;

namespace FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages
{
    public class ExternalFeeder
    {
        public ExternalFeeder(string name, Int64 id)
        {
            ID = id;
            Name = name + "(" + id + ")";
        }
        public Int64 ID { get; set; }

        public string Name { get; set; }
    }
}
