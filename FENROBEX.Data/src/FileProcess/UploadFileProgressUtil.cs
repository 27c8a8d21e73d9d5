/*
 * Converts UploadDownloadFileProgress items to an XML string and back again. Writing produces an
 * UploadedFiles root with one File element per item, each holding Name, Progress, Status and
 * ParseError children. Reading walks the same structure with XmlReader and rebuilds the items.
 * Both directions take element names from the private Attributes enum, so names and child order
 * must stay in step between WriteFileProgress and ReadFileProgress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;


namespace FENROBEX.Data.FileProcess
{
    public class UploadFileProgressUtil
    {
        /// <summary>
        /// Member names are the XML element names via ToString, so renaming one changes the format
        /// and stops existing XML from being read.
        /// </summary>
        enum Attributes
        {
            UploadedFiles, File, Name, Progress, Status, ParseError
        }

        public static string WrtiteUploadFileProgressToXML(IEnumerable<UploadDownloadFileProgress> uploadFiles, bool isUTF8)
        {
            Encoding encoding;

            MemoryStream memoryStream = new MemoryStream();
            // When isUTF8 is false, UnicodeEncoding writes UTF-16 little-endian bytes into the
            // memory stream.
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(memoryStream, encoding))
            {
                writer.WriteStartElement(Attributes.UploadedFiles.ToString());

                foreach (UploadDownloadFileProgress file in uploadFiles)
                {
                    WriteFileProgress(writer, file);
                }

                writer.WriteEndElement();
            }

            // Runs after the using block so that disposing the writer has flushed everything, and
            // ToArray still works on the closed stream. StreamReader decodes as UTF-8 unless a
            // byte-order mark says otherwise.
            return new StreamReader(new MemoryStream(memoryStream.ToArray())).ReadToEnd();
        }

        public static IEnumerable<UploadDownloadFileProgress> ReadXMLToUploadFileProgress(string fileProgressXML)
        {
            List<UploadDownloadFileProgress> files = new List<UploadDownloadFileProgress>();

            using (XmlReader reader = XmlReader.Create(new StringReader(fileProgressXML)))
            {
                if (!reader.IsEmptyElement)
                {
                    // Read <UploadedFiles> tag
                    reader.ReadStartElement(Attributes.UploadedFiles.ToString());
                    reader.MoveToContent();

                    // A root without File children yields an empty list, and its closing tag is
                    // simply left unread.
                    if (reader.IsStartElement(Attributes.File.ToString()))
                    {
                        // Read each <File> tag
                        while (reader.IsStartElement(Attributes.File.ToString()))
                        {
                            // read <File> tag
                            reader.ReadStartElement(Attributes.File.ToString());
                            reader.MoveToContent();

                            // ReadFileProgress leaves the reader on the closing File tag, which
                            // the following ReadEndElement then consumes.
                            UploadDownloadFileProgress connInfo = ReadFileProgress(reader);
                            files.Add(connInfo);

                            // read </File> tag 
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }

                        // read </UploadedFiles> tag 
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                }
            }

            return files;
        }

        private static void WriteFileProgress(XmlWriter writer, UploadDownloadFileProgress file)
        {
            writer.WriteStartElement(Attributes.File.ToString());

            writer.WriteElementString(Attributes.Name.ToString(), file.FileName);
            // The round-trip "R" format with invariant culture lets float.Parse restore the same
            // value regardless of the current culture's decimal separator.
            writer.WriteElementString(Attributes.Progress.ToString(), file.Progress.ToString("R", CultureInfo.InvariantCulture));
            writer.WriteElementString(Attributes.Status.ToString(), file.Status.ToString());
            writer.WriteElementString(Attributes.ParseError.ToString(), file.Error.ToString());

            writer.WriteEndElement();
        }

        private static UploadDownloadFileProgress ReadFileProgress(XmlReader reader)
        {
            // ReadElementString throws if the next element has another name, so the children must
            // come in exactly the order that WriteFileProgress writes them.
            string fname = reader.ReadElementString(Attributes.Name.ToString());
            reader.MoveToContent();

            float progress = float.Parse(reader.ReadElementString(Attributes.Progress.ToString()), CultureInfo.InvariantCulture);
            reader.MoveToContent();

            string statusStr = reader.ReadElementString(Attributes.Status.ToString());
            FileProcessStatus status = FileProcessStatus.WaitingToProcessed;
            Enum.TryParse(statusStr, out status);

            ParseErrorEnum errorEnum;
            // Text that is not a ParseErrorEnum name or number falls back to OK.
            if (!Enum.TryParse(reader.ReadElementString(Attributes.ParseError.ToString()), out errorEnum))
            {
                errorEnum = ParseErrorEnum.OK;
            }

            return new UploadDownloadFileProgress(fname, progress, status, errorEnum);
        }
    }
}
