/*
 * Holds a certificate's name and code as two settable strings, taken unchecked from the
 * constructor arguments.
 */
namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class CertificateViewModel
    {
        public CertificateViewModel(string certificateName, string certificateCode)
        {
            Name = certificateName;
            Code = certificateCode;
        }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
