/*
 * Finds the per-unit fault position on a line with known sources at both ends. It builds complex
 * coefficients A, B, C and D from the measured voltage, the present and previous current, the line
 * impedance Z1 and the Z1 of the two source impedances. It then solves a real quadratic for that
 * position and returns 0 unless the root lies in [0, 1].
 */
using System;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using System.Numerics;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm
{
    public class OneEndSourceImpedance: TakagiOneTerminalEngine
    {   
        public OneEndSourceImpedance(Func<FENROBEXRequest, FENROBEXResponse> requestFunc, FaultDataContainer container)
            : base(requestFunc, container)
        {
        }

        protected override double CalculateDistanceImpl(Complex Vs, Complex Is, Complex Iprev, Complex Z1)
        {
            Complex Xsr = DataContainer.RImpedance.Z1;
            Complex Xss = DataContainer.SImpedance.Z1;
            Complex A = Z1*Z1*Is;
            Complex B = Vs*Z1 + (Z1*Is)*Xsr + (Z1*Z1)*Is;
            Complex C = Vs*(Xsr + Z1);
            Complex D = (Is - Iprev)*(Xss + Z1 + Xsr);

            double ax = A.Real;
            double ay = A.Imaginary;
            double bx = B.Real;
            double by = B.Imaginary;
            double cx = C.Real;
            double cy = C.Imaginary;
            double dx = D.Real;
            double dy = D.Imaginary;
            // a, b and c are the cross products of A, −B and C with D. So a·x² + b·x + c = 0
            // exactly when A·x² − B·x + C is a real multiple of D, which removes the unknown real
            // factor.
            double a = ax*dy - dx*ay;
            double b = by*dx - bx*dy;
            double c = cx*dy - cy*dx;
            double x = AlgorithmUtils.SolveEquitation(a, b, c);
            if (x >= 0 && x <= 1)
                return x;
            return 0;
        }
    }
}
