/*
 * Holds user, company, message and serial text for a license.
 */
namespace DravoTec.Designer 
{
    public class LicenseInfo
    {
        public string UserName;
        public string Company;
        public string Message;
        public string Serial;
    }
}
