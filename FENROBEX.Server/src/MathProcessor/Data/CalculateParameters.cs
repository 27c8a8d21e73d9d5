/*
 * Holds a large set of independent on/off switches that choose which results a calculation should
 * produce, plus a DC option and two sample counts. Callers set the flags they need and then read
 * DoCalculation, which reports whether any flag in its expression is on. No flag depends on
 * another and nothing here validates combinations, so the instance is only a record of the
 * caller's choices.
 */
namespace FENROBEX.Server.MathProcessor.Data
{
    /// <summary>
    /// A new instance requests nothing: every bool property starts false, so DoCalculation is false
    /// until at least one of its flags is set.
    /// </summary>
    public class CalculateParameters
    {
        /// <summary>
        /// Each Do flag is a plain auto-property with no side effects; setting one never changes
        /// any other property.
        /// </summary>
        public bool DoRMS { get; set; }
        public bool DoRMSRW { get; set; }
        public bool DoTHD { get; set; }
        public bool DoTHDOdd { get; set; }
        public bool DoTHDEven { get; set; }
        public bool DoTHDI { get; set; }
        public bool DoRMSNonFundamental { get; set; }
        public bool DoRMSFundamental { get; set; }
        public bool DoKFactor { get; set; }
        public bool DoCrestFactor { get; set; }
        public bool DoPhasor { get; set; }
        public bool DoWaveform { get; set; }
        public bool DoFlicker { get; set; }
        public bool DoWaveformFundamental { get; set; }
        public bool DoWaveformHarmonics { get; set; }
        public bool DoWaveSync { get; set; }
        public bool DoPeak { get; set; }
        public bool DoPeakFundamental { get; set; }
        public bool DoPeakHarmonics { get; set; }
        /// <summary>
        /// The power flags come in plain, per-harmonic and fundamental forms that are separate
        /// properties, so each form must be switched on by itself.
        /// </summary>
        public bool DoActivePower { get; set; }
        public bool DoReactivePower { get; set; }
        public bool DoApparentPower { get; set; }
        public bool DoPowerFactor { get; set; }
        public bool DoPowerFactorTrue { get; set; }
        public bool DoResistance { get; set; }
        public bool DoImpedanceAngle { get; set; }
        public bool DoImpedanceAmp { get; set; }
        public bool DoImpedanceRealAndImage { get; set; }
        public bool DoAdmittanceAngle { get; set; }
        public bool DoAdmittanceAmp { get; set; }
        public bool DoAdmittanceRealAndImage { get; set; }
        public bool DoActivePowerHarmonics { get; set; }
        public bool DoReactivePowerHarmonics { get; set; }
        public bool DoApparentPowerHarmonics { get; set; }
        public bool DoPowerFactorHarmonics { get; set; }
        public bool DoResistanceHarmonics { get; set; }
        public bool DoActivePowerFundamental { get; set; }
        public bool DoReactivePowerFundamental { get; set; }
        public bool DoApparentPowerFundamental { get; set; }
        public bool DoPowerFactorFundamental { get; set; }
        public bool DoResistanceFundamental { get; set; }
        public bool DoHarmonicsActivePower { get; set; }
        public bool DoHarmonicsReactivePower { get; set; }
        public bool DoHarmonicsApparentPower { get; set; }
        public bool DoHarmonicsPowerFactor { get; set; }

        /// <summary>
        /// Each sequence and unbalance flag has a separate HalfCycle twin; turning on the
        /// full-cycle one leaves the half-cycle one off, and the reverse.
        /// </summary>
        public bool DoPosistiveSequence { get; set; }
        public bool DoPosistiveSequenceHalfCycle { get; set; }
        public bool DoNegativeSequence { get; set; }
        public bool DoNegativeSequenceHalfCycle { get; set; }
        public bool DoZeroSequence { get; set; }
        public bool DoZeroSequenceHalfCycle { get; set; }
        public bool DoUnbalance { get; set; }
        public bool DoUnbalanceHalfCycle { get; set; }
        public bool DoZeroUnbalance { get; set; }
        public bool DoZeroUnbalanceHalfCycle { get; set; }
        /// <summary>
        /// The G and B suffixed forms are separate properties with no shared state, so enabling one
        /// leaves the others false.
        /// </summary>
        public bool DoHRMS { get; set; }
        public bool DoHRMSG { get; set; }
        public bool DoIHRMS { get; set; }
        public bool DoIHRMSG { get; set; }
        public bool DoIHRMSB { get; set; }
        public bool DoHRMSPercentage { get; set; }
        public bool DoHRMSPercentageGroup { get; set; }
        /// <summary>
        /// Any one of the frequency flags alone is enough to make DoCalculation true.
        /// </summary>
        public bool DoFrequency { get; set; }
        public bool DoFrequencyByPhase { get; set; }
        public bool DoFrequencyWithFilter { get; set; }
        public bool DoFrequencyWithDigitalFilter { get; set; }
        public bool DoInterHarmonicAngle { get; set; }
        public bool DoUnderDeviation { get; set; }
        public bool DoOverDeviation { get; set; }
        public bool DoFundamentalFollow { get; set; }
        public bool DoFlagging { get; set; }
        /// <summary>
        /// The HalfCycle group mirrors several full-cycle flags by name, but no code links them;
        /// each must be set on its own.
        /// </summary>
        public bool DoHalfCycleRMS { get; set; }
        public bool DoHalfCycleRMSNonFundametal { get; set; }
        public bool DoHalfCycleRMSFundamental { get; set; }
        public bool DoHalfCycleTHD { get; set; }
        public bool DoHalfCycleTHDOdd { get; set; }
        public bool DoHalfCycleTHDEven { get; set; }
        public bool DoHalfCycleKFactor { get; set; }
        public bool DoHalfCycleCrestFactor { get; set; }
        public bool DoHalfCycleHRMS { get; set; }
        public bool DoHalfCycleHRMSPresentage { get; set; }
        public bool DoHalfCyclePeak { get; set; }
        public bool DoHalfCyclePhasor { get; set; }
        public bool DoHalfCycleWaveSync { get; set; }
        public bool DoAngleHarmonics { get; set; }
        public bool DoAngleHarmonicsRelativeToV1 { get; set; }

        /// <summary>
        /// Not part of the DoCalculation expression, so setting only this flag leaves DoCalculation
        /// false.
        /// </summary>
        public bool IncludeDCInRMS { get; set; }

        /// <summary>
        /// Has no initializer, so it starts at 0, the int default.
        /// </summary>
        public int NumberOfSamplesInWaveformForFlicker { get; set; }
        /// <summary>
        /// Starts at -1 because of its initializer; DoCalculation reads neither sample count.
        /// </summary>
        public int NumberOfSamplesInWaveform { get; set; } = -1;
        /// <summary>
        /// Computed on every read from the current flag values; nothing is cached, so a flag change
        /// shows up on the next read.
        /// </summary>
        public bool DoCalculation
        {
            get
            {
                // Short-circuit OR, so evaluation stops at the first true term. Example: with only
                // DoRMS set, the first term is true and the rest are not read; with only
                // DoAngleHarmonicsRelativeToV1 set, every earlier term is false and the last term
                // makes the result true.
                return DoRMS ||
                         DoRMSRW ||
                         DoTHD ||
                         DoTHDOdd ||
                         DoTHDEven ||
                         DoTHDI ||
                         DoRMSNonFundamental ||
                         DoRMSFundamental ||
                         DoKFactor ||
                         DoCrestFactor ||
                         DoPhasor ||
                         DoWaveform ||
                         DoFlicker ||
                         DoWaveformFundamental ||
                         DoWaveformHarmonics ||
                         DoWaveSync ||
                         DoPeak ||
                         DoPeakFundamental ||
                         DoPeakHarmonics ||
                         DoActivePower ||
                        DoReactivePower ||
                        DoApparentPower ||
                        DoPowerFactor ||
                        DoResistance ||
                        DoImpedanceAngle ||
                        DoImpedanceAmp ||
                        DoImpedanceRealAndImage ||
                        DoAdmittanceAngle ||
                        DoAdmittanceAmp ||
                        DoAdmittanceRealAndImage ||
                        DoActivePowerHarmonics ||
                        DoReactivePowerHarmonics ||
                        DoApparentPowerHarmonics ||
                        DoPowerFactorHarmonics ||
                        DoResistanceHarmonics ||
                        DoActivePowerFundamental ||
                        DoReactivePowerFundamental ||
                        DoApparentPowerFundamental ||
                        DoPowerFactorFundamental ||
                        DoResistanceFundamental ||
                        DoHarmonicsActivePower ||
                        DoHarmonicsReactivePower ||
                        DoHarmonicsApparentPower ||
                        DoHarmonicsPowerFactor ||
                        DoPosistiveSequence ||
                        DoPosistiveSequenceHalfCycle ||
                        DoNegativeSequence ||
                        DoNegativeSequenceHalfCycle ||
                        DoZeroSequence ||
                        DoZeroSequenceHalfCycle ||
                        DoUnbalance ||
                        DoUnbalanceHalfCycle ||
                        DoZeroUnbalance ||
                        DoZeroUnbalanceHalfCycle ||
                        DoHRMS ||
                        DoHRMSG ||
                        DoIHRMS ||
                        DoIHRMSG ||
                        DoIHRMSB ||
                        DoHRMSPercentage ||
                        DoHRMSPercentageGroup ||
                        DoFrequency ||
                        DoFrequencyByPhase ||
                        DoFrequencyWithFilter ||
                        DoFrequencyWithDigitalFilter ||
                        DoInterHarmonicAngle ||
                        DoUnderDeviation ||
                        DoOverDeviation ||
                        DoFundamentalFollow ||
                        DoFlagging ||
                        DoHalfCycleRMS ||
                        DoHalfCycleRMSNonFundametal ||
                        DoHalfCycleRMSFundamental ||
                        DoHalfCycleTHD ||
                        DoHalfCycleTHDOdd ||
                        DoHalfCycleTHDEven ||
                        DoHalfCycleKFactor ||
                        DoHalfCycleCrestFactor ||
                        DoHalfCycleHRMS ||
                        DoHalfCycleHRMSPresentage ||
                        DoHalfCyclePeak ||
                        DoHalfCyclePhasor ||
                        DoHalfCycleWaveSync ||
                        DoAngleHarmonics ||
                        DoAngleHarmonicsRelativeToV1;
             }
        }
    }
}
