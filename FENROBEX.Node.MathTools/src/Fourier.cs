using System;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Written for the build: the real FFT engine that FourierWrapper calls and the part does not
    /// hold. An in-place real transform of one fixed power-of-two length, computed with
    /// MathNet.Numerics. Forward uses the positive exponent and packs the spectrum as Re0,
    /// Re(N/2), Re1, Im1, Re2, Im2 ... unscaled; Backward is its inverse over that packing and
    /// returns N/2 times the signal, which the wrappers' 2/N scaling undoes.
    /// </summary>
    internal class Fourier
    {
        private const FourierOptions OPTIONS = FourierOptions.InverseExponent | FourierOptions.NoScaling;
        private readonly int _Length;

        public Fourier(int Length)
        {
            _Length = Length;
        }

        public static bool IsPowerOf2(int X)
        {
            return X > 0 && (X & (X - 1)) == 0;
        }

        /// <summary>
        /// The smallest power of two exponent with 2^result at least X: 32 gives 5, 33 gives 6.
        /// </summary>
        public static int Log2(int X)
        {
            int Result = 0;
            while ((1 << Result) < X)
                Result++;
            return Result;
        }

        public void RFFT(float[] Data, int Length, FourierDirection Direction)
        {
            if (Length != _Length)
                throw new ArgumentException("FFT " + Length + " not supported");

            Complex32[] Values = new Complex32[Length];
            if (Direction == FourierDirection.Forward)
            {
                for (int i = 0; i < Length; i++)
                    Values[i] = new Complex32(Data[i], 0);

                MathNet.Numerics.IntegralTransforms.Fourier.Forward(Values, OPTIONS);

                Data[0] = Values[0].Real;
                Data[1] = Values[Length / 2].Real;
                for (int k = 1; k < Length / 2; k++)
                {
                    Data[2 * k] = Values[k].Real;
                    Data[2 * k + 1] = Values[k].Imaginary;
                }
            }
            else
            {
                Values[0] = new Complex32(Data[0], 0);
                Values[Length / 2] = new Complex32(Data[1], 0);
                for (int k = 1; k < Length / 2; k++)
                {
                    Values[k] = new Complex32(Data[2 * k], Data[2 * k + 1]);
                    Values[Length - k] = Values[k].Conjugate();
                }

                MathNet.Numerics.IntegralTransforms.Fourier.Inverse(Values, OPTIONS);

                for (int i = 0; i < Length; i++)
                    Data[i] = Values[i].Real / 2;
            }
        }
    }

    /// <summary>
    /// Written for the build: uFourierWrapper's engine, the same transform as Fourier over
    /// unmanaged memory. Data must point to at least Length floats.
    /// </summary>
    internal class uFourier
    {
        private readonly Fourier _Fourier;

        public uFourier(int Length)
        {
            _Fourier = new Fourier(Length);
        }

        public unsafe void RFFT(float* Data, int Length, FourierDirection Direction)
        {
            float[] Buffer = new float[Length];
            for (int i = 0; i < Length; i++)
                Buffer[i] = Data[i];

            _Fourier.RFFT(Buffer, Length, Direction);

            for (int i = 0; i < Length; i++)
                Data[i] = Buffer[i];
        }
    }
}
