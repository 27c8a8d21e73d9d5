/*
 * Serializes FileRecord lists to indented XML strings and parses such XML back from a string or
 * stream. BuildXML writes one FileRecord element per record holding the path, folder flag and
 * creation ticks. ParseFilesRecord reads those three children back in the same fixed order, so the
 * writer and the reader must keep that order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using TelroLor;

namespace FENROBEX.Data.File
{
    /// <summary>
    /// This class holds the static functions that as extension to the FilesRecord class -
    /// handles the to/from conversion strings of the FilesRecord class
    /// </summary>
    public static class FileRecordUtility
    {
        #region Conversions

        /// <summary>
        /// get XML string of the file records
        /// </summary>
        /// <param name="fileRecordList"></param>
        /// <returns></returns>
        public static string GetFileRecordString(IList<FileRecord> fileRecordList, bool isUTF8 = true)
        {
            // A null list yields an empty string, not an empty FileRecords document.
            if (fileRecordList == null)
                return "";
            string XMLFilesRecords = null;
            using (var ms = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                if (isUTF8)
                {
                    settings.Encoding = new UTF8Encoding(); //force UTF-8 encode
                }
                else
                {
                    settings.Encoding = new UnicodeEncoding(); //force UTF-16 encode
                }

                // The writer is disposed before ms.ToArray so all buffered output is flushed into
                // the stream.
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(FileProperty.FileRecords.ToString());
                    BuildXML(fileRecordList, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // Decodes with the same encoding the writer was given; mixing them would garble
                // the text.
                if (isUTF8)
                {
                    XMLFilesRecords = Encoding.UTF8.GetString(ms.ToArray());
                }
                else
                {
                    XMLFilesRecords = Encoding.Unicode.GetString(ms.ToArray());
                }

            }


            return XMLFilesRecords;
        }

        private static void BuildXML(IList<FileRecord> fileRecordList, XmlWriter writer)
        {
            foreach (FileRecord fileRecord in fileRecordList)
            {
                writer.WriteStartElement(FileProperty.FileRecord.ToString());
                writer.WriteElementString(FileProperty.FullFilePath.ToString(), fileRecord.FullName);
                writer.WriteElementString(FileProperty.IsFolder.ToString(), fileRecord.IsFolder.ToString());
                // Creation time is stored as its TicksTelroLor count, and parsing rebuilds it with
                // new PQZDateTime(long).
                writer.WriteElementString(FileProperty.FileCreationTime.ToString(), fileRecord.CreationTime.TicksTelroLor.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Parses an XML string of file records
        /// </summary>
        /// <param name="XMLString"></param>
        /// <returns>
        /// Return the files record from this string
        /// </returns>
        public static List<FileRecord> ParseFilesRecordsString(string XMLString)
        {
            if (XMLString == null)
                return null;
            List<FileRecord> fileRecordList = null;
            using (var reader = new XmlTextReader(new StringReader(XMLString)))
            {
                // With no resolver, external DTDs and entities referenced by the string are not
                // fetched.
                reader.XmlResolver = null;
                fileRecordList = ParseFilesRecordsString(reader);
            }
            return fileRecordList;
        }

        public static List<FileRecord> ParseFilesRecordsString(Stream XMLStream)
        {
            List<FileRecord> fileRecordList = null;
            using (var reader = XmlReader.Create(XMLStream))
            {
                fileRecordList = ParseFilesRecordsString(reader);
            }
            return fileRecordList;
        }

        private static List<FileRecord> ParseFilesRecordsString(XmlReader reader)
        {
            List<FileRecord> fileRecordList = new List<FileRecord>();

            // FileRecord elements are picked up at any depth, and all other elements are passed
            // over.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == FileProperty.FileRecord.ToString())
                    {
                        FileRecord fileRecord = ParseFilesRecord(reader);
                        fileRecordList.Add(fileRecord);
                    }
                }
            }

            return fileRecordList;
        }

        private static FileRecord ParseFilesRecord(XmlReader reader)
        {
            // Child names are not checked, only their order: path, folder flag, ticks. bool.Parse
            // and long.Parse throw on other text. The record is built with a creation date, so
            // IsSortByCreationDateField comes back true even for records written with it false.
            reader.ReadStartElement();
            string fullpath = reader.ReadElementString();
            bool isFolder = bool.Parse(reader.ReadElementString());
            long creationTime = long.Parse(reader.ReadElementString());
            PQZDateTime pqzCreationTime = new PQZDateTime(creationTime);
            return new FileRecord(fullpath, isFolder, pqzCreationTime);
        }
        #endregion
    }
}
