/*
 * Switch payload that always targets ModuleEnumeration.Setup and adds which client settings
 * section is meant, fixed at construction.
 */
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwithToClientSettingsArgs: SwitchViewArgs
    {
        #region ctor
        public SwithToClientSettingsArgs(SetupClientSettingsSections section): base(ModuleEnumeration.Setup)
        {
            Section = section;
        }
        #endregion

        public SetupClientSettingsSections Section { get; private set; }
    }
}
