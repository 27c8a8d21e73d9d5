/*
 * Prism module exported through MEF under a fixed contract name, so the module catalog can build
 * it with the region manager and service locator injected. Initialize registers nothing, so
 * loading the module only keeps those two services on the instance.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.ServiceLocation;
using DevExpress.Xpf.Core;
using System.Windows;

namespace FENROBEX.Client.Investigation
{
    [ModuleExport("FENROBEX.Client.Investigation.ModuleInit", typeof(ModuleInit))]
    public class ModuleInit : IModule
    {
        private readonly IRegionManager _regionManager;
        public IServiceLocator _serviceLocator;

        [ImportingConstructor]
        public ModuleInit(IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            this._regionManager = regionManager;
            this._serviceLocator = serviceLocator;
        }
        public void Initialize()
        {
        }
    }
}
