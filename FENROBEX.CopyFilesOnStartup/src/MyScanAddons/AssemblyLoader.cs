/*
 * Loads an assembly inside a separate AppDomain through a MarshalByRefObject proxy and reads an
 * add-on version from it. GetAssemblyLoaderInNewAppDomain creates the domain and returns a proxy
 * to an AssemblyLoader living there. LoadAssembly must be called on that proxy before
 * AddAddOnVersion, which needs the loaded assembly. AddAddOnVersion looks up one fixed type name,
 * checks that it is a concrete class implementing IAddOnVersion, creates it and stores its parsed
 * version under the add-on folder's name.
 */
using FENROBEX.AddOn.Views.Version;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MyScanAddons
{
    public class AssemblyLoader : MarshalByRefObject
    {
        private const string TYPE_PATH = "FENROBEX.AddOn.Views.Version.AddonVersion";

        private Assembly assembly;
        /// <summary>
        /// Returning null gives the remoting proxy an unlimited lease, so it is not disconnected
        /// while the caller still uses it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// The new domain copies the current domain's evidence and setup, and the caller receives
        /// it through newDomain so it can later unload it.
        /// </summary>
        static internal AssemblyLoader GetAssemblyLoaderInNewAppDomain(out AppDomain newDomain)
        {
            newDomain = null;

            AppDomainSetup domaininfo = AppDomain.CurrentDomain.SetupInformation;
            newDomain = AppDomain.CreateDomain("newDomain", AppDomain.CurrentDomain.Evidence, domaininfo);

            return (AssemblyLoader)newDomain.CreateInstance(typeof(AssemblyLoader).Assembly.FullName, typeof(AssemblyLoader).FullName).Unwrap();
        }

        public void LoadAssembly(string path)
        {
            // Loads by the name read from the file at path, so the runtime resolves the assembly
            // through the domain's normal probing rules.
            assembly = Assembly.Load(AssemblyName.GetAssemblyName(path));
        }

        public void AddAddOnVersion(string mainFileName, string curDirectory, ref Dictionary<string, Version> addOnsVersionMap)
        {
            var t = assembly.GetType(TYPE_PATH);
            if (IsAddonItem(t, curDirectory))
            {
                // initialize add-on:
                var obj = (IAddOnVersion)Activator.CreateInstance(t);
                var di = new DirectoryInfo(curDirectory);
                var addonDirName = di.Name;
                // The key is the last folder name of curDirectory; a second add-on in a same-named
                // folder overwrites the entry, and a string not in Version format makes the
                // constructor throw.
                addOnsVersionMap[addonDirName] = new Version(obj.Version);
            }
        }

        /// <summary>
        /// Returns false with a warning log when the type is missing; reflection errors are logged
        /// and rethrown.
        /// </summary>
        private static bool IsAddonItem(Type t, string curDirectory)
        {
            if (t != null)
            {
                try
                {
                    var addonItem = typeof(IAddOnVersion);
                    return (t.IsClass && !t.IsAbstract && addonItem.IsAssignableFrom(t));
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", $"curDirectory: {curDirectory}, IsAddonItem: {ex}", System.Diagnostics.EventLogEntryType.Error, 1024);
                    throw ex;
                }
            }
            else
            {
                System.Diagnostics.EventLog.WriteEntry("Application", $"IsAddonItem: t is null, curDirectory: {curDirectory}", System.Diagnostics.EventLogEntryType.Warning, 1024);
                return false;
            }
        }
    }

    /// <summary>
    /// Backed by a byte, so Task, Gateway and Converter hold 0, 1 and 2.
    /// </summary>
    internal enum AddonEnum : byte
    {
        Task, Gateway, Converter
    }
}
