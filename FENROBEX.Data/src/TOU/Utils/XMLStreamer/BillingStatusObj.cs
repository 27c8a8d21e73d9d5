/*
 * Holds a billing status and its configuration data, plus an error log that starts empty and grows
 * by appending.
 */
namespace FENROBEX.Data.TOU.Utils.XMLStreamer
{
    public class BillingStatusObj
    {
        public BillingStatus Status { get; set; }
        private string _errorLogList;
        public string ErrorLog { get { return _errorLogList; } }
        public BillingStatusObj()
        {
            _errorLogList = string.Empty;
        }
        public TOUConfigurationData Data { get; set; }

        public void AddToErrorLogList(string message)
        {
            // Adding "a" then "b" gives "  a.\n  b.\n".
            _errorLogList = _errorLogList + "  " + message +".\n" ;
        }
    }
}
