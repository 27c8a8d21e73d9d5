// Stand-in for LomontFFT (Chris Lomont's FFT class), which FENROBEX.Data's LomontFFTWraper calls and which no
// registry serves. Only the call the wrapper makes: an in-place FFT of interleaved complex data
// (real, imaginary, real, ...), computed with MathNet.Numerics. Neither direction is scaled; the
// inverse only turns the exponent's sign, as the wrapper's comments describe.
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace Lomont
{
    public class LomontFFT
    {
        public void FFT(float[] data, bool forward)
        {
            Complex32[] values = new Complex32[data.Length / 2];
            for (int i = 0; i < values.Length; i++)
                values[i] = new Complex32(data[2 * i], data[2 * i + 1]);

            FourierOptions options = FourierOptions.InverseExponent | FourierOptions.NoScaling;
            if (forward)
                Fourier.Forward(values, options);
            else
                Fourier.Inverse(values, options);

            for (int i = 0; i < values.Length; i++)
            {
                data[2 * i] = values[i].Real;
                data[2 * i + 1] = values[i].Imaginary;
            }
        }
    }
}
