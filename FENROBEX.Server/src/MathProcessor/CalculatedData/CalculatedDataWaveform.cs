/*
 * Collects waveform cycles as float arrays and exposes them together as one binary signal.
 * AddWaveform stores a private copy of each array, the indexer and WaveformList read them back,
 * and Reset empties the list and restores mode and status. Summary, harmonic, angle and statistics
 * requests, and StatusList, throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public class CalculatedDataWaveform : ICalculatedData
    {
        private List<float[]> _waveformList;
        private DataMode _mode;
        private CalculatedStatus _status;


        public CalculatedDataWaveform()
        {
            // Starts with room for 300 cycles; the list grows past that as needed.
            _waveformList = new List<float[]>(300);
            _mode = DataMode.StandardData;
            _status = CalculatedStatus.Ok;
        }

        /// <summary>
        /// Returns null for a cycle at or past the stored count; a negative cycle reaches the list
        /// and throws ArgumentOutOfRangeException.
        /// </summary>
        public float[] this[int cycle]
        {
            get
            {
                if(cycle < _waveformList.Count)
                {
                    //INFO: We do not test cycle because if the cycle is null we have an Error and we will not cover it.
                    return _waveformList[cycle];
                }
                return null;
            }
        }

        /// <summary>
        /// Live list, so changes made by the caller or by Reset show here.
        /// </summary>
        public List<float[]> WaveformList
        {
            get { return _waveformList; }
        }

        public DataMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// No member here sets a status other than Ok.
        /// </summary>
        public CalculatedStatus Status
        {
            get { return _status; }
        }

        #region ICalculatedData Members


        public void AddWaveform(float[] waveform)
        {
            // BlockCopy works in bytes, so the float count is scaled by sizeof(float): 512 samples
            // give 2048 bytes, copied from offset 0 to offset 0. A null waveform throws at Length.
            Int32 copy_byte_length = waveform.Length * sizeof(float);
            Int32 offset_byte_length = 0;
            //Copy Waveform, because originated byte array by deserilaize will be freed next time creating a nwe byte stream. 
            float[] waveCpy = new float[waveform.Length];
            Buffer.BlockCopy(waveform, offset_byte_length, waveCpy, offset_byte_length, copy_byte_length);
            _waveformList.Add(waveCpy);
        }
        #region Summary Data
        /// <summary>
        /// Puts the live list into the signal, so a later Reset or AddWaveform changes what the
        /// signal holds.
        /// </summary>
        public BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            BinaryComputedSignal bcs = new BinaryComputedSignal();

            bcs.WaveformAttributeVectors = _waveformList;



            return bcs;
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No Summaries for waveform only peak values!");
        }

        #endregion
        #endregion

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No Summaries for waveform only peak values!");
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Waveform");
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Waveform");
        }

        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Clear keeps the same list object, so signals built earlier by GetBinaryComputedSignal
        /// end up empty too.
        /// </summary>
        public void Reset()
        {
            _waveformList.Clear();
            _mode = DataMode.StandardData;
            _status = CalculatedStatus.Ok;
        }

        #region ICalculatedData Members


        public List<CalculatedStatus> StatusList
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
