/*
 * Classifies a fault on a three-phase line from the change in amplitude and phase of each voltage
 * and current, which callers set in the public properties before calling GetFaultType.
 * GetFaultType first tries seven amplitude patterns that combine the current, voltage and
 * voltage-difference thresholds read from the waveform data. A matched two-phase or three-phase
 * pattern passes the decision to a helper that compares current ratios and then windows on phase
 * differences. When no pattern matches, a fallback decides from current amplitudes alone. Phase
 * differences are wrapped into about ±180 degrees in place before any of them is compared, and the
 * result flag is left in Indication.
 */
using FENROBEX.Tasks.ExportFaultLocationCommon.Utils;
using System;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    /// <summary>
    /// Holds one sample's amplitude and phase deltas together with the classifier that reads them.
    /// GetFaultType also rewrites several phase properties and sets Indication, so an instance
    /// changes state when it is classified.
    /// </summary>
    public class FaultTypeCalcSample
    {

        /// <summary>
        /// Per-phase voltage amplitude deltas. Most pattern tests compare VA, VB and VC with the
        /// voltage threshold, but IsIcToIaFault compares them with the voltage-difference
        /// threshold.
        /// </summary>
        public double DeltaAmplitudeVA { get; set; }
        public double DeltaAmplitudeVB { get; set; }
        public double DeltaAmplitudeVC { get; set; }
        /// <summary>
        /// Line-to-line voltage amplitude deltas, checked by the pattern tests against the
        /// voltage-difference threshold, or in IsIcToIaFault's VCA check against the voltage
        /// threshold.
        /// </summary>
        public double DeltaAmplitudeVAB { get; set; }
        public double DeltaAmplitudeVBC { get; set; }
        public double DeltaAmplitudeVCA { get; set; }
        /// <summary>
        /// Current amplitude deltas: the only inputs of the fallback classification and the terms
        /// of every ratio test in this class.
        /// </summary>
        public double DeltaAmplitudeIA { get; set; }
        public double DeltaAmplitudeIB { get; set; }
        public double DeltaAmplitudeIC { get; set; }


        public double DeltaPhaseVA { get; set; }
        public double DeltaPhaseVB { get; set; }
        public double DeltaPhaseVC { get; set; }
        public double DeltaPhaseVAB { get; set; }
        public double DeltaPhaseVBC { get; set; }
        public double DeltaPhaseVCA { get; set; }
        public double DeltaPhaseIVA { get; set; }
        public double DeltaPhaseIA { get; set; }
        public double DeltaPhaseIB { get; set; }
        public double DeltaPhaseIC { get; set; }
        /// <summary>
        /// Pairwise phase differences in degrees. Those the classifier reads are wrapped by
        /// NormilizeAngles and written back, so after GetFaultType returns these properties may no
        /// longer hold the values the caller set.
        /// </summary>
        public double DeltaPhaseVAtoVB { get; set; }
        public double DeltaPhaseVBtoVC { get; set; }
        public double DeltaPhaseVCtoVA { get; set; }
        public double DeltaPhaseVABtoVB { get; set; }
        public double DeltaPhaseVABtoVBC { get; set; }
        public double DeltaPhaseVBCtoVCA { get; set; }
        public double DeltaPhaseVCAtoVAB { get; set; }
        public double DeltaPhaseIAtoIB { get; set; }
        public double DeltaPhaseIBtoIC { get; set; }
        public double DeltaPhaseICtoIA { get; set; }
        public double DeltaPhaseIABtoIBC { get; set; }
        public double DeltaPhaseIBCtoICA { get; set; }
        public double DeltaPhaseICAtoIAB { get; set; }
        public double DeltaPhaseVBCtoVB { get; set; }
        public double DeltaPhaseVCAtoVA { get; set; }
        public double DeltaPhaseVCAtoVC { get; set; }
        public double DeltaPhaseVABtoVA { get; set; }

        /// <summary>
        /// Set at the end of every GetFaultType call. It is false only when a two-phase helper
        /// finds neither a dominant current nor a matching phase pattern.
        /// </summary>
        public bool Indication { get; set; }

        /// <summary>
        /// Returns the fault type for the values now in the properties. Each of the seven pattern
        /// tests needs a different above/below mix of IA, IB and IC, so at most one of them matches
        /// and assigns faultType. Their order therefore never changes the result, apart from the
        /// angle wrap placed between them.
        /// </summary>
        public FaultType GetFaultType(FaultDataContainer dataContainer, WaveformDataObject sourceData)
        {
            FaultType faultType = FaultType.None;
            double currentFaultThreshold = sourceData.CurrentFaultThresholdPercentage;
            double voltageFaultThreshold = sourceData.VoltageFaultThresholdPercentage;
            double voltageDiffFaultThreshold = sourceData.VoltageDiffThreshold;
            // Starts true. Only the three two-phase helpers can clear it; the three-phase helper
            // always sets it to true.
            bool isFaultIndicated = true;

            // The single-phase pattern tests read amplitudes only, so they can run before the
            // angles are wrapped.
            if (IsIaTogFault(currentFaultThreshold, voltageFaultThreshold, voltageDiffFaultThreshold))
            {
                faultType = FaultType.aTog;
            }

            if (IsIbTogFault(currentFaultThreshold, voltageFaultThreshold, voltageDiffFaultThreshold))
            {
                faultType = FaultType.bTog;
            }

            if (IsIcTogFault(currentFaultThreshold, voltageFaultThreshold, voltageDiffFaultThreshold))
            {
                faultType = FaultType.cTog;
            }

            // Must run before the helpers and the fallback, which compare signed phase differences
            // with fixed windows. It changes the properties in place.
            NormilizeAngles();

            // The flag is passed by ref because this helper leaves it unchanged on most branches
            // and clears it only on its last one.
            if (IsIaToIbFault(currentFaultThreshold, voltageFaultThreshold, voltageDiffFaultThreshold))
            {
                faultType = CalculateAtoBeSuggestedFault(ref isFaultIndicated);
            }

            if (IsIbToIcFault(currentFaultThreshold, voltageFaultThreshold, voltageDiffFaultThreshold))
            {
                faultType = CalculateBtoCSuggestedFault(ref isFaultIndicated);
            }

            if (IsIcToIaFault(currentFaultThreshold, voltageFaultThreshold, voltageDiffFaultThreshold))
            {
                faultType = CalculateCtoASuggestedFault(ref isFaultIndicated);
            }

            if (IsABCFault(currentFaultThreshold, voltageFaultThreshold, voltageDiffFaultThreshold))
            {
                // The out parameter makes the helper assign the flag, and each of its branches
                // assigns true.
                faultType = CalculateABCSuggestedFault(out isFaultIndicated);
            }

            // Fallback when no pattern matched, for example because a voltage condition failed. It
            // decides from current amplitudes only, and its seven blocks need different
            // above/below mixes, so at most one matches. All comparisons are strict, so if any
            // current delta equals the threshold exactly, no block matches and None is returned.
            if (faultType == FaultType.None)
            {
                if (DeltaAmplitudeIA > currentFaultThreshold && DeltaAmplitudeIB < currentFaultThreshold && DeltaAmplitudeIC < currentFaultThreshold)
                {
                    faultType = FaultType.aTog;
                }

                if (DeltaAmplitudeIB > currentFaultThreshold && DeltaAmplitudeIA < currentFaultThreshold && DeltaAmplitudeIC < currentFaultThreshold)
                {
                    faultType = FaultType.bTog;
                }

                if (DeltaAmplitudeIC > currentFaultThreshold && DeltaAmplitudeIA < currentFaultThreshold && DeltaAmplitudeIB < currentFaultThreshold)
                {
                    faultType = FaultType.cTog;
                }

                // A and B raised. A ratio above the limit means one phase's change dominates, and
                // that phase is reported as faulted to ground. Example: IA=8 and IB=2 give
                // IA/IB=4, so if 4 exceeds the limit the result is aTog. A near-balanced pair is
                // reported as aTob.
                if (DeltaAmplitudeIA > currentFaultThreshold && DeltaAmplitudeIB > currentFaultThreshold && DeltaAmplitudeIC < currentFaultThreshold)
                {
                    double lResultIA_IB = Math.Abs(DeltaAmplitudeIA / DeltaAmplitudeIB);
                    double lResultIB_IA = Math.Abs(DeltaAmplitudeIB / DeltaAmplitudeIA);

                    if (lResultIA_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.aTog;
                    }
                    else if (lResultIB_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.bTog;
                    }
                    else if (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                    DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                    DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                    DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                    DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                    DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT)
                    {
                        faultType = FaultType.aTob;
                    }
                    else
                    {
                        faultType = FaultType.aTob;
                    }
                }

                // Same rule for B and C: a dominant IB gives bTog, a dominant IC gives cTog, and a
                // balanced pair gives bToc.
                if (DeltaAmplitudeIB > currentFaultThreshold && DeltaAmplitudeIC > currentFaultThreshold && DeltaAmplitudeIA < currentFaultThreshold)
                {
                    double lResultIB_IC = Math.Abs(DeltaAmplitudeIB / DeltaAmplitudeIC);
                    double lResultIC_IB = Math.Abs(DeltaAmplitudeIC / DeltaAmplitudeIB);

                    if (lResultIB_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.bTog;
                    }
                    else if (lResultIC_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.cTog;
                    }

                    else if (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                   DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                   DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                   DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                   DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                   DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT)
                    {
                        faultType = FaultType.bToc;
                    }
                    else
                    {
                        faultType = FaultType.bToc;
                    }
                }

                // The first ratio here is IA/IC, so a dominant IA gives aTog and is tested before
                // a dominant IC, which gives cTog. A balanced pair gives cToa.
                if (DeltaAmplitudeIC > currentFaultThreshold && DeltaAmplitudeIA > currentFaultThreshold && DeltaAmplitudeIB < currentFaultThreshold)
                {
                    double lResultIC_IA = Math.Abs(DeltaAmplitudeIA / DeltaAmplitudeIC);
                    double lResultIA_IC = Math.Abs(DeltaAmplitudeIC / DeltaAmplitudeIA);

                    if (lResultIC_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.aTog;
                    }
                    else if (lResultIA_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.cTog;
                    }
                    else if (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                  DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                  DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                  DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                  DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                  DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT)
                    {
                        faultType = FaultType.cToa;
                    }
                    else
                    {
                        faultType = FaultType.cToa;
                    }
                }

                // All three raised. A phase that dominates both others is reported as that phase
                // to ground, and two phases that each dominate the third are reported as that
                // pair. Example: IA=9, IB=6, IC=2 give IA/IB=1.5, IA/IC=4.5 and IB/IC=3. If 1.5 is
                // under the limit but 3 and 4.5 exceed it, the result is aTob.
                if(DeltaAmplitudeIA > currentFaultThreshold && DeltaAmplitudeIB > currentFaultThreshold && DeltaAmplitudeIC > currentFaultThreshold)
                {
                    double lResultIA_IB = Math.Abs(DeltaAmplitudeIA / DeltaAmplitudeIB);
                    double lResultIA_IC = Math.Abs(DeltaAmplitudeIA / DeltaAmplitudeIC);
                    double lResultIB_IC = Math.Abs(DeltaAmplitudeIB / DeltaAmplitudeIC);

                    double lResultIB_IA = Math.Abs(DeltaAmplitudeIB / DeltaAmplitudeIA);
                    double lResultIC_IA = Math.Abs(DeltaAmplitudeIC / DeltaAmplitudeIA);
                    double lResultIC_IB = Math.Abs(DeltaAmplitudeIC / DeltaAmplitudeIB);

                    if(lResultIA_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                        && lResultIA_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.aTog;
                    }
                    else if(lResultIB_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                        && lResultIB_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.bTog;
                    }
                    else if(lResultIC_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                        && lResultIC_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        faultType = FaultType.cTog;
                    }
                    else if(lResultIA_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                        && lResultIB_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        // Reached when IA and IB each exceed IC by more than the ratio limit; the
                        // pair is reported as aTob.
                        if(DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                        DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                        DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                        DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                        DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                        DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT)
                        {
                            faultType = FaultType.aTob;
                        }
                        else
                        {
                            faultType = FaultType.aTob;
                        }
                    }
                    else if (lResultIB_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                        && lResultIC_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                            // Reached when IB and IC each exceed IA by more than the ratio limit;
                            // reported as bToc.
                            if (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT)
                        {
                                faultType = FaultType.bToc;
                            }
                            else
                            {
                                faultType = FaultType.bToc;
                            }
                    }
                    else if(lResultIC_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES 
                        && lResultIA_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
                    {
                        // Reached when IC and IA each exceed IB by more than the ratio limit;
                        // reported as cToa.
                        if (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT)
                        {
                            faultType = FaultType.cToa;
                        }
                        else
                        {
                            faultType = FaultType.cToa;
                        }
                    }
                    else
                    {
                        // No phase or pair dominates, for example when all three changes are
                        // nearly equal, so all three phases are reported.
                        faultType = FaultType.aTobToc;
                    }
                }
            }

            // Written even when faultType is None; in that case it is still true.
            Indication = isFaultIndicated;

            return faultType;
        }

        /// <summary>
        /// Called only after IsABCFault, so all three current deltas are above the current
        /// threshold. It uses plain quotients without Math.Abs, and each reverse ratio is the
        /// reciprocal, for example IB/IA = 1/(IA/IB). Branch order matches the three-phase
        /// fallback. The A-B pair becomes aTobTog instead of aTob when all three neutral voltage
        /// phase differences lie inside the window.
        /// </summary>
        private FaultType CalculateABCSuggestedFault(out bool isTypeIndicated)
        {
            FaultType suggestedFaultType = FaultType.None;

            double lResultIA_IB = DeltaAmplitudeIA / DeltaAmplitudeIB;
            double lResultIB_IA = 1 / lResultIA_IB;
            double lResultIB_IC = DeltaAmplitudeIB / DeltaAmplitudeIC;
            double lResultIC_IB = 1 / lResultIB_IC;
            double lResultIC_IA = DeltaAmplitudeIC / DeltaAmplitudeIA;
            double lResultIA_IC = 1 / lResultIC_IA;

            if (lResultIA_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                            && lResultIA_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.aTog;
                isTypeIndicated = true;
            }
            else if (lResultIB_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES &&
                     lResultIB_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.bTog;
                isTypeIndicated = true;
            }
            else if (lResultIC_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES &&
                     lResultIC_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.cTog;
                isTypeIndicated = true;
            }            
            else if (lResultIA_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                            && lResultIB_IC > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {   
                // The phase-window test decides between the grounded and ungrounded A-B result.
                if (IsABorABNFaultSuggestion())
                {
                    suggestedFaultType = FaultType.aTobTog;
                    isTypeIndicated = true;
                }
                else
                {
                    suggestedFaultType = FaultType.aTob;
                    isTypeIndicated = true;
                }
            }
            else if (lResultIB_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                && lResultIC_IA > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                if (IsBCorBCNFaultSuggestion())
                {
                    suggestedFaultType = FaultType.bToc;
                    isTypeIndicated = true;
                }
                else
                {
                    suggestedFaultType = FaultType.bToc;
                    isTypeIndicated = true;
                }
            }
            else if (lResultIC_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES
                && lResultIA_IB > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                if (IsCASuggestedFault())
                {
                    suggestedFaultType = FaultType.cToa;
                    isTypeIndicated = true;
                }
                else
                {
                    suggestedFaultType = FaultType.cToa;
                    isTypeIndicated = true;
                }
            }
            else
            {
                suggestedFaultType = FaultType.aTobToc;
                isTypeIndicated = true;
            }

            return suggestedFaultType;
        }

        /// <summary>
        /// True when the VA-VB, VB-VC and VC-VA phase differences all lie strictly between the
        /// neutral-to-neutral lower and upper limits. The two Suggestion methods and the ver_1
        /// helpers apply the same test.
        /// </summary>
        private bool IsCASuggestedFault()
        {
            return (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT);
        }

        /// <summary>
        /// Same three-window test on the neutral voltage phase differences as IsCASuggestedFault.
        /// </summary>
        private bool IsBCorBCNFaultSuggestion()
        {
            return (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT);
        }

        /// <summary>
        /// Same three-window test. In CalculateABCSuggestedFault it makes the A-B pair aTobTog.
        /// </summary>
        private bool IsABorABNFaultSuggestion()
        {
            return (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                            DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                            DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT);
        }

        /// <summary>
        /// Three-phase pattern: every current delta is above the current threshold, every per-phase
        /// voltage delta is below the voltage threshold, and every line-to-line voltage delta is
        /// below the difference threshold.
        /// </summary>
        private bool IsABCFault(double iFaultLimit, double vFaultLimit, double vDiffFaultLimit)
        {
            return DeltaAmplitudeIA > iFaultLimit && DeltaAmplitudeIB > iFaultLimit && DeltaAmplitudeIC > iFaultLimit &&
                   DeltaAmplitudeVA < vFaultLimit && DeltaAmplitudeVB < vFaultLimit && DeltaAmplitudeVC < vFaultLimit && 
                   DeltaAmplitudeVAB < vDiffFaultLimit && DeltaAmplitudeVBC < vDiffFaultLimit && DeltaAmplitudeVCA < vDiffFaultLimit;
        }

        /// <summary>
        /// Called only after IsIcToIaFault. IC dominance, computed as the reciprocal of IA/IC, is
        /// tested before IA dominance; then the window test gives cToaTog and ver_2 gives cToa. The
        /// window and ver_2 branches leave the flag unchanged, and only the last branch clears it.
        /// Example: IA=1 and IC=5 give 1/(IA/IC)=5, so cTog whenever the limit is below 5.
        /// </summary>
        private FaultType CalculateCtoASuggestedFault(ref bool isTypeIndicated)
        {
            FaultType suggestedFaultType = FaultType.None;

            double deltaIaIc = DeltaAmplitudeIA / DeltaAmplitudeIC;
            if (1 / deltaIaIc > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.cTog;
                isTypeIndicated = true;
            }
            else if (deltaIaIc > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.aTog;
                isTypeIndicated = true;
            }
            else if (IsSuggested_cToaTogFault_ver_1())
            {
                suggestedFaultType = FaultType.cToaTog;
            }
            else if (IsSuggested_cToaTogFault_ver_2())
            {
                suggestedFaultType = FaultType.cToa;
            }
            else
            {
                suggestedFaultType = FaultType.cToa;
                isTypeIndicated = false;
            }

            return suggestedFaultType;
        }

        /// <summary>
        /// True when the C-A neutral phase difference is below the window's lower limit, the IC-IA
        /// current phase difference is strictly inside the current window, and both VAB-VA and
        /// VBC-VB differences are below the line-to-neutral limit. The values are signed after
        /// wrapping, so a large negative difference also counts as below.
        /// </summary>
        private bool IsSuggested_cToaTogFault_ver_2()
        {
            return DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT
                            && DeltaPhaseICtoIA < FaultCalcUtils.CURRENT_PHASE_DELTA_I_TO_I_UPPER_LIMIT
                            && DeltaPhaseICtoIA > FaultCalcUtils.CURRENT_PHASE_DELTA_I_TO_I_LOWER_LIMIT
                            && DeltaPhaseVABtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VLL_TO_VN_LIMIT
                            && DeltaPhaseVBCtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VLL_TO_VN_LIMIT;
        }

        /// <summary>
        /// True when all three neutral voltage phase differences lie inside the window. This is
        /// checked before ver_2, so it takes priority.
        /// </summary>
        private bool IsSuggested_cToaTogFault_ver_1()
        {
            return (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT);
        }

        /// <summary>
        /// C-A pattern: IC and IA are above the current threshold and IB is below it. VC and VA
        /// must be below the difference threshold and VB above it, while VCA is compared with the
        /// voltage threshold.
        /// </summary>
        private bool IsIcToIaFault(double iFaultLimit, double vFaultLimit, double vDiffFaultLimit)
        {
            return DeltaAmplitudeIC > iFaultLimit && DeltaAmplitudeIA > iFaultLimit && DeltaAmplitudeIB < iFaultLimit &&
                   DeltaAmplitudeVC < vDiffFaultLimit && DeltaAmplitudeVA < vDiffFaultLimit && DeltaAmplitudeVB > vDiffFaultLimit && DeltaAmplitudeVCA < vFaultLimit;
        }

        /// <summary>
        /// Wraps ten phase-difference properties once each and stores the results back. Every phase
        /// difference compared elsewhere in this class is among them.
        /// </summary>
        private void NormilizeAngles()
        {
            DeltaPhaseVAtoVB = NormilizeAngle(DeltaPhaseVAtoVB);
            DeltaPhaseVBtoVC = NormilizeAngle(DeltaPhaseVBtoVC);
            DeltaPhaseVCtoVA = NormilizeAngle(DeltaPhaseVCtoVA);
            DeltaPhaseIAtoIB = NormilizeAngle(DeltaPhaseIAtoIB);
            DeltaPhaseVBCtoVB = NormilizeAngle(DeltaPhaseVBCtoVB);
            DeltaPhaseVCAtoVA = NormilizeAngle(DeltaPhaseVCAtoVA);
            DeltaPhaseIBtoIC = NormilizeAngle(DeltaPhaseIBtoIC);
            DeltaPhaseVABtoVA = NormilizeAngle(DeltaPhaseVABtoVA);
            DeltaPhaseVCAtoVC = NormilizeAngle(DeltaPhaseVCAtoVC);
            DeltaPhaseICtoIA = NormilizeAngle(DeltaPhaseICtoIA);
        }

        /// <summary>
        /// Called only after IsIbToIcFault. IB dominance is tested before IC dominance, and both
        /// set the flag to true. Then the window test gives bTocTog and ver_2 gives bToc, leaving
        /// the flag unchanged. Only the last branch clears the flag.
        /// </summary>
        private FaultType CalculateBtoCSuggestedFault(ref bool isTypeIndicated)
        {
            FaultType suggestedFaultType = FaultType.None;
            double deltaIbIc = DeltaAmplitudeIB / DeltaAmplitudeIC;
            double deltaIcIb = 1 / deltaIbIc;

            if (deltaIbIc > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.bTog;
                isTypeIndicated = true;
            }
           else if (deltaIcIb > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.cTog;
                isTypeIndicated = true;
            }
            else if (IsSuggested_bTocTogFault_ver_1())
            {
                suggestedFaultType = FaultType.bTocTog;
            }
            else if (IsSuggested_bTocTogFault_ver_2())
            {
                suggestedFaultType = FaultType.bToc;
            }
            else
            {
                suggestedFaultType = FaultType.bToc;
                isTypeIndicated = false;
            }

            return suggestedFaultType;
        }

        /// <summary>
        /// B-C pattern: IB and IC are above the current threshold and IA is below it. VB and VC are
        /// below the voltage threshold and VA is above it. VBC is below the difference threshold.
        /// </summary>
        private bool IsIbToIcFault(double iFaultLimit, double vFaultLimit, double vDiffFaultLimit)
        {
            return DeltaAmplitudeIA < iFaultLimit && DeltaAmplitudeIB > iFaultLimit && DeltaAmplitudeIC > iFaultLimit &&
                   DeltaAmplitudeVA > vFaultLimit && DeltaAmplitudeVB < vFaultLimit && DeltaAmplitudeVC < vFaultLimit && DeltaAmplitudeVBC < vDiffFaultLimit;
        }

        /// <summary>
        /// Called only after IsIaToIbFault. IA dominance comes first, then IB dominance, then the
        /// window test (aTobTog), then ver_2 (aTob). None of these four branches assigns the flag,
        /// so it keeps its incoming value, which is true for the single call GetFaultType can make.
        /// Only the last branch sets it to false.
        /// </summary>
        private FaultType CalculateAtoBeSuggestedFault(ref bool isTypeIndicated)
        {
            FaultType suggestedFaultType;
            double deltaIaIb = DeltaAmplitudeIA / DeltaAmplitudeIB;
            double deltaIbIa = 1 / deltaIaIb;

            if (deltaIaIb > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.aTog;
            }
           else if (deltaIbIa > FaultCalcUtils.CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES)
            {
                suggestedFaultType = FaultType.bTog;
            }
            else if (IsSuggested_aTobTogFault_ver_1())
            {
                suggestedFaultType = FaultType.aTobTog;
            }
            else if (IsSuggested_aTobTogFault_ver_2())
            {
                suggestedFaultType = FaultType.aTob;
            }
            else
            {
                suggestedFaultType = FaultType.aTob;
                isTypeIndicated = false;
            }

            return suggestedFaultType;
        }

        /// <summary>
        /// True when the B-C neutral phase difference is below the window's lower limit and the
        /// IB-IC current phase difference is strictly inside the current window. Both VAB-VA and
        /// VCA-VC must also be below the line-to-neutral limit.
        /// </summary>
        private bool IsSuggested_bTocTogFault_ver_2()
        {
            return DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT
                            && DeltaPhaseIBtoIC < FaultCalcUtils.CURRENT_PHASE_DELTA_I_TO_I_UPPER_LIMIT
                            && DeltaPhaseIBtoIC > FaultCalcUtils.CURRENT_PHASE_DELTA_I_TO_I_LOWER_LIMIT
                            && DeltaPhaseVABtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VLL_TO_VN_LIMIT
                            && DeltaPhaseVCAtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VLL_TO_VN_LIMIT;
        }

        /// <summary>
        /// Three-window test on VA-VB, VB-VC and VC-VA. A pass gives bTocTog, and it is checked
        /// before ver_2.
        /// </summary>
        private bool IsSuggested_bTocTogFault_ver_1()
        {
            return (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT);
        }

        /// <summary>
        /// True when the A-B neutral phase difference is below the window's lower limit and the
        /// IA-IB current phase difference is strictly inside the current window. Both VBC-VB and
        /// VCA-VC must also be below the line-to-neutral limit.
        /// </summary>
        private bool IsSuggested_aTobTogFault_ver_2()
        {
            return DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT
                            && DeltaPhaseIAtoIB < FaultCalcUtils.CURRENT_PHASE_DELTA_I_TO_I_UPPER_LIMIT
                            && DeltaPhaseIAtoIB > FaultCalcUtils.CURRENT_PHASE_DELTA_I_TO_I_LOWER_LIMIT
                            && DeltaPhaseVBCtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VLL_TO_VN_LIMIT
                            && DeltaPhaseVCAtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VLL_TO_VN_LIMIT;
        }

        /// <summary>
        /// Three-window test on the neutral voltage phase differences. A pass gives aTobTog, and it
        /// is checked before ver_2.
        /// </summary>
        private bool IsSuggested_aTobTogFault_ver_1()
        {
            return (DeltaPhaseVAtoVB < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVAtoVB > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                DeltaPhaseVBtoVC < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVBtoVC > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT &&

                DeltaPhaseVCtoVA < FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT &&
                DeltaPhaseVCtoVA > FaultCalcUtils.VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT);
        }
        
        /// <summary>
        /// A-B pattern: IA and IB are above the current threshold and IC is below it. VA and VB are
        /// below the voltage threshold and VC is above it. VAB is below the difference threshold.
        /// </summary>
        private bool IsIaToIbFault(double currentFaultLimit, double voltagePhaseFaultLimit, double voltageDiffFaultLimit)
        {
            return DeltaAmplitudeIA > currentFaultLimit && DeltaAmplitudeIB > currentFaultLimit && DeltaAmplitudeIC < currentFaultLimit &&
                   DeltaAmplitudeVA < voltagePhaseFaultLimit && DeltaAmplitudeVB < voltagePhaseFaultLimit && DeltaAmplitudeVC > voltagePhaseFaultLimit && DeltaAmplitudeVAB < voltageDiffFaultLimit;
        }

        /// <summary>
        /// Applies at most one 360-degree shift. For example 270 becomes -90 and -200 becomes 160,
        /// while 180 and -180 stay as they are. 600 becomes 240, which is still above 180, because
        /// only one shift is made.
        /// </summary>
        private double NormilizeAngle(double norm)
        {
            if (norm > 180)
            {
                norm -= 360;
            }

            if (norm < -180)
            {
                norm += 360;
            }

            return norm;
        }

        /// <summary>
        /// C-to-ground pattern: only IC is above the current threshold, only VC is below the
        /// voltage threshold, and VAB is the only line-to-line delta above the difference
        /// threshold.
        /// </summary>
        private bool IsIcTogFault(double currentFaultLimit, double voltagePhaseFaultLimit, double voltageDiffFaultLimit)
        {
           return DeltaAmplitudeIA < currentFaultLimit && DeltaAmplitudeIB < currentFaultLimit && DeltaAmplitudeIC > currentFaultLimit &&
                   DeltaAmplitudeVA > voltagePhaseFaultLimit && DeltaAmplitudeVB > voltagePhaseFaultLimit && DeltaAmplitudeVC < voltagePhaseFaultLimit &&
                   DeltaAmplitudeVAB > voltageDiffFaultLimit && DeltaAmplitudeVBC < voltageDiffFaultLimit && DeltaAmplitudeVCA < voltageDiffFaultLimit;
        }

        /// <summary>
        /// B-to-ground pattern: only IB is above the current threshold, only VB is below the
        /// voltage threshold, and VCA is the only line-to-line delta above the difference
        /// threshold.
        /// </summary>
        private bool IsIbTogFault(double currentFaultLimit, double voltagePhaseFaultLowLimit, double voltageDiffLowFaultLimit)
        {
            return DeltaAmplitudeIA < currentFaultLimit && DeltaAmplitudeIB > currentFaultLimit && DeltaAmplitudeIC < currentFaultLimit &&
                                DeltaAmplitudeVA > voltagePhaseFaultLowLimit && DeltaAmplitudeVB < voltagePhaseFaultLowLimit && DeltaAmplitudeVC > voltagePhaseFaultLowLimit &&
                                DeltaAmplitudeVAB < voltageDiffLowFaultLimit && DeltaAmplitudeVBC < voltageDiffLowFaultLimit && DeltaAmplitudeVCA > voltageDiffLowFaultLimit;
        }

        /// <summary>
        /// A-to-ground pattern: only IA is above the current threshold, only VA is below the
        /// voltage threshold, and VBC is the only line-to-line delta above the difference
        /// threshold.
        /// </summary>
        private bool IsIaTogFault(double currentFaultLimit, double voltagePhaseFaultLowLimit, double voltageDiffFaultLowLimit)
        {
            return DeltaAmplitudeIA > currentFaultLimit && DeltaAmplitudeIB < currentFaultLimit && DeltaAmplitudeIC < currentFaultLimit &&
                                DeltaAmplitudeVA < voltagePhaseFaultLowLimit && DeltaAmplitudeVB > voltagePhaseFaultLowLimit && DeltaAmplitudeVC > voltagePhaseFaultLowLimit &&
                                DeltaAmplitudeVAB < voltageDiffFaultLowLimit && DeltaAmplitudeVBC > voltageDiffFaultLowLimit && DeltaAmplitudeVCA < voltageDiffFaultLowLimit;
        }
    }
}
