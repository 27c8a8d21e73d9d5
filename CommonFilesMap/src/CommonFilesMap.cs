/*
 * Finds files under a root directory that share a name and byte length, and keeps the groups that
 * repeat often enough and take enough space in total. It copies one file of each group into a
 * shared folder, under a name with the size added, records in an XML file where the originals
 * were, and then deletes the originals. MapFiles runs these steps in order. The root is held in a
 * static field so the XML writer can make paths relative to it. GetMappingFiles reads such an XML
 * file back into a name-to-paths dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CommonFilesMap.CommonXmlFile;

namespace CommonFilesMap
{
  public class CommonFilesMap
  {
    /// <summary>
    /// Defaults: a group needs at least two files and at least 100 KiB across all its copies.
    /// </summary>
    private const int MIN_REPEAT_FILES_NUMBER = 2;
    private const double MIN_SIZE_OF_AGGREGATED_FILES_BYTES = 102400;
    private const double MEGABYTE_IN_BYTES = 1048576;
    private const string COMMON_FILES_DIR_NAME = "CommonFiles";

    /// <summary>
    /// Root set at the start of MapFiles and read by CreateXMLMappingFile, so it must be set before
    /// the XML is written.
    /// </summary>
    private static string _dirPath;
    public static void MapFiles(string mappingPath, string commonFilePath, string xmlMappingFilePath,
      int minRepeatNumber = MIN_REPEAT_FILES_NUMBER, double minSizeOfAggregatedFiles = MIN_SIZE_OF_AGGREGATED_FILES_BYTES)
    {
      _dirPath = mappingPath;

      // Copying comes before writing the XML and deleting because MakeCommonFilesDir drops groups
      // it could not copy, and only the groups left in the map are listed and have their files
      // removed.
      var commonFilesMap = ReduceToCommonFiles(MapFilesByPaths(mappingPath), minRepeatNumber, minSizeOfAggregatedFiles);
      MakeCommonFilesDir(commonFilesMap, commonFilePath);
      Directory.CreateDirectory(xmlMappingFilePath);
      CreateXMLMappingFile(commonFilesMap, Path.Combine(xmlMappingFilePath, "CommonFiles.xml"));
      RemoveFiles(commonFilesMap.Values.SelectMany(x => x).ToList());
    }

    public static Dictionary<string, HashSet<String>> GetMappingFiles(Stream stream)
    {
      Dictionary<string, HashSet<String>> filesDict = new Dictionary<string, HashSet<string>>();
      XmlSerializer xmlSerializer = new XmlSerializer(typeof(CommonFiles));

      // A name that appears in more than one File entry replaces the earlier set rather than
      // merging with it; paths are returned as stored, relative to the mapped root.
      foreach (var file in ((CommonFiles)xmlSerializer.Deserialize(stream)).Files)
      {
        string filename = file.FileName;
        filesDict[filename] = new HashSet<string>();
        foreach (var path in file.Paths)
        {
          filesDict[filename].Add(path);
        }
      }

      return filesDict;
    }

    private static void CreateXMLMappingFile(Dictionary<Tuple<string, long>, HashSet<string>> commonFilesMap,
      string destFilePath)
    {
      var commonFilesClass = new CommonFiles();
      var filesList = new List<CommonFile>();
      foreach (var file in commonFilesMap)
      {
        List<string> relativePaths = new List<string>();
        foreach (var path in file.Value)
        {
          // Strips the mapped root plus a directory separator so the XML holds paths relative to it;
          // a path outside the root is left whole.
          var relativePath = path.Replace(_dirPath + Path.DirectorySeparatorChar, "");
          relativePaths.Add(relativePath);
        }

        var commonFile = new CommonFile()
        {
          FileName = GetCommonFileName(file),
          Paths = relativePaths.ToArray()
        };

        filesList.Add(commonFile);
      }

      commonFilesClass.Files = filesList.ToArray();

      var xmlSerializer = new XmlSerializer(typeof(CommonFiles));
      using (TextWriter writer = new StreamWriter(destFilePath))
      {
        xmlSerializer.Serialize(writer, commonFilesClass);
      }
    }

    private static void RemoveFiles(List<string> filesPathList)
    {
      foreach (var filePath in filesPathList)
      {
        File.Delete(filePath);
      }
    }

    private static void MakeCommonFilesDir(Dictionary<Tuple<string, long>, HashSet<string>> commonFilesMap, string destPath)
    {
      // An existing shared folder is kept, since it may hold the only copies made by an earlier run.
      Directory.CreateDirectory(destPath);

      // Iterates over a copy of the entries because the catch below removes entries from the
      // dictionary.
      foreach (var file in commonFilesMap.ToList())
      {
        var commonFileName = GetCommonFileName(file);
        var commonFilePath = Path.Combine(destPath, commonFileName);
        try
        {
          // The set's first path is the one copied; File.Copy without overwrite fails if the
          // target already exists, which sends control to the retry.
          File.Copy(file.Value.First(), commonFilePath);
        }
        catch
        {
          try
          {
            // A failed copy is retried once after deleting the target; if that also fails the
            // entry is dropped from the map, so its files are neither listed nor deleted.
            File.Delete(commonFilePath); // Delete file if exist
            File.Copy(file.Value.First(), commonFilePath);
          }
          catch
          {
            // Well, probably source file was removed
            commonFilesMap.Remove(file.Key);
          }
        }
      }
    }

    private static string GetCommonFileName(
      KeyValuePair<Tuple<string, long>, HashSet<string>> file)
    {
      var fileName = file.Key.Item1;
      int pointPos = file.Key.Item1.LastIndexOf('.');
      if (pointPos < 0)
      {
        pointPos = fileName.Length;
      }
      // Inserts the size before the last dot: ("report.pdf", 2048) gives "report_2048.pdf", and
      // ("README", 10), with no dot, gives "README_10".
      return $"{fileName.Substring(0, pointPos)}_{file.Key.Item2}{fileName.Substring(pointPos)}";
    }

    private static Dictionary<Tuple<string, long>, HashSet<string>> MapFilesByPaths(
      string dirToMapPath)
    {
      Dictionary<Tuple<string, long>, HashSet<string>> dict =
        new Dictionary<Tuple<string, long>, HashSet<string>>();

      var files = Directory.GetFiles(dirToMapPath, "*.*", SearchOption.AllDirectories);
      foreach (var file in files)
      {
        string filename = Path.GetFileName(file);
        var fileInfo = new System.IO.FileInfo(file);
        // The search covers every subdirectory, and files are grouped by name and byte length
        // only, so contents are never compared and same-named files in different folders fall into
        // one group.
        var filenameWithSize = new Tuple<string, long>(filename, fileInfo.Length);
        if (dict.ContainsKey(filenameWithSize))
        {
          dict[filenameWithSize].Add(file);
        }
        else
        {
          var hashSetPath = new HashSet<string>();
          hashSetPath.Add(file);
          dict[filenameWithSize] = hashSetPath;
        }
      }

      return dict;
    }

    private static Dictionary<Tuple<string, long>, HashSet<string>> ReduceToCommonFiles(
      Dictionary<Tuple<string, long>, HashSet<string>> filesMap,
      int repeatFilesNum,
      double minAggregatedSizeBytes)
    {
      Dictionary<Tuple<string, long>, HashSet<string>> result =
        new Dictionary<Tuple<string, long>, HashSet<string>>();

      foreach (var kvpair in filesMap)
      {
        // ReSharper disable once IdentifierTypo
        double fileMemSize = kvpair.Value.Count * kvpair.Key.Item2;
        if (kvpair.Value.Count >= repeatFilesNum && fileMemSize >= minAggregatedSizeBytes)
        {
          result.Add(kvpair.Key, kvpair.Value);
        }
      }

      return result;
    }

    public static int Main(string[] args)
    {
      // With no arguments nothing is done and -1 is returned.
      if (args.Count() == 0)
      {
        return -1;
      }

      // Arguments are the root to map, an optional shared folder and an optional folder for
      // CommonFiles.xml.
      var mappingPath = args[0];
      var commonFilePath = Path.Combine(args[0], COMMON_FILES_DIR_NAME);
      // The XML folder defaults to the default shared folder under the root and is taken before
      // args[1] is read, so giving only a shared folder still writes the XML under the root.
      var xmlMappingFilePath = commonFilePath;
      if (args.Count() > 2)
      {
        xmlMappingFilePath = args[2];
      }
      if (args.Count() > 1)
      {
        commonFilePath = args[1];
      }

      MapFiles(mappingPath, commonFilePath, xmlMappingFilePath, 
        MIN_REPEAT_FILES_NUMBER, MIN_SIZE_OF_AGGREGATED_FILES_BYTES);

      return 0;
    }
  }
}
