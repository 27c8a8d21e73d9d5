/*
 * Converts a map provider license between its XML form and a bare key. The constructor reads the
 * Key attribute of the element nested in License. GetLicense writes the key back as a LicenseKey
 * element inside License, with the provider name from the map code given at construction.
 */
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class KeyLicenseViewModelBase
    {
        #region Fields
        private string _mapCode;
        #endregion

        #region Construction
        public KeyLicenseViewModelBase(string licenseXml, string mapCode)
        {
            LicenseKey = ParseKey(licenseXml);
            _mapCode = mapCode;
            // When neither text is translated, a map code "X" gives "X key license key".
            LicenseKeyDesciption = TranslationManager.Instance.TranslateOrSetDefault("Inf_MapPRoviderType_" + mapCode, mapCode + ' ' + "key") + " " + TranslationManager.Instance.TranslateOrSetDefault("LicenseKey", "license key");
        }
        #endregion

        #region Properties
        public string LicenseKey
        {
            get;
            set;
        }
        public string LicenseKeyDesciption
        {
            get;
            private set;
        }
        /// <summary>
        /// The writer is disposed before ToArray so all buffered output is in the stream.
        /// UTF8Encoding() emits no byte order mark, and no XML declaration is written.
        /// </summary>
        public string GetLicense()
        {
            string result;
            using (var ms = new MemoryStream())
            {
                using (XmlTextWriter tw = new XmlTextWriter(ms, new UTF8Encoding()))
                {
                    tw.WriteStartElement("License");
                    tw.WriteStartElement("LicenseKey");
                    tw.WriteAttributeString("ProviderName", _mapCode);
                    tw.WriteAttributeString("Key", LicenseKey);
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                }
                result = Encoding.UTF8.GetString(ms.ToArray());    
            }
            
            return result;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Null or empty input gives an empty key. A root element other than License throws
        /// XmlException. The Key attribute is read from the first element inside License, and a
        /// missing attribute gives null.
        /// </summary>
        protected string ParseKey(string license)
        {
            if (string.IsNullOrEmpty(license))
                return string.Empty;

            string key = string.Empty;
            using (XmlReader xReader = XmlReader.Create(new StringReader(license)))
            {
                xReader.Read();
                xReader.MoveToContent();
                xReader.ReadStartElement("License");
                xReader.MoveToContent();
                key = xReader.GetAttribute("Key");
            }

            return key;
        }
        /// <summary>
        /// Nothing in this class sets or reads this flag.
        /// </summary>
        public bool IsCanceled { get; set; }
        #endregion
    }
}
