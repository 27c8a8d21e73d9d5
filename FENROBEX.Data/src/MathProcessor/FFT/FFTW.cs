/*
 * Runs a single-precision real-to-complex FFT through SharpFFTW: n real samples produce n/2+1
 * complex bins, and the samples are loaded after the plan is built.
 */
using System.Linq;
using SharpFFTW;
using SharpFFTW.Single;

namespace FENROBEX.Data.MathProcessor.FFT
{
    public class FFTW
    {
        public static float[] FFT(float[] vector)
        {
            RealArray input = new RealArray(vector);
            ComplexArray output = new ComplexArray(vector.Length / 2 + 1);
            Plan plan = Plan.Create1(vector.Length, input, output, Options.Estimate);
            input.Set(vector);

            plan.Execute();
            
            return output.ToArray();
        }
    }
}
