using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace FENROBEX.Server.DBScripts
{
    public static class Resources
    {
        /// <summary>
        /// Describes one creation script found among the embedded resources; ResourceName keeps the
        /// raw manifest name, which is what GetFileData needs to open the stream.
        /// </summary>
        public class CreateFileRecord : IComparable<CreateFileRecord>
        {
            public string FileName;
            public string DirName;
            public int FileIndex;
            public string ResourceName;
            /// <summary>
            /// Sorts records by directory name (culture-sensitive string compare), then by the
            /// numeric index taken from the file name. Because the interface is implemented
            /// explicitly, the ordering is reached only through
            /// IComparable&lt;CreateFileRecord&gt;, such as the default comparer List.Sort uses.
            /// </summary>
            int IComparable<CreateFileRecord>.CompareTo(CreateFileRecord other)
            {
                int res = this.DirName.CompareTo(other.DirName);
                if (res != 0)
                    return res;
                else
                    return this.FileIndex.CompareTo(other.FileIndex);
            }
        }

        /// <summary>
        /// Groups every upgrade piece for one FromVersion_ToVersion range: up to one SQL resource
        /// per directory kind, plus any number of code upgrade items.
        /// </summary>
        public class UpgradeDirectoryRecord : IComparable<UpgradeDirectoryRecord>
        {
            public Version FromVersion;
            public Version ToVersion;
            public string CommonResourceName;
            public string NodeResourceName;
            public string SiteResourceName;
            public string ServerResourceName;
            public List<IUpgradeItem> CodeUpgradeResource;

            public UpgradeDirectoryRecord()
            {
                this.CodeUpgradeResource = new List<IUpgradeItem>();
            }

            /// <summary>
            /// Orders by FromVersion, then by ToVersion, and returns 0 only when both are equal.
            /// Three-part versions are padded when they are parsed, so they sort differently from
            /// their four-part forms.
            /// </summary>
            public int CompareTo(UpgradeDirectoryRecord other)
            {
                if ((this.FromVersion < other.FromVersion) || (this.FromVersion > other.FromVersion))
                    return FromVersion.CompareTo(other.FromVersion);
                else if ((this.ToVersion < other.ToVersion) || (this.ToVersion > other.ToVersion))
                    return ToVersion.CompareTo(other.ToVersion);
                else
                    return 0;
            }
        }

        /// <summary>
        /// The Database Type
        /// </summary>
        public enum DatabaseType
        {
            SqlServer
        }

        /// <summary>
        /// The Action Type
        /// </summary>
        public enum CreateDirectoryType
        {
            Common,
            Node,
            Site,
            /// <summary>
            /// All is never compared to a directory name. GetCreationFileList uses it to skip the
            /// directory filter.
            /// </summary>
            All,
            Server
        }

        /// <summary>
        /// Get the script file list
        /// </summary>
        /// <param name="prmDatabaseType">The Database Type</param>
        /// <param name="prmDirectory">The Relevant Directory</param>
        public static List<CreateFileRecord> GetCreationFileList(DatabaseType prmDatabaseType, CreateDirectoryType prmDirectory)
        {
            List<CreateFileRecord> Result = new List<CreateFileRecord>();
            Assembly EntryAssembly = Assembly.GetExecutingAssembly();
            string ClassNamespace = EntryAssembly.GetName().Name;
            // The lookbehind requires "<assembly name>.Creation.<DatabaseType>." before the match.
            // For "X.Creation.SqlServer.Common.Tables_3_Init.sql" this gives DirName "Common",
            // FileName "Tables_3_Init.sql" and FileIndex 3.
            string RegexPattern = @"(?<=" + ClassNamespace + @"\.Creation\." + prmDatabaseType.ToString() + @"\.)(?<DirName>\w+)\.(?<FileName>\w+_(?<FileIndex>\d+)_\w+(\.\w+)?)";
            string ProccedManifestResourceName;
            Match RegexMatch;
            string rePatternDirName;
            string rePatternFileName;
            int rePatternFileIndex;

            foreach (string ManifestResourceName in EntryAssembly.GetManifestResourceNames())
            {
                // Turns every "._" into "." before matching, so a name segment stored with a
                // leading underscore still matches the digit and word groups. The unmodified name
                // is what gets stored.
                ProccedManifestResourceName = ManifestResourceName.Replace("._", ".");
                RegexMatch = Regex.Match(ProccedManifestResourceName, RegexPattern, RegexOptions.IgnoreCase);
                if (RegexMatch != null && RegexMatch.Success)
                {
                    rePatternDirName = RegexMatch.Groups["DirName"].Value;
                    rePatternFileName = RegexMatch.Groups["FileName"].Value;
                    // A digit run too large for int makes int.Parse throw, which ends the whole
                    // listing.
                    rePatternFileIndex = int.Parse(RegexMatch.Groups["FileIndex"].Value);

                    // The regex ignores case, but this directory filter is an exact,
                    // case-sensitive comparison with the enum name.
                    if ((prmDirectory == CreateDirectoryType.All) || (prmDirectory.ToString() == rePatternDirName))
                        Result.Add(new CreateFileRecord()
                        {
                            DirName = rePatternDirName,
                            FileName = rePatternFileName,
                            FileIndex = rePatternFileIndex,
                            ResourceName = ManifestResourceName
                        });
                }
            }

            // Records are returned in manifest order and are not sorted.
            return Result;
        }

        /// <summary>
        /// Get the script file list
        /// </summary>
        /// <param name="prmDatabaseType">The Database Type</param>
        public static List<UpgradeDirectoryRecord> GetUpgradeFileList(DatabaseType prmDatabaseType)
        {
            Dictionary<string, UpgradeDirectoryRecord> Directories = new Dictionary<string, UpgradeDirectoryRecord>();
            Assembly EntryAssembly = Assembly.GetExecutingAssembly();
            string ClassNamespace = EntryAssembly.GetName().Name;
            string RegexPattern = @"(?<=" + ClassNamespace + @"\.Upgrade\." + prmDatabaseType.ToString() + @"\.)(?<VersionFrom>\d{1,4}\.\d{1,4}\.\d{1,4}(\.\d{1,4})?)_(?<VersionTo>\d{1,4}\.\d{1,4}\.\d{1,4}(\.\d{1,4})?)\.(?<FileName>\w+(\.\w+)?)";
            string ProccedManifestResourceName;

            Match RegexMatch;
            string rePatternVersionFrom;
            string rePatternVersionTo;
            string rePatternFileName;
            UpgradeDirectoryRecord Directory;
            bool DirectoryExists;

            foreach (string ManifestResourceName in EntryAssembly.GetManifestResourceNames())
            {
                ProccedManifestResourceName = ManifestResourceName.Replace("._", ".");
                RegexMatch = Regex.Match(ProccedManifestResourceName, RegexPattern, RegexOptions.IgnoreCase);
                if (RegexMatch != null && RegexMatch.Success)
                {
                    rePatternVersionFrom = RegexMatch.Groups["VersionFrom"].Value;
                    rePatternVersionTo = RegexMatch.Groups["VersionTo"].Value;
                    rePatternFileName = RegexMatch.Groups["FileName"].Value;

                    // Returns an existing record or a new one that is not yet stored. The caller
                    // adds it only after confirming the file is one it recognizes.
                    Directory = GetOrCreateDirectoryValue(Directories, rePatternVersionFrom, rePatternVersionTo, out DirectoryExists);

                    // Only these four exact, case-sensitive file names are kept. If the same range
                    // has another resource with the same name, the later one overwrites the
                    // earlier.
                    switch (rePatternFileName)
                    {
                        case "Upgrade_Common.sql":
                            Directory.CommonResourceName = ManifestResourceName;
                            break;
                        case "Upgrade_Node.sql":
                            Directory.NodeResourceName = ManifestResourceName;
                            break;
                        case "Upgrade_Site.sql":
                            Directory.SiteResourceName = ManifestResourceName;
                            break;
                        case "Upgrade_Server.sql":
                            Directory.ServerResourceName = ManifestResourceName;
                            break;
                        default:
                            // Skips the Add below, so a range whose only files are unrecognized
                            // never appears in the result.
                            continue;
                    }

                    if (!DirectoryExists)
                        Directories.Add(rePatternVersionFrom + "_" + rePatternVersionTo, Directory);
                }
            }

            // Code upgrades are found by reflection over the public types of this same assembly.
            Type[] AllTypes = EntryAssembly.GetExportedTypes();
            IUpgradeItem LoadedObject;
            UpgradeDirectoryRecord CodeDirectory;
            bool CodeDirectoryExists;

            foreach (Type ClassType in AllTypes)
            {
                if (!IsUpgradeItem(ClassType)) continue;

                // Creating an instance by FullName needs a public parameterless constructor. The
                // instance's own FromVersion and ToVersion decide which range it joins, and
                // several items may share one range.
                LoadedObject = (IUpgradeItem)EntryAssembly.CreateInstance(ClassType.FullName);
                CodeDirectory = GetOrCreateDirectoryValue(Directories, LoadedObject.FromVersion, LoadedObject.ToVersion, out CodeDirectoryExists);
                CodeDirectory.CodeUpgradeResource.Add(LoadedObject);
                if (!CodeDirectoryExists)
                    Directories.Add(LoadedObject.FromVersion + "_" + LoadedObject.ToVersion, CodeDirectory);
            }

            // Copies the values in dictionary enumeration order, which is not the version order.
            // Sorting with UpgradeDirectoryRecord.CompareTo is a separate step.
            List<UpgradeDirectoryRecord> Result = new List<UpgradeDirectoryRecord>(Directories.Count);
            foreach (UpgradeDirectoryRecord dir in Directories.Values)
            {
                Result.Add(dir);
            }

            return Result;
        }

        /// <summary>
        /// Returns null when no resource has this exact name. The caller owns the returned stream
        /// and must dispose it.
        /// </summary>
        public static Stream GetFileData(string ResourceName)
        {
            Assembly EntryAssembly = Assembly.GetExecutingAssembly();
            return EntryAssembly.GetManifestResourceStream(ResourceName);
        }

        private static bool IsUpgradeItem(Type t)
        {
            Type FilterInterface = typeof(IUpgradeItem);
            // Interfaces and abstract classes are excluded because CreateInstance could not build
            // them.
            return t.IsClass && !t.IsAbstract && FilterInterface.IsAssignableFrom(t);
        }

        /// <summary>
        /// Looks up the record for a version pair, or builds a new one with parsed versions. The
        /// out flag tells the caller whether it still has to add the record under the same
        /// "from_to" key.
        /// </summary>
        private static UpgradeDirectoryRecord GetOrCreateDirectoryValue(Dictionary<string, UpgradeDirectoryRecord> Directories, string VersionFrom, string VersionTo, out bool exists)
        {
            exists = true;
            UpgradeDirectoryRecord Directory;
            if (!Directories.TryGetValue(VersionFrom + "_" + VersionTo, out Directory))
            {
                exists = false;
                Directory = new UpgradeDirectoryRecord();
                try
                {
                    Directory.FromVersion = new Version(VersionFrom);
                    // A three-part FromVersion gets revision int.MaxValue, so "1.2.3" becomes
                    // 1.2.3.2147483647 and sorts after every four-part 1.2.3.x start.
                    if (Directory.FromVersion.Revision == -1)
                        Directory.FromVersion = new Version(Directory.FromVersion.Major, Directory.FromVersion.Minor, Directory.FromVersion.Build, int.MaxValue);
                    Directory.ToVersion = new Version(VersionTo);
                    // A three-part ToVersion gets revision 0, so "1.2.4" becomes 1.2.4.0.
                    if (Directory.ToVersion.Revision == -1)
                        Directory.ToVersion = new Version(Directory.ToVersion.Major, Directory.ToVersion.Minor, Directory.ToVersion.Build, 0);
                }
                catch
                {
                    // If a version string is not a valid Version, null is returned instead of a
                    // record.
                    return null;
                }
            }

            return Directory;
        }
    }
}
