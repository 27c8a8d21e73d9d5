namespace FENROBEX.Server.MathProcessor
{
    /// <summary>
    /// Power-of-two helpers that size the FFT tables.
    /// </summary>
    public static class FourierUtils
    {
        public static bool IsPowerOf2(int x)
        {
            return x > 0 && (x & (x - 1)) == 0;
        }

        /// <summary>
        /// The smallest exponent r with 2^r at least x: 40 gives 6, 64 gives 6, 65 gives 7.
        /// </summary>
        public static int Log2(int x)
        {
            int result = 0;
            while ((1L << result) < x)
                result++;
            return result;
        }
    }
}
