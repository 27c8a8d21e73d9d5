/*
 * Exposes a static Instance property read from a private static field; the private constructor
 * blocks construction from outside.
 */
namespace FENROBEX.Client.Infrastructers.Data.RequestLog
{
    public class RequestLogger
    {
        private static RequestLogger _logger;

        public static RequestLogger Instance
        {
            get { return _logger; }
        }

        private RequestLogger()
        {

        }
    }
}
