/*
 * Holds the overview module's name plus its toolbar label and image file name.
 */
using System.ComponentModel.Composition;
using System.Windows;
using FENROBEX.Client.OverviewModule.Views;
using FENROBEX.Client.Infrastructure;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.OverviewModule.ViewModels;
using FENROBEX.Client.OverviewModule.Services;

namespace FENROBEX.Client.OverviewModule
{
    public static class Globals
    {
        /// <summary>
        /// Must stay const because attribute arguments such as ModuleExport need compile-time
        /// constants.
        /// </summary>
        public const string ModuleName = "OverviewModule";
        public static string ToolbarDisplayName = "Overview";
        public static string ToolBarItemImageName = "settingsToolBarButton.png";
    }
}
