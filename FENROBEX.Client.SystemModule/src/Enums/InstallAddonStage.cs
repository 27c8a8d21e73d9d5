/*
 * Lists the stages of installing an add-on, each with a LocalizedDescription that gives a resource
 * key and default English text; IInstallAddonService.InstallAddon reports these stages through its
 * progress callback.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.SystemModule.Enums
{
    public enum InstallAddonStage
    {
        [LocalizedDescription("Setup_Addon_StartInstallAddon", "Start installation")]
        StartInstallAddon,
        
        [LocalizedDescription("Setup_Addon_UploadingSetupFile", "Uploading setup file")]
        UploadingSetupFile,

        [LocalizedDescription("Setup_Addon_InstallingAddon", "Installing add-on")]
        InstallingAddon,

        [LocalizedDescription("Setup_Addon_InstalledSuccessfully", "Add-on is successfully installed")]
        InstallFinished,

        [LocalizedDescription("Setup_Addon_InstallFailed", "Failed to install add-on")]
        InstallFailed
    }
}
