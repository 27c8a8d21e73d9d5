/*
 * Runs single-precision real FFTs and inverse FFTs for power-of-two lengths from 2 to 16384
 * through one shared object. Each call picks the pool field that matches the input length. On
 * first use of a length, that field gets a new MKL object, created under one shared lock, and
 * later calls of the same length reuse it. Array and pointer overloads of the forward and inverse
 * transforms all draw on the same fourteen fields. A length with no field throws ArgumentException
 * before any transform runs.
 */
using System;

namespace FENROBEX.Data.MathProcessor.FFT
{
    /// <summary>
    /// Has no instance state; every member it uses is static, so the single Instance and any other
    /// instance reach the same pool.
    /// </summary>
    public class IntelFFT
    {
        #region POOL OF DFTI INSTANCES

        /// <summary>
        /// Built once in the static constructor and exposed through Instance.
        /// </summary>
        private static IntelFFT _instance;
        /// <summary>
        /// One field for each supported length, named by that length. Each stays null until the
        /// first forward or inverse call of its size, and after that it is never replaced.
        /// </summary>
        private static MKL _mkl16384 = null;
        private static MKL _mkl8192 = null;
        private static MKL _mkl4096 = null;
        private static MKL _mkl2048 = null;
        private static MKL _mkl1024 = null;
        private static MKL _mkl512 = null;
        private static MKL _mkl256 = null;
        private static MKL _mkl128 = null;
        private static MKL _mkl64 = null;
        private static MKL _mkl32 = null;
        private static MKL _mkl16 = null;
        private static MKL _mkl8 = null;
        private static MKL _mkl4 = null;
        private static MKL _mkl2 = null;
        /// <summary>
        /// Guards only the creation of pool entries. Transforms run outside it.
        /// </summary>
        private static object _mklLock;

        /// <summary>
        /// The runtime runs this once, before the first access to a static member, so the lock
        /// object exists before any lazy creation can need it.
        /// </summary>
        static IntelFFT()
        {
            _mklLock = new object();
            _instance = new IntelFFT();
        }

        /// <summary>
        /// Gives callers a shared entry point, so every caller reaches the same pool.
        /// </summary>
        public static IntelFFT Instance => _instance;

        /// <summary>
        /// Forward Fast Fourier Transform
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public float[] FFT(float[] vector)
        {
            // The exact element count selects the pool entry, and no padding or trimming is done.
            // For example, a 1024-element array uses _mkl1024, while a 1000-element array falls to
            // the default case and throws "FFT 1000 not supported".
            switch (vector.Length)
            {
                case 2:
                    // Double-checked creation: the outer null test skips the lock once the entry
                    // exists. The inner test stops a thread that waited on the lock from building
                    // a second MKL and overwriting the one another thread just stored.
                    if (_mkl2 == null) lock (_mklLock) if (_mkl2 == null) _mkl2 = new MKL(2);
                    // MKL.FFT works in place, so the caller's array is overwritten and the same
                    // array object is returned, not a copy.
                    return _mkl2.FFT(vector);
                case 4:
                    if (_mkl4 == null) lock (_mklLock) if (_mkl4 == null) _mkl4 = new MKL(4);
                    return _mkl4.FFT(vector);
                case 8:
                    if (_mkl8 == null) lock (_mklLock) if (_mkl8 == null) _mkl8 = new MKL(8);
                    return _mkl8.FFT(vector);
                case 16:
                    if (_mkl16 == null) lock (_mklLock) if (_mkl16 == null) _mkl16 = new MKL(16);
                    return _mkl16.FFT(vector);
                case 32:
                    if (_mkl32 == null) lock (_mklLock) if (_mkl32 == null) _mkl32 = new MKL(32);
                    return _mkl32.FFT(vector);
                case 64:
                    if (_mkl64 == null) lock (_mklLock) if (_mkl64 == null) _mkl64 = new MKL(64);
                    return _mkl64.FFT(vector);
                case 128:
                    if (_mkl128 == null) lock (_mklLock) if (_mkl128 == null) _mkl128 = new MKL(128);
                    return _mkl128.FFT(vector);
                case 256:
                    if (_mkl256 == null) lock (_mklLock) if (_mkl256 == null) _mkl256 = new MKL(256);
                    return _mkl256.FFT(vector);
                case 512:
                    if (_mkl512 == null) lock (_mklLock) if (_mkl512 == null) _mkl512 = new MKL(512);
                    return _mkl512.FFT(vector);
                case 1024:
                    if (_mkl1024 == null) lock (_mklLock) if (_mkl1024 == null) _mkl1024 = new MKL(1024);
                    return _mkl1024.FFT(vector);
                case 2048:
                    if (_mkl2048 == null) lock (_mklLock) if (_mkl2048 == null) _mkl2048 = new MKL(2048);
                    return _mkl2048.FFT(vector);
                case 4096:
                    if (_mkl4096 == null) lock (_mklLock) if (_mkl4096 == null) _mkl4096 = new MKL(4096);
                    return _mkl4096.FFT(vector);
                case 8192:
                    if (_mkl8192 == null) lock (_mklLock) if (_mkl8192 == null) _mkl8192 = new MKL(8192);
                    return _mkl8192.FFT(vector);
                case 16384:
                    if (_mkl16384 == null) lock (_mklLock) if (_mkl16384 == null) _mkl16384 = new MKL(16384);
                    return _mkl16384.FFT(vector);
                // Every length outside the fourteen powers of two ends here, including 0, 1 and
                // 32768.
                default: throw new ArgumentException("FFT " + vector.Length + " not supported");
            }
        }

        /// <summary>
        /// Inverse Fast Fourier Transform
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public float[] IFFT(float[] vector)
        {
            // Uses the same fields as FFT, so a forward and an inverse call of one length share
            // the single MKL object that whichever call came first created.
            switch (vector.Length)
            {
                case 2:
                    if (_mkl2 == null) lock (_mklLock) if (_mkl2 == null) _mkl2 = new MKL(2);
                    // Overwrites the input array with the inverse transform and returns that same
                    // array.
                    return _mkl2.IFFT(vector);
                case 4:
                    if (_mkl4 == null) lock (_mklLock) if (_mkl4 == null) _mkl4 = new MKL(4);
                    return _mkl4.IFFT(vector);
                case 8:
                    if (_mkl8 == null) lock (_mklLock) if (_mkl8 == null) _mkl8 = new MKL(8);
                    return _mkl8.IFFT(vector);
                case 16:
                    if (_mkl16 == null) lock (_mklLock) if (_mkl16 == null) _mkl16 = new MKL(16);
                    return _mkl16.IFFT(vector);
                case 32:
                    if (_mkl32 == null) lock (_mklLock) if (_mkl32 == null) _mkl32 = new MKL(32);
                    return _mkl32.IFFT(vector);
                case 64:
                    if (_mkl64 == null) lock (_mklLock) if (_mkl64 == null) _mkl64 = new MKL(64);
                    return _mkl64.IFFT(vector);
                case 128:
                    if (_mkl128 == null) lock (_mklLock) if (_mkl128 == null) _mkl128 = new MKL(128);
                    return _mkl128.IFFT(vector);
                case 256:
                    if (_mkl256 == null) lock (_mklLock) if (_mkl256 == null) _mkl256 = new MKL(256);
                    return _mkl256.IFFT(vector);
                case 512:
                    if (_mkl512 == null) lock (_mklLock) if (_mkl512 == null) _mkl512 = new MKL(512);
                    return _mkl512.IFFT(vector);
                case 1024:
                    if (_mkl1024 == null) lock (_mklLock) if (_mkl1024 == null) _mkl1024 = new MKL(1024);
                    return _mkl1024.IFFT(vector);
                case 2048:
                    if (_mkl2048 == null) lock (_mklLock) if (_mkl2048 == null) _mkl2048 = new MKL(2048);
                    return _mkl2048.IFFT(vector);
                case 4096:
                    if (_mkl4096 == null) lock (_mklLock) if (_mkl4096 == null) _mkl4096 = new MKL(4096);
                    return _mkl4096.IFFT(vector);
                case 8192:
                    if (_mkl8192 == null) lock (_mklLock) if (_mkl8192 == null) _mkl8192 = new MKL(8192);
                    return _mkl8192.IFFT(vector);
                case 16384:
                    if (_mkl16384 == null) lock (_mklLock) if (_mkl16384 == null) _mkl16384 = new MKL(16384);
                    return _mkl16384.IFFT(vector);
                // The message starts with "IFFT" so it can be told apart from a failed forward
                // call.
                default: throw new ArgumentException("IFFT " + vector.Length + " not supported");
            }
        }

        /// <summary>
        /// A pointer carries no length, so the caller supplies it, and it alone picks the pool
        /// entry. The memory must hold at least that many floats. If the pointer comes from a
        /// managed array, that array must stay pinned until the call returns.
        /// </summary>
        public unsafe float* IFFT(float* vector, int length)
        {
            switch (length)
            {
                case 2:
                    if (_mkl2 == null) lock (_mklLock) if (_mkl2 == null) _mkl2 = new MKL(2);
                    // The result is written over the memory at vector, and the same pointer is
                    // returned.
                    return _mkl2.IFFT(vector);
                case 4:
                    if (_mkl4 == null) lock (_mklLock) if (_mkl4 == null) _mkl4 = new MKL(4);
                    return _mkl4.IFFT(vector);
                case 8:
                    if (_mkl8 == null) lock (_mklLock) if (_mkl8 == null) _mkl8 = new MKL(8);
                    return _mkl8.IFFT(vector);
                case 16:
                    if (_mkl16 == null) lock (_mklLock) if (_mkl16 == null) _mkl16 = new MKL(16);
                    return _mkl16.IFFT(vector);
                case 32:
                    if (_mkl32 == null) lock (_mklLock) if (_mkl32 == null) _mkl32 = new MKL(32);
                    return _mkl32.IFFT(vector);
                case 64:
                    if (_mkl64 == null) lock (_mklLock) if (_mkl64 == null) _mkl64 = new MKL(64);
                    return _mkl64.IFFT(vector);
                case 128:
                    if (_mkl128 == null) lock (_mklLock) if (_mkl128 == null) _mkl128 = new MKL(128);
                    return _mkl128.IFFT(vector);
                case 256:
                    if (_mkl256 == null) lock (_mklLock) if (_mkl256 == null) _mkl256 = new MKL(256);
                    return _mkl256.IFFT(vector);
                case 512:
                    if (_mkl512 == null) lock (_mklLock) if (_mkl512 == null) _mkl512 = new MKL(512);
                    return _mkl512.IFFT(vector);
                case 1024:
                    if (_mkl1024 == null) lock (_mklLock) if (_mkl1024 == null) _mkl1024 = new MKL(1024);
                    return _mkl1024.IFFT(vector);
                case 2048:
                    if (_mkl2048 == null) lock (_mklLock) if (_mkl2048 == null) _mkl2048 = new MKL(2048);
                    return _mkl2048.IFFT(vector);
                case 4096:
                    if (_mkl4096 == null) lock (_mklLock) if (_mkl4096 == null) _mkl4096 = new MKL(4096);
                    return _mkl4096.IFFT(vector);
                case 8192:
                    if (_mkl8192 == null) lock (_mklLock) if (_mkl8192 == null) _mkl8192 = new MKL(8192);
                    return _mkl8192.IFFT(vector);
                case 16384:
                    if (_mkl16384 == null) lock (_mklLock) if (_mkl16384 == null) _mkl16384 = new MKL(16384);
                    return _mkl16384.IFFT(vector);
                // The message uses the length argument, since no array is available to read one
                // from.
                default: throw new ArgumentException("IFFT " + length + " not supported");
            }
        }


        /// <summary>
        /// Forward counterpart of the pointer IFFT. It follows the same length rules and pool, and
        /// the data is transformed in place.
        /// </summary>
        public unsafe float* FFT(float* vector, int length)
        {
            switch (length)
            {
                case 2:
                    if (_mkl2 == null) lock (_mklLock) if (_mkl2 == null) _mkl2 = new MKL(2);
                    // Returns the caller's own pointer, now holding the forward transform.
                    return _mkl2.FFT(vector);
                case 4:
                    if (_mkl4 == null) lock (_mklLock) if (_mkl4 == null) _mkl4 = new MKL(4);
                    return _mkl4.FFT(vector);
                case 8:
                    if (_mkl8 == null) lock (_mklLock) if (_mkl8 == null) _mkl8 = new MKL(8);
                    return _mkl8.FFT(vector);
                case 16:
                    if (_mkl16 == null) lock (_mklLock) if (_mkl16 == null) _mkl16 = new MKL(16);
                    return _mkl16.FFT(vector);
                case 32:
                    if (_mkl32 == null) lock (_mklLock) if (_mkl32 == null) _mkl32 = new MKL(32);
                    return _mkl32.FFT(vector);
                case 64:
                    if (_mkl64 == null) lock (_mklLock) if (_mkl64 == null) _mkl64 = new MKL(64);
                    return _mkl64.FFT(vector);
                case 128:
                    if (_mkl128 == null) lock (_mklLock) if (_mkl128 == null) _mkl128 = new MKL(128);
                    return _mkl128.FFT(vector);
                case 256:
                    if (_mkl256 == null) lock (_mklLock) if (_mkl256 == null) _mkl256 = new MKL(256);
                    return _mkl256.FFT(vector);
                case 512:
                    if (_mkl512 == null) lock (_mklLock) if (_mkl512 == null) _mkl512 = new MKL(512);
                    return _mkl512.FFT(vector);
                case 1024:
                    if (_mkl1024 == null) lock (_mklLock) if (_mkl1024 == null) _mkl1024 = new MKL(1024);
                    return _mkl1024.FFT(vector);
                case 2048:
                    if (_mkl2048 == null) lock (_mklLock) if (_mkl2048 == null) _mkl2048 = new MKL(2048);
                    return _mkl2048.FFT(vector);
                case 4096:
                    if (_mkl4096 == null) lock (_mklLock) if (_mkl4096 == null) _mkl4096 = new MKL(4096);
                    return _mkl4096.FFT(vector);
                case 8192:
                    if (_mkl8192 == null) lock (_mklLock) if (_mkl8192 == null) _mkl8192 = new MKL(8192);
                    return _mkl8192.FFT(vector);
                case 16384:
                    if (_mkl16384 == null) lock (_mklLock) if (_mkl16384 == null) _mkl16384 = new MKL(16384);
                    return _mkl16384.FFT(vector);
                default: throw new ArgumentException("FFT " + length + " not supported");
            }
        }

        #endregion
    }
}
