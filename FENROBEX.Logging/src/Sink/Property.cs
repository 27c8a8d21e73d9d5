/*
 * Names property keys; Path and path are separate members that differ only in case.
 */
namespace FENROBEX.Logging.Sink
{
    public enum Property
    {
        Name,
        Path,
        path
    }
}
