/*
 * Exports the overview module to Prism's MEF module loading so it can be discovered and
 * initialized by name.
 */
using System.ComponentModel.Composition;
using FENROBEX.Client.OverviewModule.Views;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.Client.Infrastructure;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.OverviewModule.Services;
using FENROBEX.Client.OverviewModule.ViewModels;

namespace FENROBEX.Client.OverviewModule
{
    [ModuleExport(Globals.ModuleName, typeof(ModuleInit))]
    public class ModuleInit : IModule
    {
        public ModuleInit()
        {
        }

        /// <summary>
        /// Prism calls Initialize after creating the module, and it performs no registration or
        /// setup here.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
