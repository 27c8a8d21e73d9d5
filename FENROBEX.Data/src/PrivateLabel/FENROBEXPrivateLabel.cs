/*
 * Loads one process-wide set of branding settings (company name, app name, online license
 * activation flag) from an XML file in the static constructor and exposes it through Instance.
 * Save writes the settings back to that same path. The path sits under BaseDir. In development,
 * BaseDir is the bin folder beside the nearest solution folder; otherwise it is the user's
 * application data folder. A missing or unreadable file leaves Instance with the defaults from the
 * private constructor, and the file is not written until Save runs.
 */
using System;
using System.IO;
using FENROBEX.Data.Common;
using System.Xml.Serialization;
using System.Linq;

namespace FENROBEX.Data.PrivateLabel
{
    public class FENROBEXPrivateLabel
    {
        const string CLIENT_SOURCE_NAME = "FENROBEX_5_Client";
        static string _fenrobexPrivateLabelPath;

        static FENROBEXPrivateLabel _instance;

        public static string BaseDir
        {
            get
            {
                string environment = Environment.GetEnvironmentVariable("SCADA_ENV");

                // Only the exact value "development" selects the solution folder; any other value,
                // or none, selects application data.
                if (!string.IsNullOrEmpty(environment) && environment == "development")
                {
                    // This requires the working directory to lie under a folder that contains a
                    // .sln file.
                    return Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin");
                }
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        static FENROBEXPrivateLabel()
        {
            _fenrobexPrivateLabelPath = Path.Combine(BaseDir, "FENROBEX\\Configurations\\Labels\\FENROBEXPrivateLabel.config");
            _instance = null;
            if (System.IO.File.Exists(_fenrobexPrivateLabelPath))
            {
                try
                {
                    _instance = XmlSerializationUtils.DeserializeFromFile<FENROBEXPrivateLabel>(_fenrobexPrivateLabelPath);
                }
                catch (Exception)
                {

                    // Any deserialization error falls back to defaults, and the bad file is left
                    // in place until Save overwrites it.
                    _instance = new FENROBEXPrivateLabel();
                }

            }
            else{
                _instance = new FENROBEXPrivateLabel();
            }
        }

        /// <summary>
        /// This lock is per instance, so it serializes concurrent Save calls on the shared
        /// Instance. Being private, it is not written to the XML.
        /// </summary>
        object _lock = new object();

        private FENROBEXPrivateLabel()
        {
            CompanyName = "Company";
            AppName = "Application";
            IsOnlineLicenseActivationEnabled = true;
        }

        public static FENROBEXPrivateLabel Instance => _instance;

        public void Save()
        {
            lock (_lock)
            {
                XmlSerializationUtils.SerializeToFile(this, _fenrobexPrivateLabelPath);

            }
        }

        [XmlElement]
        public string CompanyName { get; set;}
        
        [XmlElement]
        public string AppName { get; set; }
        
        [XmlElement]
        public bool IsOnlineLicenseActivationEnabled { get; set; }


        /// <summary>
        /// Walks upward from currentPath, or from the working directory, to the first folder
        /// containing a *.sln file. For example, from C:\repo\src\app it stops at C:\repo if that
        /// folder holds the solution. It returns null after passing the root.
        /// </summary>
        static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(
                currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory;
        }
    }
        
}
