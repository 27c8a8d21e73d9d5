using FENROBEX.Client.Infrastructers.Enums;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class ChangeModuleEvent : CompositePresentationEvent<ChangeModulesEventsArgs> { }

    /// <summary>
    /// Carries only a module code string, so sender and receiver must agree on its exact text.
    /// </summary>
    public class ChangeModulesEventsArgs
    {
        public ChangeModulesEventsArgs(string moduleCode)
        {
            // Not checked or normalised here; a code spelled in another case would not match.
            ModuleCode = moduleCode;
        }

        /// <summary>
        /// Module code that should be invoked.
        /// Always call ModuleEnumeration.Module.ToString()
        /// to use the same case in all application
        /// </summary>
        public string ModuleCode { get; private set; }
    }
}
