namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces
{
    public interface ICyclePower
    {
        /// <summary>
        /// Power and impedance results for one cycle.
        /// </summary>
        double ActivePowerValue { get; }
        double ReactivePowerValue { get; }
        double ApparentPowerValue { get; }
        double PowerFactorValue { get; }
        double PowerFactorTrueValue { get; }
        double ResistanceValue { get; }
        double ImpedanceAmpValue { get; }
        double ImpedanceAngValue { get; }
        double ImpedanceRealValue { get; }
        double ImpedanceImaginaryValue { get; }
        double AdmittanceAmpValue { get; }
        double AdmittanceAngValue { get; }
        double AdmittanceRealValue { get; }
        double AdmittanceImaginaryValue { get; }

        /// <summary>
        /// Sum of harmonics without fundamental.
        /// </summary>
        double ActivePowerHarmonicsValue { get; }
        /// <summary>
        /// Sum of harmonics without fundamental.
        /// </summary>
        double ReactivePowerHarmonicsValue { get; }
        /// <summary>
        /// Sum of harmonics without fundamental.
        /// </summary>
        double ApparentPowerHarmonicsValue { get; }
        /// <summary>
        /// Sum of harmonics without fundamental.
        /// </summary>
        double PowerFactorHarmonicsValue { get; }
        /// <summary>
        /// Sum of harmonics without fundamental.
        /// </summary>
        double ResistanceHarmonicsValue { get; }

        /// <summary>
        /// Value of fundamental.
        /// </summary>
        double ActivePowerFundamentalValue { get; }
        /// <summary>
        /// Value of fundamental.
        /// </summary>
        double ReactivePowerFundamentalValue { get; }
        /// <summary>
        /// Value of fundamental.
        /// </summary>
        double ApparentPowerFundamentalValue { get; }
        /// <summary>
        /// Value of fundamental.
        /// </summary>
        double PowerFactorFundamentalValue { get; }
        /// <summary>
        /// Value of fundamental.
        /// </summary>
        double ResistanceFundamentalValue { get; }

        /// <summary>
        /// Single-harmonic values are fetched by harmonic number, not by list index.
        /// </summary>
        double SingleHarmonicsActivePowerValue(int harmonicNumber);
        double SingleHarmonicsReactivePowerValue(int harmonicNumber);
        double SingleHarmonicsApparentPowerValue(int harmonicNumber);
        double SingleHarmonicsPowerFactorValue(int harmonicNumber);
    }
}
