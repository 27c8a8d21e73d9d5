/*
 * Packs folders or loose files into zip archives through temporary zip files under the system temp
 * path, and unpacks zip data into in-memory maps or files on disk. Folder compression keeps a
 * static cache of one folder's zip bytes, guarded by _lockObj together with the path the bytes
 * came from. The extraction methods each walk every archive entry and read it fully into memory.
 * The file-writing variants pass each entry name through GetEntryPath, which throws for names that
 * resolve outside the output folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Collections.Generic;

namespace FENROBEX.Compression
{
    public class FilesCompressor
    {
        /// <summary>
        /// CompressFolderToZipByteArray and RemoveAllCompressedAddons take this lock before
        /// touching the cache map.
        /// </summary>
        internal static readonly object _lockObj = new object();
        /// <summary>
        /// Keys are folder names without extension; since CompressFolderToZipByteArray clears the
        /// map before adding, it holds at most one entry.
        /// </summary>
        internal static readonly Dictionary<string, byte[]> _addonsuiDataMap = new Dictionary<string, byte[]>();
        /// <summary>
        /// Full path of the folder whose bytes are in the map; a cache hit needs both the key and
        /// this path to match.
        /// </summary>
        private static string _cachedFolderFullPath;
        /// <summary>
        /// Prefix for the zip file that CompressFilesToZipByteArray writes directly in the temp
        /// root.
        /// </summary>
        private const string TEMP_DIRECTORY_FILE_NAME = "FENROBEX_TEMP_DIR";
        /// <summary>
        /// Prefix for the staging directory of CompressFilesToZipByteArray; a GUID is appended to
        /// it.
        /// </summary>
        private const string TEMP_COMPRESS_DIRECTORY_FOLDER = "FENROBEX_COMPRESS_TEMP_DIR";
        /// <summary>
        /// Subfolder of the temp path that holds zip files made from whole folders.
        /// </summary>
        private const string TEMP_COMPRESS_PLUGIN_UI_DIRECTORY_FOLDER = "FENROBEX_PLUGIN_UI_COMPRESS_TEMP_DIR";

        public static byte[] CompressFolderToZipByteArray(string folderName)
        {
            DirectoryInfo dir = new DirectoryInfo(folderName);

            // The temp zip path gets a unique name under the temp folder, which is created if
            // missing.
            var tempFolder = Path.Combine(Path.GetTempPath(), TEMP_COMPRESS_PLUGIN_UI_DIRECTORY_FOLDER);
            Directory.CreateDirectory(tempFolder);
            var tempDirectory = Path.Combine(tempFolder, Guid.NewGuid().ToString());
            tempDirectory = tempDirectory + ".zip";

            // ZipFile.CreateFromDirectory fails when the destination exists, so any file with this
            // name is removed first.
            if (File.Exists(tempDirectory))
            {
                File.Delete(tempDirectory);
            }

            byte[] compressByteArray = null;

            // Cache key ignores the parent path, so the cached bytes are reused only when the
            // cached full folder path also matches.
            var pureFileName = Path.GetFileNameWithoutExtension(folderName);
            var fullFolderPath = Path.GetFullPath(folderName);
            lock (_lockObj)
            {
                if (!(_addonsuiDataMap.TryGetValue(pureFileName, out compressByteArray) && fullFolderPath == _cachedFolderFullPath))
                {
                    // The zip is built while holding the lock, so concurrent callers wait for it
                    // rather than compressing the same folder twice.
                    ZipFile.CreateFromDirectory(folderName, tempDirectory);
                    using (var fs = File.Open(tempDirectory, FileMode.Open))
                    using (var mstream = new MemoryStream())
                    {
                        fs.CopyTo(mstream);
                        compressByteArray = mstream.ToArray();
                    }

                    // Clearing before adding keeps the single-entry cache and prevents a
                    // duplicate-key exception from Add.
                    _addonsuiDataMap.Clear();
                    _addonsuiDataMap.Add(pureFileName, compressByteArray);
                    _cachedFolderFullPath = fullFolderPath;
                    // A failed delete is ignored; the bytes are already in memory.
                    try
                    {
                        File.Delete(tempDirectory);
                    }
                    catch (Exception ex)
                    {
                    }

                }
            }

            // The array returned is the same instance stored in the cache, so callers share it.
            return compressByteArray;
        }

        /// <summary>
        /// Only the map is cleared; the next folder call misses on TryGetValue and recompresses.
        /// </summary>
        public static void RemoveAllCompressedAddons()
        {
            lock (_lockObj)
            {
                _addonsuiDataMap.Clear();
            }
        }

        /// <summary>
        /// Keeps only the entry whose key equals folderName; keys are copied first because removing
        /// while enumerating Keys would throw.
        /// </summary>
        internal void RemoveAllButThisAddon(string folderName)
        {
            var allKeys = _addonsuiDataMap.Keys.ToList();
            foreach (var key in allKeys)
            {
                if (key != folderName)
                {
                    _addonsuiDataMap.Remove(key);
                }
            }
        }

        public static void CompressFolderToZipFile(string folderName, string outputFileFullName)
        {
            // Throws if outputFileFullName already exists.
            ZipFile.CreateFromDirectory(folderName, outputFileFullName);
        }

        /// <summary>
        /// Copies each file flat into a fresh staging directory, zips that directory, returns the
        /// bytes and deletes both temporaries. Two inputs sharing a file name make File.Copy throw,
        /// because it does not overwrite.
        /// </summary>
        public static byte[] CompressFilesToZipByteArray(string[] files)
        {
            var tempDirectory = Path.Combine(Path.GetTempPath(), TEMP_COMPRESS_DIRECTORY_FOLDER);
            // The GUID is appended without a separator, so the staging directory is a sibling in
            // the temp root, not inside a subfolder.
            tempDirectory = tempDirectory + Guid.NewGuid().ToString();
            Directory.CreateDirectory(tempDirectory);

            var compressTempFileName = Path.Combine(Path.GetTempPath(), TEMP_DIRECTORY_FILE_NAME);
            compressTempFileName = compressTempFileName + Guid.NewGuid().ToString();
            compressTempFileName = compressTempFileName + ".zip";

            foreach (var file in files)
            {
                FileInfo fi = new FileInfo(file);
                var finalFileName = Path.Combine(tempDirectory, fi.Name);

                File.Copy(file, finalFileName);
            }

            ZipFile.CreateFromDirectory(tempDirectory, compressTempFileName);

            byte[] compressByteArray = null;

            using (var fs = File.Open(compressTempFileName, FileMode.Open))
            using (var mstream = new MemoryStream())
            {
                fs.CopyTo(mstream);
                compressByteArray = mstream.ToArray();
            }
            // Cleanup failures are ignored; the result is already read.
            try
            {
                Directory.Delete(tempDirectory, true);
                File.Delete(compressTempFileName);
            }
            catch { }

            return compressByteArray;
        }

        /// <summary>
        /// Maps each entry's full name to its contents. Any exception, such as invalid zip data or
        /// a repeated entry name hitting Add, is swallowed, returning the entries read so far or an
        /// empty map.
        /// </summary>
        public static Dictionary<string, byte[]> ExtractZipData(byte[] data)
        {
            var result = new Dictionary<string, byte[]>();
            try
            {
                using (System.IO.MemoryStream readData = new System.IO.MemoryStream(data))
                {
                    using (ZipArchive archive = new ZipArchive(readData))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            var strr = entry.Open();
                            using (var memTwo = new MemoryStream())
                            {

                                strr.CopyTo(memTwo);
                                result.Add(entry.FullName, memTwo.ToArray());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Reads the stream as a zip archive, copying it into memory from its current position
        /// first, then decodes it like ExtractZipData with the same swallowed exceptions.
        /// </summary>
        public static Dictionary<string, byte[]> ExtractTarData(Stream data)
        {
            var result = new Dictionary<string, byte[]>();
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    data.CopyTo(memoryStream);

                    using (ZipArchive archive = new ZipArchive(memoryStream))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            var strr = entry.Open();
                            using (var memTwo = new MemoryStream())
                            {

                                strr.CopyTo(memTwo);
                                result.Add(entry.FullName, memTwo.ToArray());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Writes every entry under outFolder, creating parent folders as needed; unlike the Stream
        /// overload, exceptions propagate.
        /// </summary>
        public static void ExtractZipDataAndCreateFile(byte[] data, string outFolder)
        {
            using (MemoryStream readData = new System.IO.MemoryStream(data))
            {
                ZipArchive archive = new ZipArchive(readData);
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    var strr = entry.Open();
                    using (var memTwo = new MemoryStream())
                    {

                        strr.CopyTo(memTwo);

                        var finalFileName = GetEntryPath(outFolder, entry.FullName);
                        FileInfo fi = new FileInfo(finalFileName);
                        if (!fi.Directory.Exists)
                        {
                            Directory.CreateDirectory(fi.DirectoryName);
                        }
                        // Entries with an empty Name are directory entries; their folder was
                        // created above, and there is no file content to write.
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            continue;
                        }
                        File.WriteAllBytes(finalFileName, memTwo.ToArray());
                    }
                }
            }
        }
        /// <summary>
        /// Same extraction as the byte overload but swallows exceptions. It returns the last path
        /// computed, which may be a directory entry's path, or an empty string when no entry was
        /// processed; files written before a failure remain.
        /// </summary>
        public static string ExtractZipDataAndCreateFile(Stream data, string outFolder)
        {
            string newFilePath = string.Empty;
            try
            {
                ZipArchive archive = new ZipArchive(data);
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    var strr = entry.Open();
                    using (var memTwo = new MemoryStream())
                    {

                        strr.CopyTo(memTwo);

                        newFilePath = GetEntryPath(outFolder, entry.FullName);
                        FileInfo fi = new FileInfo(newFilePath);
                        if (!fi.Directory.Exists)
                        {
                            Directory.CreateDirectory(fi.DirectoryName);
                        }
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            continue;
                        }
                        File.WriteAllBytes(newFilePath, memTwo.ToArray());
                    }
                }
            }
            catch { }
            return newFilePath;

        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the entry to start with the base plus
        /// a separator, so "out" does not also admit "out2". Example: outFolder "/tmp/out" with
        /// entry "../out2/x" gives "/tmp/out2/x", which fails the prefix check against "/tmp/out/".
        /// The comparison is ordinal, and the combined rather than the absolute path is returned.
        /// </summary>
        private static string GetEntryPath(string outFolder, string entryName)
        {
            var path = Path.Combine(outFolder, entryName);
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            if (!full.StartsWith(baseFull, StringComparison.Ordinal))
                throw new IOException("Archive entry is outside the output folder: " + entryName);
            return path;
        }
    }
}
