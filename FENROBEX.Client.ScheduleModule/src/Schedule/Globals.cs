/*
 * Holds the module's view export name and a toolbar image file name.
 */
namespace FENROBEX.Client.Schedule
{
    public static class Globals
    {
        public const string MainModuleName = @"ScheduleModule";
        public static string ToolBarItemImageName = "settingsToolBarButton.png";
    }
}
