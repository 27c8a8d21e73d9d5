/*
 * Read-only record of one interharmonic: its order number, amplitude, angle and phasor angle. The
 * values are fixed by the constructors and exposed only through getters.
 */
namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public class SignalInterHarmonic
    {
        private int _interNumber;
        private double _amplitudeValue;
        private double _angleValue;
        private double _phasorAngleValue;

        /// <summary>
        /// Amplitude-only form: Angle and PhasorAngle keep their default of 0.
        /// </summary>
        public SignalInterHarmonic(int interNumber, double amplitude)
        {
            _interNumber = interNumber;
            _amplitudeValue = amplitude;
        }

        public SignalInterHarmonic(int interNumber, double amplitude, double angle, double phasorAngle)
        {
            _interNumber = interNumber;
            _amplitudeValue = amplitude;
            _angleValue = angle;
            _phasorAngleValue = phasorAngle;
        }

        public int InterNumber
        {
            get { return _interNumber; }
        }
        public double Amplitude
        {
            get { return _amplitudeValue; }
        }
        public double Angle
        {
            get { return _angleValue; }
        }
        public double PhasorAngle
        {
            get { return _phasorAngleValue; }
        }
    }
}
