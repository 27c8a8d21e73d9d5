#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;



using PQ = FENROBEX.Server.Common.Data;
using DataObjects = FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.MathTools;
using FENROBEX.Node.DAL.Request;
using FENROBEX.DAL.Request;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.MathTools.CycleByCycle;

#endregion

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        #region Private Methods

        private void GetBinaryTimeSplit(DateTime StartTime, DateTime EndTime, out List<DateTime> Starts, out List<DateTime> Ends)
        {
            Starts = new List<DateTime>();
            Ends = new List<DateTime>();

            Starts.Add(StartTime);

            DateTime LogTime = StartTime.Add(MAX_TIME_OF_BINARY_REQUEST);
            while (LogTime < EndTime)
            {
                Ends.Add(LogTime);
                Starts.Add(LogTime);
                LogTime = LogTime.Add(MAX_TIME_OF_BINARY_REQUEST);
            }
            Ends.Add(EndTime);
        }

        private void ComposeWaveformBaseGraphBinary()
        {
            ParameterCodeCollection Codes = _GraphCodeCollection;

            if (Codes.Count == 0)
                return;

            HashSet<VoltageCurrentCode> UniqueWaveformBaseCodes = Codes.GetCodes<VoltageCurrentCode>();

            UniqueWaveformBaseCodes.RemoveWhere(delegate(VoltageCurrentCode p) { return (p.Group != CodesGroup.Harmonic) && (p.Group != CodesGroup.THD); });

            if (UniqueWaveformBaseCodes.Count == 0)
                return;

            #region Perepare request

            HashSet<ParameterCode> VulnerableCodes = new HashSet<ParameterCode>();

            if (_Request.Duration > MAX_DURATION_FOR_TRUE_VALUES)
                return;

            HashSet<ParameterCode> LogCodes = new HashSet<ParameterCode>();
            foreach (VoltageCurrentCode code in UniqueWaveformBaseCodes)
                LogCodes.Add(code);

            int NumberOfPoints           = _Request.NumberOfPoints;
            TimeSpan AverageDeltaTimeSpan = _Request.Duration;
            int NUMBER_OF_SAMPLES_FOR_WAVE = 1024;


            #region Wavform Optimization

            double AverageDeltaMiliSeconds = AverageDeltaTimeSpan.TotalMilliseconds / 13.333333333333334;

            double PointsPerCycle = NumberOfPoints / AverageDeltaMiliSeconds;

            NUMBER_OF_SAMPLES_FOR_WAVE = (int)Math.Pow(2, Math.Ceiling(Math.Log((PointsPerCycle * THRESHOLD_FOR_WAVE_AS_PEAK_OPTIMIZATION_CYCLE_PER_POINT), 2)));
            if (NUMBER_OF_SAMPLES_FOR_WAVE < MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE)
                NUMBER_OF_SAMPLES_FOR_WAVE = MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE;

            if (NUMBER_OF_SAMPLES_FOR_WAVE > MAXIMUM_SAMPELS_FOR_WAVE_PER_CYCLE)
                NUMBER_OF_SAMPLES_FOR_WAVE = MAXIMUM_SAMPELS_FOR_WAVE_PER_CYCLE;
            #endregion

            bool[] NeedVoltage = new bool[4];    // 0 - n
            bool[] NeedPower = new bool[5];      // 0 - n-abc

            HashSet<BinaryBasedBasicCodesType> CodesToCalculate = new HashSet<BinaryBasedBasicCodesType>();
            foreach (VoltageCurrentCode code in UniqueWaveformBaseCodes)
                CodesToCalculate.Add(code.BinaryBasedBasicCodes);

            foreach (BinaryBasedBasicCodesType WaveformCode in CodesToCalculate)
            {
                switch (WaveformCode)
                {
                    #region Voltage Current Harmonics

                    case BinaryBasedBasicCodesType.V1:
                        NeedVoltage[1] = true;
                        break;
                    case BinaryBasedBasicCodesType.V2:
                        NeedVoltage[2] = true;
                        break;
                    case BinaryBasedBasicCodesType.V3:
                        NeedVoltage[3] = true;
                        break;
                    case BinaryBasedBasicCodesType.VN:
                        NeedVoltage[0] = true;
                        break;
                    case BinaryBasedBasicCodesType.V12:
                        NeedVoltage[1] = true;
                        NeedVoltage[2] = true;
                        break;
                    case BinaryBasedBasicCodesType.V23:
                        NeedVoltage[2] = true;
                        NeedVoltage[3] = true;
                        break;
                    case BinaryBasedBasicCodesType.V31:
                        NeedVoltage[3] = true;
                        NeedVoltage[1] = true;
                        break;
                    case BinaryBasedBasicCodesType.Vrms3P:
                        NeedVoltage[1] = true;
                        NeedVoltage[2] = true;
                        NeedVoltage[3] = true;
                        break;

                    #endregion
                    #region Power Harmonics

                    case BinaryBasedBasicCodesType.PowerA:
                        NeedPower[1] = true;
                        break;
                    case BinaryBasedBasicCodesType.PowerB:
                        NeedPower[2] = true;
                        break;
                    case BinaryBasedBasicCodesType.PowerC:
                        NeedPower[3] = true;
                        break;
                    case BinaryBasedBasicCodesType.PowerTotal3P:
                        NeedPower[0] = true;
                        break;
                    case BinaryBasedBasicCodesType.KFactor:
                        NeedPower[4] = true;
                        break;
                    case BinaryBasedBasicCodesType.PowerAB:
                        NeedPower[1] = true;
                        NeedPower[2] = true;
                        break;
                    case BinaryBasedBasicCodesType.PowerBC:
                        NeedPower[2] = true;
                        NeedPower[3] = true;
                        break;
                    case BinaryBasedBasicCodesType.PowerAC:
                        NeedPower[1] = true;
                        NeedPower[3] = true;
                        break;
                    case BinaryBasedBasicCodesType.PowerABC3P:
                        NeedPower[1] = true;
                        NeedPower[2] = true;
                        NeedPower[3] = true;
                        break;
                    case BinaryBasedBasicCodesType.VA:
                        NeedPower[1] = true;
                        NeedVoltage[1] = true;
                        break;
                    case BinaryBasedBasicCodesType.VB:
                        NeedPower[2] = true;
                        NeedVoltage[2] = true;
                        break;
                    case BinaryBasedBasicCodesType.VC:
                        NeedPower[3] = true;
                        NeedVoltage[3] = true;
                        break;
                    case BinaryBasedBasicCodesType.VATotal:
                        NeedVoltage[1] = true;
                        NeedVoltage[2] = true;
                        NeedPower[1] = true;
                        NeedPower[2] = true;
                        break;
                    case BinaryBasedBasicCodesType.VBTotal:
                        NeedVoltage[2] = true;
                        NeedVoltage[3] = true;
                        NeedPower[3] = true;
                        NeedPower[2] = true;
                        break;
                    case BinaryBasedBasicCodesType.VCTotal:
                        NeedVoltage[3] = true;
                        NeedVoltage[1] = true;
                        NeedPower[3] = true;
                        NeedPower[1] = true;
                        break;
                    case BinaryBasedBasicCodesType.VABCTotal:
                        NeedVoltage[1] = true;
                        NeedVoltage[2] = true;
                        NeedVoltage[3] = true;
                        NeedPower[1] = true;
                        NeedPower[2] = true;
                        NeedPower[3] = true;
                        break;

                    #endregion

                    case BinaryBasedBasicCodesType.OtherNeutralCurrent:
                        NeedPower[0] = true;
                        NeedVoltage[0] = true;
                        break;
                }
            }

            GraphBuilder newGraphBuilder = new GraphBuilder();

            NominalRecord NominalValues = null;
            BinaryRequest newBinaryRequest = new BinaryRequest()
            {
                StartTime = _Request.StartTime,
                EndTime = _Request.EndTime,
                FetchNominal = true,
                FetchTolerance = false,
                FetchMultiplier = false,
                FetchNetworkTopology = true
            };

            if (NeedVoltage[0])
                newBinaryRequest.AddParameter(BinaryParameter.VN);
            if (NeedVoltage[1])
                newBinaryRequest.AddParameter(BinaryParameter.Va);
            if (NeedVoltage[2])
                newBinaryRequest.AddParameter(BinaryParameter.Vb);
            if (NeedVoltage[3])
                newBinaryRequest.AddParameter(BinaryParameter.Vc);

            if (NeedPower[0])
                newBinaryRequest.AddParameter(BinaryParameter.PowerTotal);
            if (NeedPower[1])
                newBinaryRequest.AddParameter(BinaryParameter.Pa);
            if (NeedPower[2])
                newBinaryRequest.AddParameter(BinaryParameter.Pb);
            if (NeedPower[3])
                newBinaryRequest.AddParameter(BinaryParameter.Pc);
            if (NeedPower[4])
                newBinaryRequest.AddParameter(BinaryParameter.KFactor);

            newBinaryRequest.AddParameter(BinaryParameter.FundamentalFrequency);

            NominalRequest Nom = new NominalRequest();
            Nom.Time = _Request.EndTime.Ticks;
            Nom.AllNominals = true;

            DALRequestPackage Request = new DALRequestPackage();
            Request.AddRequest(newBinaryRequest);
            Request.AddRequest(Nom);

            FENROBEX.Server.Common.Data.Package DataFromDAL = _DAL.RequestData(Request);
            
            if (DataFromDAL.Items.Count == 0)
                return;

            #endregion

            #region Get Binary and nominal

            List<PQBinaryRecord> Recs = new List<PQBinaryRecord>();

            for (int i = 0; i < DataFromDAL.Items.Count; i++)
            {
                if (DataFromDAL.Items[i] is PQBinaryRecord)
                { 
                    Recs.Add(DataFromDAL.Items[i] as PQBinaryRecord);
                }
                if (DataFromDAL.Items[i] is NominalRecord)
                {
                    NominalValues = DataFromDAL.Items[i] as NominalRecord;
                }
            }

            #endregion

            StatisticsSteps statisticsSteps = _DAL.GetStatisticsSteps();

            Stopwatch RetrivalTimer = new Stopwatch();
            Stopwatch MathTimer = new Stopwatch();
            Stopwatch InterpolationTimer = new Stopwatch();

            if (Recs.Count > 0)
            {
                FENROBEX.Node.Common.Data.PQBinaryRecord newRec = null;

                #region Get all information from the DAL

                newRec = Recs[0];
                newRec.UnCompress(true);
                for (int i = 1; i < Recs.Count; i++)
                {
                    Recs[i].UnCompress(true);

                    // this should never be true. This is a guard
                    if (!newRec.Device.Equals(Recs[i].Device))
                        return;

                    newRec = newRec.Join(Recs[i]);
                } 

                #endregion

                #region Cwt Opt.

                newRec = newRec.TrimByTime(_Request.StartTime.Ticks, _Request.EndTime.Ticks);

                //Calculation of the sample rate correction according to the harmonics
                int NumberOfSamples = NUMBER_OF_SAMPLES_FOR_WAVE;
                foreach (DataObjects.BinarySignal signal in newRec.BinaryData.Values)
                {
                    if (signal is DataObjects.BinaryCurrentVoltageSignal && ((DataObjects.BinaryCurrentVoltageSignal)signal).MaxHarmonic > (NumberOfSamples / 2))
                    {
                        NumberOfSamples = (int)Math.Pow(2, Math.Ceiling(Math.Log(((DataObjects.BinaryCurrentVoltageSignal)signal).MaxHarmonic, 2)) + 1);
                    }
                }

                if (NumberOfSamples < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                    NumberOfSamples = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;


                #endregion

                FENROBEX.Node.MathTools.MathProcessorDataObject mpobj = null;
                try
                {
                    InitializeMathProcessor();
                    MathTimer.Start();
                    mpobj = new MathProcessorDataObject(LogCodes, newRec, false, true, statisticsSteps);
                    mpobj.DoFlush = true;
                    mpobj.NumberOfSamplesForWavePerCycle = NumberOfSamples;
                    mpobj.NumberOfSamplesForStatisticsWaveform = DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE;
                    
                    _NewMathProcessor.Write(mpobj);
                    mpobj = _NewMathProcessor.Read(true);
                }
                catch (Exception ex)
                {
                    string message = "Error Calculating: " + ex.Message;
                    _Logger.Report(LogType.Error, message, SolsaVelLog.TagList(), _Request.UserName);
                    throw new InvalidOperationException(message, ex);
                }
                finally
                {
                    MathTimer.Stop();
                }
#if DEBUG
                InterpolationTimer.Start();
#endif
                foreach (VoltageCurrentCode Key in LogCodes)
                {
                    ParameterCode ParentCode = CodeFactory.GetParameterForAllAttributes(Key);

                    if (mpobj.IsComputedSignalExist(Key))
                    {   
                        VulnerableCodes.Add(Key);
                        #region Log Results
                        FENROBEX.Node.MathTools.IComputedSignal results = mpobj.GetComputedSignal(Key);
                        BinaryComputedSignal BinarySignal = results as BinaryComputedSignal;
                        if (BinarySignal == null)
                            throw new Exception("Error computing " + Key.ToString());


                      #region WavefromOneAttributeTimeVector
                        
                        WaveformTimeStamp  oneWaveformTimestemp = null;
                        int WaveformOneIndex = 0;
                        List<Int64> WaveformAttributeStartTime = new List<Int64>();
                        List<Int64> WaveformAttributeEndTime = new List<Int64>();
                        if (Key.Group == CodesGroup.THD)
                        {
                            // all waveformsAttributeTimestemp need to be in the same size
                            for (int waveformsIndex = 0; waveformsIndex < (BinarySignal.WaveformAttributeTimeStamp.Count - 1); waveformsIndex++)
                            {
                                oneWaveformTimestemp = BinarySignal.WaveformAttributeTimeStamp[waveformsIndex];
                                List<Int64> WaveformOneTimesVector = new List<Int64>(oneWaveformTimestemp.GetWaveformTimeVector());
                                WaveformAttributeStartTime.AddRange(WaveformOneTimesVector);
                                if (waveformsIndex == 0)
                                    WaveformOneTimesVector.RemoveAt(0);
                                WaveformAttributeEndTime.AddRange(WaveformOneTimesVector);
                            }

                            int lastWaveformAttributeTimestempIndex = BinarySignal.WaveformAttributeTimeStamp.Count - 1;
                            oneWaveformTimestemp = BinarySignal.WaveformAttributeTimeStamp[lastWaveformAttributeTimestempIndex];
                            List<Int64> LastWaveformOneTimesVector = new List<Int64>(oneWaveformTimestemp.GetWaveformTimeVector());
                            if (lastWaveformAttributeTimestempIndex > 0)
                                WaveformAttributeEndTime.Add(LastWaveformOneTimesVector[0]);
                            WaveformAttributeStartTime.Add(LastWaveformOneTimesVector[0]);
                            Int64 LastWaveformDuration = oneWaveformTimestemp.Duration;
                            Int64 LastWaveformEndTimeVector = LastWaveformOneTimesVector[LastWaveformOneTimesVector.Count - 1] + LastWaveformDuration;
                            WaveformAttributeEndTime.Add(LastWaveformEndTimeVector);
                        }
                        else
                        {
                            // all waveformsAttributeTimestemp need to be in the same size
                            foreach (WaveformTimeStamp waveformsTimestemp in BinarySignal.WaveformAttributeTimeStamp)
                            {
                                List<Int64> WaveformOneTimesVector = new List<Int64>(waveformsTimestemp.GetWaveformTimeVector());
                                WaveformAttributeStartTime.AddRange(WaveformOneTimesVector);
                                if (WaveformOneIndex == 0)
                                    WaveformOneTimesVector.RemoveAt(0);
                                WaveformAttributeEndTime.AddRange(WaveformOneTimesVector);
                                if (WaveformOneIndex == (BinarySignal.WaveformAttributeTimeStamp.Count - 1)) //last waveform
                                {
                                    Int64 WaveformDuration = waveformsTimestemp.Duration;
                                    Int64 WaveformEndTimeVector = WaveformOneTimesVector[WaveformOneTimesVector.Count - 1] + WaveformDuration;
                                    WaveformAttributeEndTime.Add(WaveformEndTimeVector);
                                }
                                WaveformOneIndex++;
                            }

                            BinarySignal.AttributeStartTime = WaveformAttributeStartTime;
                            BinarySignal.AttributeEndTime = WaveformAttributeEndTime;
                        }
 
                      #endregion

                        List<Single> newValues = null;
                        #region Inter.

                        FENROBEX.Server.Common.Data.Codes.CodesAttribute attribute = Key.ParameterAttribute;

                        switch (attribute)
                        {
                            case CodesAttribute.Max:
                                
                                #region Max Value Interpolation

                                List<Single> Values = newGraphBuilder.GetGraph(ParentCode, attribute);

                                if (Values == null)
                                {
                                    Values = new List<Single>(NumberOfPoints);
                                    for (int i = 0; i < NumberOfPoints; i++)
                                    {
                                        Values.Add(Single.MinValue);
                                    }
                                }

                                List<float> WaveformAttributeVector = null;
                                WaveformAttributeVector = new List<float>(BinarySignal.WaveformOneAttributeVector);
                                newValues = _Interpolator.DataOfDifferentTimeVector(WaveformAttributeStartTime, WaveformAttributeEndTime, WaveformAttributeVector,
                                   _LinearStartTime, _LinearEndTime, Values, Interpolator.ReTimingType.Maximum);

                                #endregion

                                break;
                            case CodesAttribute.Min:
                                
                                #region Min Value interpolation
                                List<Single> Values1 = newGraphBuilder.GetGraph(ParentCode, attribute);

                                if (Values1 == null)
                                {
                                    Values1 = new List<Single>(NumberOfPoints);
                                    for (int i = 0; i < NumberOfPoints; i++)
                                    {
                                        Values1.Add(Single.MaxValue);
                                    }
                                }
                                
                                List<float> WaveformAttributeVector1 = null;
                                WaveformAttributeVector1 = new List<float>(BinarySignal.WaveformOneAttributeVector);
                                newValues = _Interpolator.DataOfDifferentTimeVector(WaveformAttributeStartTime, WaveformAttributeEndTime, WaveformAttributeVector1,
                                    _LinearStartTime, _LinearEndTime, Values1, Interpolator.ReTimingType.Minimum);

                                #endregion

                                break;
                            default:
                                throw new NotSupportedException("Attribute " + attribute.ToString() + " is not supported");
                        }
                        newGraphBuilder.SetGraph(ParentCode, attribute, newValues);

                        #endregion
                        #endregion
                    }
                }

#if DEBUG
                InterpolationTimer.Stop();
#endif
            }

            LogCodes.ExceptWith(VulnerableCodes);

            if (newGraphBuilder.GetGraphsList().Count > 0)
            {
                List<CodesAttribute> attributes = new List<CodesAttribute>(newGraphBuilder.GetGraphsList()[0].GetAttributes());
                NumberOfPoints = newGraphBuilder.GetGraphsList()[0][attributes[0]].Count;
            }
            foreach (VoltageCurrentCode Key in LogCodes)
            {
                ParameterCode ParentCode = CodeFactory.GetParameterForAllAttributes(Key);

                List<Single> NanValuesVector = new List<float>(NumberOfPoints);
                for (int i = 0; i < NumberOfPoints; i++)
                {
                    NanValuesVector.Add(float.NaN);
                }

                newGraphBuilder.AppendGraph(ParentCode, Key.ParameterAttribute, NanValuesVector);
            }

            newGraphBuilder.FinalizeAverageParmeters();

            List<SingleVectorGraphSignal> Gs = newGraphBuilder.GetGraphsList();
            Gs.ForEach(delegate(SingleVectorGraphSignal Signal)
            {
                ParameterCode Code = Signal.GraphCode;
                FENROBEX.Server.Common.RequestResponse.Node.Graph.Graph Graph = new FENROBEX.Server.Common.RequestResponse.Node.Graph.Graph(Code);

                foreach (CodesAttribute attribute in Signal.GetAttributes())
                {
                    Graph.AddVector<Single>(attribute.ToString(), Signal[attribute]);
                }

                Graph.NominalValues = NominalValues;

                _Response.AddGraph(Graph);
            });
        } 

        #endregion
    }
}
