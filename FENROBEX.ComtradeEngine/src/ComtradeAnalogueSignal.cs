/*
 * Holds one COMTRADE analogue channel's metadata and samples, and turns them into configuration
 * entries and binary channel data. ConvertDataFromFloatToInt quantises the floating samples in
 * DataInFloats into integer-valued Data and sets ChannelMult and ChannelOffset in the process;
 * BuildMultFactorAndNominalConfiguration and GetMultFactor then read those results.
 * AddConfigurationsToContainer, reached through BuildChannelConfiguration or
 * GetChannelConfiguration, sets PhysicalChannelNumber and VirtualChannelNumber from
 * ChannelIdentifier and IsVoltage. The mult/nominal and topology builders key their entries on
 * those numbers, so they rely on that step having run or on the numbers being set some other way.
 * The double views of Data share one cache, _dataInDouble, which is filled by whichever getter
 * runs first or by SetDataInDouble.
 */
#region Using

using FENROBEX.ComtradeEngine.Data;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using static FENROBEX.ComtradeEngine.FENROBEXComtradeEngine;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace FENROBEX.ComtradeEngine
{
    internal partial class ComtradeAnalogueSignal
    {
        #region Constants

        private const int MIN_NUM_OF_SAMPLES_IN_CYCLE = 10;

        /// <summary>
        /// Marker that _multFactor starts with until BuildMultiFactor assigns it.
        /// </summary>
        private const int MULT_FACTOR_NOT_SET_VALUE = int.MinValue;

        /// <summary>
        /// Neutral factor of 1. It is the default for UnitMult, PrimaryFactor and SecondaryFactor,
        /// the replacement for zero ratios, and the starting value and upper bound in
        /// GetMultFactor.
        /// </summary>
        private const float FACTOR_VALUE = 1;

        /// <summary>
        /// 32767. GetMultFactor divides the peak magnitude by it, and ConvertDataFromFloatToInt
        /// uses it to place the largest sample at the top of the Int16 range.
        /// </summary>
        private const int MAX_VALUE_FOR_DATA = Int16.MaxValue;

        private const int MIN_VALUE_FOR_DATA = Int16.MinValue;

        private const double MAX_RMS_VALUE_IN_PERECNTAGE = 0.3;

        private const int A2D_NORMALIZATION_FACTOR = 16;

        private const uint FEEDER_JUMP = 50;

        #endregion

        #region Private fields

        /// <summary>
        /// Lazily built cache behind the GetDataInDouble overloads and GetDataInDoubleWithMult.
        /// Once it is non-null, none of the getters rebuild it, so later changes to Data, UnitMult
        /// or ChannelOffset are not reflected until SetDataInDouble replaces it.
        /// </summary>
        private List<double> _dataInDouble;

        #endregion

        #region Private Properties

        /// <summary>
        /// Starts at the not-set marker, and BuildMultiFactor resets it to 1. GetMultFactor
        /// computes its result from Data and does not read this field.
        /// </summary>
        private float _multFactor = MULT_FACTOR_NOT_SET_VALUE;

        #endregion

        #region Public Properties

        /// <summary>
        /// Analog channel number (index)
        /// </summary>
        public int ChannelIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Analog channel name.
        /// </summary>
        public string ChannelName
        {
            get;
            set;
        }

        /// <summary>
        /// Total number of analog channels.
        /// </summary>
        public int NumberOfChannels
        {
            get;
            set;
        }

        /// <summary>
        /// Analog channel id
        /// </summary>
        public ComtradeSignalsTags ChannelIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// Phase Identifier (A,B,C...)
        /// </summary>
        public string PhaseIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// Circuit component being monitored.
        /// </summary>
        public string ComponentMonitored
        {
            get;
            set;
        }

        /// <summary>
        /// Channel units.
        /// configuration is missing in COMTRADE
        /// </summary>
        public string ChannelUnits
        {
            get;
            set;
        }

        /// <summary>
        /// Channel multiplier
        /// </summary>
        public float ChannelMult
        {
            // Value of one integer step in Data. ConvertDataFromFloatToInt overwrites it, and it
            // scales the multiplier and offset entries written by
            // BuildMultFactorAndNominalConfiguration.
            get;
            set;
        }

        /// <summary>
        /// Channel offset
        /// </summary>
        public float ChannelOffset
        {
            // Real value that maps to raw count zero. ConvertDataFromFloatToInt overwrites it, and
            // GetDataInDoubleWithMult adds it to each scaled sample.
            get;
            set;
        }

        /// <summary>
        /// Channel time skew in micro seconds
        /// </summary>
        public double TimeSkew
        {
            get;
            set;
        }

        /// <summary>
        /// Channel minimum expected data sample value.
        /// </summary>
        public float MinDataValue
        {
            get;
            set;
        }

        /// <summary>
        /// Channel maximum expected data sample value.
        /// </summary>
        public float MaxDataValue
        {
            get;
            set;
        }

        /// <summary>
        /// Primary factor
        /// </summary>
        public float PrimaryFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Secondary factor
        /// </summary>
        public float SecondaryFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Identifies whether primary or secondary factor.
        /// </summary>
        public FactorIdentifierEnum FactorIdentifier
        {
            get;
            set;
        }


        /// <summary>
        /// Element of 0.001 multiplication so that ChannelMult*UnitMult*DataValue will give [۷]V or [۷]A
        /// </summary>
        public float UnitMult
        {
            // Defaults to 1. It is multiplied into the mult-factor entry and the addition entry,
            // and applied per sample in GetDataInDoubleWithMult.
            get;
            set;
        }

        /// <summary>
        /// The channel's physical channel number, actually the channel index.
        /// </summary>
        public uint PhysicalChannelNumber
        {
            // Overwritten by AddConfigurationsToContainer. It keys every physical-channel entry
            // and is also written as the physical id value, truncated to ushort.
            get;
            set;
        }

        /// <summary>
        /// The channel's virtual channel number, some virtual configuration.
        /// </summary>
        public uint VirtualChannelNumber
        {
            // Overwritten by AddConfigurationsToContainer. While it is 0, no nominal, topology or
            // virtual-channel entries are written.
            get;
            set;
        }

        /// <summary>
        /// Data
        /// </summary>
        public List<float> Data
        {
            // Integer-valued samples stored as floats. ConvertDataFromFloatToInt only appends to
            // this list and puts NaN wherever a source sample could not be converted.
            get;
            set;
        }

        /// <summary>
        /// Data in float values
        /// </summary>
        public List<float> DataInFloats//no scaling applied!
        {
            // Source samples for ConvertDataFromFloatToInt. CopyLastNumberOfData grows this list
            // by repeating its tail.
            get;
            set;
        }

        /// <summary>
        /// this List contains the analyse channels of the signal for range of time
        /// </summary>
        public List<SignalChannelNum> SingnalVirtualChannelsNum
        {
            get;
            set;
        }

        /// <summary>
        /// The Multi-Factor In Each Physical Channel Per Time
        /// </summary>
        public Dictionary<uint, List<SignalChannelMultFactor>> SignalChannelMultFactor
        {
            get;
            set;
        }

        /// <summary>
        /// The DC offset of each physical channel per time
        /// </summary>
        public Dictionary<uint, List<SignalChannelDCOffset>> SignalChannelDCOffset
        {
            get;
            set;
        }

        /// <summary>
        /// The phase shift compared to master signal in each physical channel according to time
        /// </summary>
        public Dictionary<uint, List<SignalChannelPhaseShift>> SignalChannelPhaseShift
        {
            get;
            set;
        }

        public ChannelMappingSortedByTime PhysicalsByTime
        {
            get;
            set;

        }

        public int NumberOfCycles
        {
            get;
            set;
        }

        /// <summary>
        /// When left at 0, the nominal entry is written as 1 instead.
        /// </summary>
        public double ChannelNominal
        {
            get;
            set;
        }

        /// <summary>
        /// When null, the virtual channel is written with network 1 and feeder 1.
        /// </summary>
        public NetworkFeeder NetworkFeeder
        {
            get;
            set;
        }

        /// <summary>
        /// When true, BuildCurrentVoltageConfiguration writes only physical-channel entries.
        /// </summary>
        public bool IsOnlyPhysical
        {
            get;
            set;
        }

        public string FeederName
        {
            get;
            set;
        }

        /// <summary>
        /// Passed with ChannelIdentifier to GetTagAndChannelNumberFromIdentifier, so it affects the
        /// channel numbers, tag and type that are derived.
        /// </summary>
        public bool IsVoltage
        {
            get;
            set;
        }

        public bool SkipChannel
        {
            get;
            set;
        }

        /// <summary>
        /// When set, replaces the maximum of DataInFloats as the upper end of the quantisation
        /// range in ConvertDataFromFloatToInt.
        /// </summary>
        public float? MaxSample
        {
            get;
            set;
        }

        /// <summary>
        /// When set, replaces the minimum of DataInFloats as the lower end of the quantisation
        /// range in ConvertDataFromFloatToInt.
        /// </summary>
        public float? MinSample
        {
            get;
            set;
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Creates every collection empty, so callers can add to them without null checks. The
        /// ratio and unit factors start at 1, and the double cache stays null until first use.
        /// </summary>
        public ComtradeAnalogueSignal()
        {
            Data = new List<float>();
            DataInFloats = new List<float>();
            SingnalVirtualChannelsNum = new List<SignalChannelNum>();

            SignalChannelMultFactor = new Dictionary<uint, List<SignalChannelMultFactor>>();
            SignalChannelDCOffset = new Dictionary<uint, List<SignalChannelDCOffset>>();
            SignalChannelPhaseShift = new Dictionary<uint, List<SignalChannelPhaseShift>>();

            PhysicalsByTime = new ChannelMappingSortedByTime();

            IsOnlyPhysical = false;
            FeederName = string.Empty;
            UnitMult = FACTOR_VALUE;
            PrimaryFactor = FACTOR_VALUE;
            SecondaryFactor = FACTOR_VALUE;
            SkipChannel = false;
        }



        #endregion

        #region Public Methods

        /// <summary>
        /// Adds this channel's entries to the caller's container. As a side effect it also sets
        /// PhysicalChannelNumber and VirtualChannelNumber.
        /// </summary>
        public void BuildChannelConfiguration(ref ConfigurationParameterAndValueContainer confContainer)
        {
            AddConfigurationsToContainer(ref confContainer);
        }

        /// <summary>
        /// Writes the scale and offset entries for the physical channel, and the nominal entry for
        /// the virtual channel when there is one.
        /// </summary>
        public void BuildMultFactorAndNominalConfiguration(ref ConfigurationParameterAndValueContainer confContainer)
        {
            ChannelConfiguration confOfM = new ChannelConfiguration((StandardConfigurationEnum.STD_PQZ_MULT_FACTOR), FENROBEXType.REAL4, PhysicalChannelNumber);
            // Scale equals ChannelMult times UnitMult times the power-of-ten factor from
            // GetMultFactor. For example, ChannelMult 0.01, UnitMult 1 and a Data peak of 1234
            // give a factor of 0.01, so the value written is 0.0001.
            FENROBEXValue<float> valueOfM = new FENROBEXValue<float>(((ChannelMult * UnitMult) * this.GetMultFactor()), FENROBEXType.REAL4);
            confContainer.Add(confOfM, valueOfM);

            ChannelConfiguration confOfA = new ChannelConfiguration((StandardConfigurationEnum.STD_CHANNEL_ADDITION), FENROBEXType.REAL4, PhysicalChannelNumber);
            // Offset expressed in raw counts and negated. For example, ChannelOffset -5 with
            // ChannelMult times UnitMult equal to 0.01 gives 500.
            FENROBEXValue<float> valueOfA = new FENROBEXValue<float>(-ChannelOffset / (ChannelMult * UnitMult), FENROBEXType.REAL4);
            confContainer.Add(confOfA, valueOfA);

            if (VirtualChannelNumber > 0)
            {
                ChannelConfiguration confOfN = new ChannelConfiguration(StandardConfigurationEnum.STD_NOMINAL, FENROBEXType.REAL8, VirtualChannelNumber);
                double nominalValue = 1;
                // A zero nominal is replaced by 1 before it is written as REAL8.
                if (ChannelNominal != 0)
                {
                    nominalValue = ChannelNominal;
                }
                FENROBEXValue<double> valueOfN = new FENROBEXValue<double>(nominalValue, FENROBEXType.REAL8);
                confContainer.Add(confOfN, valueOfN);
            }
        }

        /// <summary>
        /// Adds one INT1 topology entry for the virtual channel, and nothing when
        /// VirtualChannelNumber is 0.
        /// </summary>
        public void BuildTopologyConfiguration(TopologyEnum topology, ref ConfigurationParameterAndValueContainer confContainer)
        {
            if (VirtualChannelNumber > 0)
            {
                ChannelConfiguration topologyConf = new ChannelConfiguration((StandardConfigurationEnum.STD_FEEDER_TOPOLOGY), FENROBEXType.INT1, VirtualChannelNumber);
                FENROBEXValue<byte> topologyValue = new FENROBEXValue<byte>((byte)topology, FENROBEXType.INT1);
                confContainer.Add(topologyConf, topologyValue);
            }

        }

        /// <summary>
        /// Returns a new container holding only this channel's entries. It sets the channel numbers
        /// just as BuildChannelConfiguration does.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetChannelConfiguration()
        {
            ConfigurationParameterAndValueContainer configurationContianer = new ConfigurationParameterAndValueContainer();
            AddConfigurationsToContainer(ref configurationContianer);
            return configurationContianer;
        }

        /// <summary>
        /// Building ChannelSimpleAnalogue32 from the formated data.
        /// No header just data.
        /// </summary>
        /// <returns></returns>
        public ChannelSimpleAnalogue32 BuildAnalog32Channel(float freq, int numberOfCycles)
        {
            // Writes one record per cycle, each with a cycle count of 1 and one amplitude taken
            // from Data. Data must therefore hold at least numberOfCycles items, or the indexer
            // throws.
            ChannelSimpleAnalogue32FormatedData formatedData = new ChannelSimpleAnalogue32FormatedData();
            for (int i = 0; i < numberOfCycles; i++)
            {
                formatedData.Cycles.Add((ushort)1);
                // The cast truncates toward zero, so 12.9 becomes 12 and -12.9 becomes -12.
                int val = (int)(this.Data[i]);
                formatedData.Amplitude.Add(val);
            }


            ChannelSimpleAnalogue32 channel = new ChannelSimpleAnalogue32(false, 1f, null, null, null, null, null);
            // The channel's payload is replaced by the raw bytes of the formatted cycles.
            channel.Data = formatedData.GetRawData();


            return channel;
        }


        /// <summary>
        /// Picks the channel number whose configuration start time applies to the given time. It
        /// throws ArgumentException when no entries exist, when the earliest start time is after
        /// the given time, or when a start time has no matching entry.
        /// </summary>
        public uint GetChannelNum(PQZDateTime pQZDateTime)
        {
            List<PQZDateTime> times = new List<PQZDateTime>();
            for (int i = 0; i < this.SingnalVirtualChannelsNum.Count; i++)
            {
                times.Add(SingnalVirtualChannelsNum[i].StartTime);
            }
            // Sorting needs PQZDateTime to be comparable. The original order of
            // SingnalVirtualChannelsNum is left unchanged.
            times.Sort();
            if (times.Count == 0)
            {
                throw new ArgumentException("Analog signal channel configuration is missing");
            }
            if (times[0] > pQZDateTime)
            {
                throw new ArgumentException("Analog signal channel strat time is bigger than PQZ chunk start time");
            }
            for (int i = 0; i < times.Count; i++)
            {
                // The strict interval test runs only while i + 1 < Count - 1. With start times
                // T0<T1<T2, a time strictly between T0 and T1 returns T0's channel, and any other
                // time returns T1's channel. With one or two entries, the earliest entry's channel
                // is always returned.
                if (i + 1 < times.Count - 1)
                {
                    if (times[i] < pQZDateTime && pQZDateTime < times[i + 1])
                    {
                        uint channelNum;
                        // Match is by exact start time. If several entries share that time, the
                        // first one in list order wins.
                        if (!this.TryGetChannelNumFromList(times[i], out channelNum))
                        {
                            throw new ArgumentException("Channel number not exist in analog signal configuration");
                        }
                        return channelNum;
                    }
                }
                else
                {
                    uint channelNum;
                    if (!this.TryGetChannelNumFromList(times[i], out channelNum))
                    {
                        throw new ArgumentException("Channel number not exist in analog signal configuration");
                    }
                    return channelNum;
                }
            }
            throw new ArgumentException("Channel number not exist in analog signal configuration");
        }

        /// <summary>
        /// Returns the power of ten that brings the Data peak to at least 1 when divided into 32767
        /// units. It returns 1 when Data is null or empty, when the peak is 0, or when the peak
        /// exceeds 32767.
        /// </summary>
        public float GetMultFactor()
        {
            float min = 0;
            float max = 0;

            if (this.Data != null && this.Data.Count > 0)
            {
                min = this.Data.Min();
                max = this.Data.Max();
            }
            // For example, a peak magnitude of 1234 gives a ratio of about 0.0377.
            float ratio = Math.Max(Math.Abs(min), Math.Abs(max)) / MAX_VALUE_FOR_DATA;
            if (ratio > FACTOR_VALUE || ratio == 0)
            {
                return FACTOR_VALUE;
            }
            else
            {
                double factor = FACTOR_VALUE;
                // Tracing the same example: the first pass gives factor 0.1 and ratio 0.377, and
                // the second gives factor 0.01 and ratio 3.77, which ends the loop. A ratio of
                // exactly 1 skips the loop and returns 1.
                while (ratio < FACTOR_VALUE)
                {
                    factor = factor / 10;
                    ratio = ratio * 10;
                }
                return (float)factor;
            }
        }





        /// <summary>
        /// Returns all data as doubles, with the unit multiplier and the offset applied.
        /// </summary>
        /// <returns></returns>
        public List<double> GetDataInDoubleWithMult()
        {
            // A cache already filled by GetDataInDouble or SetDataInDouble is returned as it is,
            // without any multiplier or offset applied.
            if (this._dataInDouble != null)
            {
                return this._dataInDouble;
            }
            else
            {
                this._dataInDouble = new List<double>(this.Data.Count);

                for (int i = 0; i < this.Data.Count; i++)
                {
                    // NaN samples stay NaN instead of being scaled.
                    if (float.IsNaN(this.Data[i]))
                    {
                        this._dataInDouble.Add(Double.NaN);

                    }
                    else
                    {
                        // Each sample becomes raw times UnitMult plus ChannelOffset, computed in
                        // float and then widened. ChannelMult is not applied here. For example,
                        // raw 100 with UnitMult 1 and offset -5 gives 95.
                        this._dataInDouble.Add((double)(this.Data[i] * this.UnitMult + this.ChannelOffset));
                    }
                }
                return this._dataInDouble;
            }
        }

        /// <summary>
        /// Returns a copy of a slice of the cache. GetRange throws if startIndex or count fall
        /// outside it.
        /// </summary>
        public List<double> GetDataInDouble(int startIndex, int count)
        {

            if (this._dataInDouble != null)
            {
                return this._dataInDouble.GetRange(startIndex, count);
            }
            else
            {
                this._dataInDouble = new List<double>(this.Data.Count);

                for (int i = 0; i < this.Data.Count; i++)
                {

                    // Stores the raw sample value with no scaling or offset.
                    this._dataInDouble.Add((double)this.Data[i]);

                }
                return this._dataInDouble.GetRange(startIndex, count);
            }
        }


        /// <summary>
        /// Returns the cached list itself, so changes made by the caller also change what later
        /// getters return.
        /// </summary>
        public List<double> GetDataInDouble()
        {

            if (this._dataInDouble != null)
            {
                return this._dataInDouble;
            }
            else
            {
                this._dataInDouble = new List<double>(this.Data.Count);

                for (int i = 0; i < this.Data.Count; i++)
                {

                    this._dataInDouble.Add((double)this.Data[i]);

                }
                return this._dataInDouble;
            }
        }


        /// <summary>
        /// Appends a copy of the last numOfSamplesInCycle samples to the end of DataInFloats. For
        /// example, 100 samples and n=20 copies indices 80 to 99 and leaves 120 samples.
        /// </summary>
        public void CopyLastNumberOfData(int numOfSamplesInCycle)
        {
            float[] newData = new float[numOfSamplesInCycle];

            int sourceStartIndex = DataInFloats.Count - numOfSamplesInCycle;
            // Fewer samples than requested would give a negative source index, so this throws
            // before the copy.
            if (sourceStartIndex < 0)
                throw new Exception("Index in arary cannot be negative");

            DataInFloats.CopyTo(sourceStartIndex, newData, 0, numOfSamplesInCycle);

            DataInFloats.AddRange(newData);

        }

        /// <summary>
        /// Maps DataInFloats linearly onto about -32768 to 32767 and appends the results to Data.
        /// ChannelMult and ChannelOffset are set so that the real value equals raw times
        /// ChannelMult plus ChannelOffset. Data is not cleared first.
        /// </summary>
        public void ConvertDataFromFloatToInt()
        {
            float maxSample;
            float minSample;

            if (MaxSample != null)
            {
                maxSample = MaxSample.Value;
            }
            else
            {
                // With no MaxSample set and DataInFloats empty, Max throws
                // InvalidOperationException.
                maxSample = DataInFloats.Max();
            }

            if (MinSample != null)
            {
                minSample = MinSample.Value;
            }
            else
            {
                minSample = DataInFloats.Min();
            }


            // Spreads the range over 65535 steps. For example, max 10 and min -10 give a step of
            // about 0.000305.
            float multFactor = (maxSample - minSample) / UInt16.MaxValue;
            ChannelMult = multFactor;
            // Puts maxSample at raw 32767. In the example the offset is about 0.000153, so 10
            // converts to about 32767 and -10 to about -32768.
            ChannelOffset = maxSample - MAX_VALUE_FOR_DATA * multFactor;
            // When every sample is equal, the step is the sample itself, so each sample converts
            // to 1. When that sample is 0, ChannelMult becomes 0 and every output is NaN.
            if (multFactor == 0)
            {
                ChannelMult = maxSample;
                ChannelOffset = 0;
            }

            foreach (float d in this.DataInFloats)
            {
                if (!float.IsNaN(d) && !float.IsInfinity(d) && ChannelMult != 0)
                {
                    // The cast truncates toward zero. NaN, infinite samples and a zero ChannelMult
                    // produce NaN in Data instead.
                    int val = (int)((d - ChannelOffset) / ChannelMult);
                    this.Data.Add((float)val);
                }
                else
                {
                    this.Data.Add(float.NaN);
                }
            }
        }

        /// <summary>
        /// Replaces the shared cache. All three double getters then return this list, or a slice of
        /// it, without rebuilding it.
        /// </summary>
        public void SetDataInDouble(List<double> newData)
        {
            this._dataInDouble = newData;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Resamples by linear interpolation to numOfOutputSamples points and keeps the first and
        /// last input samples. Null or empty input gives an array of zeros.
        /// </summary>
        private float[] ResampleValues(float[] originalData, int numOfOutputSamples)
        {
            float[] newFloats = new float[numOfOutputSamples];

            if (originalData == null || originalData.Length == 0)
                return newFloats;

            int numOfExistingSamples = originalData.Length;

            //Assign first samples
            newFloats[0] = originalData[0];

            // For example, 3 inputs resampled to 5 outputs give a spacing of 0.5, so interior
            // positions fall at 0.5, 1.0 and 1.5, and the output at 1.0 equals input 1.
            float timeDelta = (float)(numOfExistingSamples - 1) / (float)(numOfOutputSamples - 1);


            // Interior positions stay below the last input index, so the ceiling index never
            // passes the end of the array.
            for (int j = 0; j < numOfOutputSamples - 2; j++)
            {
                float currentTime = (float)((j + 1) * timeDelta);
                int flooredTime = (int)currentTime;
                int cieledTime = (int)currentTime + 1;
                float interpolatedY = GetYValueBetweenTwoPoints(flooredTime, originalData[flooredTime], cieledTime, originalData[cieledTime], currentTime);
                newFloats[j + 1] = interpolatedY;
            }

            if (numOfOutputSamples > 1)
            {
                //Assign samples
                newFloats[numOfOutputSamples - 1] = originalData[numOfExistingSamples - 1];
            }

            return newFloats;
        }

        /// <summary>
        /// Evaluates at newX the straight line through (x1,y1) and (x2,y2). The callers pass x
        /// values one apart, so the divisor is never zero.
        /// </summary>
        private float GetYValueBetweenTwoPoints(float x1, float y1, float x2, float y2, float newX)
        {
            float a = (y1 - y2) / (x1 - x2);
            float b = y1 - (a * x1);
            return (a * newX + b);
        }

        /// <summary>
        /// Clears the lowest set bit and tests for zero. For example, 8 gives true and 6 gives
        /// false; 0 also gives true.
        /// </summary>
        private bool IsPowerOf2(int x)
        {
            return (x & (x - 1)) == 0;
        }

        private void BuildMultiFactor()
        {
            this._multFactor = FACTOR_VALUE;
        }

        /// <summary>
        /// Scans in list order for the first entry with this exact start time. When none matches it
        /// returns false with channelNum set to 0.
        /// </summary>
        private bool TryGetChannelNumFromList(PQZDateTime pQZDateTime, out uint channelNum)
        {
            channelNum = 0;
            foreach (SignalChannelNum signalChannel in this.SingnalVirtualChannelsNum)
            {
                if (signalChannel.StartTime == pQZDateTime)
                {
                    channelNum = signalChannel.ChannelNum;
                    return true;
                }
            }
            return false;
        }






        /// <summary>
        /// GetTagAndChannelNumberFromIdentifier derives both channel numbers, the tag and the
        /// channel type. The numbers are stored on the object before building, because both
        /// builders key their entries on the properties rather than on the local values.
        /// </summary>
        private void AddConfigurationsToContainer(ref ConfigurationParameterAndValueContainer confContainer)
        {
            uint physicalChannelNumber;
            uint virtualChannelNumber;
            TagConfigEnum channelTag;
            ChannelTypeEnum channelType;
            GetTagAndChannelNumberFromIdentifier(this.ChannelIdentifier, this.IsVoltage, out physicalChannelNumber, out virtualChannelNumber, out channelTag, out channelType);
            PhysicalChannelNumber = physicalChannelNumber;
            VirtualChannelNumber = virtualChannelNumber;

            // Vdc channels get their own entry set. Every other type goes through the
            // current/voltage builder.
            if (channelType == ChannelTypeEnum.Vdc)
            {
                this.BuildVDCConfigurations(ref confContainer, channelTag, channelType);
            }
            else
            {
                this.BuildCurrentVoltageConfiguration(ref confContainer, channelTag, channelType);
            }
        }

        /// <summary>
        /// Writes the physical id, name, type, line-to-line flag and ratio entries. When a virtual
        /// channel applies, it also writes the calculated-channel entries.
        /// </summary>
        private void BuildCurrentVoltageConfiguration(ref ConfigurationParameterAndValueContainer configurationContianer, TagConfigEnum channelTag, ChannelTypeEnum channelType)
        {
            ChannelConfiguration physicalChannelConf = new ChannelConfiguration((StandardConfigurationEnum.STD_PHY_ID), FENROBEXType.UINT2, PhysicalChannelNumber);
            FENROBEXValue<ushort> physicalChannels = new FENROBEXValue<ushort>((ushort)PhysicalChannelNumber, FENROBEXType.UINT2);
            configurationContianer.Add(physicalChannelConf, physicalChannels);

            ChannelConfiguration cachingConf = new ChannelConfiguration((StandardConfigurationEnum.STD_NAME), FENROBEXType.STRING, PhysicalChannelNumber);
            FENROBEXValue<string> catchingValue = new FENROBEXValue<string>(ChannelName, FENROBEXType.STRING);
            configurationContianer.Add(cachingConf, catchingValue);

            ChannelConfiguration typeConf = new ChannelConfiguration((StandardConfigurationEnum.STD_TYPE), FENROBEXType.INT1, PhysicalChannelNumber);
            FENROBEXValue<byte> typeValue = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
            configurationContianer.Add(typeConf, typeValue);

            ChannelConfiguration connectionConf = new ChannelConfiguration((StandardConfigurationEnum.STD_CHANNEL_IS_LINE_TO_LINE), FENROBEXType.INT1, PhysicalChannelNumber);
            FENROBEXValue<byte> connectionValue = new FENROBEXValue<byte>((byte)0, FENROBEXType.INT1);
            configurationContianer.Add(connectionConf, connectionValue);

            // Zero ratios are replaced by 1 on the properties themselves, so the new values
            // persist after this call.
            if (PrimaryFactor == 0)
            {
                PrimaryFactor = FACTOR_VALUE;
            }
            if (SecondaryFactor == 0)
            {
                SecondaryFactor = FACTOR_VALUE;
            }

            ChannelConfiguration primaryFacorConf = new ChannelConfiguration((StandardConfigurationEnum.STD_MAIN_RATIO_PRI), FENROBEXType.REAL4, PhysicalChannelNumber);
            FENROBEXValue<float> primaryFacorValue = new FENROBEXValue<float>(PrimaryFactor, FENROBEXType.REAL4);
            configurationContianer.Add(primaryFacorConf, primaryFacorValue);

            // A primary identifier, or the enum's zero value, copies the primary ratio into the
            // secondary after the primary is written. For example, primary 100 gives 100 in both
            // entries.
            if (FactorIdentifier == FactorIdentifierEnum.p || FactorIdentifier == 0)
            {
                SecondaryFactor = PrimaryFactor;
            }

            ChannelConfiguration secondaryFacorConf = new ChannelConfiguration((StandardConfigurationEnum.STD_MAIN_RATIO_SEC), FENROBEXType.REAL4, PhysicalChannelNumber);
            FENROBEXValue<float> secondaryFacorValue = new FENROBEXValue<float>(SecondaryFactor, FENROBEXType.REAL4);
            configurationContianer.Add(secondaryFacorConf, secondaryFacorValue);


            // Virtual entries are skipped for physical-only channels and whenever
            // VirtualChannelNumber is 0.
            if (!this.IsOnlyPhysical && VirtualChannelNumber > 0)
            {
                ChannelConfiguration isCalculatedConf = new ChannelConfiguration((StandardConfigurationEnum.STD_IS_CALCULATED), FENROBEXType.BOOL, VirtualChannelNumber);
                FENROBEXValue<bool> isCalculatedValue = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
                configurationContianer.Add(isCalculatedConf, isCalculatedValue);

                ChannelConfiguration tagConf = new ChannelConfiguration((StandardConfigurationEnum.STD_TAG), FENROBEXType.INT1, VirtualChannelNumber);
                FENROBEXValue<byte> tagValue = new FENROBEXValue<byte>((byte)channelTag, FENROBEXType.INT1);
                configurationContianer.Add(tagConf, tagValue);

                ChannelConfiguration names = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, VirtualChannelNumber);
                FENROBEXValue<string> nameValue = new FENROBEXValue<string>(channelTag.ToString(), FENROBEXType.STRING);
                configurationContianer.Add(names, nameValue);

                uint network = 1;
                uint feeder = 1;
                if (this.NetworkFeeder != null)
                {
                    network = this.NetworkFeeder.Network;
                    feeder = this.NetworkFeeder.Feeder;
                }

                ChannelConfiguration confOfA = new ChannelConfiguration((StandardConfigurationEnum.STD_NETWORK), FENROBEXType.UINT4, VirtualChannelNumber);
                FENROBEXValue<uint> valueOfA = new FENROBEXValue<uint>(network, FENROBEXType.UINT4);
                configurationContianer.Add(confOfA, valueOfA);

                ChannelConfiguration confOfN = new ChannelConfiguration((StandardConfigurationEnum.STD_FEEDER), FENROBEXType.UINT4, VirtualChannelNumber);
                FENROBEXValue<uint> valueOfF = new FENROBEXValue<uint>(feeder, FENROBEXType.UINT4);

                configurationContianer.Add(confOfN, valueOfF);

                ChannelConfiguration cht = new ChannelConfiguration((StandardConfigurationEnum.STD_TYPE), FENROBEXType.INT1, VirtualChannelNumber);
                FENROBEXValue<byte> chtValue = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
                configurationContianer.Add(cht, chtValue);

                // Defines the virtual channel as the physical channel multiplied by a coefficient
                // of 1.
                ChannelConfiguration multipleChannelConf = new ChannelConfiguration((StandardConfigurationEnum.STD_VIR_ID_A), FENROBEXType.UINT4, VirtualChannelNumber);
                ChannelConfiguration multipleChannelFactorConf = new ChannelConfiguration((StandardConfigurationEnum.STD_VIR_COEF_A), FENROBEXType.REAL4, VirtualChannelNumber);
                FENROBEXValue<uint> multipleChannelValue = new FENROBEXValue<uint>((uint)PhysicalChannelNumber, FENROBEXType.UINT4);
                FENROBEXValue<float> multipleChannelFactorValue = new FENROBEXValue<float>((float)1, FENROBEXType.REAL4);
                configurationContianer.Add(multipleChannelConf, multipleChannelValue);
                configurationContianer.Add(multipleChannelFactorConf, multipleChannelFactorValue);

                // These two entries are keyed on the physical channel even though they are written
                // inside the virtual-channel block.
                ChannelConfiguration standaredFundamentalConf = new ChannelConfiguration((StandardConfigurationEnum.STD_CHANNEL_STANDARD_FUNDAMENTAL), FENROBEXType.UINT4, PhysicalChannelNumber);
                ChannelConfiguration standaredFundamentalNominalConf = new ChannelConfiguration((StandardConfigurationEnum.STD_CHANNEL_STANDARD_FUNDAMENTAL_NOMINAL), FENROBEXType.REAL4, PhysicalChannelNumber);
                FENROBEXValue<uint> standaredFundamentalValue = new FENROBEXValue<uint>((uint)PhysicalChannelNumber, FENROBEXType.UINT4);
                FENROBEXValue<float> standaredFundamentalNominalValue = new FENROBEXValue<float>((float)1, FENROBEXType.REAL4);
                configurationContianer.Add(standaredFundamentalConf, standaredFundamentalValue);
                configurationContianer.Add(standaredFundamentalNominalConf, standaredFundamentalNominalValue);
            }
        }

        /// <summary>
        /// Writes the physical id, name, type, tag, network and feeder entries, all keyed on the
        /// physical channel. No ratio or virtual-channel entries are written, and network and
        /// feeder are fixed at 1.
        /// </summary>
        private void BuildVDCConfigurations(ref ConfigurationParameterAndValueContainer configurationContianer, TagConfigEnum channelTag, ChannelTypeEnum channelType)
        {
            ChannelConfiguration physicalChannelConf = new ChannelConfiguration((StandardConfigurationEnum.STD_PHY_ID), FENROBEXType.UINT2, PhysicalChannelNumber);
            FENROBEXValue<ushort> physicalChannels = new FENROBEXValue<ushort>((ushort)PhysicalChannelNumber, FENROBEXType.UINT2);
            configurationContianer.Add(physicalChannelConf, physicalChannels);

            ChannelConfiguration cachingConf = new ChannelConfiguration((StandardConfigurationEnum.STD_NAME), FENROBEXType.STRING, PhysicalChannelNumber);
            FENROBEXValue<string> catchingValue = new FENROBEXValue<string>(ChannelName, FENROBEXType.STRING);
            configurationContianer.Add(cachingConf, catchingValue);

            ChannelConfiguration typeConf = new ChannelConfiguration((StandardConfigurationEnum.STD_TYPE), FENROBEXType.INT1, PhysicalChannelNumber);
            FENROBEXValue<byte> typeValue = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
            configurationContianer.Add(typeConf, typeValue);

            ChannelConfiguration connectionConf = new ChannelConfiguration((StandardConfigurationEnum.STD_CHANNEL_IS_LINE_TO_LINE), FENROBEXType.INT1, PhysicalChannelNumber);
            // Vdc channels write 4 where the current/voltage builder writes 0.
            FENROBEXValue<byte> connectionValue = new FENROBEXValue<byte>((byte)4, FENROBEXType.INT1);
            configurationContianer.Add(connectionConf, connectionValue);



            //VDC PARAMS

            ParameterOfUnit param = new ParameterOfUnit("STD_RMS_BCYC_UVDC_NET_#", (byte)7, "IS1MIN", SupportInstantParameterEnum.NotSupported, SupportFetchingMethodEnum.All, FetchingMethodEnum.Average, 600, true, true, SupportChannelTypeEnum.None, FENROBEXType.REAL4, "");
            // Serialises the one-item parameter list to a string and adds it as a container-level
            // parameter rather than a per-channel entry.
            string paramString = ParameterOfUnitUtils.WriteParammeterOfUnits(new List<ParameterOfUnit>() { param });
            configurationContianer.AddParamWithValue<string>((StandardConfigurationEnum.STD_JOIN_CHUNK_MEASUREMENTS_PARAM_LIST), paramString);



            ChannelConfiguration tagConf = new ChannelConfiguration((StandardConfigurationEnum.STD_TAG), FENROBEXType.INT1, PhysicalChannelNumber);
            FENROBEXValue<byte> tagValue = new FENROBEXValue<byte>((byte)channelTag, FENROBEXType.INT1);
            configurationContianer.Add(tagConf, tagValue);

            ChannelConfiguration confOfChnNet = new ChannelConfiguration((StandardConfigurationEnum.STD_NETWORK), FENROBEXType.UINT4, PhysicalChannelNumber);
            FENROBEXValue<uint> valueOfChnNet = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
            configurationContianer.Add(confOfChnNet, valueOfChnNet);

            ChannelConfiguration confOfChnFeeder = new ChannelConfiguration((StandardConfigurationEnum.STD_FEEDER), FENROBEXType.UINT4, PhysicalChannelNumber);
            FENROBEXValue<uint> valueOfChnFeeder = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
            configurationContianer.Add(confOfChnFeeder, valueOfChnFeeder);
        }


        #endregion
    }
}
