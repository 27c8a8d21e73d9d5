using System;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace FENROBEX.ComtradeEngine.Utils
{
    /// <summary>
    /// Written for the build: FourierWrapper's FourierUtils, which the part calls but does not hold.
    /// An in-place real FFT of one fixed power-of-two length, computed with MathNet.Numerics.
    /// Forward packs the spectrum as Re0, Re(N/2), Re1, Im1, Re2, Im2 ... unscaled; Backward takes
    /// that packing and returns N/2 times the signal, which the wrappers' 2/N scaling undoes.
    /// </summary>
    internal class FourierUtils
    {
        private readonly int _length;

        public FourierUtils(int length)
        {
            _length = length;
        }

        public void RFFT(float[] data, int length, FourierDirection direction)
        {
            if (length != _length)
                throw new ArgumentException("FFT " + length.ToString() + " not supported");

            if (direction == FourierDirection.Forward)
            {
                Complex32[] values = new Complex32[length];
                for (int i = 0; i < length; i++)
                    values[i] = new Complex32(data[i], 0);

                Fourier.Forward(values, FourierOptions.NoScaling);

                data[0] = values[0].Real;
                data[1] = values[length / 2].Real;
                for (int k = 1; k < length / 2; k++)
                {
                    data[2 * k] = values[k].Real;
                    data[2 * k + 1] = values[k].Imaginary;
                }
            }
            else
            {
                Complex32[] values = new Complex32[length];
                values[0] = new Complex32(data[0], 0);
                values[length / 2] = new Complex32(data[1], 0);
                for (int k = 1; k < length / 2; k++)
                {
                    values[k] = new Complex32(data[2 * k], data[2 * k + 1]);
                    values[length - k] = values[k].Conjugate();
                }

                Fourier.Inverse(values, FourierOptions.NoScaling);

                for (int i = 0; i < length; i++)
                    data[i] = values[i].Real / 2;
            }
        }
    }

    /// <summary>
    /// Written for the build: uFourierWrapper's uFourier, the same transform as FourierUtils over
    /// unmanaged memory. Sig must point to at least Size floats.
    /// </summary>
    internal class uFourier
    {
        private readonly FourierUtils _fourier;

        public uFourier(int length)
        {
            _fourier = new FourierUtils(length);
        }

        public unsafe void RFFT(float* data, int length, FourierDirection direction)
        {
            float[] buffer = new float[length];
            for (int i = 0; i < length; i++)
                buffer[i] = data[i];

            _fourier.RFFT(buffer, length, direction);

            for (int i = 0; i < length; i++)
                data[i] = buffer[i];
        }
    }
}
