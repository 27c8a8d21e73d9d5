/*
 * XML-serialisable pair of update URLs: one for downloading a new version and one for checking
 * which version is current. Each URL is wrapped in a NewVersionLink element.
 */
using System;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    [Serializable]
    [XmlType]
    public class NewVersionLink
    {
        /// <summary>
        /// The URL starts as an empty string rather than null when no argument is given, including
        /// when the serialiser creates the object.
        /// </summary>
        public NewVersionLink()
        {
            URL = string.Empty;
        }

        public NewVersionLink(string url)
        {
            URL = url;
        }

        [XmlAttribute]
        public string URL { get; set; }

    }

    [Serializable]
    [XmlType]
    public class NewVersionLinks
    {
        private const string DOWNLOAD_NEW_VERSION_LINK = "https://downloads.vendor.example/Sapphire_Setup.zip";
        private const string IDENTIFY_VERSION_LINK = "https://support.vendor.example/files/version/identify_3.xml";

        /// <summary>
        /// Both links start at built-in addresses. Values present in stored XML replace them when
        /// the object is deserialised.
        /// </summary>
        public NewVersionLinks()
        {
            DownloadNewVersionLink = new NewVersionLink(DOWNLOAD_NEW_VERSION_LINK);
            CheckNewVersionLink = new NewVersionLink(IDENTIFY_VERSION_LINK);
        }

        [XmlElement]
        public NewVersionLink DownloadNewVersionLink { get; set; }

        [XmlElement]
        public NewVersionLink CheckNewVersionLink { get; set; }
    }
}
