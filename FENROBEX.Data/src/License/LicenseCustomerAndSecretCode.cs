using FENROBEX.Data.License.Common;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// This class stores license customer info and corresponding secret code values
    /// </summary>
    public class LicenseCustomerAndSecretCode
    {
        /// <summary>
        /// Both values are set only in the constructor and are stored exactly as passed in, with no
        /// null check.
        /// </summary>
        public LicenseCustomerInfo CustomerInfo { get; private set; }
        /// <summary>
        /// This property stores corresponding secret code for the customer
        /// </summary>
        public SecretCodeBase SecretCode { get; private set; }
        /// <summary>
        /// This constructor initialize the variables with given values
        /// </summary>        
        public LicenseCustomerAndSecretCode(LicenseCustomerInfo customerInfo, SecretCodeBase secretCode)
        {
            CustomerInfo = customerInfo;
            SecretCode = secretCode;
        }
    }
}
