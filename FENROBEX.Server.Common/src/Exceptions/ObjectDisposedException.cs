/*
 * Plain exception with a fixed message; catching System.ObjectDisposedException does not catch it.
 */
namespace FENROBEX.Server.Common.Exceptions
{
    public class ObjectDisposedException: System.Exception
    {
        public ObjectDisposedException()
            : base("Object is disposed.")
        {
        }
    }
}
