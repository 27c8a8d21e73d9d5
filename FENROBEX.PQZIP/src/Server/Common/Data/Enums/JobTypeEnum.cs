/*
 * Server job kinds, with Undefined at 0 and the rest at fixed hundreds from 100 to 800 plus 1000.
 * Because the numbers are explicit, reordering members does not change stored values; 900 is
 * unassigned.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum JobTypeEnum
    {
        Undefined = 0,
        SiteCOMTRADEGeneratorJob = 100,
        SitePQDIFGeneratorJob = 200,
        SitePQZIPGeneratorJob = 300,
        SiteNotificationGeneratorJob = 400,
        SiteReportGeneratorJob = 500,
        SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob = 600,
        SiteEnergyMeterJob = 700,
        PriredorEventDetectionJob = 800,
        SiteExportParametersJob = 1000
    }
}
