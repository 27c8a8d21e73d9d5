using FENROBEX.Data.License.Common;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// This class is used to retrive Secret code and corresponding license file present in device
    /// </summary>
    public class SecretCodeAndLicenseFile
    {
        public SecretCodeBase SecretCode { get; private set; }
        public LicenseFileBase LicenseFile { get; private set; }
        /// <summary>
        /// This constructor initialize the properties 
        /// </summary>        
        public SecretCodeAndLicenseFile(SecretCodeBase secretCode, LicenseFileBase liceseFile)
        {
            SecretCode = secretCode;
            LicenseFile = liceseFile;
        }
    }
}
