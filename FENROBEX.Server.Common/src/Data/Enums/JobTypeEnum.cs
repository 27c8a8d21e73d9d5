/*
 * Job kinds, marked for data-contract serialization and spaced one hundred apart.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Data.Enums
{
    /// <summary>
    /// Only members carrying EnumMember take part in data-contract serialization, so any new member
    /// needs the attribute too.
    /// </summary>
    [DataContract]
    public enum JobTypeEnum
    {
        [EnumMember]
        Undefined = 0,

        [EnumMember]
        SiteCOMTRADEGeneratorJob = 100,

        [EnumMember]
        SitePQDIFGeneratorJob = 200,

        [EnumMember]
        SitePQZIPGeneratorJob = 300,

        [EnumMember]
        SiteNotificationGeneratorJob = 400,

        [EnumMember]
        SiteReportGeneratorJob = 500,

        [EnumMember]
        SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob = 600,

        [EnumMember]
        SiteEnergyMeterJob = 700,

        [EnumMember]
        PriredorEventDetectionJob = 800
    }
}
