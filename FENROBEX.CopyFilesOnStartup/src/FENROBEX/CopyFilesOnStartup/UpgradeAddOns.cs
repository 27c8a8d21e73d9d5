/*
 * Compares the add-ons in the application directory with those in the user's AppData folder and
 * copies them over through CopyFilesUtility. Each side is scanned by an AssemblyLoader living in
 * its own temporary AppDomain. Both domains are unloaded before the copy starts, and failures are
 * logged with event ID 1025 and reported as false.
 */
using CopyFilesOnStartup;
using MyScanAddons;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgradeAddOns
    {
        /// <summary>
        /// Add-on paths, relative to the scanned directory, handed to every add-on upgrade as the
        /// deletion list, including the first-run branch of UpgardeUserFilesAndAddOns.
        /// </summary>
        public static readonly List<string> ADD_ONS_TO_DELETE = new List<string>() { @"Tasks\ReportIEEE519Consumers", @"Tasks\ReportIEEE519Generation" };

        public static bool CopyAddOnsIfNeeded(string mainAppSourceDirectory, string appDataFENROBEXDirectory)
        {
            try
            {
                AppDomain mainAppInefficientDomain;
                AppDomain appDataInefficientDomain;
                // Each directory gets its own loader and domain, so assemblies with the same
                // identity from the two locations are loaded separately.
                AssemblyLoader mainAppAssemblyLoader = AssemblyLoader.GetAssemblyLoaderInNewAppDomain(out mainAppInefficientDomain);
                AssemblyLoader appDataAssemblyLoader = AssemblyLoader.GetAssemblyLoaderInNewAppDomain(out appDataInefficientDomain);

                Dictionary<string, Version> sourceDirectoryPairs = new Dictionary<string, Version>();
                Dictionary<string, Version> destDirectoryPairs = new Dictionary<string, Version>();

                // Each scan fills its dictionary with add-on keys mapped to their versions.
                CopyFilesUtility.ScanAddOns(mainAppSourceDirectory, mainAppAssemblyLoader, ref sourceDirectoryPairs);
                CopyFilesUtility.ScanAddOns(appDataFENROBEXDirectory, appDataAssemblyLoader, ref destDirectoryPairs);

                // Unloading the domains releases the assemblies they loaded before any files are
                // replaced.
                AppDomain.Unload(mainAppInefficientDomain);
                AppDomain.Unload(appDataInefficientDomain);

                CopyFilesUtility.UpgradeServiceDirectoryAddOns(mainAppSourceDirectory, appDataFENROBEXDirectory, sourceDirectoryPairs, destDirectoryPairs, ADD_ONS_TO_DELETE);
            }
            catch (ReflectionTypeLoadException ex)
            {
                // The full exception text, including its loader details, is logged here instead of
                // only the message.
                EventLog.WriteEntry("Application", "ReflectionTypeLoadException in copy addons: " + ex, EventLogEntryType.Error, 1025);
                return false;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $"Exception in copy addons: mainAppSourceDirectory: {mainAppSourceDirectory}, appDataFENROBEXDirectory: {appDataFENROBEXDirectory}, ex: {ex}", EventLogEntryType.Error, 1025);
                return false;
            }

            return true;
        }
    }
}
