/*
 * Exports this class to Prism's MEF module catalog so the schedule module can be discovered and
 * loaded. The container supplies the region manager and service locator through the constructor,
 * which stores them in fields. Initialize has an empty body, so loading the module does nothing
 * further here.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace FENROBEX.Client.Schedule
{
    [ModuleExport("FENROBEX.Client.Schedule.ModuleInit", typeof (ModuleInit))]
    public class ModuleInit : IModule
    {
        private readonly IRegionManager _regionManager;
        public IServiceLocator _serviceLocator;

        /// <summary>
        /// MEF calls this constructor and fills both parameters from the container.
        /// </summary>
        [ImportingConstructor]
        public ModuleInit(IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            _regionManager = regionManager;
            this._serviceLocator = serviceLocator;
        }

        public void Initialize()
        {
        }
    }
}
