/*
 * Holds two change flags, one for harmonics and one for frequency, and both start as true when an
 * instance is created.
 */
namespace FENROBEX.Data.MathProcessor
{
    public class IsSignalChanged
    {
        #region ctor

        public IsSignalChanged()
        {
            IsHarmonicsChanged = true;
            IsFreqChanged = true;
        }
        #endregion

        #region public props

        public bool IsHarmonicsChanged { get; set; }
        public bool IsFreqChanged { get; set; }

        #endregion
    }
}
