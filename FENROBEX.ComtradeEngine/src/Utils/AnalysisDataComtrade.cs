/*
 * Runs real-input forward and inverse Fourier transforms in place on buffers of 2 to 16384
 * samples, either as managed float arrays through FourierWrapper or as raw float pointers through
 * uFourierWrapper. Each class caches one transform object per power-of-two size, built the first
 * time that size is requested. A call is routed by buffer length through a switch, the matching
 * object is created under a class-wide lock if missing, and any other length throws
 * ArgumentException. The inverse methods then multiply every sample by 2/N, and only the array
 * version also reorders the result.
 */
using System;
using FENROBEX.ComtradeEngine.Data;
using TelroLor;
using FENROBEX.ComtradeEngine.Utils;

namespace FENROBEX.ComtradeEngine.Utils
{
    /// <summary>
    /// Array-based wrapper: the buffer is passed by ref and its transformed contents come back in
    /// the same array, whose reference is never replaced. Lengths are matched exactly, so a
    /// 1000-sample buffer is rejected and has to be brought to a listed size such as 1024 before
    /// calling.
    /// </summary>
    public static class FourierWrapper
    {
        /// <summary>
        /// One lazily built FourierUtils per supported size, null until first use and null again
        /// after Clear for sizes 32 and up. Keeping one instance per size lets repeated transforms
        /// of the same length reuse it instead of constructing a new one on every call.
        /// </summary>
        private static FourierUtils _Fourier16384 =  null;
        private static FourierUtils _Fourier8192 = null;
        private static FourierUtils _Fourier4096 = null;
        private static FourierUtils _Fourier2048 = null;
        private static FourierUtils _Fourier1024 = null;
        private static FourierUtils _Fourier512 = null;
        private static FourierUtils _Fourier256 = null;
        private static FourierUtils _Fourier128 = null;
        private static FourierUtils _Fourier64 = null;
        private static FourierUtils _Fourier32 = null;
        private static FourierUtils _Fourier16 = null;
        private static FourierUtils _Fourier8 = null;
        private static FourierUtils _Fourier4 = null;
        private static FourierUtils _Fourier2 = null;
        /// <summary>
        /// Single lock guarding creation and clearing of every cached instance in this class; it is
        /// separate from uFourierWrapper's lock, so the two caches never block each other.
        /// </summary>
        private static volatile object _SyncLock = new object();

        /// <summary>
        /// Inverse transform: routes by length to the cached FourierUtils, runs RFFT backward on
        /// Sig, scales every sample by 2/N and then reverses elements 1 to N-1. An unsupported
        /// length throws before any sample is touched.
        /// </summary>
        public static void IFFTReal(ref float[] Sig)
        {
            // Reading Length first means a null Sig throws NullReferenceException here, before any
            // lock or cache access.
            int lSize = Sig.Length;

            // Only exact powers of two from 2 to 16384 have a case; each case follows the same
            // pattern of check, lock, recheck, create, then transform with that size's instance.
            switch (lSize)
            {
                // Double-checked creation: the outer null test skips the lock once the instance
                // exists, and the inner test stops a thread that waited on the lock from building
                // a duplicate after another thread already assigned it.
                case 2:
                    if (_Fourier2 == null)
                        lock (_SyncLock)
                            if (_Fourier2 == null)
                                _Fourier2 = new FourierUtils(2);

                    // lSize equals Sig.Length, so RFFT covers the whole array; for size 2 the
                    // instance, once set, is never reset because Clear leaves it alone.
                    _Fourier2.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 4:
                    if (_Fourier4 == null)
                        lock (_SyncLock)
                            if (_Fourier4 == null)
                                _Fourier4 = new FourierUtils(4);

                    _Fourier4.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 8:
                    if (_Fourier8 == null)
                        lock (_SyncLock)
                            if (_Fourier8 == null)
                                _Fourier8 = new FourierUtils(8);

                    _Fourier8.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 16:
                    if (_Fourier16 == null)
                        lock (_SyncLock)
                            if (_Fourier16 == null)
                                _Fourier16 = new FourierUtils(16);

                    _Fourier16.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 32:
                    if (_Fourier32 == null)
                        lock (_SyncLock)
                            if (_Fourier32 == null)
                                _Fourier32 = new FourierUtils(32);

                    _Fourier32.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 64:
                    if (_Fourier64 == null)
                        lock (_SyncLock)
                            if (_Fourier64 == null)
                                _Fourier64 = new FourierUtils(64);

                    _Fourier64.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 128:
                    if (_Fourier128 == null)
                        lock (_SyncLock)
                            if (_Fourier128 == null)
                                _Fourier128 = new FourierUtils(128);

                    _Fourier128.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 256:
                    if (_Fourier256 == null)
                        lock (_SyncLock)
                            if (_Fourier256 == null)
                                _Fourier256 = new FourierUtils(256);

                    _Fourier256.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 512:
                    if (_Fourier512 == null)
                        lock (_SyncLock)
                            if (_Fourier512 == null)
                                _Fourier512 = new FourierUtils(512);

                    _Fourier512.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 1024:
                    if (_Fourier1024 == null)
                        lock (_SyncLock)
                            if (_Fourier1024 == null)
                                _Fourier1024 = new FourierUtils(1024);

                    _Fourier1024.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 2048:
                    if (_Fourier2048 == null)
                        lock (_SyncLock)
                            if (_Fourier2048 == null)
                                _Fourier2048 = new FourierUtils(2048);

                    _Fourier2048.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 4096:
                    if (_Fourier4096 == null)
                        lock (_SyncLock)
                            if (_Fourier4096 == null)
                                _Fourier4096 = new FourierUtils(4096);

                    _Fourier4096.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 8192:
                    if (_Fourier8192 == null)
                        lock (_SyncLock)
                            if (_Fourier8192 == null)
                                _Fourier8192 = new FourierUtils(8192);

                    _Fourier8192.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                // 16384 is the largest supported length; 32768 or any longer buffer falls through
                // to default.
                case 16384:
                    if (_Fourier16384 == null)
                        lock (_SyncLock)
                            if (_Fourier16384 == null)
                                _Fourier16384 = new FourierUtils(16384);

                    _Fourier16384.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                // Reached for 0, 1, any non-power of two such as 1000, and anything above 16384;
                // the message carries the rejected length, e.g. "FFT 1000 not supported", and Sig
                // is left unchanged.
                default:
                    throw(new ArgumentException("FFT " + lSize.ToString() + " not supported"));
            }

            // Scale factor from the length, e.g. N = 8 gives 2/8 = 0.25 and N = 1024 gives about
            // 0.00195; N is at least 2 here, so the divisor is never zero.
            float lScale = 2.0f / Sig.Length;

            // Every sample, index 0 included, is multiplied by the same factor.
            for (int x = 0; x < Sig.Length; x++)
            {
                Sig[x] *= lScale;
            }

            // Reverses indices 1 to N-1 while index 0 stays put, so element n moves to position
            // N-n: for N = 4, [a, b, c, d] becomes [a, d, c, b]. For N = 2 the range holds one
            // element and nothing moves. Scaling before or after this step gives the same values,
            // since it only reorders them.
            Array.Reverse(Sig, 1, Sig.Length - 1);
        }

        /// <summary>
        /// Forward transform: same routing and lazy creation as IFFTReal, sharing the same cached
        /// instances, but calls RFFT with FourierDirection.Forward and applies no scaling or
        /// reordering afterwards, leaving Sig as RFFT wrote it.
        /// </summary>
        public static void FFTReal(ref float[] Sig)
        {
            // A null Sig throws NullReferenceException here; otherwise the length alone picks the
            // cached instance.
            int lSize = Sig.Length;

            switch (lSize)
            {
                // FFTReal builds the same instance IFFTReal would for a size, so whichever
                // direction runs first for that size pays the construction cost.
                case 2:
                    if (_Fourier2 == null)
                        lock (_SyncLock)
                            if (_Fourier2 == null)
                                _Fourier2 = new FourierUtils(2);

                    _Fourier2.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 4:
                    if (_Fourier4 == null)
                        lock (_SyncLock)
                            if (_Fourier4 == null)
                                _Fourier4 = new FourierUtils(4);

                    _Fourier4.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 8:
                    if (_Fourier8 == null)
                        lock (_SyncLock)
                            if (_Fourier8 == null)
                                _Fourier8 = new FourierUtils(8);

                    _Fourier8.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 16:
                    if (_Fourier16 == null)
                        lock (_SyncLock)
                            if (_Fourier16 == null)
                                _Fourier16 = new FourierUtils(16);

                    _Fourier16.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 32:
                    if (_Fourier32 == null)
                        lock (_SyncLock)
                            if (_Fourier32 == null)
                                _Fourier32 = new FourierUtils(32);

                    _Fourier32.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 64:
                    if (_Fourier64 == null)
                        lock (_SyncLock)
                            if (_Fourier64 == null)
                                _Fourier64 = new FourierUtils(64);

                    _Fourier64.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 128:
                    if (_Fourier128 == null)
                        lock (_SyncLock)
                            if (_Fourier128 == null)
                                _Fourier128 = new FourierUtils(128);

                    _Fourier128.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 256:
                    if (_Fourier256 == null)
                        lock (_SyncLock)
                            if (_Fourier256 == null)
                                _Fourier256 = new FourierUtils(256);

                    _Fourier256.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 512:
                    if (_Fourier512 == null)
                        lock (_SyncLock)
                            if (_Fourier512 == null)
                                _Fourier512 = new FourierUtils(512);

                    _Fourier512.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 1024:
                    if (_Fourier1024 == null)
                        lock (_SyncLock)
                            if (_Fourier1024 == null)
                                _Fourier1024 = new FourierUtils(1024);

                    _Fourier1024.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 2048:
                    if (_Fourier2048 == null)
                        lock (_SyncLock)
                            if (_Fourier2048 == null)
                                _Fourier2048 = new FourierUtils(2048);

                    _Fourier2048.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 4096:
                    if (_Fourier4096 == null)
                        lock (_SyncLock)
                            if (_Fourier4096 == null)
                                _Fourier4096 = new FourierUtils(4096);

                    _Fourier4096.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 8192:
                    if (_Fourier8192 == null)
                        lock (_SyncLock)
                            if (_Fourier8192 == null)
                                _Fourier8192 = new FourierUtils(8192);

                    _Fourier8192.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                // Largest case; buffers of 32768 samples or more hit default.
                case 16384:
                    if (_Fourier16384 == null)
                        lock (_SyncLock)
                            if (_Fourier16384 == null)
                                _Fourier16384 = new FourierUtils(16384);

                    _Fourier16384.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                // Same rejection as the inverse path: lengths such as 0, 3 or 100 throw with the
                // length in the message before the buffer is modified.
                default:
                    throw (new ArgumentException("FFT " + lSize.ToString() + " not supported"));
            }
        }

        /// <summary>
        /// Releases the cached instances for sizes 32 through 16384; instances for 2, 4, 8 and 16
        /// are not touched and stay cached. Any later transform of a cleared size builds a fresh
        /// instance through the same lazy path.
        /// </summary>
        public static void Clear()
        {
            // Holding the same lock used for creation keeps a Clear from running in the middle of
            // another thread's locked recheck-and-create step.
            lock (_SyncLock)
            {
                _Fourier16384 = null;
                _Fourier8192 = null;
                _Fourier4096 = null;
                _Fourier2048 = null;
                _Fourier1024 = null;
                _Fourier512 = null;
                _Fourier256 = null;
                _Fourier128 = null;
                _Fourier64 = null;
                _Fourier32 = null;
            }
        }
    }

    /// <summary>
    /// Pointer-based counterpart of FourierWrapper for unmanaged or pinned float buffers, with its
    /// own cache of uFourier instances by size. Callers need an unsafe context and must pass a Size
    /// no larger than the number of floats available at Sig, because the methods write Size values
    /// through the pointer and pointer indexing has no bounds check.
    /// </summary>
    public static class uFourierWrapper
    {
        /// <summary>
        /// Same per-size lazy cache as in FourierWrapper, but holding uFourier objects; it is
        /// independent of that class's FourierUtils cache, so using both wrappers for one size
        /// builds two objects.
        /// </summary>
        private static uFourier _Fourier16384 = null;
        private static uFourier _Fourier8192 = null;
        private static uFourier _Fourier4096 = null;
        private static uFourier _Fourier2048 = null;
        private static uFourier _Fourier1024 = null;
        private static uFourier _Fourier512 = null;
        private static uFourier _Fourier256 = null;
        private static uFourier _Fourier128 = null;
        private static uFourier _Fourier64 = null;
        private static uFourier _Fourier32 = null;
        private static uFourier _Fourier16 = null;
        private static uFourier _Fourier8 = null;
        private static uFourier _Fourier4 = null;
        private static uFourier _Fourier2 = null;
        /// <summary>
        /// Guards creation and Clear for this class's cache only.
        /// </summary>
        private static volatile object _SyncLock = new object();

        /// <summary>
        /// Inverse transform on Size floats starting at Sig: runs uFourier.RFFT backward, then
        /// multiplies each of the Size values by 2/Size. No reversal of elements 1 to Size-1
        /// follows, unlike FourierWrapper.IFFTReal.
        /// </summary>
        public static unsafe void IFFTReal(float* Sig, int Size)
        {
            int lSize = Size;

            // Size, not the memory behind Sig, picks the case, so the transform length is whatever
            // the caller states.
            switch (lSize)
            {
                // Double-checked creation, as in the array wrapper: the lock is taken only while
                // the instance is missing, and the recheck inside keeps two threads from both
                // building it.
                case 2:
                    if (_Fourier2 == null)
                        lock (_SyncLock)
                            if (_Fourier2 == null)
                                _Fourier2 = new uFourier(2);

                    _Fourier2.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 4:
                    if (_Fourier4 == null)
                        lock (_SyncLock)
                            if (_Fourier4 == null)
                                _Fourier4 = new uFourier(4);

                    _Fourier4.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 8:
                    if (_Fourier8 == null)
                        lock (_SyncLock)
                            if (_Fourier8 == null)
                                _Fourier8 = new uFourier(8);

                    _Fourier8.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 16:
                    if (_Fourier16 == null)
                        lock (_SyncLock)
                            if (_Fourier16 == null)
                                _Fourier16 = new uFourier(16);

                    _Fourier16.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 32:
                    if (_Fourier32 == null)
                        lock (_SyncLock)
                            if (_Fourier32 == null)
                                _Fourier32 = new uFourier(32);

                    _Fourier32.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 64:
                    if (_Fourier64 == null)
                        lock (_SyncLock)
                            if (_Fourier64 == null)
                                _Fourier64 = new uFourier(64);

                    _Fourier64.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 128:
                    if (_Fourier128 == null)
                        lock (_SyncLock)
                            if (_Fourier128 == null)
                                _Fourier128 = new uFourier(128);

                    _Fourier128.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 256:
                    if (_Fourier256 == null)
                        lock (_SyncLock)
                            if (_Fourier256 == null)
                                _Fourier256 = new uFourier(256);

                    _Fourier256.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 512:
                    if (_Fourier512 == null)
                        lock (_SyncLock)
                            if (_Fourier512 == null)
                                _Fourier512 = new uFourier(512);

                    _Fourier512.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 1024:
                    if (_Fourier1024 == null)
                        lock (_SyncLock)
                            if (_Fourier1024 == null)
                                _Fourier1024 = new uFourier(1024);

                    _Fourier1024.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 2048:
                    if (_Fourier2048 == null)
                        lock (_SyncLock)
                            if (_Fourier2048 == null)
                                _Fourier2048 = new uFourier(2048);

                    _Fourier2048.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 4096:
                    if (_Fourier4096 == null)
                        lock (_SyncLock)
                            if (_Fourier4096 == null)
                                _Fourier4096 = new uFourier(4096);

                    _Fourier4096.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 8192:
                    if (_Fourier8192 == null)
                        lock (_SyncLock)
                            if (_Fourier8192 == null)
                                _Fourier8192 = new uFourier(8192);

                    _Fourier8192.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                case 16384:
                    if (_Fourier16384 == null)
                        lock (_SyncLock)
                            if (_Fourier16384 == null)
                                _Fourier16384 = new uFourier(16384);

                    _Fourier16384.RFFT(Sig, lSize, FourierDirection.Backward);
                    break;
                // Rejects Size 0, negative sizes, non-powers of two and sizes above 16384 before
                // the buffer is touched; e.g. Size = -4 throws with "FFT -4 not supported".
                default:
                    throw (new ArgumentException("FFT " + lSize.ToString() + " not supported"));
            }

            // The explicit cast keeps the division in float; Size = 512 gives 2/512 = 0.00390625.
            float lScale = 2.0f / (float)Size;

            // Writes back exactly Size values through the pointer, from Sig[0] to Sig[Size-1].
            for (int x = 0; x < Size; x++)
            {
                Sig[x] = Sig[x] * lScale;
            }
        }

        /// <summary>
        /// Forward transform on Size floats at Sig, sharing this class's cached uFourier instances
        /// with IFFTReal; the result is left as RFFT produced it, with no scaling.
        /// </summary>
        public static unsafe void FFTReal(float* Sig, int Size)
        {
            int lSize = Size;

            switch (lSize)
            {
                case 2:
                    if (_Fourier2 == null)
                        lock (_SyncLock)
                            if (_Fourier2 == null)
                                _Fourier2 = new uFourier(2);

                    _Fourier2.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 4:
                    if (_Fourier4 == null)
                        lock (_SyncLock)
                            if (_Fourier4 == null)
                                _Fourier4 = new uFourier(4);

                    _Fourier4.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 8:
                    if (_Fourier8 == null)
                        lock (_SyncLock)
                            if (_Fourier8 == null)
                                _Fourier8 = new uFourier(8);

                    _Fourier8.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 16:
                    if (_Fourier16 == null)
                        lock (_SyncLock)
                            if (_Fourier16 == null)
                                _Fourier16 = new uFourier(16);

                    _Fourier16.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 32:
                    if (_Fourier32 == null)
                        lock (_SyncLock)
                            if (_Fourier32 == null)
                                _Fourier32 = new uFourier(32);

                    _Fourier32.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 64:
                    if (_Fourier64 == null)
                        lock (_SyncLock)
                            if (_Fourier64 == null)
                                _Fourier64 = new uFourier(64);

                    _Fourier64.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 128:
                    if (_Fourier128 == null)
                        lock (_SyncLock)
                            if (_Fourier128 == null)
                                _Fourier128 = new uFourier(128);

                    _Fourier128.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 256:
                    if (_Fourier256 == null)
                        lock (_SyncLock)
                            if (_Fourier256 == null)
                                _Fourier256 = new uFourier(256);

                    _Fourier256.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 512:
                    if (_Fourier512 == null)
                        lock (_SyncLock)
                            if (_Fourier512 == null)
                                _Fourier512 = new uFourier(512);

                    _Fourier512.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 1024:
                    if (_Fourier1024 == null)
                        lock (_SyncLock)
                            if (_Fourier1024 == null)
                                _Fourier1024 = new uFourier(1024);

                    _Fourier1024.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 2048:
                    if (_Fourier2048 == null)
                        lock (_SyncLock)
                            if (_Fourier2048 == null)
                                _Fourier2048 = new uFourier(2048);

                    _Fourier2048.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 4096:
                    if (_Fourier4096 == null)
                        lock (_SyncLock)
                            if (_Fourier4096 == null)
                                _Fourier4096 = new uFourier(4096);

                    _Fourier4096.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                case 8192:
                    if (_Fourier8192 == null)
                        lock (_SyncLock)
                            if (_Fourier8192 == null)
                                _Fourier8192 = new uFourier(8192);

                    _Fourier8192.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                // Top of the range; any larger Size reaches default.
                case 16384:
                    if (_Fourier16384 == null)
                        lock (_SyncLock)
                            if (_Fourier16384 == null)
                                _Fourier16384 = new uFourier(16384);

                    _Fourier16384.RFFT(Sig, lSize, FourierDirection.Forward);
                    break;
                // Same rejection as IFFTReal: an unlisted Size throws with that value in the
                // message and leaves the buffer untouched.
                default:
                    throw (new ArgumentException("FFT " + lSize.ToString() + " not supported"));
            }     
        }

        /// <summary>
        /// Same partial clear as FourierWrapper.Clear, applied to the uFourier cache: sizes 32 to
        /// 16384 are released and rebuilt on next use, while sizes 2 to 16 remain cached.
        /// </summary>
        public static void Clear()
        {
            lock (_SyncLock)
            {
                _Fourier16384 = null;
                _Fourier8192 = null;
                _Fourier4096 = null;
                _Fourier2048 = null;
                _Fourier1024 = null;
                _Fourier512 = null;
                _Fourier256 = null;
                _Fourier128 = null;
                _Fourier64 = null;
                _Fourier32 = null;
            }
        }
    }
}
