/*
 * Lists the states of the install-license wizard. Their numeric values run from zero in
 * declaration order.
 */
namespace FENROBEX.Client.CoreModule.Enums
{
    public enum InstallLicenseWizardState
    {
        SelectLicenseActivationMode,
        OnlineActivationMode,
        OfflineActivationMode,
        InstallFENROBEXService,
        CreateLicenseRequstFile,
        SuccessfulFinish,
        FillTrialLicenseForm,
        TrialLicenseSucceeded
    }
}
