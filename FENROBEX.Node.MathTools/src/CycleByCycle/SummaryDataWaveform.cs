/*
 * Collects one float waveform per cycle and passes the collected set on as a binary computed
 * signal. AddWaveform copies each incoming array and appends it, so cycle n is the n-th call since
 * the last Reset. The indexer and WaveformList read the stored arrays. The summary and
 * all-harmonics members throw NotImplementedException, and Reset empties the list in place and
 * restores StandardData mode and Ok status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    public class SummaryDataWaveform : ISummaryData
    {
        List<float[]> _WaveformList;

        SummaryMode _Mode ;
        public enum SummaryMode {StandardData, AllNaNs, AllZeros, AllOnes }

        FENROBEX.Node.Common.Data.Enums.SummaryStatus _Status;

        public SummaryDataWaveform()
        {
            // 300 is only the starting capacity; the list grows beyond it.
            _WaveformList = new List<float[]>(300);
            _Mode = SummaryMode.StandardData;
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;
        }

        /// <summary>
        /// The copy keeps stored cycles unchanged when the caller reuses its buffer. A null array
        /// throws at Length.
        /// </summary>
        public void AddWaveform(float[] Waveform)
        {
            int l = Waveform.Length;
            float[] temp = new float[l];
            Waveform.CopyTo(temp, 0);
            _WaveformList.Add(temp);
        }
        public float[] this[int Cycle]
        {
            get
            {
                // A cycle past the last stored one gives null rather than an exception.
                if (Cycle < _WaveformList.Count)
                    return _WaveformList[Cycle];
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns the live list, which Reset clears in place.
        /// </summary>
        public List<float[]> WaveformList { get { return _WaveformList; } }

        public SummaryMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }



        public FENROBEX.Node.Common.Data.Enums.SummaryStatus Status { get { return _Status; } }


        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {
            // The signal gets a copy of the list, so a later Reset leaves what the signal holds
            // untouched.
            BinaryComputedSignal sc = new BinaryComputedSignal() { WaveformAttributeVectors = new List<float[]>(_WaveformList) };
            // Only the list is new; the float arrays inside are shared with this object.
            return sc;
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
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Waveform");
        }
        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Waveform");
        }

        public void Reset()
        {
            // Clear keeps the same list instance, so a list obtained through WaveformList is
            // emptied too. Lists already handed to signals keep their entries.
            _WaveformList.Clear();
            _Mode = SummaryMode.StandardData;
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;

        }
    }
}
