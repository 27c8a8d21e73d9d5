/*
 * Finds the database scripts embedded in the executing assembly and groups them for creating or
 * upgrading a given database type. GetCreateFileList matches manifest resource names under the
 * Creation folder and returns one CreateFileRecord for each script in the requested directory.
 * GetUpgradeFileList matches names under the Upgrade folder and buckets them by their from/to
 * version pair. It then adds each exported concrete IUpgradeItem to the bucket with the same pair,
 * and GetOrCreateDirectoryValue finds or builds the bucket in both passes. Callers read a script's
 * content through GetFileData with the stored ResourceName; neither list is sorted here.
 */
namespace FENROBEX.Server.Managers.DataBase
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Server.Managers.DataBase.Enums;

    public static class Resources
    {
        public static List<CreateFileRecord> GetCreateFileList(DataBaseType prmDatabaseType, DatabaseScriptType prmDirectory)
        {
            List<CreateFileRecord> lstResult = new List<CreateFileRecord>();

            Assembly assembly = Assembly.GetExecutingAssembly();
            string strAssemblyName = assembly.GetName().Name;
            // The lookbehind anchors the match right after
            // "<assembly>.DataBase.DBScript.Creation.<database type>.". DirName is the next
            // segment, and FileName must look like word_digits_word with an optional extension.
            // For "Tables.Tbl_02_Users.sql", DirName is "Tables", FileName is "Tbl_02_Users.sql"
            // and FileIndex is 2.
            string pattern = @"(?<=" + strAssemblyName + @"\.DataBase\.DBScript\.Creation\." + prmDatabaseType.ToString() + @"\.)(?<DirName>\w+)\.(?<FileName>\w+_(?<FileIndex>\d+)_\w+(\.\w+)?)";

            foreach (string ResourceName in assembly.GetManifestResourceNames())
            {
                // Each "._" becomes "." before matching, so segments with a leading underscore
                // still fit the pattern. The unchanged name is what the record keeps for
                // GetFileData.
                Match FileMatch = Regex.Match(ResourceName.Replace("._", "."), pattern, RegexOptions.IgnoreCase);

                if (FileMatch != null && FileMatch.Success)
                {
                    string dirName = FileMatch.Groups["DirName"].Value;
                    string fileName = FileMatch.Groups["FileName"].Value;
                    int fileIndex = int.Parse(FileMatch.Groups["FileIndex"].Value);

                    // This comparison is case-sensitive even though the regex ignores case, so the
                    // folder segment must be spelled exactly like the enum member.
                    if (prmDirectory.ToString() != dirName)
                        continue;

                    CreateFileRecord record = new CreateFileRecord();
                    record.DirName = dirName;
                    record.FileName = fileName;
                    record.FileIndex = fileIndex;
                    record.ResourceName = ResourceName;

                    lstResult.Add(record);
                }
            }
            return lstResult;
        }

        public static List<UpgradeDirectoryRecord> GetUpgradeFileList(DataBaseType prmDatabaseType, DatabaseScriptType prmDirectory)
        {
            Dictionary<string, UpgradeDirectoryRecord> Directories = new Dictionary<string, UpgradeDirectoryRecord>();
            Assembly assembly = Assembly.GetExecutingAssembly();
            string strAssemblyName = assembly.GetName().Name;
            // Each version has three or four parts of up to four digits, and the two versions are
            // joined by "_" in one segment. For "...Upgrade.<type>.1.0.0_1.0.1.Server.sql",
            // VersionFrom is "1.0.0", VersionTo is "1.0.1" and FileName is "Server.sql".
            string pattern = @"(?<=" 
                + strAssemblyName 
                + @"\.DataBase\.DBScript\.Upgrade\." 
                + prmDatabaseType.ToString() 
                + @"\.)(?<VersionFrom>\d{1,4}\.\d{1,4}\.\d{1,4}(\.\d{1,4})?)_(?<VersionTo>\d{1,4}\.\d{1,4}\.\d{1,4}(\.\d{1,4})?)\.(?<FileName>\w+(\.\w+)?)";

            #region 读取资源文件作为升级代码。
            foreach (string ResourceName in assembly.GetManifestResourceNames())
            {
                Match FileMatch = Regex.Match(ResourceName.Replace("._", "."), pattern, RegexOptions.IgnoreCase);

                if (FileMatch != null && FileMatch.Success)
                {
                    string VersionFrom = FileMatch.Groups["VersionFrom"].Value;
                    string VersionTo = FileMatch.Groups["VersionTo"].Value;
                    string FileName = FileMatch.Groups["FileName"].Value;
                    bool blnExists;

                    // A new record is added to the dictionary only after a file is accepted below,
                    // so a pair whose files are all skipped leaves no empty bucket.
                    UpgradeDirectoryRecord Directory = GetOrCreateDirectoryValue(Directories, VersionFrom, VersionTo, out blnExists);
                    // "Common" is tested first, so a name containing it goes to the common list
                    // whatever prmDirectory is. All three Contains checks are case-sensitive.
                    if (FileName.Contains("Common"))
                    {
                        Directory.CommonResourcesNames.Add(ResourceName);
                    }
                    else if (prmDirectory == DatabaseScriptType.Component && FileName.Contains("Component"))
                    {
                        Directory.ComponentResourcesNames.Add(ResourceName);
                    }
                    else if (prmDirectory == DatabaseScriptType.Server && FileName.Contains("Server"))
                    {
                        Directory.ServerResourcesNames.Add(ResourceName);
                    }
                    else  // 其它跟版本无关的文件，忽略。
                    {
                        continue;
                    }
                    if (!blnExists)
                    {
                        Directories.Add(VersionFrom + "_" + VersionTo, Directory);
                    }
                }
            }
            #endregion

            #region 升级代码。
            // CreateInstance by full name needs a public parameterless constructor on each
            // matching type.
            foreach (Type t in assembly.GetExportedTypes())
            {
                if (IsUpgradeItem(t))
                {
                    IUpgradeItem item = (IUpgradeItem)assembly.CreateInstance(t.FullName);
                    bool blnExists;

                    // The item's versions are joined as text into the same key format as the
                    // resource folders. Code items and scripts therefore share a record only when
                    // their version strings are written identically.
                    UpgradeDirectoryRecord Directory = GetOrCreateDirectoryValue(Directories, item.FromVersion, item.ToVersion, out blnExists);
                    Directory.CodeUpgradeResource.Add(item);
                    if (!blnExists)
                    {
                        Directories.Add(item.FromVersion + "_" + item.ToVersion, Directory);
                    }
                }
            }
            #endregion

            // Values come out in dictionary order, and ordering is left to the caller through
            // CompareTo.
            List<UpgradeDirectoryRecord> lstResult = new List<UpgradeDirectoryRecord>(Directories.Count);
            foreach (var Directory in Directories.Values)
            {
                lstResult.Add(Directory);
            }
            return lstResult;
        }

        /// <summary>
        /// 根据指定的资源文件名称获取资源文件的内容(流)
        /// </summary>
        /// <param name="ResourceName">资源文件名称</param>
        /// <returns>资源文件内容</returns>
        public static Stream GetFileData(string ResourceName)
        {
            // The result is null when no resource has exactly this name, and the caller owns the
            // returned stream and must dispose it.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName);
        }

        private static bool IsUpgradeItem(Type t)
        {
            Type interfaceType = typeof(IUpgradeItem);

            // Interfaces and abstract classes are excluded so that CreateInstance is only tried on
            // types that can be instantiated.
            return t.IsClass &&
                   !t.IsAbstract &&
                   interfaceType.IsAssignableFrom(t);
        }

        private static UpgradeDirectoryRecord GetOrCreateDirectoryValue(Dictionary<string, UpgradeDirectoryRecord> Directories,
            string VersionFrom,
            string VersionTo,
            out bool exists)
        {
            exists = true;
            UpgradeDirectoryRecord Directory;
            // The key uses the same "from_to" format that both callers use when they add a new
            // record.
            if (!Directories.TryGetValue(VersionFrom + "_" + VersionTo, out Directory))
            {
                exists = false;
                Directory = new UpgradeDirectoryRecord();
                try
                {
                    Directory.FromVersion = new Version(VersionFrom);
                    // A three-part Version has Revision -1. From is padded to int.MaxValue and To
                    // to 0, so "1.2.3" as From becomes 1.2.3.2147483647 and "1.2.4" as To becomes
                    // 1.2.4.0.
                    if (Directory.FromVersion.Revision == -1)
                    {
                        Directory.FromVersion = new Version(Directory.FromVersion.Major, Directory.FromVersion.Minor, Directory.FromVersion.Build, int.MaxValue);
                    }
                    Directory.ToVersion = new Version(VersionTo);
                    if (Directory.ToVersion.Revision == -1)
                    {
                        Directory.ToVersion = new Version(Directory.ToVersion.Major, Directory.ToVersion.Minor, Directory.ToVersion.Build, 0);
                    }
                }
                catch
                {
                    // Version text that cannot be parsed yields null instead of a record.
                    return null;
                }
            }
            return Directory;
        }

        /// <summary>
        /// Describes one creation script: its folder, its file name, the numeric index taken from
        /// that name, and the original resource name.
        /// </summary>
        public class CreateFileRecord : IComparable<CreateFileRecord>
        {
            public string FileName;
            public string DirName;
            public int FileIndex;
            public string ResourceName;

            /// <summary>
            /// This is an explicit implementation, so it is reached only through
            /// IComparable&lt;CreateFileRecord&gt;, for example by List.Sort's default comparer.
            /// </summary>
            int IComparable<CreateFileRecord>.CompareTo(CreateFileRecord other)
            {
                // Records order by DirName using culture string comparison, then numerically by
                // FileIndex, so index 2 sorts before 10 whatever the zero padding.
                int compare = DirName.CompareTo(other.DirName);
                if (compare != 0)
                    return compare;

                return FileIndex.CompareTo(other.FileIndex);
            }
        }

        /// <summary>
        /// There is one bucket per from/to version pair, holding script resource names split by
        /// target plus the code upgrade items.
        /// </summary>
        public class UpgradeDirectoryRecord : IComparable<UpgradeDirectoryRecord>
        {
            public Version FromVersion;
            public Version ToVersion;

            public List<string> CommonResourcesNames;
            public List<string> ServerResourcesNames;
            public List<string> ComponentResourcesNames;
            public List<IUpgradeItem> CodeUpgradeResource;

            /// <summary>
            /// All four lists start empty so that the builders can add to them without null checks.
            /// </summary>
            public UpgradeDirectoryRecord()
            {
                this.CodeUpgradeResource = new List<IUpgradeItem>();
                this.CommonResourcesNames = new List<string>();
                this.ServerResourcesNames = new List<string>();
                this.ComponentResourcesNames = new List<string>();
            }

            public int CompareTo(UpgradeDirectoryRecord other)
            {
                // The less-or-greater test matches a non-zero CompareTo. Records order by
                // FromVersion, then ToVersion, and are equal only when both versions match.
                if (this.FromVersion < other.FromVersion || this.FromVersion > other.FromVersion)
                    return this.FromVersion.CompareTo(other.FromVersion);

                if (this.ToVersion < other.ToVersion || this.ToVersion > other.ToVersion)
                    return this.ToVersion.CompareTo(other.ToVersion);

                return 0;
            }
        }
    }
}
