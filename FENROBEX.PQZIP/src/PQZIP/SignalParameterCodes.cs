/*
 * Defines numeric codes for signal types: harmonic wave channels in the 9000 range, and other
 * signals such as frequency and digital and analog IO in the 6000 range.
 */
namespace FENROBEX.PQZIP
{
    public class SignalParameterCodes
    {
        #region enums

            /// Codes for Different Types of Signal and Signal Parameters
            public enum ParameterCode
            {
                /// <summary>
                /// Zero is the enum default, so an unset ParameterCode reads as Unknown.
                /// </summary>
                Unknown = 0,

                //Wave Harmonics
                HarmonicsWaveV1 = 9000,
                HarmonicsWaveV2 = 9001,
                HarmonicsWaveV3 = 9002,
                /// <summary>
                /// Every member has an explicit value, so the listing order does not matter. The
                /// codes 9012, 9015 and 9016 sit apart from the run 9000 to 9009.
                /// </summary>
                HarmonicsWaveVN = 9012,
                
                HarmonicsWaveI1 = 9003,
                HarmonicsWaveI2 = 9004,
                HarmonicsWaveI3 = 9005,
                HarmonicsWaveIN = 9015,

                HarmonicsWaveV12 = 9006,
                HarmonicsWaveV23 = 9007,
                HarmonicsWaveV31 = 9008,

                HarmonicsWaveI5 = 9009,

                //Other Signal Types
                Frequency = 6000,
                DigitalInput = 6001,
                DSPTimer = 6002,
                DigitalOutput = 6003,
                Relay = 6004,
                AnalogInput = 6005,
                AnalogOuput = 6006,
                UserValues = 6007,
                Vdc = 6008,
                // Names the server and other parts use.
                HarmonicsWaveV5 = 9016,
            }

        #endregion
    }


}
