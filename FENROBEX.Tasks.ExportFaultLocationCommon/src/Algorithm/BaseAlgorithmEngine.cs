/*
 * Estimates distance to fault from sampled waveforms and line impedances. BaseAlgorithmEngine
 * holds the shared FaultDataContainer and a request delegate that fetches measurement records. It
 * also offers static helpers that read one window of float samples, take the fundamental through
 * BinaryEngine and rotate it against a reference angle from GetV1Angle. BaseSingleAlgorithm walks
 * each detected fault over every entry of the common time vector, picks the faulted loop's voltage
 * and current, and asks the subclass for a distance per sample. It stores the distance and
 * resistance vectors on the fault event; for single line-to-ground faults it then repeats a
 * TakagiOneTerminalModifiedEngine pass until the result settles.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using System;
using FENROBEX.Data.MathProcessor;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using FENROBEX.Tasks.ExportFaultLocationCommon;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm
{
    public abstract class BaseAlgorithmEngine
    {
        #region Shortcuts

        /// <summary>
        /// Builds an instantaneous, as-measured, unaveraged value parameter for the given phase on
        /// the feeder of the container's source measurement point, with a Variable calculation
        /// base.
        /// </summary>
        protected NetworkFeederMeasurementParameter CreateWaveform(PhaseMeasurementEnum phase)
        {
            return CreateWaveform(phase, (uint)DataContainer.SourceMeasurementPoint.Feeder);
        }

        protected NetworkFeederMeasurementParameter CreateWaveform(PhaseMeasurementEnum phase, uint feeder)
        {
            return new NetworkFeederMeasurementParameter(0, 0, feeder, phase, Group.Instantaneous,
                new SyncInterval(IntervalSynchronized.AsMeasured), CalculationBase.Variable, QuantityEnum.Value, AvgCalculationType.None);
        }

        /// <summary>
        /// Same as the feeder overload, but lets the caller choose the calculation base instead of
        /// Variable.
        /// </summary>
        protected NetworkFeederMeasurementParameter CreateWaveform(PhaseMeasurementEnum phase, uint feeder, CalculationBase cbase)
        {
            return new NetworkFeederMeasurementParameter(0, 0, feeder, phase, Group.Instantaneous,
                new SyncInterval(IntervalSynchronized.AsMeasured), cbase , QuantityEnum.Value, AvgCalculationType.None);
        }

        #endregion

        public abstract void CalulateDistanceVector();

        /// <summary>
        /// The delegate is the only path GetMeasurementParameters uses to reach data, so subclasses
        /// that fetch records need a non-null one.
        /// </summary>
        public BaseAlgorithmEngine(Func<FENROBEXRequest, FENROBEXResponse> reqFunc, FaultDataContainer dataContainery)
        {
            DataContainer = dataContainery;
            ResponseDelegate = reqFunc;
        }

        public FaultDataContainer DataContainer { get; set; }

        public Func<FENROBEXRequest, FENROBEXResponse> ResponseDelegate { get; private set; }

        /// <summary>
        /// Reads numberOfSamples values starting at startIndex, takes their fundamental and returns
        /// its angle in radians in [-π, π], the reference later passed as v1Angle to AdjustAngle.
        /// Every value in the window must be a BaseDataValue&lt;float&gt;; otherwise the as-cast
        /// yields null and reading Value throws.
        /// </summary>
        protected static double GetV1Angle(MeasurementParameterAndValues paramAndValuesWaveFormVA, int startIndex,
            int numberOfSamples)
        {
            double realA, imageA;
            var fundList = new List<double>(numberOfSamples);
            for (int i = 0; i < numberOfSamples; i++)
            {
                var dVal = paramAndValuesWaveFormVA.MeasurementValues[startIndex + i] as BaseDataValue<float>;

                fundList.Add(dVal.Value);
            }

            BinaryEngine.PerformFFTAndReturnOnlyFundamental(fundList, out realA, out imageA);

            return Math.Atan2(imageA, realA);
        }


        /// <summary>
        /// Subtracts the second channel from the first, sample by sample over the same window,
        /// takes the fundamental of that difference, rotates it by -v1Angle and scales it down by
        /// factor. Both channels are read from currentStartIndex, so they must share a time base.
        /// </summary>
        protected static Complex CalculateDifferentialChannel(MeasurementParameterAndValues currentValues,
            MeasurementParameterAndValues currentValues1, int currentStartIndex, double v1Angle, double factor,
            int numberOfSamplesPerCycle)

        {
            var currentList = new List<double>(numberOfSamplesPerCycle);
            var currentList1 = new List<double>(numberOfSamplesPerCycle);
            for (int i = 0; i < numberOfSamplesPerCycle; i++)
            {
                var dVal = currentValues.MeasurementValues[currentStartIndex + i] as BaseDataValue<float>;

                currentList.Add(dVal.Value);
            }

            for (int i = 0; i < numberOfSamplesPerCycle; i++)
            {
                var dVal = currentValues1.MeasurementValues[currentStartIndex + i] as BaseDataValue<float>;

                currentList1.Add(dVal.Value);
            }

            for (int sample = 0; sample < numberOfSamplesPerCycle; sample++)
            {
                currentList[sample] -= currentList1[sample];
            }

            double realA, imageA;
            BinaryEngine.PerformFFTAndReturnOnlyFundamental(currentList, out realA, out imageA);

            return AdjustAngle(v1Angle, realA, imageA)/factor;
        }

        /// <summary>
        /// Returns the fundamental phasor of sampleWidth samples, rotated so v1Angle becomes the
        /// zero reference; isRms chooses between the two BinaryEngine fundamental routines.
        /// </summary>
        protected static Complex CalculateValue(MeasurementParameterAndValues paramAndValues, int startIndex, double v1Angle,
            int sampleWidth, bool isRms = true)
        {
            double realA, imageA;
            var fundList = new List<double>(sampleWidth);
            for (int i = 0; i < sampleWidth; i++)
            {
                var dVal = paramAndValues.MeasurementValues[startIndex + i] as BaseDataValue<float>;

                fundList.Add(dVal.Value);
            }
            if (isRms)
            {
                BinaryEngine.PerformFFTAndReturnOnlyFundamental(fundList, out realA, out imageA);
            }
            else
            {
                BinaryEngine.PerformFFTAndReturnOnlyFundamentalNotRMS(fundList, out realA, out imageA);
            }
            return AdjustAngle(v1Angle, realA, imageA);
        }


        /// <summary>
        /// Rotates a phasor by +90° keeping its magnitude, and wraps an angle above π back by 2π so
        /// the result stays in (-π, π]. Example: 120° becomes 210°, which is wrapped to -150°.
        /// </summary>
        protected static Complex CalculatePhasorValue(Complex fftVal)
        {
            var phase = fftVal.Phase;
            phase += (90*Math.PI/180);
            if (phase > Math.PI)
            {
                phase -= (2 * Math.PI);
            }
            return Complex.FromPolarCoordinates(fftVal.Magnitude, phase);
        }

        /// <summary>
        /// Keeps the magnitude and subtracts the reference angle from the phase, with no wrapping.
        /// Example: a phasor at 50° with v1Angle of 30° comes back at 20°.
        /// </summary>
        protected static Complex AdjustAngle(double v1Angle, double realA, double imageA)
        {
            var complex = new Complex(realA, imageA);
            double mag = complex.Magnitude;
            double phase = complex.Phase;
            phase -= v1Angle;
            complex = Complex.FromPolarCoordinates(mag, phase);
            return complex;
        }


        /// <summary>
        /// Ratio of the real parts, voltage over current; callers pass current first. Example: Vs
        /// real 100 and current real 20 give 5. A zero real current gives NaN instead of an
        /// infinity.
        /// </summary>
        protected static double SetResistance(Complex current, Complex VsValue)
        {
            double retVal;
            if (current.Real != 0)
            {
                retVal = VsValue.Real / current.Real;
            }
            else
            {
                retVal = double.NaN;
            }
            return retVal;
        }

        /// <summary>
        /// Picks the faulted phase's current for single line-to-ground faults; every other fault
        /// type falls through to Complex.Zero.
        /// </summary>
        protected static Complex FindCurrent(FaultType faultType, Complex currentAc, Complex currentBc, Complex currentCc)
        {
            Complex returnedValue = Complex.Zero;
            switch (faultType)
            {   
                case FaultType.aTog:
                    returnedValue = currentAc;
                    break;
                case FaultType.bTog:
                    returnedValue = currentBc;
                break;
                case FaultType.cTog:
                    returnedValue = currentCc;
                    break;
            }

            return returnedValue;
        }

        /// <summary>
        /// Sends a single GetBaseDataRecord request for the component and time span and reads back
        /// the first response record. An ErrorRecord becomes a null record paired with its status;
        /// anything else is returned as a BaseDataRecord with its own status. The parameter list is
        /// copied into the request.
        /// </summary>
        protected Tuple<BaseDataRecord, PQZStatus> GetMeasurementParameters(PQZDateTime startTime, PQZDateTime endTime,
            Guid component, uint feeder, CalculationTypeEnum calcType,
            List<MeasurementParameterBase> parameters)
        {
            var request = new FENROBEXRequest();
            var getRecord = new GetBaseDataRecord(component, startTime.TicksTelroLor, endTime.TicksTelroLor,
                new List<MeasurementParameterBase>(parameters), calcType);
            request.AddRecord(getRecord);
            var dataResponse = ResponseDelegate(request);
            var retVal = dataResponse.GetRecord(0);
            if (retVal is ErrorRecord)
            {
                ErrorRecord respError = (retVal as ErrorRecord);
                return new Tuple<BaseDataRecord, PQZStatus>(null, respError.Status);
            }

            return new Tuple<BaseDataRecord, PQZStatus>(retVal as BaseDataRecord, (retVal as BaseDataRecord).Status);
        }

        /// <summary>
        /// Same as the overload above, but also passes numberOfPoints to the record request.
        /// </summary>
        protected Tuple<BaseDataRecord, PQZStatus> GetMeasurementParameters(PQZDateTime startTime, PQZDateTime endTime,
            Guid component, uint feeder, CalculationTypeEnum calcType,
            List<MeasurementParameterBase> parameters, int numberOfPoints)
        {
            var request = new FENROBEXRequest();
            var getRecord = new GetBaseDataRecord(component, startTime.TicksTelroLor, endTime.TicksTelroLor,
                new List<MeasurementParameterBase>(parameters), calcType, numberOfPoints);
            request.AddRecord(getRecord);
            var dataResponse = ResponseDelegate(request);
            var retVal = dataResponse.GetRecord(0);
            if (retVal is ErrorRecord)
            {
                ErrorRecord respError = (retVal as ErrorRecord);
                return new Tuple<BaseDataRecord, PQZStatus>(null, respError.Status);
            }

            return new Tuple<BaseDataRecord, PQZStatus>(retVal as BaseDataRecord, (retVal as BaseDataRecord).Status);
        }


        /// <summary>
        /// Equal tick values count as finished, so a window ending exactly at the fault end stops
        /// the calculation.
        /// </summary>
        protected bool IsFinishedToCalculate(PQZDateTime currentEndTime, PQZDateTime faultEndTime)
        {
            return currentEndTime.TicksTelroLor >= faultEndTime.TicksTelroLor;
        }


        /// <summary>
        /// Divides the time span by one cycle period (1 / Frequency) to get the number of cycles,
        /// then divides the sample count by that. Example: 0.2 s at 50 Hz is 10 cycles, so 1280
        /// samples give 128 per cycle; ties round to even.
        /// </summary>
        protected int GetNumberOfSamplesPerCycleFromWaveform(List<BaseValue> baseData, PQZDateTime startTime,
            PQZDateTime endTime)
        {
            var delta = (endTime - startTime);
            double numberOfCycleSeconds = delta.TotalSeconds/(1/DataContainer.Frequency);
            return (int) Math.Round(baseData.Count/numberOfCycleSeconds, MidpointRounding.ToEven);
        }
    }

    /// <summary>
    /// Per-sample distance engine: subclasses supply only the distance formula for one
    /// voltage/current pair, and this class drives it over every sample and fault.
    /// </summary>
    public abstract class BaseSingleAlgorithm : BaseAlgorithmEngine
    {
        #region Abstracts

        protected abstract double CalculateDistance(Complex Is, Complex Vs, FaultType ft, int sampleIndex);

        #endregion

        public BaseSingleAlgorithm(Func<FENROBEXRequest, FENROBEXResponse> reqFunc, FaultDataContainer dataContainery) : base(reqFunc, dataContainery)
        {
            
        }
        #region public methods

        /// <summary>
        /// Runs every detected fault. Single line-to-ground faults first publish the initial
        /// distance as LocationCorrection. They then rerun
        /// TakagiOneTerminalModifiedEngine.CalculateDistance until two results differ by no more
        /// than 0.01 or 15 passes have run.
        /// </summary>
        public override void CalulateDistanceVector()
        {
            foreach (var fEvent in DataContainer.DetectedFaults)
            {
                var dist = CalculateDistance(fEvent);
                if (fEvent.FaultType == FaultType.aTog || fEvent.FaultType == FaultType.bTog ||
                    fEvent.FaultType == FaultType.cTog)
                {
                    DataContainer.LocationCorrection = dist;
                    TakagiOneTerminalModifiedEngine tm = new TakagiOneTerminalModifiedEngine(null, this.DataContainer);
                    int counter = 0;
                    double newDist = dist;
                    do
                    {
                        dist = newDist;
                        newDist = tm.CalculateDistance(fEvent);
                        counter++;
                    } while (counter < 15 && Math.Abs(newDist-dist)>0.01);
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Each result entry is paired with the CommonTimeVector timestamp at the same index, so
        /// the source vectors must have at least that many entries. The event's own GetDistance
        /// reduces the stored vectors to the returned value.
        /// </summary>
        private double CalculateDistance(FaultEvent fEvent)
        {
            var distanceCalculationVector = new List<Tuple<double, PQZDateTime>>();
            var resistancesVector = new List<Tuple<double, PQZDateTime>>();
            Complex Is = Complex.Zero;
            Complex Vs = Complex.Zero;
            double currentResistance = 0;

            for (int sampleCounter = 0; sampleCounter < DataContainer.SourceData.CommonTimeVector.Count; sampleCounter++)
            {
                CalculateSingleAndVoltageAndCurrent(out Is, out Vs, out currentResistance, sampleCounter, fEvent.FaultType);
                var dist = CalculateDistance(Is, Vs, fEvent.FaultType, sampleCounter);
                distanceCalculationVector.Add(new Tuple<double, PQZDateTime>(dist,
                    DataContainer.SourceData.CommonTimeVector[sampleCounter]));
                resistancesVector.Add(new Tuple<double, PQZDateTime>(currentResistance,
                    DataContainer.SourceData.CommonTimeVector[sampleCounter]));
            }

            fEvent.ResultVector = distanceCalculationVector;
            fEvent.ResistanceVector = resistancesVector;
            return fEvent.GetDistance();
        }


        /// <summary>
        /// Ground faults use the phase voltage and a compensated current I + 3·K·I0, with K from
        /// the first line impedance, while the resistance uses the uncompensated phase current.
        /// Phase-to-phase faults, with or without ground, including aTobToc, use the matching
        /// line-to-line loop quantities. Any other fault type throws NotSupportedException.
        /// </summary>
        protected void CalculateSingleAndVoltageAndCurrent(out Complex Is, out Complex Vs, out double currentResistance,
            int sampleCounter, FaultType fault)
        {
            switch (fault)
            {
                case FaultType.aTog:
                    Is = DataContainer.SourceData.IAVector[sampleCounter] +
                         3 * DataContainer.LineImpedances.First().K * DataContainer.SourceData.I0Vector[sampleCounter];
                    Vs = DataContainer.SourceData.VAVector[sampleCounter];
                    currentResistance = SetResistance(DataContainer.SourceData.IAVector[sampleCounter],
                        DataContainer.SourceData.VAVector[sampleCounter]);
                    return;
                case FaultType.bTog:
                    Is = DataContainer.SourceData.IBVector[sampleCounter] +
                         3 * DataContainer.LineImpedances.First().K * DataContainer.SourceData.I0Vector[sampleCounter];
                    Vs = DataContainer.SourceData.VBVector[sampleCounter];
                    currentResistance = SetResistance(DataContainer.SourceData.IBVector[sampleCounter],
                        DataContainer.SourceData.VBVector[sampleCounter]);
                    return;
                case FaultType.cTog:
                    Is = DataContainer.SourceData.ICVector[sampleCounter] +
                         3 * DataContainer.LineImpedances.First().K * DataContainer.SourceData.I0Vector[sampleCounter];
                    Vs = DataContainer.SourceData.VCVector[sampleCounter];
                    currentResistance = SetResistance(DataContainer.SourceData.ICVector[sampleCounter],
                        DataContainer.SourceData.VCVector[sampleCounter]);
                    return;
                case FaultType.aTob:
                case FaultType.aTobTog:
                case FaultType.aTobToc:
                case FaultType.aTobTocTog:
                    Is = DataContainer.SourceData.IABVector[sampleCounter];
                    Vs = DataContainer.SourceData.VABVector[sampleCounter];
                    currentResistance = SetResistance(DataContainer.SourceData.IABVector[sampleCounter],
                        DataContainer.SourceData.VABVector[sampleCounter]);
                    return;
                case FaultType.bToc:
                case FaultType.bTocTog:
                    Is = DataContainer.SourceData.IBCVector[sampleCounter];
                    Vs = DataContainer.SourceData.VBCVector[sampleCounter];
                    currentResistance = SetResistance(DataContainer.SourceData.IBCVector[sampleCounter],
                        DataContainer.SourceData.VBCVector[sampleCounter]);
                    return;
                case FaultType.cToa:
                case FaultType.cToaTog:
                    Is = DataContainer.SourceData.ICAVector[sampleCounter];
                    Vs = DataContainer.SourceData.VCAVector[sampleCounter];
                    currentResistance = SetResistance(DataContainer.SourceData.ICAVector[sampleCounter],
                        DataContainer.SourceData.VCAVector[sampleCounter]);
                    return;
                default:
                    throw new NotSupportedException(DataContainer.FaultType.ToString());
            }
        }

        #endregion
    }
}
