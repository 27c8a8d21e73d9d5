// Stand-in for Prism 4's MefBootstrapper (Microsoft.Practices.Prism.MefExtensions), which no registry serves here.
// It builds the MEF catalog and container, registers Prism's services in it (event aggregator, region manager,
// region behavior factory, module manager, logger, service locator), sets the service locator, makes the shell
// and initializes the modules.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            this.Run(true);
        }

        public virtual void Run(bool runWithDefaultConfiguration)
        {
            this.Logger = this.CreateLogger();
            if (this.Logger == null)
            {
                throw new InvalidOperationException("The ILoggerFacade is required and cannot be null.");
            }

            this.Logger.Log("Creating catalog for MEF", Category.Debug, Priority.Low);
            this.AggregateCatalog = this.CreateAggregateCatalog();
            this.ConfigureAggregateCatalog();
            if (runWithDefaultConfiguration)
            {
                this.RegisterDefaultTypesIfMissing();
            }

            this.Logger.Log("Creating MEF container", Category.Debug, Priority.Low);
            this.Container = this.CreateContainer();
            if (this.Container == null)
            {
                throw new InvalidOperationException("The CompositionContainer is required and cannot be null.");
            }
            this.ConfigureContainer();

            this.Logger.Log("Configuring ServiceLocator singleton", Category.Debug, Priority.Low);
            this.ConfigureServiceLocator();

            this.Logger.Log("Configuring default region behaviors", Category.Debug, Priority.Low);
            this.ConfigureDefaultRegionBehaviors();

            this.Logger.Log("Creating shell", Category.Debug, Priority.Low);
            this.Shell = this.CreateShell();
            if (this.Shell != null)
            {
                RegionManager.SetRegionManager(this.Shell, this.Container.GetExportedValue<IRegionManager>());
                RegionManager.UpdateRegions();
                this.InitializeShell();
            }

            if (this.Container.GetExports(typeof(IModuleManager), null, null).Any())
            {
                this.Logger.Log("Initializing modules", Category.Debug, Priority.Low);
                this.InitializeModules();
            }

            this.Logger.Log("Bootstrapper sequence completed", Category.Debug, Priority.Low);
        }

        protected virtual ILoggerFacade CreateLogger()
        {
            return new TraceLogger();
        }

        protected virtual AggregateCatalog CreateAggregateCatalog()
        {
            return new AggregateCatalog();
        }

        /// <summary>Where the application adds its own assemblies to <see cref="AggregateCatalog"/>.</summary>
        protected virtual void ConfigureAggregateCatalog()
        {
        }

        /// <summary>Adds Prism's own services to the catalog, unless the application's catalog already exports them.</summary>
        protected virtual void RegisterDefaultTypesIfMissing()
        {
            var defaults = new[]
            {
                typeof(MefEventAggregator),
                typeof(MefRegionManager),
                typeof(MefRegionBehaviorFactory),
                typeof(MefModuleManager),
            };
            var missing = defaults.Where(type => !this.IsExportedByCatalog(type)).ToArray();
            if (missing.Length > 0)
            {
                this.AggregateCatalog.Catalogs.Add(new TypeCatalog(missing));
            }
        }

        private bool IsExportedByCatalog(Type defaultPart)
        {
            var exportedContracts = defaultPart.GetCustomAttributes(typeof(ExportAttribute), false)
                .Cast<ExportAttribute>()
                .Select(a => AttributedModelServices.GetContractName(a.ContractType ?? defaultPart))
                .ToList();
            return this.AggregateCatalog.Parts.Any(part => part.ExportDefinitions.Any(e => exportedContracts.Contains(e.ContractName)));
        }

        protected virtual CompositionContainer CreateContainer()
        {
            return new CompositionContainer(this.AggregateCatalog);
        }

        /// <summary>Registers the bootstrapper's own objects in the container.</summary>
        protected virtual void ConfigureContainer()
        {
            this.Container.ComposeExportedValue<ILoggerFacade>(this.Logger);
            this.Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(this.Container));
            this.Container.ComposeExportedValue<AggregateCatalog>(this.AggregateCatalog);
        }

        protected virtual void ConfigureServiceLocator()
        {
            IServiceLocator serviceLocator = this.Container.GetExportedValue<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        /// <summary>Gives the region behavior factory, where the application adds the behaviors every region gets.</summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            return ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            IModuleManager manager = this.Container.GetExportedValue<IModuleManager>();
            manager.Run();
        }
    }

    /// <summary>The logger used when the application gives none: writes to System.Diagnostics.Trace.</summary>
    public class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}. Priority: {2}. Timestamp:{3:u}.", category.ToString().ToUpperInvariant(), message, priority, DateTime.Now));
        }
    }
}
