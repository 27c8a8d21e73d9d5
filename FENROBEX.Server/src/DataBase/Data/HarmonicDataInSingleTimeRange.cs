/*
 * Gathers the harmonic values for one ID and packs them into a compressed byte array. AddHarmonic
 * records values by harmonic number. CompressFloatMatrixToByteArrayList expands them into a dense
 * array indexed by harmonic number, with NaN in the gaps, before compressing it with
 * SparseFloatArray.
 */
using FENROBEX.Compression;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.DataBase.Data
{
    public class HarmonicDataInSingleTimeRange
    {
        public HarmonicDataInSingleTimeRange(Int16 id, string SQLParam)
        {
            ID = id;
            ParamStr = SQLParam;
            _maxHarmonicNum = Int16.MinValue;
            _harmonicsData = new Dictionary<short, float>();
            DataList = new List<float>();
            
        }
        public Int16 ID { get; private set; }
        public string ParamStr { get; private set; }
        public List<float> DataList { get; private set; }
        short _maxHarmonicNum = Int16.MinValue;
        Dictionary<Int16, float> _harmonicsData = new Dictionary<short, float>();
        /// <summary>
        /// Adding the same harmonic number twice throws, because Dictionary.Add rejects duplicate
        /// keys.
        /// </summary>
        public void AddHarmonic(short harmonicNum, float data)
        {
            if (harmonicNum > _maxHarmonicNum)
            {
                _maxHarmonicNum = harmonicNum;
            }
            _harmonicsData.Add(harmonicNum, data);
        }
        /// <summary>
        /// Example: harmonics 1 and 3 give the four-slot array NaN, v1, NaN, v3. The ID is appended
        /// to ParamStr on every call that has data; with no harmonics, ParamStr becomes null and
        /// null is returned.
        /// </summary>
        public byte[] CompressFloatMatrixToByteArrayList()
        {
            byte[] dataArray = null;
            if (_harmonicsData.Count > 0)
            {
                float[] data = new float[_maxHarmonicNum + 1];
                for (int h = 0; h <= _maxHarmonicNum; h++)
                {
                    data[h] = Single.NaN;
                }
                ParamStr = ParamStr + ID.ToString();
                foreach (var item in _harmonicsData)
                {
                    data[item.Key] = item.Value;
                }
                dataArray = SparseFloatArray.FloatArrayToByteArray(SparseFloatArray.CompressArray(data));
            }
            else
            {
                ParamStr = null;
            }
            return dataArray;
        }

    }
}
