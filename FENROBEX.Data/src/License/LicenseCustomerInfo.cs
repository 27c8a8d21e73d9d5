using System.ComponentModel;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// Immutable customer record: every field is set once in the constructor. Each Description
    /// attribute gives a display label for its field.
    /// </summary>
    public class LicenseCustomerInfo
    {
        /// <summary>
        /// Property stores Customer email address
        /// </summary>
        [Description("Customer contact mail")]
        public string CustomerID { get; private set; }
        /// <summary>
        /// Property stores Customer name
        /// </summary>
        [Description("Customer Name")]
        public string CustomerName { get; private set; }
        /// <summary>
        /// Property stores Customer company
        /// </summary>
        [Description("Customer Company")]
        public string CustomerCompany { get; private set; }
        /// <summary>
        /// Property stores Customer country
        /// </summary>
        [Description("Customer Country")]
        public string CustomerCountry { get; private set; }
        /// <summary>
        /// Property stores Customer address
        /// </summary>
        [Description("Customer Address")]
        public string CustomerAddress { get; private set; }
        /// <summary>
        /// Property stores Customer phone number
        /// </summary>
        [Description("Customer Phone")]
        public string CustomerPhone { get; private set; }
        /// <summary>
        /// Constructor initializes all the private variables with given info
        /// </summary>
        public LicenseCustomerInfo(string customerID, string customerName, string customerCompany, string customerCountry, string customerAddress, string customerPhone)
        {
            CustomerID = customerID;
            CustomerName = customerName;
            CustomerCompany = customerCompany;
            CustomerCountry = customerCountry;
            CustomerAddress = customerAddress;
            CustomerPhone = customerPhone;
        }
    }
}
