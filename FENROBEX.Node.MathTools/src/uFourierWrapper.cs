/*
 * Runs real-valued forward and inverse FFTs on a caller-supplied float buffer, keeping one lazily
 * built uFourier engine in a static field for each supported power-of-two length from 32 to 16384.
 * FFTReal and IFFTReal pick the engine by switching on the size, create it under the shared lock
 * if it is missing, then fetch it through GetEngine and call RFFT with the matching direction.
 * IFFTReal then multiplies every sample by 2/Size, while FFTReal leaves the output unscaled. Clear
 * drops all cached engines under the same lock, so the next call of either transform builds fresh
 * ones.
 */
using System;
using FENROBEX.Node.MathTools;

namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Static class, so the ten cached engines are shared by every caller in the process and by
    /// both transform directions; a forward and an inverse transform of the same length use the
    /// same uFourier instance.
    /// </summary>
    public static class uFourierWrapper
    {
        /// <summary>
        /// Single lock object guarding both the creation of engines and their removal in Clear, so
        /// a field is never assigned and cleared at the same moment.
        /// </summary>
        private static volatile Object _SyncLock = new Object();

        /// <summary>
        /// One cached engine per supported length; each field stays null until the first transform
        /// of that length and returns to null after Clear.
        /// </summary>
        private static uFourier _Fourier16384;
        private static uFourier _Fourier8192;
        private static uFourier _Fourier4096;
        private static uFourier _Fourier2048;
        private static uFourier _Fourier1024;
        private static uFourier _Fourier512;
        private static uFourier _Fourier256;
        private static uFourier _Fourier128;
        private static uFourier _Fourier64;
        private static uFourier _Fourier32;

        /// <summary>
        /// Double-checked fetch: reads the field once without locking and takes the lock only when
        /// it is null, then reads it again inside the lock so two threads that both saw null build
        /// only one engine. Field is passed by ref so the new engine is stored back into the static
        /// field, and the local copy means the returned engine stays usable even if Clear nulls the
        /// field right after.
        /// </summary>
        private static uFourier GetEngine(ref uFourier Field, Int32 Length)
        {
            uFourier Engine = Field;
            if (Engine == null)
            {
                lock (_SyncLock)
                {
                    // Second read under the lock picks up an engine another thread stored while
                    // this one waited, which avoids building a duplicate.
                    Engine = Field;
                    if (Engine == null)
                    {
                        Engine = new uFourier(Length);
                        // Store the engine only after construction has finished, so callers
                        // outside the lock see either null or a complete engine.
                        Field = Engine;
                    }
                }
            }
            return Engine;
        }

        /// <summary>
        /// Inverse real transform of Size samples at Sig, working on the same buffer: after RFFT
        /// runs backward, the samples at Sig are rescaled in place. Size must be one of the ten
        /// lengths in the switch, and Sig must point to at least Size floats.
        /// </summary>
        public static unsafe void IFFTReal(float* Sig, Int32 Size)
        {
            Int32 FFTLength = Size;

            // The switch maps each accepted length to its own cached field; any other value,
            // including 0, negative numbers or a non-power-of-two such as 1000, goes to the
            // default branch.
            switch (FFTLength)
            {
                case 32:
                    // Builds the engine under the lock if it is absent. GetEngine below reads the
                    // field again, so if Clear runs between these two steps the engine is simply
                    // built a second time rather than being used as null.
                    if (_Fourier32 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier32 == null)
                            {
                                _Fourier32 = new uFourier(32);
                            }
                        }
                    }
                    // Backward direction selects the inverse transform; the length passed to RFFT
                    // is the same value that chose the engine, so engine size and buffer size
                    // always match.
                    GetEngine(ref _Fourier32, 32).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 64:
                    if (_Fourier64 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier64 == null)
                            {
                                _Fourier64 = new uFourier(64);
                            }
                        }
                    }
                    GetEngine(ref _Fourier64, 64).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 128:
                    if (_Fourier128 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier128 == null)
                            {
                                _Fourier128 = new uFourier(128);
                            }
                        }
                    }
                    GetEngine(ref _Fourier128, 128).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 256:
                    if (_Fourier256 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier256 == null)
                            {
                                _Fourier256 = new uFourier(256);
                            }
                        }
                    }
                    GetEngine(ref _Fourier256, 256).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 512:
                    if (_Fourier512 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier512 == null)
                            {
                                _Fourier512 = new uFourier(512);
                            }
                        }
                    }
                    GetEngine(ref _Fourier512, 512).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 1024:
                    if (_Fourier1024 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier1024 == null)
                            {
                                _Fourier1024 = new uFourier(1024);
                            }
                        }
                    }
                    GetEngine(ref _Fourier1024, 1024).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 2048:
                    if (_Fourier2048 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier2048 == null)
                            {
                                _Fourier2048 = new uFourier(2048);
                            }
                        }
                    }
                    GetEngine(ref _Fourier2048, 2048).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 4096:
                    if (_Fourier4096 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier4096 == null)
                            {
                                _Fourier4096 = new uFourier(4096);
                            }
                        }
                    }
                    GetEngine(ref _Fourier4096, 4096).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 8192:
                    if (_Fourier8192 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier8192 == null)
                            {
                                _Fourier8192 = new uFourier(8192);
                            }
                        }
                    }
                    GetEngine(ref _Fourier8192, 8192).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;

                case 16384:
                    if (_Fourier16384 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier16384 == null)
                            {
                                _Fourier16384 = new uFourier(16384);
                            }
                        }
                    }
                   GetEngine(ref _Fourier16384, 16384).RFFT(Sig, FFTLength, FourierDirection.Backward);
                    break;
                // Unsupported lengths throw before any engine is touched or any sample is scaled,
                // leaving the buffer unchanged.
                default:
                    throw new ArgumentException("FFT " + FFTLength + " not supported");
            }

            // Scale factor applied after the backward transform; for example Size 1024 gives
            // 2/1024 = 0.001953125, and Size 32 gives 0.0625.
            Single Divider = 2.0f / (Single)Size;
            // Multiplies each of the Size samples at Sig in place; this runs only when one of the
            // switch cases finished, since the default branch throws first.
            for (Int32 i = 0; i < Size; i++)
            {
                (*(Sig + i)) *= Divider;
            }

        }

        /// <summary>
        /// Forward real transform of Size samples at Sig, using the same cached engines and size
        /// rules as IFFTReal. Each case returns straight after RFFT, so no scaling is applied in
        /// this direction and the 2/Size factor is applied only by IFFTReal.
        /// </summary>
        public static unsafe void FFTReal(float* Sig, Int32 Size)
        {
            Int32 FFTLength = Size;

            switch (FFTLength)
            {
                case 32:
                    if (_Fourier32 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier32 == null)
                            {
                                _Fourier32 = new uFourier(32);
                            }
                        }
                    }
                    // Forward direction on the shared engine; the result is whatever RFFT leaves
                    // through Sig, since this method returns nothing.
                    GetEngine(ref _Fourier32, 32).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 64:
                    if (_Fourier64 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier64 == null)
                            {
                                _Fourier64 = new uFourier(64);
                            }
                        }
                    }
                    GetEngine(ref _Fourier64, 64).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 128:
                    if (_Fourier128 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier128 == null)
                            {
                                _Fourier128 = new uFourier(128);
                            }
                        }
                    }
                    GetEngine(ref _Fourier128, 128).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 256:
                    if (_Fourier256 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier256 == null)
                            {
                                _Fourier256 = new uFourier(256);
                            }
                        }
                    }
                   GetEngine(ref _Fourier256, 256).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 512:
                    if (_Fourier512 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier512 == null)
                            {
                                _Fourier512 = new uFourier(512);
                            }
                        }
                    }
                   GetEngine(ref _Fourier512, 512).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 1024:
                    if (_Fourier1024 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier1024 == null)
                            {
                                _Fourier1024 = new uFourier(1024);
                            }
                        }
                    }
                    GetEngine(ref _Fourier1024, 1024).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 2048:
                    if (_Fourier2048 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier2048 == null)
                            {
                                _Fourier2048 = new uFourier(2048);
                            }
                        }
                    }
                    GetEngine(ref _Fourier2048, 2048).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 4096:
                    if (_Fourier4096 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier4096 == null)
                            {
                                _Fourier4096 = new uFourier(4096);
                            }
                        }
                    }
                   GetEngine(ref _Fourier4096, 4096).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 8192:
                    if (_Fourier8192 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier8192 == null)
                            {
                                _Fourier8192 = new uFourier(8192);
                            }
                        }
                    }
                    GetEngine(ref _Fourier8192, 8192).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;

                case 16384:
                    if (_Fourier16384 == null)
                    {
                        lock (_SyncLock)
                        {
                            if (_Fourier16384 == null)
                            {
                                _Fourier16384 = new uFourier(16384);
                            }
                        }
                    }
                   GetEngine(ref _Fourier16384, 16384).RFFT(Sig, FFTLength, FourierDirection.Forward);
                    return;
                // Same rejection as in IFFTReal: any length outside the ten supported sizes throws
                // an ArgumentException whose message contains the size.
                default:
                    throw new ArgumentException("FFT " + FFTLength + " not supported");
            }

        }

        /// <summary>
        /// Releases all cached engines so their memory can be reclaimed; later transforms rebuild
        /// engines on demand. A thread that already got an engine from GetEngine keeps using that
        /// instance until its call ends.
        /// </summary>
        public static void Clear()
        {
            // Taking the same lock as engine creation means that an engine built while Clear is
            // running is either cleared with the others or stored after Clear has finished.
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
