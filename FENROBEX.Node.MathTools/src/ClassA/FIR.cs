using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// This class implements the Finit impulse response filter. its constructor recives
    /// the digital filter parameters.
    /// </summary>
    public class FIR
    {
        #region Fields

        /// <summary>
        /// Trailing input samples that were too few for a full filter window, kept with their times
        /// for the next call.
        /// </summary>
        private float[] _LastVectorData;
        private long[] _LastVectorTime;
        private int _LastVectorSize;

        private float[] _DigitalFilterVector;
        private int _FilterVectorSize;

        #endregion
        /// <summary>
        /// Constructor method.
        /// </summary>
        /// <param name="DigitalFilter">the digital filter vector</param>
        public FIR(float[] DigitalFilter)
        {
            this._DigitalFilterVector = DigitalFilter;
            this._FilterVectorSize = _DigitalFilterVector.Length;
            this._LastVectorData = null;
            this._LastVectorTime = null;
        }

        /// <summary>
        /// This Function filters a given vectors. 
        /// </summary>
        /// <param name="DataVector">data to filter</param>
        /// <param name="TimeVector">time to filter</param>
        /// <param name="FliterdDataVector">the filtered data</param>
        /// <param name="FliterdTimeVector">the filtered time</param>
        public void FilterVector(float[] DataVector, long[] TimeVector,out List<float> FliterdDataVector,out List<long>FliterdTimeVector)
        {
            if (DataVector == null)
                throw new ArgumentNullException("DataVector Can't be null");
            
            if (TimeVector == null)
                throw new ArgumentNullException("TimeVector Can't be null");
            
            if (DataVector.Length != TimeVector.Length)
                throw new ArgumentException("Two vectors must be with the same size");
            

            FliterdDataVector = new List<float>();
            FliterdTimeVector = new List<long>();
            
            int VectorToFilterSize = DataVector.Length;
            int k = 0;
            int n;
            float TempValue;
            
            //check if there is no values that were left from privies filtering
            if (_LastVectorData == null)
            {
                k = 0;

                // Each output needs a full window, so a block of 10 samples with 4 taps gives
                // outputs at k = 0..6 and leaves samples 7..9 over.
                for (; k + _FilterVectorSize <= VectorToFilterSize; k++)
                {
                    TempValue = 0;

                    for (n = 0; n < _FilterVectorSize; n++)
                    {
                        TempValue += DataVector[k + n] * _DigitalFilterVector[n];

                    }

                    FliterdDataVector.Add(TempValue);
                    // An output takes the time of the first sample in its window.
                    FliterdTimeVector.Add(TimeVector[k]);
                }


                // Left-over samples are stored even when there are none, so later calls take the
                // carry-over path.
                this._LastVectorData = new float[VectorToFilterSize - k];
                this._LastVectorTime = new long[VectorToFilterSize - k];

                Array.Copy(DataVector, k, _LastVectorData, 0, VectorToFilterSize - k);
                Array.Copy(TimeVector, k, _LastVectorTime, 0, VectorToFilterSize - k);

                _LastVectorSize = _LastVectorData.Length;
                return;

            }

            // if values were left , calculate  
            
            int i = 0 ;
            
            // The first outputs of this block start inside the left-over samples and reach into
            // the new data; the loop stops once the combined length can no longer fill a window.
            for (; i < _LastVectorSize && i + _FilterVectorSize <= _LastVectorSize + VectorToFilterSize;i++)
            {
                float PartialResult1 = 0;

                for (n = 0; n < _FilterVectorSize; n++)
                {
                    // Window positions below the left-over size read from the kept samples, the
                    // rest from the new block offset by that size.
                    if (i + n < _LastVectorSize)
                    {
                        PartialResult1 += _LastVectorData[i + n] * _DigitalFilterVector[n];
                    }
                    else
                    {
                        PartialResult1 += DataVector[i + n - _LastVectorSize] * _DigitalFilterVector[n];
                    }
                    
                }
                
                FliterdDataVector.Add(PartialResult1);
                int j = i;
                //check if the i is smaller than the size of the _LastVectorData
                //if false subtract the size of _LastVectorData from j and use the TimeVector.
                if (j < _LastVectorSize)
                {
                    FliterdTimeVector.Add(_LastVectorTime[j]);

                }
                else
                {
                   j -= _LastVectorSize;
                   FliterdTimeVector.Add(TimeVector[j]);
                }
               
                
            }

            // The new block is then filtered from its own start, since every window starting in
            // the left-over samples has already been produced.
            k = 0;

            //use the new data and TimeVector to calculate data vector
            for (; k + _FilterVectorSize <= VectorToFilterSize; k++)
            {
                float PartialResult2 = 0;

                
                for (int m = 0; m < _FilterVectorSize; m++)
                {
                    PartialResult2 += DataVector[k + m] * _DigitalFilterVector[m];
                }
                
                FliterdDataVector.Add(PartialResult2);
                FliterdTimeVector.Add(TimeVector[k]);

            }

            //re-enter the new left values to _LastVectorData

            //if the previous calculation did not finish readjust the values

            if (i < _LastVectorSize)
            {
                //copy the vector left string
                float[] tmpArr1 = new float[_LastVectorSize - i + VectorToFilterSize];
                //copy the time left string string
                long[] tmpArr2 = new long[_LastVectorSize - i + VectorToFilterSize];

                //copy the last values that werent complete for the fliter
                Array.Copy(_LastVectorData, i, tmpArr1, 0, _LastVectorSize - i);
                
                //copy the last  correspond time
                Array.Copy(_LastVectorTime, i, tmpArr2, 0, _LastVectorSize - i);

                //copy the new  values
                Array.Copy(DataVector, 0, tmpArr1, _LastVectorSize - i, VectorToFilterSize);
                
                //copy the new time values
                Array.Copy(TimeVector, 0, tmpArr2, _LastVectorSize - i, VectorToFilterSize);

                _LastVectorData = tmpArr1;
                _LastVectorTime = tmpArr2;
                _LastVectorSize = _LastVectorData.Length;

                return;
            }
            
            // Otherwise only the tail of the new block that could not fill a window is carried
            // over.
            this._LastVectorData = new float[VectorToFilterSize - k];
            this._LastVectorTime = new long[VectorToFilterSize - k];
            
            Array.Copy(DataVector, k, _LastVectorData, 0, VectorToFilterSize - k);
            Array.Copy(TimeVector, k, _LastVectorTime, 0, VectorToFilterSize - k);
            
            _LastVectorSize = _LastVectorData.Length;
            
        }

    }

}
