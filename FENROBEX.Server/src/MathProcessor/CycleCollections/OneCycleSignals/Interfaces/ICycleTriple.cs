/*
 * Exposes a three-phase cycle's positive, negative and zero sequence values, plus two unbalance
 * values.
 */
namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces
{
    public interface ICycleTriple
    {
        double PositiveSequenceValue { get; }
        double NegativeSequenceValue { get; }
        double ZeroSequenceValue { get; }
        double UnbalanceValue { get; }
        double ZeroUnbalanceValue { get; }
    }
}
