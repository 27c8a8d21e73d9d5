/*
 * Lists the pages of the client settings tree, eight in all, each with a resource key and English
 * caption through LocalizedDescription. The key suffixes do not always match the member names, so
 * the attribute, not the member name, decides the text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings
{
    public enum ClientSettingsTreeItemType
    {
        [LocalizedDescription("Setup_ClientSettingsTreeItemType_LocalizationSettings", "Localization Settings")]
        LocalizationSettings,

        /// <summary>
        /// The key and caption are singular, Map Provider, while the member is plural.
        /// </summary>
        [LocalizedDescription("Setup_ClientSettingsTreeItemType_MapProvider", "Map Provider")]
        MapProviders,

        [LocalizedDescription("Setup_ClientSettingsTreeItemType_ProxySettings", "Proxy Settings")]
        ProxySettings,

        [LocalizedDescription("Setup_ClientSettingsTreeItemType_InvestigationSettings", "Investigation Settings")]
        InvestigationSettings,

        [LocalizedDescription("Setup_ClientSettingsTreeItemType_PQSettings", "PQ Settings")]
        PQSettings,

        [LocalizedDescription("Setup_ClientSettingsTreeItemType_SystemModuleSettings", "System Module Settings")]
        SystemModuleSettings,

        /// <summary>
        /// The key ends in OverviewSettings, without the Module part of the member name.
        /// </summary>
        [LocalizedDescription("Setup_ClientSettingsTreeItemType_OverviewSettings", "Overview Settings")]
		OverviewModuleSettings,

		[LocalizedDescription("Setup_ClientSettingsTreeItemType_SecuritySettings", "Security Settings")]
        SecuritySettings
    }
}
