/*
 * Holds string codes identifying each client module. As C# constants, their values are copied into
 * every assembly that references them, so changing one requires rebuilding those callers.
 */
namespace FENROBEX.Client.Infrastructers.Globals
{
    public static class ModuleCodes
    {
        public const string SETUP_MODULE_CODE = "SetupModule";
        public const string OVERVIEW_MODULE_CODE = "OverviewModule";
        public const string INVESTIGATION_MODULE_CODE = "InvestigationModule";
        public const string PQ_MODULE_CODE = "PQModule";
        public const string SYSTEM_MODULE_CODE = "SystemModule";
        public const string SETUP_CLIENTSETTINGS = "SetupClientSettingsModuleCode";
        public const string SCHEDULE_MODULE_CODE = "ScheduleModule";
        public const string ENERGY_MODULE = "EnergyModule";
    }
}
