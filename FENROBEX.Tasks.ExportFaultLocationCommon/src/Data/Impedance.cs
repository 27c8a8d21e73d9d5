/*
 * Holds a sequence impedance given as resistance and reactance pairs. InitImpedance fills every
 * derived value in one call: complex Z1 and Z0, the zero-sequence factor K, the per-axis factors
 * RN and XN, and magnitudes with angles in degrees. Until it runs, all of these stay zero.
 * InputMethod starts as R1_X1_R0_X0.
 */
using System;
using System.Numerics;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public class Impedance
    {
        public Impedance()
        {
            InputMethod = FaultLocationInputMode.R1_X1_R0_X0;
        }
        public FaultLocationInputMode InputMethod { get; set; }

        public double Z1_Amplitude { get; private set; }
        public double Z1_Angle { get; private set; }
        public double K_Amplitude { get; private set; } //Zero component factor
        public double K_Angle { get; private set; }
        public double Z0_Amplitude { get; private set; }
        public double Z0_Angle { get; private set; }

        public double R { get; private set; }
        public double X { get; private set; }
        public double XN { get; private set; }
        public double RN { get; private set; }
        public double SectionLength { get; set; }
        public double R1 { get; private set; }
        public double R0 { get; private set; }
        public double X1 { get; private set; }
        public double X0 { get; private set; }

        public Complex Z1 { get; private set; }
        public Complex Z0 { get; private set; }
        public Complex K { get; private set; }

        public void InitImpedance(double r0, double x0, double r1, double x1)
        {
            Z0 = new Complex(r0, x0);
            Z1 = new Complex(r1, x1);
            // Example: Z1 = 1+1i and Z0 = 4+4i give K = (3+3i)/(3+3i) = 1.
            K = (Z0 - Z1) / (3 * Z1);
            R0 = r0;
            R1 = r1;
            X1 = x1;
            X0 = x0;
            X = x1;
            R = r1;
            // RN and XN apply the same formula to each axis separately. With r0 = 4 and r1 = 1, RN
            // = (4/1 - 1)/3 = 1.
            RN = ((r0 / r1) - 1) / 3;
            XN = ((x0 / x1) - 1) / 3;

            Z1_Amplitude = Z1.Magnitude;
            // Complex.Phase is in radians from -π to π, so the stored angles fall between -180 and
            // 180 degrees.
            Z1_Angle = (180 * Z1.Phase) / Math.PI;
            Z0_Amplitude = Z0.Magnitude;
            Z0_Angle = (180 * Z0.Phase) / Math.PI;
            K_Amplitude = K.Magnitude;
            K_Angle = (180 * K.Phase) / Math.PI;
        }

    }

}
