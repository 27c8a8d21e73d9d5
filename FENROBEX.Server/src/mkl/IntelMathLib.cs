using System;

namespace mkl
{
    /// <summary>
    /// Element-wise vector math over Intel MKL's VML routines (VMLNative), used by the group sampling
    /// when FENROBEXGlobalConfigurations.UseIntelMKL is set. Every call works on the first n elements
    /// of its buffers; the buffers must be pinned (stackalloc or fixed) by the caller.
    /// </summary>
    internal static class IntelMathLib
    {
        /// <summary>
        /// The mode last set on this thread; Sin passes it to the routine that takes the mode per call.
        /// </summary>
        [ThreadStatic]
        private static long _mode;

        /// <summary>
        /// Sets the VML accuracy/error mode for this thread and returns the previous one.
        /// </summary>
        public static long SetMode(long mode)
        {
            _mode = mode;
            return VMLNative.vmlSetMode(mode);
        }

        /// <summary>y[i] = a[i] * b[i]</summary>
        public static unsafe int Mult(int n, float* a, float* b, float* y)
        {
            return VMLNative.vsMul(n, a, b, y);
        }

        /// <summary>y[i] = a[i] + b[i]</summary>
        public static unsafe int Add(int n, float* a, float* b, float* y)
        {
            return VMLNative.vsAdd(n, a, b, y);
        }

        /// <summary>y[i] = cos(a[i])</summary>
        public static unsafe int Cos(int n, float* a, float* y)
        {
            return VMLNative.vsCos(n, a, y);
        }

        /// <summary>y[i] = sin(a[i])</summary>
        public static unsafe int Sin(int n, float* a, float* y)
        {
            return VMLNative.vmsSin(n, a, y, _mode);
        }
    }
}
