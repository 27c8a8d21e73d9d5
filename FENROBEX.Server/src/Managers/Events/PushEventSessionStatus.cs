/*
 * Byte-coded push session state: Running is zero and Terminate is one.
 */
namespace FENROBEX.Server.Managers.Events
{
    public enum PushEventSessionStatus : byte
    {
        Running = 0,
        Terminate = 1
    }
}
