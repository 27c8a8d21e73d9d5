/*
 * Mutable holder for SMTP mail settings, covering connection, sender, credentials and attachment
 * policy, with no logic of its own.
 */
namespace FENROBEX.Tasks.DataAvailabilityNotificationTask
{
    public class EmailProperties
    {
        public bool EmailAllowAttachments { get; set; }
        public string EmailDefaultServerFromEmail { get; set; }
        public string EmailSTMPGateway { get; set; }
        public int EmailSTMPPort { get; set; }
        public bool EmailEnableSSL { get; set; }
        public string EmailUserName { get; set; }
        public string EmailPassword { get; set; }
    }
}
