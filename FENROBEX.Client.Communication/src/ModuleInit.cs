/*
 * Exports the communication assembly as a Prism module that MEF discovers by the given contract
 * name. The importing constructor receives the region manager and service locator and resolves an
 * ICommunicationService immediately, while Initialize does no work.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

using FENROBEX.Client.Infrastructers.Services;
using System.ComponentModel.Composition;


namespace FENROBEX.Client.Communication
{
    [ModuleExport("FENROBEX.Client.Communication.ModuleInit", typeof(ModuleInit))]
    public class ModuleInit : IModule
    {
        private readonly IRegionManager _regionManager;
        public IServiceLocator _serviceLocator;
        private readonly ICommunicationService _service;

        [ImportingConstructor]
        public ModuleInit(IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            _regionManager = regionManager;
            _serviceLocator = serviceLocator;
            // Resolving here ties module construction to the locator, so creating the module fails
            // if no ICommunicationService can be obtained.
            _service = serviceLocator.GetInstance<ICommunicationService>();
        }

        public void Initialize()
        {
            
        }

    }


   
}
