// Stand-in for Prism 4's modularity contracts (Microsoft.Practices.Prism.Modularity), which no registry serves
// here: each client module exports an IModule whose Initialize the module manager calls at start-up.
namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>A module of the client.</summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>When a module is initialized.</summary>
    public enum InitializationMode
    {
        /// <summary>At start-up, as soon as it is available.</summary>
        WhenAvailable,
        /// <summary>Only when asked for by name.</summary>
        OnDemand
    }

    /// <summary>Initializes the modules.</summary>
    public interface IModuleManager
    {
        /// <summary>Initializes every module marked WhenAvailable.</summary>
        void Run();

        /// <summary>Initializes the named module, if it was not yet.</summary>
        void LoadModule(string moduleName);
    }
}
