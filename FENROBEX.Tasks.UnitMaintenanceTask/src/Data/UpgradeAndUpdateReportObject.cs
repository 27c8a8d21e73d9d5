/*
 * Collects one unit's maintenance results for a report: its identity and address, the outcome and
 * text of the upgrade, configuration update, certificate and CA steps, the versions before and
 * after, and an XML record of changes. Callers fill it through plain setters in any order. The
 * read-only string properties turn a missing version into a placeholder and the change XML into
 * indented text on each read.
 */
using FENROBEX.Data.Component.Enum;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
{
    public class UpgradeAndUpdateReportObject
    {
        private Guid _CompID;
        private ComponentUnitTypeEnum _ComponentUnitType;
        private string _CompName;
        private string _IP;
        private XmlDocument _ChangesXmlDoc;

        /// <summary>
        /// Like the three statuses below, this starts as Success, the enum's zero value, until a
        /// caller sets it.
        /// </summary>
        private MaintenanceStatus _UgradeStatus;

        private MaintenanceStatus _ConfigurationUpdateStatus;
        private MaintenanceStatus _CertificateStatus;
        private MaintenanceStatus _CAStatus;

        /// <summary>
        /// The text fields are set separately from their statuses, so nothing here keeps the two in
        /// step.
        /// </summary>
        private string _UpgradeStatusString;
        private Version _PreviousVersion;
        private Version _CurrentVersion;

        private string _ConfigurationUpdateString;

        private string _certificateStatusString;

        private string _cAStatusString;

        public string CompName
        {
            get { return _CompName; }
            set { _CompName = value; }
        }

        public string UpgradeStatusString
        {
            get { return _UpgradeStatusString; }
            set { _UpgradeStatusString = value; }
        }

        public Guid CompID { get { return _CompID; } set { _CompID = value; } }

        public ComponentUnitTypeEnum ComponentUnitType { get { return _ComponentUnitType; } set { _ComponentUnitType = value; } }

        public string IP { get { return _IP; } set { _IP = value; } }

        /// <summary>
        /// Write-only: the document is read back only through ChangesStr, which formats it again on
        /// every get.
        /// </summary>
        public XmlDocument ChangesXml { set { _ChangesXmlDoc = value; } }

        /// <summary>
        /// Returns an empty string both when no document was set and when formatting fails.
        /// </summary>
        public string ChangesStr { get { return _ChangesXmlDoc == null ? string.Empty : IndentXMLString(_ChangesXmlDoc); } }

        public MaintenanceStatus UpgradeStatus { get { return _UgradeStatus; } set { _UgradeStatus = value; } }

        public MaintenanceStatus ConfigurationUpdateStatus { get { return _ConfigurationUpdateStatus; } set { _ConfigurationUpdateStatus = value; } }
        public MaintenanceStatus CertificateStatus { get { return _CertificateStatus; } set { _CertificateStatus = value; } }
        public MaintenanceStatus CAStatus { get { return _CAStatus; } set { _CAStatus = value; } }



        public string CertificateStatusString
        {
            get { return _certificateStatusString; }
            set { _certificateStatusString = value; }
        }

        public string CAStatusString
        {
            get { return _cAStatusString; }
            set { _cAStatusString = value; }
        }

        public string ConfigurationUpdateStatusString
        {
            get { return _ConfigurationUpdateString; }
            set { _ConfigurationUpdateString = value; }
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
        /// A null version shows as "----"; otherwise only the parts the Version holds are printed,
        /// so new Version(2, 1) gives "2.1".
        /// </summary>
        public string PreviousVersionString { get { return _PreviousVersion == null ? "----" : _PreviousVersion.ToString(); } }
        public string CurrentVersionString { get { return _CurrentVersion == null ? "----" : _CurrentVersion.ToString(); } }

        /// <summary>
        /// Writes the document's child nodes with indentation into an in-memory UTF-16 stream, then
        /// reads the stream back as a string.
        /// </summary>
        private static string IndentXMLString(XmlDocument _doc)
        {
            string outXmlString = string.Empty;
            MemoryStream ms = new MemoryStream();
            XmlTextWriter xmltw = new XmlTextWriter(ms, Encoding.Unicode);
            XmlDocument doc = _doc;
            try
            {
                xmltw.Formatting = Formatting.Indented;
                doc.WriteContentTo(xmltw);
                // The writer buffers its output, so without Flush the stream could still be empty
                // when read.
                xmltw.Flush();
                // Writing leaves the position at the end, so without rewinding ReadToEnd would
                // return an empty string.
                ms.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(ms);
                string xmlString = sr.ReadToEnd();
                return xmlString;
            }
            catch (Exception)
            { return string.Empty; }
        }
    }
}
