/*
 * Holds the module's name, its toolbar label and the toolbar button's image file name.
 */
namespace FENROBEX.Client.SystemModule
{
    internal static class Globals
    {
        public const string ModuleName = "SystemModule";
        public const string ToolbarDisplayName = "System";
        public static string ToolBarItemImageName = "settingsToolBarButton.png";

    }
}
