/*
 * Registers the setup module with Prism through MEF and builds its toolbar entries when the module
 * is initialized. Initialize creates bottom-toolbar settings with the normal and new-version
 * settings images. It then builds two sub-view tokens, one for users/groups and one for client
 * settings, each aimed at "MainRegion" with a left toolbar entry and a translated caption. Both
 * are wrapped in one multi-submodule token under the main module name and handed to the views
 * controller service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule;

/// <summary>
/// Lets the Prism MEF module catalog find this module under the given name and build it through the
/// importing constructor.
/// </summary>
[ModuleExport("FENROBEX.Client.SetupModule.ModuleInit", typeof(ModuleInit))]
public class ModuleInit : IModule
{
    private readonly IRegionManager _regionManager;
    private readonly IViewsControllerService _viewsControllerService;

    [ImportingConstructor]
    public ModuleInit(
        IRegionManager regionManager,
        IServiceLocator serviceLocator,
        IViewsControllerService viewsControllerService)
    {
        _regionManager = regionManager;
        _viewsControllerService = viewsControllerService;
    }

    /// <summary>
    /// Module Initialization.
    /// </summary>
    public void Initialize()
    {
        // Reused below by the multi-submodule token, so the top-level setup entry carries these
        // bottom-toolbar images.
        var toolbarSettings = new ToolbarSettings(string.Empty, Globals.ToolBarItemImageName,
            ToolBarLocation.Bottom,
            7, Globals.ToolBarNewVersionImageName);
        _ = new ViewToken(Globals.MainModuleName, "MainRegion",
            toolbarSettings,
            SecurityActions.SelectAction);

        // user controlled modules viewTokens
        var usersSubmodulesViewTokens = new List<ViewToken>();

        // The caption is looked up by key, and "Users/Groups" is the fallback when no translation
        // is found.
        var userToolbarSettings = new ToolbarSettings(
            TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_ModuleDisplayName", "Users/Groups"), string.Empty, ToolBarLocation.Left, 1, string.Empty);
        // The code matches UsersView's ViewExport name. Its TypeDefinition security action differs
        // from the SelectAction used for the client entry.
        var userToken = new ViewToken(Globals.SetupUserSettingsModuleCode,
            "MainRegion", userToolbarSettings,SecurityActions.TypeDefinition
        );
        usersSubmodulesViewTokens.Add(userToken);

        var clientToolbarSettings = new ToolbarSettings(
            TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettings_ModuleDisplayName", "Client"), string.Empty, ToolBarLocation.Left, 1, string.Empty);
        var clientToolbarToken = new ViewToken(Globals.SetupClientSettingsModuleCode,
            "MainRegion", clientToolbarSettings,SecurityActions.SelectAction
        );
        usersSubmodulesViewTokens.Add(clientToolbarToken);

        // Sub-tokens keep the order they were added, so users comes before client settings.
        var multiSubmodulesViewToken = new MultiSubmodulesViewToken(Globals.MainModuleName,
            "MainRegion", toolbarSettings, usersSubmodulesViewTokens);

        // Until this call, none of the tokens built above reach the views controller.
        _viewsControllerService.AddViewToken(multiSubmodulesViewToken);
    }
}
