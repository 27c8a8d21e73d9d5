/*
 * Collects per-cut waveform arrays with matching per-sample start and end time arrays, and hands
 * them out as a BinaryComputedSignal. AddWaveform, AddStartVector and AddEndVector each store a
 * private copy of their input, so the caller may reuse its buffers. The three lists are filled
 * independently, so keeping them aligned cut by cut is up to the caller. GetBinaryComputedSignal
 * flattens the time arrays into single lists, and Reset empties everything for the next interval.
 * The scalar summary methods of ISummaryData throw, as this container keeps no min, max or average
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Summary Data For Class A ana IEC61000
    /// </summary>
    public class SummaryDataWaveformClassA : ISummaryData
    {
        #region members
        private List<float[]> _WaveformList;
        private List<long[]> _StartVector;
        private List<long[]> _EndVector;
        private SummaryMode _Mode;
        private FENROBEX.Node.Common.Data.Enums.SummaryStatus _Status;
        #endregion




        /// <summary>
        /// Matrix For the signal
        /// </summary>
        public SummaryDataWaveformClassA()
        {
            // Room for 300 cuts is reserved up front; the lists grow beyond that if more are
            // added.
            _WaveformList = new List<float[]>(300);
            _StartVector = new List<long[]>(300);
            _EndVector = new List<long[]>(300);
            _Mode = SummaryMode.StandardData;
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;
        }

        public void AddWaveform(float[] Waveform)
        {
            int samples = Waveform.Length;
            // Copying here means later changes to the caller's array do not alter stored cuts.
            float[] _temp = new float[samples];
            Waveform.CopyTo(_temp, 0);
            _WaveformList.Add(_temp);
        }

        public float[] this[int Cycle]
        {
            get
            {
                // An index past the last stored cut returns null instead of throwing, so a caller
                // stepping through cycles can stop at the first null.
                if (Cycle < _WaveformList.Count)
                {
                    return _WaveformList[Cycle];
                }
                else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// Returns the live internal list, so adding or removing through it changes this container
        /// directly.
        /// </summary>
        public List<float[]> WaveformList
        {
            get
            {
                return _WaveformList;
            }
        }


        /// <summary>
        /// Summary Data Mode
        /// </summary>
        public SummaryMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
            }
        }

        /// <summary>
        /// Status Of Irregular Part
        /// </summary>
        public FENROBEX.Node.Common.Data.Enums.SummaryStatus Status
        {
            get
            {
                return _Status;
            }
        }



        #region Times for each sample and each cut

        public void AddStartVector(long[] StartTime)
        {
            int Samples = StartTime.Length;
            long[] _temp = new long[Samples];
            StartTime.CopyTo(_temp, 0);
            _StartVector.Add(_temp);
        }

        public void AddEndVector(long[] EndVector)
        {
            int Samples = EndVector.Length;
            long[] _temp = new long[Samples];
            EndVector.CopyTo(_temp, 0);
            _EndVector.Add(_temp);
        }
        #endregion

        #region Data for Binary Computed Signal

        /// <summary>
        /// Concatenates every stored start-time array in insertion order into one new list; two
        /// cuts of 3 and 2 samples give 5 times. Each read rebuilds the list.
        /// </summary>
        private List<long> StartTime
        {
            get
            {

                List<long> StartT = new List<long>(30000); //huge list because its copied to new lists anyway
                foreach (long[] A in _StartVector)
                {
                    for (int i = 0; i < A.Length; i++)
                    {
                        StartT.Add(A[i]);
                    }
                }

                return StartT;
            }
        }
        private List<long> EndTime
        {
            get
            {

                List<long> EndT = new List<long>(30000);//huge list because its copied to new lists anyway
                foreach (long[] A in _EndVector)
                {
                    for (int i = 0; i < A.Length; i++)
                    {
                        EndT.Add(A[i]);
                    }
                }

                return EndT;
            }
        }
        #endregion

        #region ISummaryData Members

        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {
            BinaryComputedSignal bcs = new BinaryComputedSignal();
            // The list is new but its arrays are the stored ones, so Reset empties this container
            // without emptying the signal's waveforms. The time lists are freshly flattened.
            bcs.WaveformAttributeVectors = new List<float[]>(_WaveformList);
            bcs.AttributeStartTime = StartTime;
            bcs.AttributeEndTime = EndTime;
            return bcs;
        }

        public SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
        {
            throw new NotImplementedException("No Summaries for waveform only peak values!");
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            throw new NotImplementedException("No Summaries for waveform only peak values!");
        }


        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Waveform Class A");
        }


        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Waveform Class A");
        }

        #endregion

        /// <summary>
        /// Returns mode and status to their defaults and empties all three lists, which keep their
        /// allocated capacity.
        /// </summary>
        public void Reset()
        {
            _Mode = SummaryMode.StandardData;
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;
            _WaveformList.Clear();
            _StartVector.Clear();
            _EndVector.Clear();
        }

        /// <summary>
        /// Summary Data Mode
        /// </summary>
        public enum SummaryMode : int
        {
            /// <summary>
            /// The constructor and Reset only set StandardData; the other values arrive through the
            /// Mode setter.
            /// </summary>
            StandardData = 0,
            AllNaNs = 1,
            AllZeros = 2,
            AllOnes = 3,
        }

    }
}
