namespace Lomont
{
    /// <summary>
    /// A wraper class for LomontFFT
    /// Provide static functions over a shared instance.
    /// </summary>
    public static class LomontFFTWraper
    {
        /// <summary>
        /// A single instance is shared by every call. Each call transforms the array in place.
        /// </summary>
        private static LomontFFT _lomontFFT = new LomontFFT();
        /// <summary>
        /// Perform IFFT on float[].
        /// This is already correct(but scaled?) and tested w/ lomont fft library!
        /// IFFT with normalized Wn^(-1) instead of Wn^(1)/N!
        /// </summary>
        /// <param name="sig"></param>
        public static void IFFTReal(float[] sig)
        {
            // false selects the inverse direction of the same in-place routine.
            _lomontFFT.FFT(sig, false);
        }
        /// <summary>
        /// Perform FFT on float[].
        /// This is already correct(but scaled?) and tested w/ lomont fft library!
        /// </summary>
        /// <param name="sig"></param>
        public static void FFTReal(float[] sig)
        {
            // true selects the forward direction.
            _lomontFFT.FFT(sig, true);
        }
    }
}
