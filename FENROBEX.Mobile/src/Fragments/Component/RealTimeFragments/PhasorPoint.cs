namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    /// <summary>
    /// Class for phasor poiont.
    /// </summary>
    public class PhasorPoint
    {
        /// <summary>
        /// Cosntructor.
        /// </summary>
        /// <param name="phase"></param>
        /// <param name="amp"></param>
        public PhasorPoint(float phase, float amp)
            {
                // Phase and amplitude are set once here; both setters are private, so a point
                // cannot change after it is made.
                Amplitude = amp;
                Phase = phase;
            }

        /// <summary>
        /// Amplitude.
        /// </summary>
        public float Amplitude { get; private set; }

        /// <summary>
        /// Phase.
        /// </summary>
        public float Phase { get; private set; }
    }
}
