/*
 * Holds one report entry for an upgrade and configuration-update run: a name, an IP, the statuses
 * of both steps, the previous and current versions, and an XML document of changes. The string
 * properties turn these values into display text. NotNeeded statuses show as "---" and missing
 * versions as "----". The changes XML is pretty-printed through a memory stream.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

namespace FENROBEX.Site.Common.CommonObjects
{
    public class UpgradeAndUpdateReportObject
    {
        private string _VirtualName;
        private string _IP;
        /// <summary>
        /// Only written through ChangesXml; it is read back only as indented text through
        /// ChangesStr.
        /// </summary>
        private XmlDocument _ChangesXmlDoc;
        private UpgradeAndUpdateStatus _UgradeStatus;
        private UpgradeAndUpdateStatus _ConfigurationUpdateStatus;
        private Version _PreviousVersion;
        private Version _CurrentVersion;

        public string VirtualName
        {
            get { return _VirtualName; }
            set { _VirtualName = value; }
        }

        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }

        public XmlDocument ChangesXml
        {
            set { _ChangesXmlDoc = value; }
        }

        /// <summary>
        /// Returns an empty string both when no changes document was set and when indenting fails,
        /// so callers cannot tell the two apart.
        /// </summary>
        public string ChangesStr
        {
            get
            {
                if (_ChangesXmlDoc == null)
                {
                    return string.Empty;
                }
                return IndentXMLString(_ChangesXmlDoc);
            }
        }

        public UpgradeAndUpdateStatus UpgradeStatus
        {
            get { return _UgradeStatus; }
            set { _UgradeStatus = value; }
        }

        public UpgradeAndUpdateStatus ConfigurationUpdateStatus
        {
            get { return _ConfigurationUpdateStatus; }
            set { _ConfigurationUpdateStatus = value; }
        }

        /// <summary>
        /// NotNeeded shows as "---"; every other status shows as its enum name.
        /// </summary>
        public string UpgradeStatusString
        {
            get
            {
                if (_UgradeStatus == UpgradeAndUpdateStatus.NotNeeded) return "---";
                return _UgradeStatus.ToString();
            }
        }

        public string ConfigurationUpdateStatusString
        {
            get
            {
                if (_ConfigurationUpdateStatus == UpgradeAndUpdateStatus.NotNeeded) return "---";
                return _ConfigurationUpdateStatus.ToString();
            }
        }

        public Version PreviousVersion
        {
            get { return _PreviousVersion; }
            set { _PreviousVersion = value; }
        }

        public Version CurrentVersion
        {
            get { return _CurrentVersion; }
            set { _CurrentVersion = value; }
        }

        /// <summary>
        /// Null means no version is known and shows as "----"; otherwise Version.ToString gives the
        /// dotted form, e.g. 1.2.3.4.
        /// </summary>
        public string PreviousVersionString
        {
            get
            {
                if (_PreviousVersion == null) return "----";
                else return _PreviousVersion.ToString();
            }
        }

        public string CurrentVersionString
        {
            get
            {
                if (_CurrentVersion == null) return "----";
                else return _CurrentVersion.ToString();
            }
        }

        /// <summary>
        /// Writes the document's child nodes with indentation as UTF-16 into a memory stream, then
        /// reads the stream back as text; any exception along the way yields an empty string.
        /// </summary>
        private static string IndentXMLString(XmlDocument _doc)
        {
            MemoryStream mStream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(mStream, Encoding.Unicode);
            XmlDocument document = _doc;     

            try
            {
                // Set formatting
                writer.Formatting = Formatting.Indented;

                // Write to the stream
                document.WriteContentTo(writer);

                // Flushing pushes buffered output into the stream, and rewinding puts the position
                // back at the start; without both, the reader would return nothing or only partial
                // text.
                writer.Flush();
                mStream.Seek(0, SeekOrigin.Begin);

                // Read it from the stream
                StreamReader reader = new StreamReader(mStream);
                string formattedXml = reader.ReadToEnd();

                return formattedXml;
            }
            catch (Exception)
            {
                // Do nothing.
            }
            return string.Empty;
        }
    }
}
