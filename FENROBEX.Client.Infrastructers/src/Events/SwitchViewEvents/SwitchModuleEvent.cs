using FENROBEX.Client.Infrastructers.Enums;
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwitchModuleEvent : CompositePresentationEvent<SwitchModulesEventsArgs> { }

    /// <summary>
    /// Carries a module code, optional submodule code and a configuration object of any type.
    /// </summary>
    public class SwitchModulesEventsArgs
    {
        /// <summary>
        /// submoduleCode defaults to null, meaning no submodule is asked for.
        /// </summary>
        public SwitchModulesEventsArgs(string moduleCode, object configuration, string submoduleCode = null)
        {
            ModuleCode = moduleCode;
            // Stored as object, so each receiving module must cast it to the type it expects.
            Configuration = configuration;
            SubmoduleCode = submoduleCode;
        }

        /// <summary>
        /// Unlike the other members, this stays writable after construction.
        /// </summary>
        public string SubmoduleCode { get; set; }

        /// <summary>
        /// Configuration that the module should use to be switched.
        /// For example,
        /// it could be a Guid of the selected component
        /// or it cam be a DateTime/EventID,
        /// so module opens on the specific data-set
        /// </summary>
        public object Configuration { get; private set; }

        /// <summary>
        /// Module code that should be invoked.
        /// Always call ModuleEnumeration.Module.ToString()
        /// to use the same case in all application
        /// </summary>
        public string ModuleCode { get; private set; }
    }
}
