/*
 * Subtype of ComputedSignal adding no members; its constructor only calls base.
 */
namespace FENROBEX.Node.Common.Data
{
    public class ComputedSignalUserValuesSummary : ComputedSignal
    {
        public ComputedSignalUserValuesSummary()
            : base()
        { }
    }
}
