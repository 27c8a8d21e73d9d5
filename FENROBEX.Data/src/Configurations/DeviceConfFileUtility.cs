/*
 * Converts collections of device conf-file descriptions to and from an XML document whose root
 * element is named by PropertyFilesConfs.Files. GetXMLDeviceConfFile writes one FileInfo element
 * per entry through BuildXML into an in-memory stream and decodes the bytes back to a string. Both
 * public ParseDeviceFileConfs overloads wrap their input in a reader and hand it to one private
 * parser. The parser ignores FileInfo boundaries: it keeps the latest value seen for each field
 * and creates an entry only when a FileType element parses to a ConfTypeFileEnum, so the order of
 * elements matters.
 */
namespace FENROBEX.Data.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;

    using FENROBEX.Data.Configurations.Enums;
    public class DeviceConfFileUtility
    {
        /// <summary>
        /// Create xml containing specific conf file properties.
        /// </summary>
        /// <param name="deviceFileConfsCollection">Conf files deatils.</param>
        /// <param name="isUTF8">UTF8 writing format option.</param>
        /// <returns>Created XML string.</returns>
        public static string GetXMLDeviceConfFile(IEnumerable<DeviceFileConfs> deviceFileConfsCollection, bool isUTF8 = true)
        {
            string XMLString = null;
            using (MemoryStream memory = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                // The XML declaration names the encoding chosen here, and the decoding step below
                // uses the same one: UTF-8 or UTF-16.
                if (isUTF8)
                    settings.Encoding = new UTF8Encoding();
                else
                    settings.Encoding = new UnicodeEncoding();

                // Disposing the writer flushes it, so the stream's bytes are read only after this
                // block closes.
                using (XmlWriter writer = XmlWriter.Create(memory, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(PropertyFilesConfs.Files.ToString());
                    BuildXML(deviceFileConfsCollection, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                if (isUTF8)
                    XMLString = Encoding.UTF8.GetString(memory.ToArray());
                else
                    XMLString = Encoding.Unicode.GetString(memory.ToArray());
            }

            return XMLString;
        }
        /// <summary>
        /// Write XML file properties.
        /// </summary>
        /// <param name="deviceFileConfsCollection">Cinfiguration file struct.</param>
        /// <param name="writer">XML writer.</param>
        private static void BuildXML(IEnumerable<DeviceFileConfs> deviceFileConfsCollection, XmlWriter writer)
        {
            foreach (DeviceFileConfs cnfFile in deviceFileConfsCollection)
            {
                // A card type list of "X" and "Y" becomes "X,Y", the form the parser splits on
                // commas.
                string cardList = string.Join(",", cnfFile.CardTypes);
                writer.WriteStartElement(PropertyFilesConfs.FileInfo.ToString());
                writer.WriteElementString(PropertyFilesConfs.FileName.ToString(), cnfFile.FileName.ToString());
                // The parser reads this back with long.Parse, so this text must be a plain
                // integer.
                writer.WriteElementString(PropertyFilesConfs.LastModified.ToString(), cnfFile.LastModified.ToString());
                // An entry without a catalog number gets only FileName and LastModified, and with
                // no FileType element the parser builds no entry from it.
                if (cnfFile.CatalogNumber != null)
                {
                    writer.WriteElementString(PropertyFilesConfs.CatalogNumber.ToString(), cnfFile.CatalogNumber.ToString());
                    writer.WriteElementString(PropertyFilesConfs.DateOfDownload.ToString(), cnfFile.DateOfDownload.ToString());
                    writer.WriteElementString(PropertyFilesConfs.CardTypes.ToString(), cardList);
                    writer.WriteElementString(PropertyFilesConfs.FileType.ToString(), cnfFile.FileType.ToString());
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Parse the conf files details from an XML string.
        /// </summary>
        /// <param name="XMLString">The XML string.</param>
        /// <returns>The parsed conf files details.</returns>
        public static IEnumerable<DeviceFileConfs> ParseDeviceFileConfs(string XMLString)
        {
            IEnumerable<DeviceFileConfs> deviceFileConfsCollection = null;
            using (XmlTextReader reader = new XmlTextReader(new StringReader(XMLString)))
            {
                // A null XmlResolver keeps the reader from resolving external entities or DTD
                // references.
                reader.XmlResolver = null;
                deviceFileConfsCollection = ParseDeviceFileConfs(reader);
            }
            return deviceFileConfsCollection;
        }
        /// <summary>
        /// Parse the conf files details from an XML stream.
        /// </summary>
        /// <param name="XMLStream">The XML stream.</param>
        /// <returns>The parsed conf files details.</returns>
        public static IEnumerable<DeviceFileConfs> ParseDeviceFileConfs(Stream XMLStream)
        {
            IEnumerable<DeviceFileConfs> deviceFileConfsCollection = null;
            // XmlReader.Create with default settings leaves the caller's stream open when the
            // reader is disposed.
            using (XmlReader reader = XmlReader.Create(XMLStream))
            {
                deviceFileConfsCollection = ParseDeviceFileConfs(reader);
            }
            return deviceFileConfsCollection;
        }

        /// <summary>
        /// Returns a fully built list, so the callers can dispose their readers before the result
        /// is used.
        /// </summary>
        private static List<DeviceFileConfs> ParseDeviceFileConfs(XmlReader reader)
        {
            List<DeviceFileConfs> returnedFileConfs = new List<DeviceFileConfs>();
            #region Variable declaration
            // These hold the latest value of each field and are not reset between entries, so a
            // field missing from a later FileInfo keeps the value from an earlier one.
            string fileName = string.Empty;
            string catalogNumber = string.Empty;
            long lastModified = 0;
            long dateOfDownload = 0;
            string strcardType = string.Empty;
            List<string> cardTypesList = new List<string>();
            #endregion
            DeviceFileConfs tempDeviceFileConf = null;
            while (reader.Read())
            {
                // The checks are separate ifs, not else-ifs: ReadElementString leaves the reader
                // on the node after the element, and the later checks in the same pass test that
                // node.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == PropertyFilesConfs.FileName.ToString())
                        fileName = reader.ReadElementString(PropertyFilesConfs.FileName.ToString());

                    // Non-numeric text makes long.Parse throw; the exception leaves the method and
                    // no list is returned.
                    if (reader.Name == PropertyFilesConfs.LastModified.ToString())
                        lastModified = long.Parse(reader.ReadElementString(PropertyFilesConfs.LastModified.ToString()));

                    if (reader.Name == PropertyFilesConfs.CatalogNumber.ToString())
                        catalogNumber = reader.ReadElementString(PropertyFilesConfs.CatalogNumber.ToString());

                    if (reader.Name == PropertyFilesConfs.DateOfDownload.ToString())
                        dateOfDownload = long.Parse(reader.ReadElementString(PropertyFilesConfs.DateOfDownload.ToString()));

                    if (reader.Name == PropertyFilesConfs.CardTypes.ToString())
                    {
                        cardTypesList = new List<string>();
                        strcardType = reader.ReadElementString(PropertyFilesConfs.CardTypes.ToString());
                        // "X,Y" gives ["X", "Y"], and an empty element gives a list holding one
                        // empty string.
                        cardTypesList = strcardType.Split(',').ToList();
                    }

                    if (reader.Name == PropertyFilesConfs.FileType.ToString())
                    {
                        ConfTypeFileEnum ConfTypeFile;
                        // Text that names no member fails TryParse and adds no entry.
                        // Enum.TryParse also accepts numeric text, so any number produces an
                        // entry.
                        if (Enum.TryParse(reader.ReadElementString(PropertyFilesConfs.FileType.ToString()), out ConfTypeFile))
                        {
                            tempDeviceFileConf =
                                    new DeviceFileConfs(fileName, lastModified, dateOfDownload,
                                                        catalogNumber, ConfTypeFile, cardTypesList);
                            returnedFileConfs.Add(tempDeviceFileConf);
                        }
                    }
                }
            }

            return returnedFileConfs;
        }
    }
}
