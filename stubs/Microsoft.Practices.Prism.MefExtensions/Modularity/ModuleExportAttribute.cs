// Stand-in for Prism 4's ModuleExportAttribute (Microsoft.Practices.Prism.MefExtensions.Modularity), which no
// registry serves here: exports a class as an IModule, with its name as metadata for the module manager.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>The metadata of an exported module.</summary>
    public interface IModuleExport
    {
        string ModuleName { get; }
        Type ModuleType { get; }
        InitializationMode InitializationMode { get; }
        string[] DependsOnModuleNames { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        public ModuleExportAttribute(Type moduleType)
            : this(moduleType.Name, moduleType)
        {
        }

        public ModuleExportAttribute(string moduleName, Type moduleType)
            : base(typeof(IModule))
        {
            this.ModuleName = moduleName;
            this.ModuleType = moduleType;
            this.InitializationMode = InitializationMode.WhenAvailable;
            this.DependsOnModuleNames = new string[0];
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }

        public InitializationMode InitializationMode { get; set; }

        public string[] DependsOnModuleNames { get; set; }
    }
}
