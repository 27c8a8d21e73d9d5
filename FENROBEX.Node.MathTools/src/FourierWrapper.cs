/*
 * Routes in-place real-signal Fourier transforms to one cached Fourier instance for each supported
 * power-of-two length, from 32 to 16384. Each instance is built lazily on first use with
 * double-checked locking on a shared lock object. A given length uses the same cache slot in both
 * directions. The inverse path then rescales by 2/N and reverses every sample after the first,
 * while the forward path returns RFFT's output untouched. Clear drops all ten cached instances
 * under the same lock, so later calls build fresh ones.
 */
using System;
using System.Linq;


namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Static, so every caller on every thread shares the same ten cached transformers.
    /// </summary>
    public static class FourierWrapper
    {
        /// <summary>
        /// Taken only when an instance is created and in Clear. Calls that find their instance
        /// already built never lock.
        /// </summary>
        private static volatile object _SyncLock = new object();

        /// <summary>
        /// One slot per supported length, each null until the first call of that length and null
        /// again after Clear.
        /// </summary>
        private static Fourier _Fourier16384;
        private static Fourier _Fourier8192;
        private static Fourier _Fourier4096;
        private static Fourier _Fourier2048;
        private static Fourier _Fourier1024;
        private static Fourier _Fourier512;
        private static Fourier _Fourier256;
        private static Fourier _Fourier128;
        private static Fourier _Fourier64;
        private static Fourier _Fourier32;


        /// <summary>
        /// IFFT only works with power of 2 length
        /// WARNING this modifies input data - only valid for REAL to COMPLEX asymmetric
        /// so that input size == output size
        /// </summary>
        /// <param name="Sig"></param>
        public static void IFFTReal(ref float[] Sig)
        {
            // The array length alone picks the cached transformer. It must be exactly one of the
            // ten listed powers of two. A null Sig fails here on Length before any switch.
            int length = Sig.Length;

            switch (length)
            {
                case (32):
                    // The outer test skips the lock once the instance exists. The inner test stops
                    // a thread that waited on the lock from replacing an instance another thread
                    // has just created.
                    if (_Fourier32 == null) lock (_SyncLock) if (_Fourier32 == null) _Fourier32 = new Fourier(32);
                    // RFFT overwrites Sig in place in the Backward direction. The count passed is
                    // always the full array length.
                    _Fourier32.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (64):
                    if (_Fourier64 == null) lock (_SyncLock) if (_Fourier64 == null) _Fourier64 = new Fourier(64);
                    _Fourier64.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (128):
                    if (_Fourier128 == null) lock (_SyncLock) if (_Fourier128 == null) _Fourier128 = new Fourier(128);
                    _Fourier128.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (256):
                    if (_Fourier256 == null) lock (_SyncLock) if (_Fourier256 == null) _Fourier256 = new Fourier(256);
                    _Fourier256.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (512):
                    if (_Fourier512 == null) lock (_SyncLock) if (_Fourier512 == null) _Fourier512 = new Fourier(512);
                    _Fourier512.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (1024):
                    if (_Fourier1024 == null) lock (_SyncLock) if (_Fourier1024 == null) _Fourier1024 = new Fourier(1024);
                    _Fourier1024.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (2048):
                    if (_Fourier2048 == null) lock (_SyncLock) if (_Fourier2048 == null) _Fourier2048 = new Fourier(2048);
                    _Fourier2048.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (4096):
                    if (_Fourier4096 == null) lock (_SyncLock) if (_Fourier4096 == null) _Fourier4096 = new Fourier(4096);
                    _Fourier4096.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (8192):
                    if (_Fourier8192 == null) lock (_SyncLock) if (_Fourier8192 == null) _Fourier8192 = new Fourier(8192);
                    _Fourier8192.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                case (16384):
                    if (_Fourier16384 == null) lock (_SyncLock) if (_Fourier16384 == null) _Fourier16384 = new Fourier(16384);
                    _Fourier16384.RFFT(Sig, length, FourierDirection.Backward);
                    break;
                default:
                    throw new ArgumentException("FFT " + length + " not supported");
            }

            //Do this asymmetrically vs the forward transform - otherwise
            //the inverse ends up having double the amplitude of the original waveform
            float nGain = 2f / Sig.Length;
            // Every sample gets the same gain. For example, with N = 1024 the gain is 2/1024 =
            // 0.001953125, so a sample of 512 becomes 1.
            for (int i = 0; i < Sig.Length; i++)
            {
                Sig[i] *= nGain;
            }


            // Index 0 stays put, and indices 1 to N−1 are reversed, so sample n moves to position
            // N−n. For N = 32, element 1 swaps with 31, 2 with 30, and element 16 stays where it
            // is.
            Array.Reverse(Sig, 1, Sig.Length - 1);

        }

        /// <summary>
        /// Perform Fourier transoform on Signed floating point (+/-1)
        /// Maintains only one half of the FFT cause we're dealing
        /// with a SYMMETRIC signal (no need for top half...)
        /// </summary>
        /// <param name="Sig"></param>
        public static void FFTReal(ref float[] Sig)
        {
            // Uses the same dispatch and the same cache fields as IFFTReal, so a length first used
            // by the inverse reuses that instance here. No gain or reordering is applied
            // afterwards, so Sig holds exactly what RFFT left in it.
            int length = Sig.Length;

            switch (length)
            {
                case (32):
                    if (_Fourier32 == null) lock (_SyncLock) if (_Fourier32 == null) _Fourier32 = new Fourier(32);
                    _Fourier32.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (64):
                    if (_Fourier64 == null) lock (_SyncLock) if (_Fourier64 == null) _Fourier64 = new Fourier(64);
                    _Fourier64.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (128):
                    if (_Fourier128 == null) lock (_SyncLock) if (_Fourier128 == null) _Fourier128 = new Fourier(128);
                    _Fourier128.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (256):
                    if (_Fourier256 == null) lock (_SyncLock) if (_Fourier256 == null) _Fourier256 = new Fourier(256);
                    _Fourier256.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (512):
                    if (_Fourier512 == null) lock (_SyncLock) if (_Fourier512 == null) _Fourier512 = new Fourier(512);
                    _Fourier512.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (1024):
                    if (_Fourier1024 == null) lock (_SyncLock) if (_Fourier1024 == null) _Fourier1024 = new Fourier(1024);
                    _Fourier1024.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (2048):
                    if (_Fourier2048 == null) lock (_SyncLock) if (_Fourier2048 == null) _Fourier2048 = new Fourier(2048);
                    _Fourier2048.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (4096):
                    if (_Fourier4096 == null) lock (_SyncLock) if (_Fourier4096 == null) _Fourier4096 = new Fourier(4096);
                    _Fourier4096.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (8192):
                    if (_Fourier8192 == null) lock (_SyncLock) if (_Fourier8192 == null) _Fourier8192 = new Fourier(8192);
                    _Fourier8192.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                case (16384):
                    if (_Fourier16384 == null) lock (_SyncLock) if (_Fourier16384 == null) _Fourier16384 = new Fourier(16384);
                    _Fourier16384.RFFT(Sig, length, FourierDirection.Forward);
                    break;
                default:
                    // Any other length, including 0, throws here before RFFT runs, so Sig is left
                    // as it was.
                    throw new ArgumentException("FFT " + length + " not supported");
            }

           
             
        }

        /// <summary>
        /// Nulls every slot under the lock. The next transform of any length then rebuilds its
        /// instance through the lazy path above.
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
