/*
 * Holds the setup module's shared names and numbers: module codes used to register views, view and
 * display names, toolbar image file names and view index values. The constants are fixed at
 * compile time, while the static fields at the bottom can be reassigned at runtime.
 */
namespace FENROBEX.Client.SetupModule;

/// <summary>
/// The Globals Class
/// </summary>
public static class Globals
{
    public const string MainModuleName = "SetupModule";
    public const string SetupOverviewModuleCode = "SetupOverviewModuleCode";
    public const string SetupComponentsModuleCode = "SetupComponentsModuleCode";
    public const string SetupClientSettingsModuleCode = "SetupClientSettingsModuleCode";
    /// <summary>
    /// Also used as the ViewExport view name of UsersView and as the code of the users token in
    /// ModuleInit, which is what ties that toolbar entry to that view.
    /// </summary>
    public const string SetupUserSettingsModuleCode = "SetupUserSettingsModuleCode";

    public const string OverviewViewName = $"SetupOverview";
    public const string OverviewDisplayName = $"Overview";

    public const string ComponentsViewName = $"SetupComponents";
    public const string ComponentsDisplayName = $"Components";

    public const string UsersViewName = $"SetupUsers";
    public const string UsersGroupsDisplayName = $"Users/Groups";

    public const string ClientSettingsViewName = $"SetupClientSettings";
    public const string ClientSettingsDisplayName = $"Client";


    public static string ToolBarItemImageName = $"settingsToolBarButton.png";
    public static string ToolBarNewVersionImageName = $"settingsToolBarButtonNewVersion.png";
    public static string ToolbarDisplayName = "Setup";

    /// <summary>
    /// Indexes start at 1 and follow the order Overview, Components, Users, Client settings.
    /// </summary>
    public static int OverviewViewIndex = 1;
    public static int ComponentsViewIndex = 2;
    public static int UsersViewIndex = 3;
    public static int ClientSettingsViewIndex = 4;
}
