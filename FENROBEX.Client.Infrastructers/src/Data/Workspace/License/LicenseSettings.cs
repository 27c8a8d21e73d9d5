using System;
using FENROBEX.Data.PrivateLabel;
using FENROBEX.Security;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace.License
{
    /// <summary>
    /// Saved as part of the workspace XML; the constructor decides the defaults.
    /// </summary>
    [Serializable]
    [XmlType]
    public class LicenseSettings
    {
        private readonly string DEFAULT_LICENSE_SERVER_URL = "https://support.vendor.example/FENROBEXLicense";

        /// <summary>
        /// Reads the private-label singleton, so it must be set up before any instance is created
        /// or deserialized.
        /// </summary>
        public LicenseSettings ()
        {
            DisplayLicenseWizard = true;
            if (FENROBEXPrivateLabel.Instance.IsOnlineLicenseActivationEnabled )
            {
                LicenseServiceURL = DEFAULT_LICENSE_SERVER_URL;
            }
            else
            {
                // An empty URL, not null, is used when online activation is disabled.
                LicenseServiceURL = string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user should be asked wether they would like to already have a license and would like to apply it.
        /// </summary>
        [XmlAttribute]
        public bool DisplayLicenseWizard { get; set; }                   

        [XmlAttribute]
        public string LicenseServiceURL { get; set; }
    }
}
