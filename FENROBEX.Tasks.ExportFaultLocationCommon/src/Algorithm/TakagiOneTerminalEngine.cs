/*
 * Estimates fault distance from one terminal's voltage and current plus the pre-fault current.
 * CalculateDistance overrides the base per-sample step: it gathers the first Z1 and the pre-fault
 * current for the fault type, then hands them to CalculateDistanceImpl, which subclasses can
 * override.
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
    public class TakagiOneTerminalEngine : BaseSingleAlgorithm
    {
        const double MAXIMUM_DIFF_FROM_NOMINAL_PERCENT = 0.3;

        public TakagiOneTerminalEngine(Func<FENROBEXRequest, FENROBEXResponse> requestFunc, FaultDataContainer container)
            : base(requestFunc, container)
        {
        }

        protected override double CalculateDistance(Complex Is, Complex Vs, FaultType fType, int sampleCounter)
        {
            var Iprev = DataContainer.SourceData.GetPreFaultCurrent(fType);
            var Z1 = DataContainer.LineImpedances.First().Z1;
            return CalculateDistanceImpl(Vs, Is, Iprev, Z1);
        }

        protected virtual double CalculateDistanceImpl(Complex Vs, Complex Is, Complex Iprev, Complex Z1)
        {
            // Returns Im(Vs·conj(ΔI)) / Im(Z1·Is·conj(ΔI)) with ΔI = Is - Iprev. A ΔI below 1e-6
            // in magnitude is replaced by 0.1, which reduces the result to Im(Vs) / Im(Z1·Is).
            var Itemp = Complex.Conjugate(Is - Iprev);

            if (Itemp.Magnitude < 1e-6)
                Itemp = new Complex(0.1, 0);

            return (Vs * Itemp).Imaginary / (Is * Itemp * Z1).Imaginary;
        }
    }
}
