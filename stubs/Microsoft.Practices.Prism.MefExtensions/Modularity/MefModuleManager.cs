// Stand-in for Prism 4's MefModuleManager (Microsoft.Practices.Prism.MefExtensions.Modularity), which no registry
// serves here: initializes the IModule exports of the MEF catalog (the modules' ModuleInit classes), a module's
// dependencies first.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    [Export(typeof(IModuleManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefModuleManager : IModuleManager
    {
        private readonly ILoggerFacade loggerFacade;
        private readonly HashSet<string> initializedModules = new HashSet<string>();

        [ImportingConstructor]
        public MefModuleManager(ILoggerFacade loggerFacade)
        {
            this.loggerFacade = loggerFacade;
        }

        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<IModule, IModuleExport>> ImportedModules { get; set; }

        public void Run()
        {
            foreach (var module in this.ImportedModules.ToList())
            {
                if (module.Metadata.InitializationMode == InitializationMode.WhenAvailable)
                {
                    this.Initialize(module, new HashSet<string>());
                }
            }
        }

        public void LoadModule(string moduleName)
        {
            var module = this.Find(moduleName);
            if (module == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Module {0} was not found in the catalog.", moduleName));
            }
            this.Initialize(module, new HashSet<string>());
        }

        private Lazy<IModule, IModuleExport> Find(string moduleName)
        {
            return this.ImportedModules.FirstOrDefault(m => m.Metadata.ModuleName == moduleName);
        }

        private void Initialize(Lazy<IModule, IModuleExport> module, HashSet<string> pending)
        {
            string name = module.Metadata.ModuleName;
            if (this.initializedModules.Contains(name)) return;
            if (!pending.Add(name))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "A cyclic dependency was found around module {0}.", name));
            }

            foreach (string dependency in module.Metadata.DependsOnModuleNames ?? new string[0])
            {
                this.LoadModule(dependency);
            }

            this.loggerFacade.Log(string.Format(CultureInfo.CurrentCulture, "Initializing module {0}.", name), Category.Debug, Priority.Low);
            module.Value.Initialize();
            this.initializedModules.Add(name);
        }
    }
}
