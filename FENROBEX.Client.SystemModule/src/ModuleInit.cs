using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule
{
    /// <summary>
    /// The system module: registers its module button (the view token of MainSystemView, exported as "SystemModule"
    /// in MainRegion), the name the shell's SwitchModulesEvent uses.
    /// </summary>
    [ModuleExport(Globals.ModuleName, typeof(ModuleInit))]
    public class ModuleInit : IModule
    {
        private readonly IViewsControllerService _viewsControllerService;

        [ImportingConstructor]
        public ModuleInit(IViewsControllerService viewsControllerService)
        {
            _viewsControllerService = viewsControllerService;
        }

        public void Initialize()
        {
            var toolbarSettings = new ToolbarSettings(
                TranslationManager.Instance.TranslateOrSetDefault("System_ModuleDisplayName", Globals.ToolbarDisplayName),
                Globals.ToolBarItemImageName, ToolBarLocation.ModuleButton, 5, string.Empty);
            _viewsControllerService.AddViewToken(new ViewToken(Globals.ModuleName, "MainRegion", toolbarSettings, SecurityActions.View));
        }
    }
}
