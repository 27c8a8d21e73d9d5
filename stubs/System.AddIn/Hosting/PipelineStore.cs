// Stand-in for the .NET Framework's System.AddIn (Mono has none): how the pipeline and the add-ins are found.
// A pipeline root holds the folders Contracts, AddInViews, AddInSideAdapters and HostSideAdapters (and may
// hold AddIns); an add-ins folder holds one folder per add-in. The assemblies of these folders that are
// built against System.AddIn are loaded into the host's application domain (Assembly.LoadFrom; the
// framework reads them reflection-only into a store file) and what was found is kept in memory until the
// next Update/UpdateAddIns: no store file is written. An assembly stays loaded, so an add-in replaced on
// disk is seen again only after the host restarts.
// A pipeline is: add-in -> add-in view ([AddInBase]) -> add-in-side adapter ([AddInAdapter], built from
// the view, implementing the contract) -> contract ([AddInContract]) -> host-side adapter ([HostAdapter],
// built from the contract, implementing the host view) -> host view.
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.AddIn.Hosting
{
    internal static class PipelineStore
    {
        private const string CONTRACTS_FOLDER = "Contracts";
        private const string ADDIN_VIEWS_FOLDER = "AddInViews";
        private const string ADDIN_SIDE_ADAPTERS_FOLDER = "AddInSideAdapters";
        private const string HOST_SIDE_ADAPTERS_FOLDER = "HostSideAdapters";
        private const string ADDINS_FOLDER = "AddIns";
        private const string SYSTEM_ADDIN_ASSEMBLY = "System.AddIn";
        private const string SYSTEM_ADDIN_CONTRACT_ASSEMBLY = "System.AddIn.Contract";

        private static readonly object _lock = new object();

        /// <summary>
        /// Held while the store loads assemblies and while a token activates its add-in: Mono's loader can fail a
        /// type load when two threads load the same classes at once (the server scans and activates its gateways,
        /// tasks and converters on three threads).
        /// </summary>
        internal static object SyncRoot
        {
            get { return _lock; }
        }
        private static readonly Dictionary<string, Segments> _pipelines = new Dictionary<string, Segments>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, List<Type>> _addIns = new Dictionary<string, List<Type>>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<string> _probingFolders = new List<string>();
        private static bool _resolverInstalled;

        /// <summary>The types of each segment of one pipeline root.</summary>
        private sealed class Segments
        {
            public readonly List<Type> Contracts = new List<Type>();
            public readonly List<Type> AddInViews = new List<Type>();
            public readonly List<Type> AddInSideAdapters = new List<Type>();
            public readonly List<Type> HostSideAdapters = new List<Type>();
        }

        internal static string[] UpdatePipeline(string pipelineRootFolderPath)
        {
            string root = FullFolderPath(pipelineRootFolderPath, "pipelineRootFolderPath");
            List<string> warnings = new List<string>();
            lock (_lock)
            {
                _pipelines[root] = ScanPipeline(root, warnings);
                string addInsFolder = Path.Combine(root, ADDINS_FOLDER);
                if (Directory.Exists(addInsFolder))
                {
                    _addIns[addInsFolder] = ScanAddIns(addInsFolder, warnings);
                }
            }
            return warnings.ToArray();
        }

        internal static string[] UpdateAddIns(string addInsFolderPath)
        {
            string folder = FullFolderPath(addInsFolderPath, "addInsFolderPath");
            List<string> warnings = new List<string>();
            lock (_lock)
            {
                _addIns[folder] = ScanAddIns(folder, warnings);
            }
            return warnings.ToArray();
        }

        internal static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string pipelineRootFolderPath, string[] addInFolderPaths)
        {
            if (hostViewOfAddIn == null)
            {
                throw new ArgumentNullException("hostViewOfAddIn");
            }
            string root = FullFolderPath(pipelineRootFolderPath, "pipelineRootFolderPath");
            Segments segments;
            List<Type> addIns = new List<Type>();
            lock (_lock)
            {
                if (!_pipelines.TryGetValue(root, out segments))
                {
                    segments = _pipelines[root] = ScanPipeline(root, new List<string>());
                }
                List<string> folders = new List<string>();
                string rootAddIns = Path.Combine(root, ADDINS_FOLDER);
                if (Directory.Exists(rootAddIns))
                {
                    folders.Add(rootAddIns);
                }
                foreach (string path in addInFolderPaths ?? new string[0])
                {
                    folders.Add(FullFolderPath(path, "addInFolderPaths"));
                }
                foreach (string folder in folders)
                {
                    List<Type> found;
                    if (!_addIns.TryGetValue(folder, out found))
                    {
                        found = _addIns[folder] = ScanAddIns(folder, new List<string>());
                    }
                    addIns.AddRange(found);
                }
            }

            Collection<AddInToken> tokens = new Collection<AddInToken>();
            foreach (Type hostAdapter in segments.HostSideAdapters.Where(hostViewOfAddIn.IsAssignableFrom))
            {
                foreach (ConstructorInfo hostAdapterCtor in SingleArgumentConstructors(hostAdapter, segments.Contracts))
                {
                    Type contract = hostAdapterCtor.GetParameters()[0].ParameterType;
                    foreach (Type addInAdapter in segments.AddInSideAdapters.Where(contract.IsAssignableFrom))
                    {
                        foreach (ConstructorInfo addInAdapterCtor in SingleArgumentConstructors(addInAdapter, segments.AddInViews))
                        {
                            Type addInView = addInAdapterCtor.GetParameters()[0].ParameterType;
                            foreach (Type addIn in addIns.Where(addInView.IsAssignableFrom))
                            {
                                tokens.Add(new AddInToken(addIn, addInView, addInAdapterCtor, contract, hostAdapterCtor, hostViewOfAddIn));
                            }
                        }
                    }
                }
            }
            return tokens;
        }

        private static IEnumerable<ConstructorInfo> SingleArgumentConstructors(Type type, List<Type> argumentTypes)
        {
            return type.GetConstructors().Where(c => c.GetParameters().Length == 1 && argumentTypes.Contains(c.GetParameters()[0].ParameterType));
        }

        private static Segments ScanPipeline(string root, List<string> warnings)
        {
            Segments segments = new Segments();
            // Contracts and views first, so that the adapters' references to them find them loaded.
            ScanSegment(root, CONTRACTS_FOLDER, warnings, t => t.IsInterface && t.IsDefined(typeof(AddInContractAttribute), false), segments.Contracts);
            ScanSegment(root, ADDIN_VIEWS_FOLDER, warnings, t => t.IsDefined(typeof(AddInBaseAttribute), false), segments.AddInViews);
            ScanSegment(root, ADDIN_SIDE_ADAPTERS_FOLDER, warnings, t => IsConcreteClass(t) && t.IsDefined(typeof(AddInAdapterAttribute), false), segments.AddInSideAdapters);
            ScanSegment(root, HOST_SIDE_ADAPTERS_FOLDER, warnings, t => IsConcreteClass(t) && t.IsDefined(typeof(HostAdapterAttribute), false), segments.HostSideAdapters);

            foreach (Type adapter in segments.AddInSideAdapters.Where(a => !typeof(IContract).IsAssignableFrom(a)))
            {
                warnings.Add("The add-in-side adapter " + adapter.FullName + " implements no contract.");
            }
            return segments;
        }

        private static void ScanSegment(string root, string segmentFolder, List<string> warnings, Func<Type, bool> isSegmentType, List<Type> found)
        {
            string folder = Path.Combine(root, segmentFolder);
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("The pipeline segment folder " + folder + " does not exist.");
            }
            AddProbingFolder(folder);
            foreach (Assembly assembly in LoadAssemblies(folder, warnings))
            {
                found.AddRange(LoadableTypes(assembly, warnings).Where(isSegmentType));
            }
        }

        /// <summary>The [AddIn] classes of each add-in folder (a subfolder of the add-ins folder).</summary>
        private static List<Type> ScanAddIns(string addInsFolder, List<string> warnings)
        {
            List<Type> addIns = new List<Type>();
            if (!Directory.Exists(addInsFolder))
            {
                warnings.Add("The add-ins folder " + addInsFolder + " does not exist.");
                return addIns;
            }
            foreach (string addInFolder in Directory.GetDirectories(addInsFolder))
            {
                AddProbingFolder(addInFolder);
                foreach (Assembly assembly in LoadAssemblies(addInFolder, warnings))
                {
                    addIns.AddRange(LoadableTypes(assembly, warnings).Where(t => IsConcreteClass(t) && t.IsDefined(typeof(AddInAttribute), false)));
                }
            }
            return addIns;
        }

        private static bool IsConcreteClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsPublic;
        }

        /// <summary>
        /// The assemblies of a folder built against System.AddIn or System.AddIn.Contract (only those can hold
        /// pipeline segments or add-ins); the others, an add-in's own libraries, are looked at reflection-only
        /// and not loaded.
        /// </summary>
        private static IEnumerable<Assembly> LoadAssemblies(string folder, List<string> warnings)
        {
            List<Assembly> assemblies = new List<Assembly>();
            foreach (string file in Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.exe")))
            {
                try
                {
                    string name = AssemblyName.GetAssemblyName(file).Name;
                    // One assembly per name in the domain: a copy already loaded (by the host or another
                    // add-in) is the one the add-in will bind to.
                    Assembly assembly = LoadedAssembly(name);
                    if (assembly == null && IsBuiltAgainstPipeline(ReflectionOnlyAssembly(file).GetReferencedAssemblies()))
                    {
                        assembly = Assembly.LoadFrom(file);
                    }
                    if (assembly != null && IsBuiltAgainstPipeline(assembly.GetReferencedAssemblies()))
                    {
                        assemblies.Add(assembly);
                    }
                }
                catch (BadImageFormatException)
                {
                    // a native library of the add-in
                }
                catch (Exception ex)
                {
                    warnings.Add("Could not load " + file + ": " + ex.Message);
                }
            }
            return assemblies;
        }

        private static bool IsBuiltAgainstPipeline(AssemblyName[] references)
        {
            return references.Any(r => r.Name == SYSTEM_ADDIN_ASSEMBLY || r.Name == SYSTEM_ADDIN_CONTRACT_ASSEMBLY);
        }

        private static Assembly ReflectionOnlyAssembly(string file)
        {
            string fullName = AssemblyName.GetAssemblyName(file).FullName;
            return AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies().FirstOrDefault(a => a.FullName == fullName)
                ?? Assembly.ReflectionOnlyLoadFrom(file);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly, List<string> warnings)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                warnings.Add("Some types of " + assembly.Location + " could not be loaded: " + ex.LoaderExceptions.Select(e => e.Message).FirstOrDefault());
                return ex.Types.Where(t => t != null);
            }
        }

        private static Assembly LoadedAssembly(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetName().Name == name);
        }

        /// <summary>
        /// The folders where the segments' and the add-ins' references are looked for when the host's own
        /// folder lacks them (the framework gives each add-in an application domain based in its folder).
        /// </summary>
        private static void AddProbingFolder(string folder)
        {
            lock (_probingFolders)
            {
                if (!_resolverInstalled)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += ResolveFromPipeline;
                    _resolverInstalled = true;
                }
                if (!_probingFolders.Contains(folder, StringComparer.OrdinalIgnoreCase))
                {
                    _probingFolders.Add(folder);
                }
            }
        }

        private static Assembly ResolveFromPipeline(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            Assembly loaded = LoadedAssembly(name);
            if (loaded != null)
            {
                return loaded;
            }
            string[] folders;
            lock (_probingFolders)
            {
                folders = _probingFolders.ToArray();
            }
            foreach (string folder in folders)
            {
                foreach (string extension in new[] { ".dll", ".exe" })
                {
                    string file = Path.Combine(folder, name + extension);
                    if (File.Exists(file))
                    {
                        return Assembly.LoadFrom(file);
                    }
                }
            }
            return null;
        }

        private static string FullFolderPath(string path, string parameterName)
        {
            if (path == null)
            {
                throw new ArgumentNullException(parameterName);
            }
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
