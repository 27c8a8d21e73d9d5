// Written from its callers (the job wizards, JobBase.JobEnumType; the original file is not in the sources): the
// kinds of job the job wizards make.
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public enum JobType
    {
        PQZIP,
        PQDIF,
        COMTRADE,
        Notification,
        Report,
        Energy,
        DeviceFirmwareAndConfigurationUpdate
    }
}
