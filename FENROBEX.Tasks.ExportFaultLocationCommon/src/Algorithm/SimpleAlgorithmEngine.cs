/*
 * Estimates distance as the ratio of the loop's apparent reactance, Im(Vs/Is), to the reactance of
 * the first line impedance. The absolute value is taken, so a ratio of 3+4j over a line reactance
 * of 8 gives 0.5.
 */
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using System;
using System.Linq;
using System.Numerics;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm
{
    public class SimpleAlgorithmEngine : BaseSingleAlgorithm
    {
        public SimpleAlgorithmEngine(Func<FENROBEXRequest, FENROBEXResponse> requestFunc, FaultDataContainer dataContainery)
            : base(requestFunc, dataContainery)
        {}

        protected override double CalculateDistance(Complex Is, Complex Vs, FaultType fType, int sampleCounter)
        {
            double lineImpedancee = this.DataContainer.LineImpedances.First().Z1.Imaginary;
            Complex impedance = Vs/Is;
            return Math.Abs(impedance.Imaginary/ lineImpedancee);
        }
    }
}
