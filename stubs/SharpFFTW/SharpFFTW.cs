// Stand-in for SharpFFTW (the .NET wrapper of the native FFTW library), which no registry serves
// and Mono lacks. Only what FENROBEX.Data's FFTW.cs calls: a real-to-complex 1-D plan over a real input
// array and a complex output array, computed with MathNet.Numerics under FFTW's conventions
// (unscaled forward transform with a negative exponent, n / 2 + 1 output bins).
using System;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace SharpFFTW
{
    [Flags]
    public enum Options : uint
    {
        Measure = 0,
        Estimate = 1 << 6
    }
}

namespace SharpFFTW.Single
{
    public class RealArray
    {
        internal float[] Values;

        public RealArray(float[] data)
        {
            Values = (float[])data.Clone();
        }

        public void Set(float[] data)
        {
            Array.Copy(data, Values, Values.Length);
        }
    }

    public class ComplexArray
    {
        internal Complex[] Values;

        public ComplexArray(int length)
        {
            Values = new Complex[length];
        }

        /// <summary>
        /// Real and imaginary parts interleaved: 2 * length floats.
        /// </summary>
        public float[] ToArray()
        {
            float[] result = new float[Values.Length * 2];
            for (int i = 0; i < Values.Length; i++)
            {
                result[2 * i] = (float)Values[i].Real;
                result[2 * i + 1] = (float)Values[i].Imaginary;
            }
            return result;
        }
    }

    public class Plan
    {
        private readonly int _length;
        private readonly RealArray _input;
        private readonly ComplexArray _output;

        private Plan(int length, RealArray input, ComplexArray output)
        {
            _length = length;
            _input = input;
            _output = output;
        }

        /// <summary>
        /// A 1-D real-to-complex plan of the given length.
        /// </summary>
        public static Plan Create1(int length, RealArray input, ComplexArray output, Options options)
        {
            return new Plan(length, input, output);
        }

        public void Execute()
        {
            Complex[] spectrum = new Complex[_length];
            for (int i = 0; i < _length; i++)
                spectrum[i] = new Complex(_input.Values[i], 0);

            Fourier.Forward(spectrum, FourierOptions.InverseExponent | FourierOptions.NoScaling);

            for (int i = 0; i < _output.Values.Length && i < _length; i++)
                _output.Values[i] = spectrum[i];
        }
    }
}
