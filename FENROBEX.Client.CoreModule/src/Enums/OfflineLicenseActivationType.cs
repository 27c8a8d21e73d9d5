/*
 * Offline activation choices: create a license request file, or load a license file.
 */
namespace FENROBEX.Client.CoreModule.Enums
{
    public enum OfflineLicenseActivationType
    {
        CreateLicenseRequestFile = 0,
        LoadLicenseFile = 1
    }
}
