// Stand-in for Intel MKL's DFTI interface (mkl_rt), the native FFT library that MKL.cs calls.
// MKL is not served and does not run under Mono on Linux, so the descriptors are kept here and the
// transforms are computed with MathNet.Numerics, keeping MKL's conventions: a real input of length
// n gives the spectrum in PACK format (R0, R1, I1, R2, I2, ... and, for an even n, R(n/2)) in n
// floats, and each direction is multiplied by its scale (1 unless set), so a backward transform of
// a forward one gives n times the input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace FENROBEX.Data.MathProcessor.FFT.mkl
{
    public static class DFTI
    {
        public const int NO_ERROR = 0;
        public const int BAD_DESCRIPTOR = 5;

        public const int FORWARD_SCALE = 4;
        public const int BACKWARD_SCALE = 5;
        public const int PLACEMENT = 11;
        public const int PACKED_FORMAT = 21;

        public const int SINGLE = 35;
        public const int REAL = 33;
        public const int INPLACE = 43;
        public const int PACK_FORMAT = 56;

        private class Descriptor
        {
            public int Length;
            public double ForwardScale = 1;
            public double BackwardScale = 1;
        }

        private static readonly ConcurrentDictionary<long, Descriptor> _descriptors = new ConcurrentDictionary<long, Descriptor>();
        private static long _lastHandle;

        public static int DftiCreateDescriptor(ref nint desc, int precision, int domain, int dimension, int length)
        {
            long handle = Interlocked.Increment(ref _lastHandle);
            _descriptors[handle] = new Descriptor() { Length = length };
            desc = (nint)handle;
            return NO_ERROR;
        }

        public static int DftiGetValue(nint desc, int param, ref double value)
        {
            Descriptor descriptor;
            if (!_descriptors.TryGetValue(desc, out descriptor))
                return BAD_DESCRIPTOR;
            if (param == FORWARD_SCALE)
                value = descriptor.ForwardScale;
            else if (param == BACKWARD_SCALE)
                value = descriptor.BackwardScale;
            return NO_ERROR;
        }

        /// <summary>
        /// Placement and packed format take only the values MKL.cs sets (in place, PACK), which
        /// are how this stand-in always works.
        /// </summary>
        public static int DftiSetValue(nint desc, int param, int value)
        {
            return _descriptors.ContainsKey(desc) ? NO_ERROR : BAD_DESCRIPTOR;
        }

        public static int DftiCommitDescriptor(nint desc)
        {
            return _descriptors.ContainsKey(desc) ? NO_ERROR : BAD_DESCRIPTOR;
        }

        public static int DftiComputeForward(nint desc, float[] x_in, float[] x_out)
        {
            Descriptor descriptor;
            if (!_descriptors.TryGetValue(desc, out descriptor))
                return BAD_DESCRIPTOR;
            Forward(descriptor, i => x_in[i], (i, v) => x_out[i] = v);
            return NO_ERROR;
        }

        public static int DftiComputeBackward(nint desc, float[] x_in, float[] x_out)
        {
            Descriptor descriptor;
            if (!_descriptors.TryGetValue(desc, out descriptor))
                return BAD_DESCRIPTOR;
            Backward(descriptor, i => x_in[i], (i, v) => x_out[i] = v);
            return NO_ERROR;
        }

        public static unsafe int DftiComputeForward(nint desc, float* x_in, float* x_out)
        {
            Descriptor descriptor;
            if (!_descriptors.TryGetValue(desc, out descriptor))
                return BAD_DESCRIPTOR;
            float[] input = new float[descriptor.Length];
            for (int i = 0; i < input.Length; i++)
                input[i] = x_in[i];
            float[] output = new float[descriptor.Length];
            Forward(descriptor, i => input[i], (i, v) => output[i] = v);
            for (int i = 0; i < output.Length; i++)
                x_out[i] = output[i];
            return NO_ERROR;
        }

        public static unsafe int DftiComputeBackward(nint desc, float* x_in, float* x_out)
        {
            Descriptor descriptor;
            if (!_descriptors.TryGetValue(desc, out descriptor))
                return BAD_DESCRIPTOR;
            float[] input = new float[descriptor.Length];
            for (int i = 0; i < input.Length; i++)
                input[i] = x_in[i];
            float[] output = new float[descriptor.Length];
            Backward(descriptor, i => input[i], (i, v) => output[i] = v);
            for (int i = 0; i < output.Length; i++)
                x_out[i] = output[i];
            return NO_ERROR;
        }

        private static void Forward(Descriptor descriptor, Func<int, float> read, Action<int, float> write)
        {
            int n = descriptor.Length;
            Complex32[] spectrum = new Complex32[n];
            for (int i = 0; i < n; i++)
                spectrum[i] = new Complex32(read(i), 0);

            Fourier.Forward(spectrum, FourierOptions.InverseExponent | FourierOptions.NoScaling);

            float scale = (float)descriptor.ForwardScale;
            write(0, spectrum[0].Real * scale);
            for (int k = 1; 2 * k - 1 < n; k++)
            {
                write(2 * k - 1, spectrum[k].Real * scale);
                if (2 * k < n)
                    write(2 * k, spectrum[k].Imaginary * scale);
            }
        }

        private static void Backward(Descriptor descriptor, Func<int, float> read, Action<int, float> write)
        {
            int n = descriptor.Length;
            Complex32[] spectrum = new Complex32[n];
            spectrum[0] = new Complex32(read(0), 0);
            for (int k = 1; 2 * k - 1 < n; k++)
            {
                float imaginary = 2 * k < n ? read(2 * k) : 0;
                spectrum[k] = new Complex32(read(2 * k - 1), imaginary);
                spectrum[n - k] = spectrum[k].Conjugate();
            }

            Fourier.Inverse(spectrum, FourierOptions.InverseExponent | FourierOptions.NoScaling);

            float scale = (float)descriptor.BackwardScale;
            for (int i = 0; i < n; i++)
                write(i, spectrum[i].Real * scale);
        }
    }
}
