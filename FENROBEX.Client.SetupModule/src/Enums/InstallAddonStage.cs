/*
 * Lists five stages an add-on install passes through or ends in, each tagged through
 * LocalizedDescription with a resource key and English text.
 */
using FENROBEX.Translator.Utils;
namespace FENROBEX.Client.SetupModule.Enums
{
    public enum InstallAddonStage
    {
        [LocalizedDescription("Setup_Addon_StartInstallAddon", "Start installation")]
        StartInstallAddon,

        [LocalizedDescription("Setup_Addon_UploadingSetupFile", "Uploading setup file")]
        UploadingSetupFile,

        [LocalizedDescription("Setup_Addon_InstallingAddon", "Installing add-on")]
        InstallingAddon,

        /// <summary>
        /// The key stays Setup_Addon_InstalledSuccessfully regardless of the member name, so
        /// renaming InstallFinished leaves its text unchanged.
        /// </summary>
        [LocalizedDescription("Setup_Addon_InstalledSuccessfully", "Add-on is successfully installed")]
        InstallFinished,

        [LocalizedDescription("Setup_Addon_InstallFailed", "Failed to install add-on")]
        InstallFailed
    }
}
