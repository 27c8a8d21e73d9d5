/*
 * Static helpers for a fault-location calculation that uses measurements from both ends of a line.
 * They build a per-phase waveform-sample query, estimate samples per cycle, and turn one cycle of
 * samples into a fundamental phasor. They carry voltage drops along the line sections from either
 * end, and estimate fault resistance for a line with one section or many. The section and
 * resistance methods read per-sample phasor vectors from a FaultDataContainer: SourceData for the
 * sending end and RData for the receiving end, indexed by the same sampleCount, plus the
 * per-section Z0/Z1 values in LineImpedances. The class keeps no state of its own, so the methods
 * can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm
{
    public static class AlgorithmUtils
    {
        /// <summary>
        /// Solve quadratic equations
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static double SolveEquitation(double a, double b, double c)
        {
            // Discriminant of a*x^2 + b*x + c. Example: a = 2, b = -3, c = 1 gives det = 9 - 8 =
            // 1.
            double det = b * b - 4 * a * c;

            // With no real root, NaN is returned, so callers must test with double.IsNaN before
            // using the result as a distance.
            if (det < 0)
            {
                return double.NaN;
            }

            // For a positive a, return1 (the +sqrt root) is the larger root and return2 the
            // smaller. For a negative a the order flips.
            var return1 = ((-1) * b + Math.Sqrt(det)) / (2 * a);
            var return2 = ((-1) * b - Math.Sqrt(det)) / (2 * a);

            // The minus-sqrt root wins only when it lies strictly inside (0,1). Continuing the
            // example, return1 = (3+1)/4 = 1 and return2 = (3-1)/4 = 0.5, so 0.5 is returned.
            if ((return2 > 0) && (return2 < 1))
            {
                return return2;
            }

            // Otherwise any positive plus-sqrt root is taken, even when it is above 1. For a = 1,
            // b = -3, c = 2 the roots are 2 and 1; 1 is not strictly inside (0,1), so 2 is
            // returned.
            if (return1 > 0)
            {
                return return1;
            }

            // Last resort: the minus-sqrt root is returned even when it is zero, negative or at
            // least 1, so the caller has to range-check the value.
            return return2;
        }
        
        /// <summary>
        /// Create waveform issuing FENROBEXQuery
        /// </summary>
        /// <param name="phase"></param>
        /// <param name="feeder"></param>
        /// <param name="cbase"></param>
        /// <returns></returns>
        public static NetworkFeederMeasurementParameter CreateWaveform(PhaseMeasurementEnum phase,
            uint feeder, CalculationBase cbase)
        {
            // A per-phase waveform-sample query, named as the stored waveforms are (cycle sync,
            // samples). The two leading zeros are passed as given.
            var ret = new NetworkFeederMeasurementParameter(0, 0, feeder, phase, Group.WAVE,
                                                            new SyncInterval(IntervalSynchronized.ISCYC),
                                                            cbase, QuantityEnum.QSAMPLE, AvgCalculationType.None);

            return ret;
        }

        /// <summary>
        /// Determine the number of samples per cycle issue FENROBEXQuery of samples
        /// </summary>
        /// <param name="baseData"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static int GetNumberOfSamplesPerCycleFromWaveform(List<BaseValue> baseData, TelroLor.PQZDateTime startTime, TelroLor.PQZDateTime endTime, double frequency)
        {
            // The difference of the two timestamps exposes TotalSeconds. Dividing by the period
            // 1/frequency is the same as multiplying seconds by frequency.
            var quantProcessTime = endTime - startTime;
            // count cycles
            var quantOfCycles = quantProcessTime.TotalSeconds / (1 / frequency);
            // count samples pre cycles
            var countOfSamples = (int)Math.Round(baseData.Count / quantOfCycles, MidpointRounding.ToEven);

            // Example: 0.2 s at 50 Hz gives 10 cycles, and 1280 samples give 128 per cycle. A
            // ratio such as 127.5 rounds to the even value 128 because of MidpointRounding.ToEven.
            return countOfSamples;
        }

        /// <summary>
        /// Calculates fundamenta complex value
        /// </summary>
        /// <param name="paramAndValues"></param>
        /// <param name="startIndex"></param>
        /// <param name="sampleWidth"></param>
        /// <param name="adjustPhase"></param>
        /// <returns></returns>
        public static Complex CalculateValue(MeasurementParameterAndValues paramAndValues, int startIndex, int sampleWidth, bool adjustPhase = false)
        {
            double realPart, imagePart;
            // Copies sampleWidth consecutive samples beginning at startIndex. startIndex +
            // sampleWidth must not exceed the number of stored samples.
            var baseValues = new List<double>(sampleWidth);

            for (var i = 0; i < sampleWidth; i++)
            {
                // Every sample must be a BaseDataValue<float>. Otherwise the 'as' cast yields null
                // and reading Value throws a NullReferenceException.
                var sample = paramAndValues.MeasurementValues[startIndex + i] as BaseDataValue<float>;
                baseValues.Add(sample.Value);
            }

            // The engine fills realPart and imagePart for the fundamental of this window. A window
            // of one cycle, as counted by GetNumberOfSamplesPerCycleFromWaveform, is what the
            // callers pass as sampleWidth.
            BinaryEngine.PerformFFTAndReturnOnlyFundamental(baseValues, out realPart, out imagePart);
            Complex toRet;
            // With adjustPhase the phasor is rotated by +90 degrees and keeps its magnitude.
            // Without it the raw FFT parts are returned.
            if (adjustPhase == true)
            {
                toRet = AdjustWaveform(realPart, imagePart);
            }
            else
            {
                toRet = new Complex(realPart, imagePart);
            }

            return toRet;
        }

        /// <summary>
        /// calculation fundamental of denominator current
        /// </summary>
        /// <param name="realA">real part</param>
        /// <param name="imageA">image parrt</param>
        /// <returns></returns>
        private static Complex AdjustWaveform(double realA, double imageA)
        {
            // Works in polar form, so only the angle changes and the magnitude stays exact.
            var toReturn = new Complex(realA, imageA);
            var mag = toReturn.Magnitude; // length of the vector - magnitude
            var angle = toReturn.Phase; // phase / angle between x,y and real axis - rads

            angle += (Math.PI / 2.0); // add 90 degrees to present signal by cosine not sine
            // Complex.Phase lies in [-pi, pi], so after adding pi/2 the angle is at most 3pi/2,
            // and a single subtraction of 2pi brings it back into (-pi, pi]. Example: 120 degrees
            // + 90 = 210, which wraps to -150 degrees.
            if (angle > Math.PI)
            {
                angle -= 2 * Math.PI;
            }

            toReturn = Complex.FromPolarCoordinates(mag, angle);

            return toReturn;
        }

        /// <summary>
        /// Calculates magnitude and phase for V, I for different channels
        /// </summary>
        /// <param name="currentValues"></param>
        /// <param name="currentValues1"></param>
        /// <param name="currentStartIndex"></param>
        /// <param name="numberOfSamplesPerCycle"></param>
        /// <returns></returns>
        public static Complex CalculateDifferentialChannel(MeasurementParameterAndValues currentValues, MeasurementParameterAndValues currentValues1, int currentStartIndex, int numberOfSamplesPerCycle)
        {
            // The two channels are read over the same index window, so their sample arrays must be
            // time-aligned and each must hold at least currentStartIndex + numberOfSamplesPerCycle
            // samples.
            var valuesOfV0 = new List<double>(numberOfSamplesPerCycle);
            var valuesOfI0 = new List<double>(numberOfSamplesPerCycle);

            double realPart, imagePart;

            for (var i = 0; i < numberOfSamplesPerCycle; i++)
            {
                var sample = currentValues.MeasurementValues[currentStartIndex + i] as BaseDataValue<float>;
                valuesOfV0.Add(sample.Value);
            }

            for (var i = 0; i < numberOfSamplesPerCycle; i++)
            {
                var sample = currentValues1.MeasurementValues[currentStartIndex + i] as BaseDataValue<float>;
                valuesOfI0.Add(sample.Value);
            }

            // create missing phase
            for (var i = 0; i < numberOfSamplesPerCycle; i++)
            {
                // Sample-by-sample difference, first channel minus second, stored back into the
                // first list. Example: samples 5.0 and 2.0 give 3.0.
                valuesOfV0[i] = valuesOfV0[i] - valuesOfI0[i];
            }

            // Only the difference signal goes through the FFT, and no +90 degree rotation is
            // applied, unlike CalculateValue with adjustPhase.
            BinaryEngine.PerformFFTAndReturnOnlyFundamental(valuesOfV0, out realPart, out imagePart);

            return new Complex(realPart, imagePart);
        }

        /// <summary>
        /// Create voltage sections from receiving end to sending end
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="V2meas_Y"></param>
        /// <param name="I2meas_Y"></param>
        /// <returns></returns>
        public static List<Tuple<Complex, Complex>> CreateVoltageSectionsFomRToS(FaultDataContainer dataContainer, Complex V2meas_Y, Complex I2meas_Y)
        {
            // Each tuple is (voltage at the section's sending-side edge, voltage at its
            // receiving-side edge), the same order CreateSectionVoltagesFromSToR produces.
            List<Tuple<Complex, Complex>> toRet; // voltageDropSections
            Complex Vleft = V2meas_Y;
            toRet = new List<Tuple<Complex, Complex>>(dataContainer.LineImpedances.Count);
            // ToList makes a separate list, so Reverse does not reorder the container's
            // LineImpedances.
            var reversed = dataContainer.LineImpedances.ToList();
            // Starting from the receiving end, the walk runs over the sections from last to first,
            // and the same current I2meas_Y is used as the drop current on every section.
            reversed.Reverse();
            // iterate trough sections
            foreach (var sectionData in reversed)
            {
                // Vright is connected to impedance itself => Vleft is connected with earlier section
                var VRight = Vleft - I2meas_Y * sectionData.Z1;
                // Inserting at the front puts the result back in the container's section order.
                // Example: V = 100, I = 10, Z1 values 1 and 2 (real). The Z1 = 2 section gives
                // (80, 100), then the Z1 = 1 section gives (70, 80), so the list is [(70,80),
                // (80,100)].
                toRet.Insert(0, new Tuple<Complex, Complex>(VRight, Vleft));
                Vleft = VRight;
            }

            return toRet;
        }

        /// <summary>
        /// Create voltage sections from sending end to receiving end
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="V2meas_X"></param>
        /// <param name="I2meas_X"></param>
        /// <returns></returns>
        public static List<Tuple<Complex, Complex>> CreateSectionVoltagesFromSToR(FaultDataContainer dataContainer, Complex V2meas_X, Complex I2meas_X)
        {
            // sections of voltages
            List<Tuple<Complex, Complex>> sectionVoltagesFull = new List<Tuple<Complex, Complex>>(dataContainer.LineImpedances.Count);
            // voltage in actual edge of line
            Complex Vleft = V2meas_X;

            // Walks the sections in stored order from the sending end, subtracting the drop
            // I2meas_X * Z1 at each one. The same current is used for every section.
            foreach (var sectionData in dataContainer.LineImpedances)
            {
                // Vright is connected to impedance itself => Vleft is connected with earlier section
                var VRight = Vleft - sectionData.Z1 * I2meas_X;
                // Tuple is (sending-side edge, receiving-side edge). Example: V = 100, I = 10, Z1
                // values 1 then 2 give [(100,90), (90,70)].
                sectionVoltagesFull.Add(new Tuple<Complex, Complex>(Vleft, VRight));
                Vleft = VRight;
            }

            return sectionVoltagesFull;
        }

        /// <summary>
        /// Calculate resistance in single section
        /// </summary>
        /// <param name="sampleCount"></param>
        /// <param name="fEvent"></param>
        /// <param name="m_loc"></param>
        /// <param name="DataContainer"></param>
        /// <returns></returns>
        public static double CalculateResistanceSingleSection(int sampleCount, FaultEvent fEvent, double m_loc, FaultDataContainer DataContainer)
        {
            // Stays 0 for any fault type without a case below, so three-phase types return 0.
            double R_End = 0;
            double R_EndA = 0;
            double R_EndB = 0;
            double R_EndC = 0;
            // Only the first section's impedances are used. The fault is taken to lie at m_loc
            // along that one section, and First throws on an empty LineImpedances list.
            Complex Z0p = DataContainer.LineImpedances.First().Z0;
            Complex Z1p = DataContainer.LineImpedances.First().Z1;
            Complex Zlp;
            Complex VmjCorrect;
            Complex ImjCorrect;
            Complex ItmjCorrect;
            // Loop impedance (Z0 + 2*Z1)/3. Example: Z0 = 3, Z1 = 1 gives 5/3. The same value is
            // used for the phase-to-ground and the phase-to-phase cases below.
            Zlp = (Z0p + 2 * Z1p) / 3; // solved imp

            switch (fEvent.FaultType)
            {
                /********** G FAULTS **********/
                case FaultType.aTog:
                    // Sending-end voltage less the drop up to the fault point, divided by the sum
                    // of both ends' phase currents, gives the impedance seen at the fault. Its
                    // real part is the resistance.
                    VmjCorrect = DataContainer.SourceData.VAVector[sampleCount] - m_loc * DataContainer.SourceData.IAVector[sampleCount] * Zlp; // V1, because fault composed only from component
                    ImjCorrect = DataContainer.SourceData.IAVector[sampleCount] + DataContainer.RData.IAVector[sampleCount]; // I1, because Va - Vg etc
                    Complex divideResult = VmjCorrect / ImjCorrect;
                    
                    // Example: Vs = 100, Is = 10, Ir = 10, Zlp = 1, m_loc = 0.5 gives (100 - 5) /
                    // 20 = 4.75.
                    R_End = divideResult.Real;
                    break;
                case FaultType.bTog:
                    // The same formula as for phase A, with ImjCorrect holding the voltage term
                    // and the current sum written inline in the divisor.
                    ImjCorrect = DataContainer.SourceData.VBVector[sampleCount] - m_loc * DataContainer.SourceData.IBVector[sampleCount] * Zlp; // V1, because fault composed only from component
                    Complex divideResultB = ImjCorrect / (DataContainer.SourceData.IBVector[sampleCount] + DataContainer.RData.IBVector[sampleCount]);

                    R_End = divideResultB.Real;
                    break;
                case FaultType.cTog:
                    ImjCorrect = DataContainer.SourceData.VCVector[sampleCount] - m_loc * DataContainer.SourceData.ICVector[sampleCount] * Zlp; // V1, because fault composed only from component
                    Complex divideResultC = ImjCorrect / (DataContainer.SourceData.ICVector[sampleCount] + DataContainer.RData.ICVector[sampleCount]);

                    R_End = divideResultC.Real;
                    break;


                /********** 2F FAULTS **********/
                case FaultType.aTob:
                case FaultType.aTobTog:
                    // For phase-to-phase faults, with or without ground, the first phase's term is
                    // computed here with ImjCorrect holding the voltage and VmjCorrect the current
                    // sum.
                    ImjCorrect = DataContainer.SourceData.VAVector[sampleCount] - m_loc * DataContainer.SourceData.IAVector[sampleCount] * Zlp; // V1, because fault composed only from ref phase
                    VmjCorrect = DataContainer.SourceData.IAVector[sampleCount] + DataContainer.RData.IAVector[sampleCount];
                    Complex divideResultA = ImjCorrect / VmjCorrect;

                    R_EndA = divideResultA.Real;

                    ItmjCorrect = DataContainer.SourceData.VBVector[sampleCount] - m_loc * DataContainer.SourceData.IBVector[sampleCount] * Zlp; // V1, because fault composed only from component
                    ImjCorrect = DataContainer.SourceData.IBVector[sampleCount] + DataContainer.RData.IBVector[sampleCount];
                    Complex divideResultIB = ItmjCorrect / ImjCorrect;
                    R_EndB = divideResultIB.Real;

                    // The two phases' real parts are added, so R_End is the combined resistance
                    // over both faulted phases.
                    R_End = R_EndA + R_EndB;
                    break;

                case FaultType.bToc:
                case FaultType.bTocTog:
                    // Phase B term for the B-C fault, in the same form as above.
                    ItmjCorrect = DataContainer.SourceData.VBVector[sampleCount] - m_loc * DataContainer.SourceData.IBVector[sampleCount] * Zlp; // V1, because fault composed only from ref phase
                    ImjCorrect = DataContainer.SourceData.IBVector[sampleCount] + DataContainer.RData.IBVector[sampleCount];

                    Complex divideResultIBtoc = ItmjCorrect / ImjCorrect;

                    R_EndB = divideResultIBtoc.Real;

                    VmjCorrect = DataContainer.SourceData.VCVector[sampleCount] - m_loc * DataContainer.SourceData.ICVector[sampleCount] * Zlp; // V1, because fault composed only from component
                    ImjCorrect = DataContainer.SourceData.ICVector[sampleCount] + DataContainer.RData.ICVector[sampleCount];
                    Complex divideResultCtoc = VmjCorrect / ImjCorrect;
                    R_EndC = divideResultCtoc.Real;

                    // Sum of the phase B and phase C resistances.
                    R_End = R_EndB + R_EndC;

                    break;
                case FaultType.cToa:
                case FaultType.cToaTog:
                    // Phase C term first, then phase A, each in the same form.
                    VmjCorrect = DataContainer.SourceData.VCVector[sampleCount] - m_loc * DataContainer.SourceData.ICVector[sampleCount] * Zlp; // V1, because fault composed only from ref phase
                    ImjCorrect = DataContainer.SourceData.ICVector[sampleCount] + DataContainer.RData.ICVector[sampleCount];
                    Complex divideResultC1 = VmjCorrect / ImjCorrect;

                    R_EndC = divideResultC1.Real;

                    ImjCorrect = DataContainer.SourceData.VAVector[sampleCount] - m_loc * DataContainer.SourceData.IAVector[sampleCount] * Zlp; // V1, because fault composed only from component
                    VmjCorrect = DataContainer.SourceData.IAVector[sampleCount] + DataContainer.RData.IAVector[sampleCount];
                    Complex divideResultA1 = ImjCorrect / VmjCorrect;
                    R_EndA = divideResultA1.Real;

                    // Sum of the phase C and phase A resistances.
                    R_End = R_EndC + R_EndA;
                    break;
            }

            return R_End;
        }
        
        /// <summary>
        /// Calculate resistance in more section
        /// </summary>
        /// <param name="sampleCount"></param>
        /// <param name="fEvent"></param>
        /// <param name="multiSectionFaultIndex"></param>
        /// <param name="m"></param>
        /// <param name="DataContainer"></param>
        /// <returns></returns>
        public static double CalculateResistanceMultiSection(int sampleCount, FaultEvent fEvent, int multiSectionFaultIndex, double m, FaultDataContainer DataContainer)
        {
            #region Constants
            // Also catches NaN, because every comparison with NaN is false. Any m outside [0,1] is
            // reset to 0.
            if (!(m >= 0) || !(m <= 1))
            {
                m = 0; // aby se Rn nenastavil na INF, kdki to není zkrat, ale ostatní algoritmus pracuje separátně, jen potřebuje znát fázory
            }
            // Running section index, reused by both impedance sums below.
            int sub_i = 0; // iterator pro substituci
            double Rmj1 = 0;
            List<Complex> Zlp = new List<Complex>();
            Complex V2s, I2s, V2scor, I2scor; // current g.  
            Complex V2r, I2r, V2rcor, I2rcor; // betw. g
            Complex V2tr, I2tr, V2trcor, I2trcor; // when 2F     
            Complex V2ts, I2ts, V2tscor, I2tscor; // when 2F
            // Picks four phasor pairs at sampleCount. The s and r pairs are the first faulted
            // phase at the sending and receiving ends, and the tr and ts pairs are the second
            // faulted phase at the same two ends. The *cor values are plain copies of the raw
            // values.
            switch (fEvent.FaultType)
            {
                case FaultType.aTog:
                    // For faults to ground the second pair repeats the first phase. It is computed
                    // but only the first pair is used for these types.
                    V2s = DataContainer.SourceData.VAVector[sampleCount];
                    I2s = DataContainer.SourceData.IAVector[sampleCount];
                    V2scor = V2s;
                    I2scor = I2s;

                    V2r = DataContainer.RData.VAVector[sampleCount];
                    I2r = DataContainer.RData.IAVector[sampleCount];
                    V2rcor = V2r;
                    I2rcor = I2r;

                    V2tr = DataContainer.SourceData.VAVector[sampleCount];
                    I2tr = DataContainer.SourceData.IAVector[sampleCount];
                    V2trcor = V2tr;
                    I2trcor = I2tr;

                    V2ts = DataContainer.RData.VAVector[sampleCount];
                    I2ts = DataContainer.RData.IAVector[sampleCount];
                    V2tscor = V2ts;
                    I2tscor = I2ts;
                    break;
                case FaultType.bTog:
                    V2s = DataContainer.SourceData.VBVector[sampleCount];
                    I2s = DataContainer.SourceData.IBVector[sampleCount];
                    V2scor = V2s;
                    I2scor = I2s;

                    V2r = DataContainer.RData.VBVector[sampleCount];
                    I2r = DataContainer.RData.IBVector[sampleCount];
                    V2rcor = V2r;
                    I2rcor = I2r;

                    V2tr = DataContainer.SourceData.VBVector[sampleCount];
                    I2tr = DataContainer.SourceData.IBVector[sampleCount];
                    V2trcor = V2tr;
                    I2trcor = I2tr;

                    V2ts = DataContainer.RData.VBVector[sampleCount];
                    I2ts = DataContainer.RData.IBVector[sampleCount];
                    V2tscor = V2ts;
                    I2tscor = I2ts;
                    break;
                case FaultType.cTog:
                    V2s = DataContainer.SourceData.VCVector[sampleCount];
                    I2s = DataContainer.SourceData.ICVector[sampleCount];
                    V2scor = V2s;
                    I2scor = I2s;

                    V2r = DataContainer.RData.VCVector[sampleCount];
                    I2r = DataContainer.RData.ICVector[sampleCount];
                    V2rcor = V2r;
                    I2rcor = I2r;

                    V2tr = DataContainer.SourceData.VCVector[sampleCount];
                    I2tr = DataContainer.SourceData.ICVector[sampleCount];
                    V2trcor = V2tr;
                    I2trcor = I2tr;

                    V2ts = DataContainer.RData.VCVector[sampleCount];
                    I2ts = DataContainer.RData.ICVector[sampleCount];
                    V2tscor = V2ts;
                    I2tscor = I2ts;
                    break;
                // 2F
                case FaultType.aTob:
                case FaultType.aTobTog:
                    // Phase-to-phase, with or without ground: the first phase A plus the second
                    // phase B, from both ends.
                    V2s = DataContainer.SourceData.VAVector[sampleCount];
                    I2s = DataContainer.SourceData.IAVector[sampleCount];
                    V2scor = V2s;
                    I2scor = I2s;

                    V2r = DataContainer.RData.VAVector[sampleCount];
                    I2r = DataContainer.RData.IAVector[sampleCount];
                    V2rcor = V2r;
                    I2rcor = I2r;

                    V2tr = DataContainer.SourceData.VBVector[sampleCount];
                    I2tr = DataContainer.SourceData.IBVector[sampleCount];
                    V2trcor = V2tr;
                    I2trcor = I2tr;

                    V2ts = DataContainer.RData.VBVector[sampleCount];
                    I2ts = DataContainer.RData.IBVector[sampleCount];
                    V2tscor = V2ts;
                    I2tscor = I2ts;
                    break;
                case FaultType.bToc:
                case FaultType.bTocTog:
                    V2s = DataContainer.SourceData.VBVector[sampleCount];
                    I2s = DataContainer.SourceData.IBVector[sampleCount];
                    V2scor = V2s;
                    I2scor = I2s;

                    V2r = DataContainer.RData.VBVector[sampleCount];
                    I2r = DataContainer.RData.IBVector[sampleCount];
                    V2rcor = V2r;
                    I2rcor = I2r;

                    V2tr = DataContainer.SourceData.VCVector[sampleCount];
                    I2tr = DataContainer.SourceData.ICVector[sampleCount];
                    V2trcor = V2tr;
                    I2trcor = I2tr;

                    V2ts = DataContainer.RData.VCVector[sampleCount];
                    I2ts = DataContainer.RData.ICVector[sampleCount];
                    V2tscor = V2ts;
                    I2tscor = I2ts;
                    break;
                case FaultType.cToa:
                case FaultType.cToaTog:
                    V2s = DataContainer.SourceData.VCVector[sampleCount];
                    I2s = DataContainer.SourceData.ICVector[sampleCount];
                    V2scor = V2s;
                    I2scor = I2s;

                    V2r = DataContainer.RData.VCVector[sampleCount];
                    I2r = DataContainer.RData.ICVector[sampleCount];
                    V2rcor = V2r;
                    I2rcor = I2r;

                    V2tr = DataContainer.SourceData.VAVector[sampleCount];
                    I2tr = DataContainer.SourceData.IAVector[sampleCount];
                    V2trcor = V2tr;
                    I2trcor = I2tr;

                    V2ts = DataContainer.RData.VAVector[sampleCount];
                    I2ts = DataContainer.RData.IAVector[sampleCount];
                    V2tscor = V2ts;
                    I2tscor = I2ts;
                    break;
                case FaultType.aTobTocTog:
                default:
                    // Types without an explicit case, including aTobToc, land here. The first pair
                    // uses the positive-sequence vectors V1/I1 and the second pair uses phase A.
                    V2s = DataContainer.SourceData.V1Vector[sampleCount];
                    I2s = DataContainer.SourceData.I1Vector[sampleCount];
                    V2scor = V2s;
                    I2scor = I2s;

                    V2r = DataContainer.RData.V1Vector[sampleCount];
                    I2r = DataContainer.RData.I1Vector[sampleCount];
                    V2rcor = V2r;
                    I2rcor = I2r;

                    V2tr = DataContainer.SourceData.VAVector[sampleCount];
                    I2tr = DataContainer.SourceData.IAVector[sampleCount];
                    V2trcor = V2tr;
                    I2trcor = I2tr;

                    V2ts = DataContainer.RData.VAVector[sampleCount];
                    I2ts = DataContainer.RData.IAVector[sampleCount];
                    V2tscor = V2ts;
                    I2tscor = I2ts;
                    break;
            }

            #endregion


            // Není třeba to rozdělovat, má to stejný vzorec jen za I se dosazuje jiný.

            #region Solve impedance
            // vytáhne cestnou, která bez závislosti se zkratem obsahujep
            switch (fEvent.FaultType)
            {
                /* impedance when vg */
                case FaultType.aTog:
                case FaultType.bTog:
                case FaultType.cTog:
                    // Builds one loop impedance (Z0 + 2*Z1)/3 per section, in section order, so
                    // Zlp[i] matches LineImpedances[i].
                    for (var i = 0; i < DataContainer.LineImpedances.Count; i++)
                    {
                        Complex mqPow = new Complex();
                        mqPow = (DataContainer.LineImpedances[i].Z0 + 2 * DataContainer.LineImpedances[i].Z1) / 3;
                        Zlp.Add(mqPow);
                    }
                    break;
                /* impedance when vvg*/
                case FaultType.aTob:
                case FaultType.cToa:
                case FaultType.aTobTog:
                case FaultType.bTocTog:
                case FaultType.cToaTog:
					case FaultType.aTobToc:
				case FaultType.aTobTocTog:
				default:
                    // Every other type, including bToc through default, uses the plain Z1 of each
                    // section.
                    for (var i = 0; i < DataContainer.LineImpedances.Count; i++)
                    {
                        Complex mqPow = new Complex();
                        mqPow = DataContainer.LineImpedances[i].Z1;
                        Zlp.Add(mqPow);
                    }
                    break;
            }
            #endregion


            #region Solve resistance in parts
            // R v místě prvního úseku                          
            Complex Rmj = new Complex(0, 0);

            #region Calc Rml voltage left section solving
            Complex vtMj = Complex.Zero; // solved voltage in section
            Complex itMj = Complex.Zero; // Solved current in section

            Complex FingerTrick = Complex.Zero; // Ztn

            ////  Rnl = sum(Zln) for n = 1;
            while ((multiSectionFaultIndex - sub_i) > 0)
            {
                FingerTrick = FingerTrick + Zlp[sub_i];

                sub_i = sub_i + 1;
            }
            #endregion

            #region Rmr voltage right section solving
            Complex VrMj = Complex.Zero; // solved voltage in section
            Complex IrMj = Complex.Zero; // Solved current in section

            Complex FingerTrick2 = Complex.Zero; // Ztn

            // With a single section nothing lies to the right, and FingerTrick2 stays zero.
            if (DataContainer.LineImpedances.Count > 1)
            {
                // Counts down from the last section to just after the faulted one. Example: 4
                // sections and index 1 give Zlp[3] + Zlp[2]. multiSectionFaultIndex must lie in
                // 0..Count-1, or the countdown passes it and indexing fails.
                sub_i = DataContainer.LineImpedances.Count - 1;
                ////  Rnr = sum(Zln) for the right sections;
                while (sub_i != multiSectionFaultIndex)
                {
                    FingerTrick2 = FingerTrick2 + Zlp[sub_i];

                    sub_i = sub_i - 1;
                }
            }
            #endregion

            //// Vtml = V1 - I1 * Rn1.
            vtMj = V2scor - I2scor * FingerTrick;
            //// Itml = I1.
            itMj = I2scor;
            // The receiving-end voltage is carried back over the right-hand sections to the far
            // edge of the faulted section, using that end's current throughout.
            VrMj = V2rcor - I2rcor * FingerTrick2;
            IrMj = I2rcor;

            // second faulted phase
            Complex VtrMj = V2trcor - I2trcor * FingerTrick;
            // The second faulted phase is carried to the same two edges with its own currents.
            Complex ItrMj = I2trcor;
            Complex VtsMj = V2tscor - I2tscor * FingerTrick2;
            Complex ItsMj = I2tscor;

            #endregion


            #region Get Rpj segement by formulas
            // The rest of the faulted section splits at m. The sending side adds m*Zlp and the
            // receiving side adds (1-m)*Zlp, and each end gives an impedance (V - I*drop)/I seen
            // at the fault point.
            switch (fEvent.FaultType)
            {
                case FaultType.aTog:
                case FaultType.bTog:
                case FaultType.cTog:
                    // Example: vtMj = 100, itMj = 10, m = 0.5, Zlp = 2 give (100 - 10)/10 = 9.
                    Complex nominator1 = (vtMj - itMj * m * Zlp[multiSectionFaultIndex]) / itMj;
                    // Example: VrMj = 80, IrMj = 10, (1-m)*Zlp = 1 give (80 - 10)/10 = 7.
                    Complex nominator2 = (VrMj - IrMj * (1 - m) * Zlp[multiSectionFaultIndex]) / IrMj;
                    // Parallel combination of the two end impedances, a*b/(a+b). For the example,
                    // 63/16 = 3.9375, and its real part is returned.
                    Complex Denominator = nominator1 * nominator2 / (nominator1 + nominator2);
                    Rmj = Denominator;

                    Rmj1 = Rmj.Real;
                    break;
                case FaultType.aTobToc:
                case FaultType.aTobTocTog:
                    // Three-phase faults use the same single-phase parallel formula, with the
                    // sequence phasors picked in the first switch and Z1 in Zlp.
                    Complex VfaultLeft3F = (vtMj - itMj * m * Zlp[multiSectionFaultIndex]) / itMj;
                    Complex VfaultRight3F = (VrMj - IrMj * (1 - m) * Zlp[multiSectionFaultIndex]) / IrMj;
                    Rmj = VfaultLeft3F * VfaultRight3F / (VfaultLeft3F + VfaultRight3F);

                    Rmj1 = Rmj.Real;
                    break;
                case FaultType.aTob:
                case FaultType.cToa:
                case FaultType.aTobTog:
                case FaultType.bTocTog:
                case FaultType.cToaTog:
                default:
                    #region Calc od a to b
                    // For phase-to-phase faults the parallel combination is formed for each
                    // faulted phase separately.
                    Complex VfaultLeft1 = (vtMj - itMj * m * Zlp[multiSectionFaultIndex]) / itMj; // Masked voltage and current of the first faulted phase
                    Complex VfaultRight1 = (VrMj - IrMj * (1 - m) * Zlp[multiSectionFaultIndex]) / IrMj; // Masked voltage and current of the first faulted phase

                    Complex RmlFault1 = VfaultLeft1 * VfaultRight1 / (VfaultLeft1 + VfaultRight1);
                    #endregion

                    Complex VfaultLeft2 = (VtrMj - ItrMj * m * Zlp[multiSectionFaultIndex]) / ItrMj; // Masked voltage and current of the second faulted phase
                    Complex VfaultRight2 = (VtsMj - ItsMj * (1 - m) * Zlp[multiSectionFaultIndex]) / ItsMj; // Masked voltage and current of the second faulted phase

                    Complex RmlFault3 = VfaultLeft2 * VfaultRight2 / (VfaultLeft2 + VfaultRight2);

                    // The two phase results are added, and only the real part is kept as the fault
                    // resistance.
                    Complex Rml = RmlFault3 + RmlFault1;

                    Rmj1 = Rml.Real;
                    break;
            }
            #endregion

            // The real part of the combined impedance. When m was reset to 0 above, it is the
            // value at the start of the faulted section.
            return Rmj1;
        }
    }
}
