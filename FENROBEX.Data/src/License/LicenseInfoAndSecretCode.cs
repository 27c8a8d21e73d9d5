using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.Enums;
using System;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// This class is used to represent license id, product and secret code for creation of license file
    /// </summary>
    public class LicenseInfoAndSecretCode
    {
        public Guid LicenseID { get; private set; }
        /// <summary>
        /// Product is the only property here with a public setter, so it can be changed after
        /// construction.
        /// </summary>
        public ProductType Product { get; set; }
        /// <summary>
        /// We can store the secret code info with this property
        /// </summary>
        public SecretCodeBase SecretCode { get; private set; }
        /// <summary>
        /// We can store the license file version info with this property
        /// </summary>
        public Int32 LicenseFileVersion { get; private set; }
        /// <summary>
        /// Constructor to initialize with all parameters.
        /// </summary>        
        public LicenseInfoAndSecretCode(Guid licenseID, ProductType product, SecretCodeBase secretCode, Int32 licenseFileVersion)
        {
            LicenseID = licenseID;
            Product = product;
            SecretCode = secretCode;
            LicenseFileVersion = licenseFileVersion;
        }
    }
}
