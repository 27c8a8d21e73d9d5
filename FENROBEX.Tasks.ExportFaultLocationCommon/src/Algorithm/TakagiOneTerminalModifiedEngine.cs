/*
 * Estimates fault distance from one terminal using three times the zero-sequence current at the
 * sample as the reference phasor. That phasor is rotated by the phase of a zero-sequence split
 * factor built from the line, S and R impedances and LocationCorrection, and enters both parts of
 * the ratio.
 */
using System;
using System.Linq;
using FENROBEX.Data.RecordsContainer;
using System.Numerics;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm
{
    /// <summary>
    /// This algorithm is 
    ///https://www.researchgate.net/publication/236665962_Compensation_of_load_effect_for_one-terminal_fault_location_algorithms_of_transmission_lines
    /// </summary>
    public class TakagiOneTerminalModifiedEngine : BaseSingleAlgorithm
    {
        public TakagiOneTerminalModifiedEngine(Func<FENROBEXRequest, FENROBEXResponse> reqFunc, FaultDataContainer container)
            : base(reqFunc, container)
        {
        }

        private static Complex GetAngleCorrection(FaultDataContainer container)
        {
            // Only the angle of ((1 - LocationCorrection)·Z0line + ZR0) / (ZS0 + Z0line + ZR0) is
            // kept. The returned value is a unit phasor at that angle; for example, an angle of 0
            // gives 1.
            var correctionFactorComplex = ((1 - container.LocationCorrection) *
                                         container.LineImpedances.First().Z0 + container.RImpedance.Z0) /
                                        (container.SImpedance.Z0 + container.LineImpedances.First().Z0 +
                                         container.RImpedance.Z0);

            var angle = correctionFactorComplex.Phase;
            var correctionFactor = new Complex(Math.Cos(angle), Math.Sin(angle));
            return correctionFactor;
        }

        protected override double CalculateDistance(Complex Is, Complex Vs, FaultType fType, int sampleIndex)
        {
            var correctedI0S = Complex.Conjugate(DataContainer.SourceData.I0Vector[sampleIndex] * 3);
            var angleCorrection = GetAngleCorrection(DataContainer);
            // The result is divisor.Imaginary / divident.Imaginary, which is Im(Vs·conj(3·I0)·k) /
            // Im(Z1·conj(3·I0)·Is·k) with k the unit correction phasor. k does not cancel, because
            // rotating by k changes which parts end up imaginary.
            var divisor = Vs * correctedI0S * angleCorrection;
            var divident = DataContainer.LineImpedances.First().Z1 * correctedI0S * Is * angleCorrection;
            return divisor.Imaginary / divident.Imaginary;
        }
    }
}
