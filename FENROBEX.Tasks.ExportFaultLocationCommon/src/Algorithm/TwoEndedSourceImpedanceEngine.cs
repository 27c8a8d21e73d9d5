/*
 * Estimates, for each detected fault and each sample, where the fault lies as a multiple of the
 * first line section's Z1, using measurements from a source (S) end and a remote (R) end, and
 * builds a matching fault-resistance vector. CalulateDistanceVector walks the sample indexes that
 * both ends share, calls CalculateDistance for each one, and passes each distance to
 * AlgorithmUtils to get the resistance. CalculateDistance first solves a quadratic that balances
 * current-times-impedance magnitudes at the two ends, and uses a linear voltage-drop formula when
 * that answer is not accepted. CalculateValues runs the same two steps once per cycle, on
 * waveforms it requests itself through the base class.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm
{
    /// <summary>
    /// Builds on BaseAlgorithmEngine, which supplies DataContainer, CreateWaveform,
    /// GetMeasurementParameters and the per-cycle helpers used below.
    /// </summary>
    public class TwoEndedSourceImpedanceEngine : BaseAlgorithmEngine
    {
        /// <summary>
        /// The request function and the container are passed to the base class as they are, and no
        /// state of this class's own is set up.
        /// </summary>
        public TwoEndedSourceImpedanceEngine(Func<FENROBEXRequest, FENROBEXResponse> reqFunc, FaultDataContainer container) : base(reqFunc, container)
        {
        }

        /// <summary>
        /// Goes through every fault in DetectedFaults and replaces its ResultVector and
        /// ResistanceVector with new lists that hold one entry per sample index.
        /// </summary>
        public override void CalulateDistanceVector()
        {
            foreach (var fault in DataContainer.DetectedFaults)
            {
                List<Tuple<double, TelroLor.PQZDateTime>> resultValues = new List<Tuple<double, TelroLor.PQZDateTime>>();
                List<Tuple<double, TelroLor.PQZDateTime>> resistanceValues = new List<Tuple<double, TelroLor.PQZDateTime>>();

                int index = 0;
                // Only indexes present in both time vectors are used: with 500 source and 480
                // remote timestamps, samples 0 to 479 are processed. CalculateDistance indexes the
                // current and voltage vectors of both ends directly, so each of them must hold at
                // least this many entries.
                int numberOfSamples = Math.Min(DataContainer.SourceData.CommonTimeVector.Count, DataContainer.RData.CommonTimeVector.Count);
                for (index = 0; index < numberOfSamples; index++)
                {
                    double resisance = 0.0;
                    // CalculateDistance always sets its out resistance to 0.0, so the real value
                    // comes from the AlgorithmUtils call chosen below by the number of line
                    // sections.
                    var result = CalculateDistance(index, out resisance, fault.FaultType);
                    // Each distance is stamped with the source end's timestamp at the same index.
                    resultValues.Add(new Tuple<double, TelroLor.PQZDateTime>(result, DataContainer.SourceData.CommonTimeVector[index]));

                    if (DataContainer.LineImpedances.Count == 1)
                    {
                        resisance = AlgorithmUtils.CalculateResistanceSingleSection(index, fault, result, DataContainer);
                    }
                    else if (DataContainer.LineImpedances.Count > 1)
                    {
                        // With more than one section, the helper also receives
                        // MultiSectionFaultIndex from the container.
                        resisance = AlgorithmUtils.CalculateResistanceMultiSection(
                            index, 
                            fault, 
                            DataContainer.MultiSectionFaultIndex, 
                            result, 
                            DataContainer);
                    }
                    resistanceValues.Add(new Tuple<double, TelroLor.PQZDateTime>(resisance, DataContainer.SourceData.CommonTimeVector[index]));
                }

                fault.ResultVector = resultValues;
                fault.ResistanceVector = resistanceValues;
                // The container-level ResistanceVector is overwritten for every fault, so after
                // the loop it refers to the last fault's list.
                DataContainer.ResistanceVector = resistanceValues;
            }
        }

        /// <summary>
        /// Returns the fault position for one sample as a multiple of the first section's Z1,
        /// counted from the source end: 0 is the source end and 1 is the far end of that section.
        /// </summary>
        private double CalculateDistance(int sampleCount, out double resistance, FaultType fType)
        {
            double aCoef = 0.0;
            double bCoef = 0.0;
            double cCoef = 0.0;

            double aAddReal = 0.0;
            double bAddReal = 0.0;
            double cAddReal = 0.0;

            double aAddImag = 0.0;
            double bAddImag = 0.0;
            double cAddImag = 0.0;

            double a1BetweenAddReal = 0.0;
            double a1BetweenAddImag = 0.0;

            resistance = 0.0;

            // I1sh takes the source end's I2Vector sample and I2sh takes its I1Vector sample,
            // while the remote pair keeps matching names. The first group feeds the quadratic, and
            // the second group is swapped in by the fallback below.
            var I1sh = DataContainer.SourceData.I2Vector[sampleCount];
            var I2sh = DataContainer.SourceData.I1Vector[sampleCount];

            var I2r = DataContainer.RData.I2Vector[sampleCount];
            var I1r = DataContainer.RData.I1Vector[sampleCount];

            var V2sh = DataContainer.SourceData.V2Vector[sampleCount];
            var V2r = DataContainer.RData.V2Vector[sampleCount];

            var V1sh = DataContainer.SourceData.V1Vector[sampleCount];
            var V1r = DataContainer.RData.V1Vector[sampleCount];

            var zs1 = DataContainer.SImpedance.Z1;
            var zr1 = DataContainer.RImpedance.Z1;
            var z11kl = DataContainer.LineImpedances.First().Z1;

            // A1 = Is·Zs, A2 = Is·Z and A3 = Zr + Z are split into real and imaginary parts so
            // that the coefficients below can be written as dot products.
            var A1 = I1sh * zs1;
            aAddReal = A1.Real;
            aAddImag = A1.Imaginary;

            var A2 = I1sh * z11kl;
            bAddReal = A2.Real;
            bAddImag = A2.Imaginary;
            var A3 = zr1 + z11kl;
            cAddReal = A3.Real;
            cAddImag = A3.Imaginary;

            a1BetweenAddReal = z11kl.Real;
            a1BetweenAddImag = z11kl.Imaginary;

            // The coefficients expand |Is·(Zs + x·Z)|² = |Ir|²·|Zr + Z − x·Z|². Example with Zs =
            // Zr = Z = 1, |Is| = 1 and |Ir| = 2: a = 3, b = −18, c = 15, and the roots are 1 and
            // 5; SolveEquitation decides which root is returned.
            double E1r2 = I2r.Magnitude * I2r.Magnitude;
            aCoef = E1r2 * (a1BetweenAddReal * a1BetweenAddReal + a1BetweenAddImag * a1BetweenAddImag) - (bAddReal * bAddReal + bAddImag * bAddImag);
            bCoef = -2.0F * I2r.Magnitude * I2r.Magnitude * (cAddReal * a1BetweenAddReal + cAddImag * a1BetweenAddImag) - 2 * (aAddReal * bAddReal + aAddImag * bAddImag);
            cCoef = I2r.Magnitude * I2r.Magnitude * (cAddReal * cAddReal + cAddImag * cAddImag) - (aAddReal * aAddReal + aAddImag * aAddImag);

            // When both currents are below 1 in magnitude, the quadratic result is not accepted
            // and the fallback is taken, even if the result lies in 0..1.
            bool isFaultOnKL = false;
            if (I2r.Magnitude < 1 && I1sh.Magnitude < 1)
            {
                isFaultOnKL = true;
            }

            double result = AlgorithmUtils.SolveEquitation(aCoef, bCoef, cCoef);

            if ((result >= 0 && result <= 1) && isFaultOnKL == false)
            {
                return result;
            }
            else
            {
                // The second current and voltage group replaces the first when both currents were
                // small or the root exceeded 1. A negative root with normal currents keeps the
                // first group for the fallback.
                if (isFaultOnKL ||
                    result > 1)
                {
                    // вычисляем для прямой последовательности
                    I1sh = I2sh;
                    I2r = I1r;
                    V2sh = V1sh;
                    V2r = V1r;
                }

                // Solves Vs − x·Z·Is = Vr − (1 − x)·Z·Ir for x, which equates the fault-point
                // voltage seen from each end. Only the real part is returned, and it is not
                // clamped to 0..1. Example: Vs − Vr = 0.5, Is = Ir = 1 and Z = 1 give (0.5 + 1) /
                // 2 = 0.75.
                var l2 = (((V2sh - V2r) + (I2r * DataContainer.LineImpedances.First().Z1)) / (DataContainer.LineImpedances.First().Z1 * (I2r + I1sh)));
                return l2.Real;
            }
        }

        /// <summary>
        /// A per-cycle variant that fetches its own PCC waveforms for both ends over the given time
        /// span and fills currentResult with one distance per full cycle, timestamped from the
        /// remote end's data. A missing parameter or an exception ends it early and leaves whatever
        /// was already added.
        /// </summary>
        private void CalculateValues(TelroLor.PQZDateTime currentStartTime, 
                                     TelroLor.PQZDateTime currentEndTime,
                                     out List<Tuple<double, TelroLor.PQZDateTime>> currentResult)
        {
            currentResult = new List<Tuple<double, TelroLor.PQZDateTime>>();
            try
            {

                // The six source-end waveforms are requested in one batch, and each TryGetValue
                // below must find its parameter, or the method returns with an empty list.
                var parameterItemIU1 = CreateWaveform(PhaseMeasurementEnum.PosDir_Current, DataContainer.SourceMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemIU2 = CreateWaveform(PhaseMeasurementEnum.NegDir_Current, DataContainer.SourceMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemIU0 = CreateWaveform(PhaseMeasurementEnum.ZeroSequenceCurrent, DataContainer.SourceMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemUsrU1 = CreateWaveform(PhaseMeasurementEnum.UI1, DataContainer.SourceMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemUsrU2 = CreateWaveform(PhaseMeasurementEnum.UI2, DataContainer.SourceMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemUsrU0 = CreateWaveform(PhaseMeasurementEnum.UI3, DataContainer.SourceMeasurementPoint.Feeder, CalculationBase.PCCValues);

                List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>
                    {
                       parameterItemIU1,
                       parameterItemIU2,
                       parameterItemIU0,
                       parameterItemUsrU1,
                       parameterItemUsrU2,
                       parameterItemUsrU0,
                    };

                var tupleA = GetMeasurementParameters(currentStartTime,
                    currentEndTime,
                    DataContainer.SourceMeasurementPoint.ID,
                    DataContainer.SourceMeasurementPoint.Feeder,
                    CalculationTypeEnum.PQPCC,
                    parameters);

                MeasurementParameterAndValues yCU1, yCU2, yCU0, yUsrU1, yUsrU2, yUsrU0;
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemIU1, out yCU1)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemIU2, out yCU2)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemIU0, out yCU0)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemUsrU1, out yUsrU1)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemUsrU2, out yUsrU2)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemUsrU0, out yUsrU0)) { return; }

                // The number of samples per cycle is taken from the first source current waveform
                // and its time span, and it sets the loop step for both ends.
                var cyclePart = GetNumberOfSamplesPerCycleFromWaveform(yCU1.MeasurementValues, tupleA.Item1.StartTime, tupleA.Item1.EndTime);

                MeasurementParameterAndValues yUbU1, yUbU2, yUbU0, yIbU1, yIbU2, yIbU0;

                // Remote-end parameters are built the same way, and tupleA is reassigned, so the
                // timestamps attached to the results come from this second query.
                var parameterItemUbU1 = CreateWaveform(PhaseMeasurementEnum.PosDir_Current, DataContainer.RMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemUbU2 = CreateWaveform(PhaseMeasurementEnum.NegDir_Current, DataContainer.RMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemUbU0 = CreateWaveform(PhaseMeasurementEnum.ZeroSequenceCurrent, DataContainer.RMeasurementPoint.Feeder, CalculationBase.PCCValues);
                var parameterItemIbU1 = CreateWaveform(PhaseMeasurementEnum.UI1, DataContainer.RMeasurementPoint.Feeder);
                var parameterItemIbU2 = CreateWaveform(PhaseMeasurementEnum.UI2, DataContainer.RMeasurementPoint.Feeder);
                var parameterItemIbU0 = CreateWaveform(PhaseMeasurementEnum.UI3, DataContainer.RMeasurementPoint.Feeder);

                parameters = new List<MeasurementParameterBase>
                    {
                        parameterItemUbU1,
                        parameterItemUbU2,
                        parameterItemUbU0,
                        parameterItemIbU1,
                        parameterItemIbU2,
                        parameterItemIbU0,
                    };

                tupleA = GetMeasurementParameters(currentStartTime,
                    currentEndTime,
                    DataContainer.RMeasurementPoint.ID,
                    DataContainer.RMeasurementPoint.Feeder,
                    CalculationTypeEnum.PQPCC,
                    parameters);

                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemUbU1, out yUbU1)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemUbU2, out yUbU2)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemUbU0, out yUbU0)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemIbU1, out yIbU1)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemIbU2, out yIbU2)) { return; }
                if (!tupleA.Item1.MeasurementContainer.TryGetValue(parameterItemIbU0, out yIbU0)) { return; }

                double bCoef = 0.0;
                double cCoef = 0.0;

                double t77Real = 0.0;
                double t77Imag = 0.0;

                double t76Real = 0.0;
                double t76Imag = 0.0;

                double t74Real = 0.0;
                double t74Imag = 0.0;

                double aCoef = 0.0;


                // e1 and e2 are the unit rotations by 120° and 240°.
                Complex e1 = new Complex(Math.Cos((2 * Math.PI) / 3), Math.Sin((2 * Math.PI) / 3));
                Complex e2 = new Complex(Math.Cos((4 * Math.PI) / 3), Math.Sin((4 * Math.PI) / 3));

                // Steps one cycle at a time and stops before a cycle that would run past the end:
                // with 1000 samples and 128 per cycle, i takes 0, 128, …, 768, which gives at most
                // 8 results. Source waveforms are indexed with the same i, so they need at least
                // as many samples as the remote ones.
                for (int i = 0; i + cyclePart < yUbU1.MeasurementValues.Count; i += cyclePart)
                {
                    int shift = 0;

                    Complex ubU1S = CalculateValue(yUsrU1, i, shift, cyclePart, true);
                    Complex ubU2S = CalculateValue(yUsrU2, i, shift, cyclePart, true);
                    Complex ubU0S = CalculateValue(yUsrU0, i, shift, cyclePart, true);
                    Complex ibU1S = CalculateValue(yCU1, i, shift, cyclePart, true);
                    Complex ibU2S = CalculateValue(yCU2, i, shift, cyclePart, true);
                    Complex ibU0S = CalculateValue(yCU0, i, shift, cyclePart, true);

                    Complex ubU1R = CalculateValue(yIbU1, i, shift, cyclePart, true);
                    Complex ubU2R = CalculateValue(yIbU2, i, shift, cyclePart, true);
                    Complex ubU0R = CalculateValue(yIbU0, i, shift, cyclePart, true);
                    Complex ibU1R = CalculateValue(yUbU1, i, shift, cyclePart, true);
                    Complex ibU2R = CalculateValue(yUbU2, i, shift, cyclePart, true);
                    Complex ibU0R = CalculateValue(yUbU0, i, shift, cyclePart, true);

                    // Each quantity is built from its three waveforms in two rotation orders: the
                    // plain names use e2 then e1, and the names ending in 1 use e1 then e2.
                    Complex earth = (ubU1S + e2 * ubU2S + e1 * ubU0S) / 3;
                    Complex ubS = (ubU1R + e2 * ubU2R + e1 * ubU0R) / 3;

                    Complex earth1 = (ubU1S + e1 * ubU2S + e2 * ubU0S) / 3;
                    Complex ubS1 = (ubU1R + e1 * ubU2R + e2 * ubU0R) / 3;

                    Complex earth2 = (ibU1S + e2 * ibU2S + e1 * ibU0S) / 3;
                    Complex ibS = (ibU1R + e2 * ibU2R + e1 * ibU0R) / 3;

                    Complex earth3 = (ibU1S + e1 * ibU2S + e2 * ibU0S) / 3;
                    Complex ibS1 = (ibU1R + e1 * ibU2R + e2 * ibU0R) / 3;

                    // If any plain combination is below 1 in magnitude while its counterpart is
                    // more than 100 times larger (0.5 against 60 gives 120), all four switch to
                    // the other order together. A magnitude of exactly 0 makes the ratio infinite
                    // and forces the switch, unless the counterpart is also 0.
                    if ((earth.Magnitude < 1 && earth1.Magnitude / earth.Magnitude > 100) ||
                        (earth2.Magnitude < 1 && earth3.Magnitude / earth2.Magnitude > 100) ||
                        (ubS.Magnitude < 1 && ubS1.Magnitude / ubS.Magnitude > 100) ||
                        (ibS.Magnitude < 1 && ibS1.Magnitude / ibS.Magnitude > 100))
                    {
                        earth = earth1;
                        earth2 = earth3;
                        ubS = ubS1;
                        ibS = ibS1;
                    }

                    Complex zs1 = DataContainer.SImpedance.Z1;
                    Complex zr1 = DataContainer.RImpedance.Z1;
                    Complex z11kl = DataContainer.LineImpedances.First().Z1;

                    // This is the same quadratic as in CalculateDistance, with earth2 as the
                    // source current and ibS as the remote current.
                    Complex T13 = earth2 * zs1;
                    t76Real = T13.Real;
                    t76Imag = T13.Imaginary;

                    Complex T14 = earth2 * z11kl;
                    t77Real = T14.Real;
                    t77Imag = T14.Imaginary;

                    Complex T15 = zr1 + z11kl;
                    t74Real = T15.Real;
                    t74Imag = T15.Imaginary;

                    // aCoef and bCoef first hold Z's real and imaginary parts. Both t87Real and
                    // the new aCoef read those values, so the order must stay: t87Real, then
                    // aCoef, then bCoef.
                    aCoef = z11kl.Real;
                    bCoef = z11kl.Imaginary;

                    double t87Real = ibS.Magnitude * ibS.Magnitude * (aCoef * aCoef + bCoef * bCoef) - (t77Real * t77Real + t77Imag * t77Imag);
                    aCoef = -2.0F * ibS.Magnitude * ibS.Magnitude * (aCoef * t74Real + bCoef * t74Imag) - 2 * (t76Real * t77Real + t76Imag * t77Imag);
                    bCoef = ibS.Magnitude * ibS.Magnitude * (t74Real * t74Real + t74Imag * t74Imag) - (t76Real * t76Real + t76Imag * t76Imag);



                    // Despite the variable names, the arguments are the x², x and constant terms,
                    // in that order.
                    double result = AlgorithmUtils.SolveEquitation(t87Real, aCoef, bCoef);

                    // Unlike CalculateDistance, there is no low-current check and no swap to
                    // another group, so any root outside 0..1 goes straight to the linear formula.
                    if (result >= 0 && result <= 1)
                    {
                        currentResult.Add(new Tuple<double, TelroLor.PQZDateTime>(result,
                            tupleA.Item1.DataTimeStamps[i]));
                    }
                    else
                    {
                        // This is the same linear formula as CalculateDistance's fallback, with
                        // earth and ubS as the two end voltages.
                        Complex l2 = ((earth - ubS + ibS * DataContainer.LineImpedances.First().Z1) / (DataContainer.LineImpedances.First().Z1 * (ibS + earth2)));

                        currentResult.Add(new Tuple<double, TelroLor.PQZDateTime>(l2.Real,
                            tupleA.Item1.DataTimeStamps[i]));
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed, and currentResult keeps the entries that were added
                // before the failure.
                return;
            }
        }
    }
}
