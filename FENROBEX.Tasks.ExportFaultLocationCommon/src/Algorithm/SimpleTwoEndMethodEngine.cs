/*
 * Estimates where a fault lies on a line from phasors measured at both ends, S (SourceData) and R
 * (RData). For each detected fault, CalulateDistanceVector walks the sample range the two ends
 * share. It sends each index to a single-section or multi-section solver, chosen by how many
 * impedance entries the container holds, and stores a distance and a resistance value per time
 * stamp on the fault event. Both solvers equate the magnitude of the fault-point voltage as seen
 * from each end, and fall back to a linear two-end formula when the quadratic root leaves the
 * range 0 to 1. All inputs and outputs pass through the inherited DataContainer.
 */
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm
{
    public class SimpleTwoEndMethodEngine : BaseAlgorithmEngine
    {
        #region  CTOR

        public SimpleTwoEndMethodEngine(Func<FENROBEXRequest, FENROBEXResponse> reqFunc, FaultDataContainer dataContainery)
           : base(reqFunc, dataContainery)
        {
        }
        #endregion
        #region Abstract and altered methods
        /// <summary>
        /// Fills ResultVector and ResistanceVector of each entry in DetectedFaults with one tuple
        /// per shared sample index. The solvers read the container's sequence vectors at that
        /// index, so those vectors at both ends must be at least as long as the shorter of the two
        /// time vectors.
        /// </summary>
        public override void CalulateDistanceVector()
        {
            foreach (var fEvent in DataContainer.DetectedFaults)
            {
                var resultVector = new List<Tuple<double, PQZDateTime>>();
                var resistanceVector = new List<Tuple<double, PQZDateTime>>();
                // Samples beyond the shorter end's time vector are skipped: with 100 S stamps and
                // 98 R stamps, indexes 0 to 97 are solved and the last two S samples get no
                // result.
                var maxCount = Math.Min(DataContainer.SourceData.CommonTimeVector.Count, DataContainer.RData.CommonTimeVector.Count);
                for (int i = 0; i < maxCount; i++)
                {
                    double resistance = 0.0;
                    double result = 0.0;
                    // Exactly one impedance entry selects the single-section solver. Any other
                    // count, including zero, goes to the multi-section solver, which indexes the
                    // list with MultiSectionFaultIndex.
                    if (DataContainer.LineImpedances.Count == 1)
                    {
                        result = CalculateDistanceSingleSection(i, fEvent, out resistance);
                        // The stored resistance is the one AlgorithmUtils derives from the
                        // distance just computed, and it replaces the value the solver wrote to
                        // its out argument.
                        resistance = AlgorithmUtils.CalculateResistanceSingleSection(i, fEvent, result, DataContainer);
                    }
                    else
                    {
                        result = CalculateDistanceMultiSection(i, fEvent, out resistance);
                        resistance = AlgorithmUtils.CalculateResistanceMultiSection(i, fEvent, DataContainer.MultiSectionFaultIndex, result, DataContainer);
                    }
                    // Both tuples carry the S-side stamp at index i, although R samples at the
                    // same index also fed the computation.
                    resultVector.Add(new Tuple<double, PQZDateTime>(result, DataContainer.SourceData.CommonTimeVector[i]));
                    resistanceVector.Add(new Tuple<double, PQZDateTime>(resistance, DataContainer.SourceData.CommonTimeVector[i]));
                }
                fEvent.ResultVector = resultVector;
                fEvent.ResistanceVector = resistanceVector;
                // The container holds a single vector, so after the loop it keeps the resistance
                // vector of the last fault in DetectedFaults.
                DataContainer.ResistanceVector = resistanceVector;
            }
        }

        /// <summary>
        /// Solves one sample for a line made of several sections. The end voltages are replaced by
        /// values at the ends of the section at MultiSectionFaultIndex, and the same quadratic as
        /// in the single-section case is then solved with that section's Z1. The returned value is
        /// therefore a fraction of that section, not of the whole line. The out resistance comes
        /// from SetResistance with an S-side phase current and voltage chosen by fault type.
        /// </summary>
        private double CalculateDistanceMultiSection(int sampleCount, FaultEvent fEvent, out double resistance)
        {
            resistance = 0.0;
            var sI2 = DataContainer.SourceData.I2Vector[sampleCount];
            var sI1 = DataContainer.SourceData.I1Vector[sampleCount];
            var rI2 = DataContainer.RData.I2Vector[sampleCount];
            var rI1 = DataContainer.RData.I1Vector[sampleCount];
            var sV2 = DataContainer.SourceData.V2Vector[sampleCount];
            var rV2 = DataContainer.RData.V2Vector[sampleCount];
            var sV1 = DataContainer.SourceData.V1Vector[sampleCount];
            var rV1 = DataContainer.RData.V1Vector[sampleCount];

            // For these two fault types, both ends use the I1 and V1 samples in place of I2 and
            // V2. Everything below, including the section voltage lists, is then built from the 1
            // vectors.
            if (fEvent.FaultType == FaultType.aTobTocTog || fEvent.FaultType == FaultType.aTobToc)
            {
                sI2 = sI1;
                rI2 = rI1;
                sV2 = sV1;
                rV2 = rV1;
            }

            // Phase A values feed SetResistance for aTog, aTob, aTobTog, aTobToc and aTobTocTog;
            // phase B for bTog, bToc and bTocTog; phase C for cTog, cToa and cToaTog. None and any
            // unlisted type leave resistance at 0.
            switch (fEvent.FaultType)
            {
                case FaultType.aTog:
                    resistance = SetResistance(DataContainer.SourceData.IAVector[sampleCount], DataContainer.SourceData.VAVector[sampleCount]);
                    break;
                case FaultType.bTog:
                    resistance = SetResistance(DataContainer.SourceData.IBVector[sampleCount], DataContainer.SourceData.VBVector[sampleCount]);
                    break;
                case FaultType.cTog:
                    resistance = SetResistance(DataContainer.SourceData.ICVector[sampleCount], DataContainer.SourceData.VCVector[sampleCount]);
                    break;
                case FaultType.aTob:
                    resistance = SetResistance(DataContainer.SourceData.IAVector[sampleCount], DataContainer.SourceData.VAVector[sampleCount]);
                    break;
                case FaultType.bToc:
                    resistance = SetResistance(DataContainer.SourceData.IBVector[sampleCount], DataContainer.SourceData.VBVector[sampleCount]);
                    break;
                case FaultType.cToa:
                    resistance = SetResistance(DataContainer.SourceData.ICVector[sampleCount], DataContainer.SourceData.VCVector[sampleCount]);
                    break;
                case FaultType.aTobTog:
                    resistance = SetResistance(DataContainer.SourceData.IAVector[sampleCount], DataContainer.SourceData.VAVector[sampleCount]);
                    break;
                case FaultType.bTocTog:
                    resistance = SetResistance(DataContainer.SourceData.IBVector[sampleCount], DataContainer.SourceData.VBVector[sampleCount]);
                    break;
                case FaultType.cToaTog:
                    resistance = SetResistance(DataContainer.SourceData.ICVector[sampleCount], DataContainer.SourceData.VCVector[sampleCount]);
                    break;
                case FaultType.aTobToc:
                    resistance = SetResistance(DataContainer.SourceData.IAVector[sampleCount], DataContainer.SourceData.VAVector[sampleCount]);
                    break;
                case FaultType.aTobTocTog:
                    resistance = SetResistance(DataContainer.SourceData.IAVector[sampleCount], DataContainer.SourceData.VAVector[sampleCount]);
                    break;
                case FaultType.None:
                    break;
                default:
                    break;
            }

            // Builds per-section voltage lists from S toward R and from R toward S, each from its
            // own end's voltage and current after any swap above.
            var VSiList = AlgorithmUtils.CreateSectionVoltagesFromSToR(DataContainer, sV2, sI2);
            var VRiList = AlgorithmUtils.CreateVoltageSectionsFomRToS(DataContainer, rV2, rI2);
            var zSeqSectionEndList = new List<Complex>();

            Complex zSeqSectionEnd = Complex.Zero;

            foreach (var item in DataContainer.LineImpedances)
            {
                zSeqSectionEnd += item.Z1;
                zSeqSectionEndList.Add(zSeqSectionEnd);
            }

            // Item1 of the S-side entry and Item2 of the R-side entry at the fault index become
            // the two end voltages. sI2 and rI2 keep their values from the line ends.
            sV2 = VSiList[DataContainer.MultiSectionFaultIndex].Item1;
            rV2 = VRiList[DataContainer.MultiSectionFaultIndex].Item2;
            var lineImp = DataContainer.LineImpedances[DataContainer.MultiSectionFaultIndex].Z1;
            var D = (sV2 - rV2 + rI2 * lineImp) / (lineImp * (rI2 + sI2));

            Complex a, b, c, caseOne, caseTwo;

            // a, b and c set up |a - d·b| = |rI2|·|c + d·Z|, which equals |sV2 - d·Z·sI2| = |rV2 -
            // (1 - d)·Z·rI2|. A fault at fraction d has the same voltage magnitude whether
            // computed from the S end or the R end. Using magnitudes turns the complex equation
            // into a real quadratic in d.
            a = sV2;
            b = sI2 * lineImp;
            c = ((rV2 / rI2) - lineImp);

            caseOne = lineImp;
            caseTwo = lineImp;

            var zr = a.Real;
            var zi = a.Imaginary;
            var fr = b.Real;
            var fi = b.Imaginary;
            var kr = c.Real;
            var ki = c.Imaginary;
            var cor = caseOne.Real;
            var coi = caseOne.Imaginary;
            var co2r = caseTwo.Real;
            var co2i = caseTwo.Imaginary;
            // Expanding both squared magnitudes gives ar·d² + br·d + cr = 0, where zr·fr + zi·fi
            // is Re(a·conj(b)) and kr·cor + ki·coi is Re(c·conj(Z)).
            var ar = (fr * fr) + (fi * fi) - ((rI2.Magnitude * rI2.Magnitude) * (cor * cor + coi * coi));
            var br = -2 * (zr * fr + zi * fi) - 2 * ((rI2.Magnitude * rI2.Magnitude) * (kr * cor + ki * coi));
            var cr = zr * zr + zi * zi - ((rI2.Magnitude * rI2.Magnitude) * (kr * kr + ki * ki));

            var o = AlgorithmUtils.SolveEquitation(ar, br, cr);

            // A root inside 0 to 1 is accepted. Otherwise the complex equation sV2 - d·Z·sI2 = rV2
            // - (1 - d)·Z·rI2 is solved directly for d, and its real part is returned.
            if (o >= 0 && o <= 1)
                return o;
            else
                return (((sV2 - rV2) + (rI2 * lineImp)) / (lineImp * (sI2 + rI2))).Real;
        }

        /// <summary>
        /// Solves one sample for a single-section line with the first impedance entry's Z1. It uses
        /// the same magnitude equation and fallback as the multi-section solver, without section
        /// voltages, and leaves the out resistance at 0.
        /// </summary>
        private double CalculateDistanceSingleSection(int sampleCount, FaultEvent fEvent, out double resistance)
        {
            resistance = 0.0;

            var sI2 = DataContainer.SourceData.I2Vector[sampleCount];
            var sI1 = DataContainer.SourceData.I1Vector[sampleCount];
            var rI2 = DataContainer.RData.I2Vector[sampleCount];
            var rI1 = DataContainer.RData.I1Vector[sampleCount];
            var sV2 = DataContainer.SourceData.V2Vector[sampleCount];
            var rV2 = DataContainer.RData.V2Vector[sampleCount];
            var sV1 = DataContainer.SourceData.V1Vector[sampleCount];
            var rV1 = DataContainer.RData.V1Vector[sampleCount];

            // Same substitution of the 1 vectors as in the multi-section solver.
            if (fEvent.FaultType == FaultType.aTobTocTog || fEvent.FaultType == FaultType.aTobToc)
            {
                sI2 = sI1;
                rI2 = rI1;
                sV2 = sV1;
                rV2 = rV1;
            }

            var lineImp = DataContainer.LineImpedances.First().Z1;

            Complex a, b, c, caseOne, caseTwo;
            a = sV2;
            b = sI2 * lineImp;
            c = ((rV2 / rI2) - lineImp);

            caseOne = lineImp;
            caseTwo = lineImp;

            var zr = a.Real;
            var zi = a.Imaginary;
            var fr = b.Real;
            var fi = b.Imaginary;
            var kr = c.Real;
            var ki = c.Imaginary;
            var cor = caseOne.Real;
            var coi = caseOne.Imaginary;
            var co2r = caseTwo.Real;
            var co2i = caseTwo.Imaginary;

            var ar = (fr * fr) + (fi * fi) - ((rI2.Magnitude * rI2.Magnitude) * (cor * cor + coi * coi));
            var br = -2 * (zr * fr + zi * fi) - 2 * ((rI2.Magnitude * rI2.Magnitude) * (kr * cor + ki * coi));
            var cr = zr * zr + zi * zi - ((rI2.Magnitude * rI2.Magnitude) * (kr * kr + ki * ki));

            var o = AlgorithmUtils.SolveEquitation(ar, br, cr);

            // Fallback example: Z1 = 10, sV2 = 6, rV2 = 4 and sI2 = rI2 = 1 give ((6 - 4) + 10) /
            // (10·2) = 0.6. As a check, 6 - 0.6·10·1 = 0 and 4 - 0.4·10·1 = 0, so both ends agree
            // on the fault voltage. The fallback is not clamped, so values outside 0 to 1 pass
            // through.
            if (o >= 0 && o <= 1)
                return o;
            else
            {
                var zLine = DataContainer.LineImpedances.First().Z1;
                return (((sV2 - rV2) + (rI2 * zLine)) / (zLine * (sI2 + rI2))).Real;
            }
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Computes one distance per cycle directly from phase waveforms instead of the container's
        /// sequence vectors. It requests six waveforms per end over the window and turns each cycle
        /// into phasors, then derives sequence components. It solves the same two-end equation as
        /// the single-section solver and adds one tuple per cycle to currentResult. currentResult
        /// is assigned before any request, so every early return leaves an empty list rather than
        /// null.
        /// </summary>
        private void CalculateValues(PQZDateTime currentStartTime, PQZDateTime currentEndTime, FaultType faultType, out List<Tuple<double, PQZDateTime>> currentResult)
        {
            currentResult = new List<Tuple<double, PQZDateTime>>();
            #region getting data record
            MeasurementParameterAndValues VAsParameter, VBsParameter, VCsParameter;
            MeasurementParameterAndValues IAsParameter, IBsParameter, ICsParameter;
            var sVA = CreateWaveform(PhaseMeasurementEnum.UV1N, DataContainer.SourceMeasurementPoint.Feeder);
            var sVB = CreateWaveform(PhaseMeasurementEnum.UV2N, DataContainer.SourceMeasurementPoint.Feeder);
            var sVC = CreateWaveform(PhaseMeasurementEnum.UV3N, DataContainer.SourceMeasurementPoint.Feeder);
            var sIA = CreateWaveform(PhaseMeasurementEnum.I1, DataContainer.SourceMeasurementPoint.Feeder);
            var sIB = CreateWaveform(PhaseMeasurementEnum.I2, DataContainer.SourceMeasurementPoint.Feeder);
            var sIC = CreateWaveform(PhaseMeasurementEnum.I3, DataContainer.SourceMeasurementPoint.Feeder);
            var parameters = new List<MeasurementParameterBase>() { sIA, sIB, sIC, sVA, sVB, sVC };
            var sDataResult = GetMeasurementParameters(currentStartTime,
                                                     currentEndTime,
                                                     DataContainer.SourceMeasurementPoint.ID,
                                                     DataContainer.SourceMeasurementPoint.Feeder,
                                                     CalculationTypeEnum.WaveForm,
                                                     parameters);

            // A waveform missing from the S-side response ends the method with the empty result.
            // The R side is checked the same way below, so results appear only when all twelve
            // waveforms are present.
            if (!sDataResult.Item1.MeasurementContainer.TryGetValue(sVA, out VAsParameter))
                return;
            if (!sDataResult.Item1.MeasurementContainer.TryGetValue(sVB, out VBsParameter))
                return;
            if (!sDataResult.Item1.MeasurementContainer.TryGetValue(sVC, out VCsParameter))
                return;
            if (!sDataResult.Item1.MeasurementContainer.TryGetValue(sIA, out IAsParameter))
                return;
            if (!sDataResult.Item1.MeasurementContainer.TryGetValue(sIB, out IBsParameter))
                return;
            if (!sDataResult.Item1.MeasurementContainer.TryGetValue(sIC, out ICsParameter))
                return;
            MeasurementParameterAndValues VArParameter, VBrParameter, VCrParameter;
            MeasurementParameterAndValues IArParameter, IBrParameter, ICrParameter;
            var rVA = CreateWaveform(PhaseMeasurementEnum.UV1N, DataContainer.RMeasurementPoint.Feeder);
            var rVB = CreateWaveform(PhaseMeasurementEnum.UV2N, DataContainer.RMeasurementPoint.Feeder);
            var rVC = CreateWaveform(PhaseMeasurementEnum.UV3N, DataContainer.RMeasurementPoint.Feeder);
            var rIA = CreateWaveform(PhaseMeasurementEnum.I1, DataContainer.RMeasurementPoint.Feeder);
            var rIB = CreateWaveform(PhaseMeasurementEnum.I2, DataContainer.RMeasurementPoint.Feeder);
            var rIC = CreateWaveform(PhaseMeasurementEnum.I3, DataContainer.RMeasurementPoint.Feeder);
            parameters = new List<MeasurementParameterBase>() { rIA, rIB, rIC, rVA, rVB, rVC };
            var rDataResult = GetMeasurementParameters(currentStartTime,
                                                     currentEndTime,
                                                     DataContainer.RMeasurementPoint.ID,
                                                     DataContainer.RMeasurementPoint.Feeder,
                                                     CalculationTypeEnum.WaveForm,
                                                     parameters);


            if (!rDataResult.Item1.MeasurementContainer.TryGetValue(rVA, out VArParameter))
                return;
            if (!rDataResult.Item1.MeasurementContainer.TryGetValue(rVB, out VBrParameter))
                return;
            if (!rDataResult.Item1.MeasurementContainer.TryGetValue(rVC, out VCrParameter))
                return;
            if (!rDataResult.Item1.MeasurementContainer.TryGetValue(rIA, out IArParameter))
                return;
            if (!rDataResult.Item1.MeasurementContainer.TryGetValue(rIB, out IBrParameter))
                return;
            if (!rDataResult.Item1.MeasurementContainer.TryGetValue(rIC, out ICrParameter))
                return;
            #endregion
            // The samples-per-cycle count comes from the R-side phase A voltage and is then used
            // as the step and window for every waveform at both ends, S side included.
            var count = GetNumberOfSamplesPerCycleFromWaveform(VArParameter.MeasurementValues, rDataResult.Item1.StartTime, rDataResult.Item1.EndTime);

            // a and a2 are the unit phasors at 120° and 240°, each part rounded to five decimals;
            // for example a = -0.5 + 0.86603j.
            var a = new Complex(Math.Round(Math.Cos(2 * Math.PI / 3), 5), Math.Round(Math.Sin(2 * Math.PI / 3), 5));
            var a2 = new Complex(Math.Round(Math.Cos(4 * Math.PI / 3), 5), Math.Round(Math.Sin(4 * Math.PI / 3), 5));
            var sqrt = Math.Sqrt(2.0);

            var s_a1List = new List<Complex>();
            var s_a2List = new List<Complex>();
            var r_a1List = new List<Complex>();
            var r_a2List = new List<Complex>();

            var v1List = new List<Complex>();
            var v2List = new List<Complex>();
            var v1rList = new List<Complex>();
            var v2rList = new List<Complex>();

            // Steps one cycle at a time through the R-side phase A current samples. Because the
            // test is i + count < Count, a trailing partial cycle, or a full cycle that ends
            // exactly at the last sample, is skipped. With 64 samples per cycle and 200 samples, i
            // takes 0, 64 and 128.
            for (int i = 0; i + count < IArParameter.MeasurementValues.Count; i += count)
            {
                Complex Is = Complex.Zero;
                double resistance = 0.0;

                var VAr = BaseAlgorithmEngine.CalculateValue(VArParameter, i, resistance, count, true);
                var VBr = BaseAlgorithmEngine.CalculateValue(VBrParameter, i, resistance, count, true);
                var VCr = BaseAlgorithmEngine.CalculateValue(VCrParameter, i, resistance, count, true);

                var VAs = BaseAlgorithmEngine.CalculateValue(VAsParameter, i, resistance, count, true);
                var VBs = BaseAlgorithmEngine.CalculateValue(VBsParameter, i, resistance, count, true);
                var VCs = BaseAlgorithmEngine.CalculateValue(VCsParameter, i, resistance, count, true);

                var IAr = BaseAlgorithmEngine.CalculateValue(IArParameter, i, resistance, count, true);
                var IBr = BaseAlgorithmEngine.CalculateValue(IBrParameter, i, resistance, count, true);
                var ICr = BaseAlgorithmEngine.CalculateValue(ICrParameter, i, resistance, count, true);

                var IAs = BaseAlgorithmEngine.CalculateValue(IAsParameter, i, resistance, count, true);
                var IBs = BaseAlgorithmEngine.CalculateValue(IBsParameter, i, resistance, count, true);
                var ICs = BaseAlgorithmEngine.CalculateValue(ICsParameter, i, resistance, count, true);

                // Symmetrical-component transform: v1 and ia1 are the positive-sequence phasors of
                // each end, and v2 and ia2 the negative-sequence phasors.
                var v1_s = (VAs + a * VBs + a2 * VCs) / 3;
                var v2_s = (VAs + a2 * VBs + a * VCs) / 3;
                var v1_r = (VAr + a * VBr + a2 * VCr) / 3;
                var v2_r = (VAr + a2 * VBr + a * VCr) / 3;

                v1List.Add(v1_s);
                v2List.Add(v2_s);
                v1rList.Add(v1_r);
                v2rList.Add(v2_r);

                var ia1_s = (IAs + a * IBs + a2 * ICs) / 3;
                var ia2_s = (IAs + a2 * IBs + a * ICs) / 3;
                var ia1_r = (IAr + a * IBr + a2 * ICr) / 3;
                var ia2_r = (IAr + a2 * IBr + a * ICr) / 3;

                s_a1List.Add(ia1_s);
                s_a2List.Add(ia2_s);
                r_a1List.Add(ia1_r);
                r_a2List.Add(ia2_r);

                // && binds tighter than ||, so the swap happens when any one of the four pairs has
                // a negative-sequence magnitude below 1 and a positive-to-negative ratio above
                // 100. All four negative-sequence values are then replaced. For example |ia2_s| =
                // 0.5 with |ia1_s| = 80 gives a ratio of 160 and triggers it. A zero magnitude
                // with a nonzero numerator gives an infinite ratio and also triggers it.
                if (ia2_s.Magnitude < 1.0 && ia1_s.Magnitude / ia2_s.Magnitude > 100.0 || ia2_r.Magnitude < 1.0 && ia1_r.Magnitude / ia2_r.Magnitude > 100.0 ||
                    v2_s.Magnitude < 1.0 && v1_s.Magnitude / v2_s.Magnitude > 100.0 || v2_r.Magnitude < 1.0 && v1_r.Magnitude / v2_r.Magnitude > 100.0)
                {
                    ia2_s = ia1_s;
                    ia2_r = ia1_r;
                    v2_s = v1_s;
                    v2_r = v1_r;
                }

                // The first impedance entry is used for every cycle, so the whole line is treated
                // as one section here.
                var lineImp = DataContainer.LineImpedances.First().Z1;

                Complex a1, b1, c1, caseOne, caseTwo;
                a1 = v2_s;
                b1 = ia2_s * lineImp;
                c1 = ((v2_r / ia2_r) - lineImp);

                caseOne = lineImp;
                caseTwo = lineImp;

                var zr = a1.Real;
                var zi = a1.Imaginary;
                var fr = b1.Real;
                var fi = b1.Imaginary;
                var kr = c1.Real;
                var ki = c1.Imaginary;
                var cor = caseOne.Real;
                var coi = caseOne.Imaginary;
                var co2r = caseTwo.Real;
                var co2i = caseTwo.Imaginary;

                // Same quadratic coefficients as in the single-section solver, with the R-side
                // negative-sequence current magnitude standing in for |rI2|.
                var ar = (fr * fr) + (fi * fi) - ((ia2_r.Magnitude * ia2_r.Magnitude) * (cor * cor + coi * coi));
                var br = -2 * (zr * fr + zi * fi) - 2 * ((ia2_r.Magnitude * ia2_r.Magnitude) * (kr * cor + ki * coi));
                var cr = zr * zr + zi * zi - ((ia2_r.Magnitude * ia2_r.Magnitude) * (kr * kr + ki * ki));

                var o1 = AlgorithmUtils.SolveEquitation(ar, br, cr);

                // Each result is stamped with the R-side time stamp at the cycle's first sample.
                if (o1 >= 0.0 && o1 <= 1.0)
                    currentResult.Add(new Tuple<double, PQZDateTime>(o1, rDataResult.Item1.DataTimeStamps[i]));
                else
                {
                    var z = DataContainer.LineImpedances.First().Z1;
                    // Same fallback as in the single-section solver: the real part of the complex
                    // two-end solution, stored even when it lies outside 0 to 1.
                    var d = (((v2_s - v2_r) + (ia2_r * z)) / (z * (ia2_s + ia2_r))).Real;
                    currentResult.Add(new Tuple<double, PQZDateTime>(d, rDataResult.Item1.DataTimeStamps[i]));
                }
            }
        }

        private static void DebugPrint(List<Complex> I1s_list, string caption)
        {

            foreach (var item in I1s_list)
            {
            }
        }

        #endregion
    }
}
