/*
 * Holds one fault's waveform data as lists of complex phasors for phase, line-to-line and sequence
 * quantities, together with nominals, threshold settings and prefault averages. The lists are
 * filled elsewhere. CalculatePrefaultCurrent then averages a few samples before the fault start
 * into the ZpreFault properties, which GetPreFaultCurrent returns by fault type; it must run
 * first, or those values stay Complex.Zero. GetVoltageLimit and GetCurrentFaultThreshold use a
 * user nominal when one is set and otherwise average the matching system nominals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public class WaveformDataObject
    {
        /// <summary>
        /// Creates eighteen empty phasor lists. VCDVector, the time vectors, the measurement
        /// properties and the nominal and prefault dictionaries stay null until assigned.
        /// </summary>
        public WaveformDataObject()
        {
            IAVector = new List<Complex>();
            IBVector = new List<Complex>();
            ICVector = new List<Complex>();

            VAVector = new List<Complex>();
            VBVector = new List<Complex>();
            VCVector = new List<Complex>();

            IABVector = new List<Complex>();
            IBCVector = new List<Complex>();
            ICAVector = new List<Complex>();

            VABVector = new List<Complex>();
            VBCVector = new List<Complex>();
            VCAVector = new List<Complex>();

            I0Vector = new List<Complex>();
            I1Vector = new List<Complex>();
            I2Vector = new List<Complex>();

            V0Vector = new List<Complex>();
            V1Vector = new List<Complex>();
            V2Vector = new List<Complex>();
        }
        #region Waveform Prefault Related
        /// <summary>
        /// Single-phase-to-ground faults return that phase's compensated prefault current.
        /// Two-phase faults, with or without ground, return the matching pair's average, and both
        /// three-phase types use the AB pair. Any other FaultType throws NotSupportedException.
        /// </summary>
        public Complex GetPreFaultCurrent(FaultType fType)
        {
            switch (fType)
            {
                case FaultType.aTog:
                    return IAZpreFault;
                case FaultType.bTog:
                    return IBZpreFault;
                case FaultType.cTog:
                    return ICZpreFault;
                case FaultType.aTobTog:
                case FaultType.aTob:
                case FaultType.aTobToc:
                case FaultType.aTobTocTog:
                    return IABZpreFault;
                case FaultType.bTocTog:
                case FaultType.bToc:
                    return IBCZpreFault;
                case FaultType.cToaTog:
                case FaultType.cToa:
                    return ICAZpreFault;
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion

        #region Calculation Source Data
        public MeasurementParameterAndValues WaveformCurrentPhase1 { get; set; }
        public MeasurementParameterAndValues WaveformCurrentPhase2 { get; set; }
        public MeasurementParameterAndValues WaveformCurrentPhase3 { get; set; }
        public MeasurementParameterAndValues WaveformVoltagePhase1 { get; set; }
        public MeasurementParameterAndValues WaveformVoltagePhase2 { get; set; }
        public MeasurementParameterAndValues WaveformVoltagePhase3 { get; set; }

        public List<PQZDateTime> CommonTimeVector { get; set; }
        public List<Complex> I0Vector { get; set; }
        #endregion
        #region system configuration - nominals
        /// <summary>
        /// Here VoltageFaultThresholdPercentage is used as a fraction, not a percent: nominal 230
        /// with 0.1 gives 253. Without a user nominal, SystemPhaseNominals must hold at least one
        /// UV1N, UV2N or UV3N entry, because Average throws on an empty sequence.
        /// </summary>
        public double GetVoltageLimit()
        {
            double nominal = double.NaN;
            if (UserVoltagePhaseNominal.HasValue)
            {
                nominal = UserVoltagePhaseNominal.Value;
            }
            else
            {
                nominal = SystemPhaseNominals.Where(n => { return n.Key == PhaseMeasurementEnum.UV1N || n.Key == PhaseMeasurementEnum.UV2N || n.Key == PhaseMeasurementEnum.UV3N; })
                        .Select(n => { return n.Value; }).Average();
            }
            return nominal * (1 + VoltageFaultThresholdPercentage);
        }
        public List<Complex> I1Vector { get; set; }
        public List<Complex> I2Vector { get; set; }

        public List<Complex> IAVector { get; set; }
        public List<Complex> IBVector { get; set; }
        public List<Complex> ICVector { get; set; }

        public List<Complex> VAVector { get; set; }
        public List<Complex> VBVector { get; set; }
        public List<Complex> VCVector { get; set; }

        public List<Complex> V0Vector { get; set; }
        public List<Complex> V1Vector { get; set; }
        public List<Complex> V2Vector { get; set; }


        public List<Complex> IABVector { get; set; }
        public List<Complex> IBCVector { get; set; }
        public List<Complex> ICAVector { get; set; }

        public List<Complex> VABVector { get; set; }
        public List<Complex> VBCVector { get; set; }
        public List<Complex> VCDVector { get; set; }
        public List<Complex> VCAVector { get; set; }

        public Dictionary<PhaseMeasurementEnum, Complex> PreFaultCurrents { get; set; }
        public Dictionary<PhaseMeasurementEnum, Complex> PreFaultVoltage { get; set; }

        public Dictionary<PhaseMeasurementEnum, double> SystemPhaseNominals { get; set; }
        public double? UserCurrentNominal { get; set; }
        public double? UserVoltagePhaseNominal { get; set; }

        public double CurrentFaultThresholdPercentage { get; set; }
        public double VoltageFaultThresholdPercentage { get; set; }
        /// <summary>
        /// Voltage_Phase_Fault_Limit is a stored value, separate from what GetVoltageLimit
        /// computes.
        /// </summary>
        public double Voltage_Phase_Fault_Limit { get; set; }
        public double VoltageDiffThreshold { get; set; }
        /// <summary>
        /// StartFaultIndex is not read in this class; CalculatePrefaultCurrent takes its start
        /// index as a parameter.
        /// </summary>
        public int StartFaultIndex { get; set; }
        public int EndFaultIndex { get; set; }
        /// <summary>
        /// For calculating the threshold for ground fault or for check
        /// phase fault validity
        /// </summary>
        public double GetCurrentFaultThreshold()
        {
            double nominal = double.NaN;
            if (UserCurrentNominal.HasValue)
            {
                nominal = UserCurrentNominal.Value;
            }
            else
            {
                // When HasNominals returns true and no user nominal is set, this Average has at
                // least one IA, IB or IC entry to work on.
                nominal = SystemPhaseNominals.Where(n => { return n.Key == PhaseMeasurementEnum.IA || n.Key == PhaseMeasurementEnum.IB || n.Key == PhaseMeasurementEnum.IC; })
                            .Select(n => { return n.Value; }).Average();
            }
            // Unlike GetVoltageLimit, the percentage is divided by 100 here: nominal 100 with 20
            // gives 120.
            return nominal * (1 + (CurrentFaultThresholdPercentage / 100));
        }

        public double GetCurrentPTPFaultThreshold()
        {
            // Scales the phase threshold by √3 for line-to-line currents, so 120 becomes about
            // 207.8.
            return GetCurrentFaultThreshold() * Math.Sqrt(3);
        }
        /// <summary>
        /// Only current nominals count. Voltage nominals are not checked, so GetVoltageLimit can
        /// still find no UV entries when this returns true.
        /// </summary>
        public bool HasNominals()
        {
            if (UserCurrentNominal.HasValue)
                return true;
            if (SystemPhaseNominals != null)
            {
                if (SystemPhaseNominals.Count > 0)
                {
                    if (SystemPhaseNominals.ContainsKey(PhaseMeasurementEnum.IA) ||
                        SystemPhaseNominals.ContainsKey(PhaseMeasurementEnum.IB) ||
                        SystemPhaseNominals.ContainsKey(PhaseMeasurementEnum.IC))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
        #region Prefault Current
        /// <summary>
        /// Averages the samples from startFaultIndex - 5 through startFaultIndex - 2, leaving out
        /// the sample just before the fault start. With startFaultIndex 10 that is indices 5 to 8,
        /// four samples; with 3 the start clamps to 0 and only indices 0 and 1 are used.
        /// startFaultIndex must be at least 2 for any sample to be averaged, and every list read
        /// must reach index startFaultIndex - 2.
        /// </summary>
        public void CalculatePrefaultCurrent(Complex kFactor, int startFaultIndex)
        {
            Complex iAPrefault = Complex.Zero;
            Complex iBPrefault = Complex.Zero;
            Complex iCPrefault = Complex.Zero;

            Complex iABPrefault = Complex.Zero;
            Complex iBCPrefault = Complex.Zero;
            Complex iCAPrefault = Complex.Zero;

            int count = 0;
            const int PrefaultWindow = 5;
            int indexStart = startFaultIndex - PrefaultWindow;
            if (indexStart < 0) indexStart = 0;
            for (int index = indexStart; index <= startFaultIndex - 2; index++)
            {
                count++;
                // Phase currents get zero-sequence compensation, I + 3·K·I0. With IA = 100, I0 =
                // 10 and K = 0.5, the sample adds 115. The line-to-line lists below are summed
                // without it.
                iAPrefault += IAVector[index] + (3) * (I0Vector[index] * kFactor);
                iBPrefault += IBVector[index] + (3) * (I0Vector[index] * kFactor);
                iCPrefault += ICVector[index] + (3) * (I0Vector[index] * kFactor);

                iABPrefault += IABVector[index];
                iBCPrefault += IBCVector[index];
                iCAPrefault += ICAVector[index];
            }
            IAZpreFault = iAPrefault / count;
            IBZpreFault = iBPrefault / count;
            ICZpreFault = iCPrefault / count;

            IABZpreFault = iABPrefault / count;
            IBCZpreFault = iBCPrefault / count;
            ICAZpreFault = iCAPrefault / count;
        }
        /// <summary>
        /// These are also settable directly, which bypasses CalculatePrefaultCurrent.
        /// </summary>
        public Complex IAZpreFault { get; set; }
        public Complex IBZpreFault { get; set; }
        public Complex ICZpreFault { get; set; }
        public Complex IABZpreFault { get; set; }
        public Complex IBCZpreFault { get; set; }
        public Complex ICAZpreFault { get; set; }
        #endregion
        public List<PQZDateTime> FullTimeVector { get; set; }

        public MeasurementParameterAndValues FullWaveformIA { get; set; }
        public MeasurementParameterAndValues FullWaveformIB { get; set; }
        public MeasurementParameterAndValues FullWaveformIC { get; set; }

        public MeasurementParameterAndValues FullWaveformVA { get; set; }
        public MeasurementParameterAndValues FullWaveformVB { get; set; }
        public MeasurementParameterAndValues FullWaveformVC { get; set; }

        public MeasurementParameterAndValues FullWaveformVAB { get; set; }
        public MeasurementParameterAndValues FullWaveformVBC { get; set; }
        public MeasurementParameterAndValues FullWaveformVCA { get; set; }
    }
}
