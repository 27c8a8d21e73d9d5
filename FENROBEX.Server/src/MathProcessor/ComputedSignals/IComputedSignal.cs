/*
 * Exposes one computed signal's value, boxed as an object.
 */
namespace FENROBEX.Server.MathProcessor.ComputedSignals
{
public interface IComputedSignal
{
    object Value { get; }
}
}
