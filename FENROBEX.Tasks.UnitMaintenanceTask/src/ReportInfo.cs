/*
 * Groups the strings that describe one maintenance run: unit type, task name and version, run
 * date, and the update, upgrade, certificate and CA file names. As a struct it is copied on
 * assignment, and a default instance has every property null.
 */
namespace FENROBEX.Tasks.UnitMaintenanceTask
{
    public struct ReportInfo
    {
        public string UnitType
        {
            get; set;
        }

        public string TaskVersion
        {
            get;set;
        }

        public string RunDate
        {
            get;set;
        }

        public string UpdateFileName
        {
            get;set;
        }

        public string UpgradeFileName
        {
            get;set;
        }

        public string CertificateFileName
        {
            get;set;
        }

        public string CAFileName
        {
            get;set;
        }

        public string TaskName
        {
            get;set;
        }
    }
}
