namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces
{
    public interface ICycleBase
    {
        /// <summary>
        /// Per-cycle scalar results. RMSValue and RMSValueWithDC are separate members because one
        /// includes the DC component and the other does not. MinPeak and MaxPeak are raw extremes
        /// within the cycle.
        /// </summary>
        double RMSValue { get; }
        double RMSValueWithDC { get; }
        /// <summary>
        /// The root-mean-square (RMS) value of a signal excluding the fundamental.
        /// </summary>
        /// <returns>The RMS value of a signal.</returns>
        double RMSNonFundamentalValue { get; }
        double RMSFundamentalValue { get; }
        double KFactorValue { get; }
        double CrestFactorValue { get; }
        double THDValue { get; }
        double THDOddValue { get; }
        double THDEvenValue { get; }
        double MinPeak { get; }
        double MaxPeak { get; }
        /// <summary>
        /// Value of phasor in cycle.
        /// </summary>
        double PhasorValue { get; }
    }
}
