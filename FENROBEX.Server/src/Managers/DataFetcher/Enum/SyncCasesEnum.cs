/*
 * Explicit values 0 to 5 keep each case's number fixed even if members are reordered.
 */
namespace FENROBEX.Server.Managers.DataFetcher.Enum
{
    public enum SyncCasesEnum
    {
        WithoutSync_SaveByFetchConfig = 0,
        SyncInDeviceAndInScada = 1,
        SyncInScadaOnly = 2,
        EnergyCase = 3,
        WithoutSync = 4,
        NoFetchPeriodError = 5

    }
}
