/*
 * Exposes a computed result typed as object, so callers must cast it.
 */
namespace FENROBEX.Node.MathTools
{
    public interface IComputedSignal
    {
        object Value { get; }
    }
}
