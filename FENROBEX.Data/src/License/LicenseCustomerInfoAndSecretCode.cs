using FENROBEX.Data.License.Common;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// This class is used to represent customer info and license id for creation of license file
    /// </summary>
    public class LicenseCustomerInfoAndSecretCode
    {
        /// <summary>
        /// We can store customer info
        /// </summary>
        public LicenseCustomerInfo CustomerInfo { get; private set; }
        /// <summary>
        /// We can store the secret code info with this property
        /// </summary>
        public SecretCodeBase SecretCode { get; private set; }
        /// <summary>
        /// Constructor to initialize with all parameters.
        /// </summary>        
        public LicenseCustomerInfoAndSecretCode(LicenseCustomerInfo customerInfo, FENROBEXSecretCode secretCode)
        {
            CustomerInfo = customerInfo;
            SecretCode = secretCode;
        }
    }
}
