/*
 * Defines the XML shape of the mapping file: a CommonFiles root holding Files, where each File has
 * a Name attribute and Path elements.
 */
using System.Xml.Serialization;

namespace CommonFilesMap.CommonXmlFile
{
  [XmlRoot("CommonFiles", IsNullable = false)]
  public class CommonFiles
  {
    [XmlArray("Files")]
    [XmlArrayItem(typeof(CommonFile), ElementName = "File")]
    public CommonFile[] Files;
  }

  public class CommonFile
  {
    [XmlAttribute("Name")]
    public string FileName;

    [XmlArray("Paths")]
    [XmlArrayItem(typeof(string), ElementName = "Path")]
    public string[] Paths;
  }
}
