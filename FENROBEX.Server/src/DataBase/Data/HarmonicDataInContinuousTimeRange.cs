using FENROBEX.Compression;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.DataBase.Data
{
    public class HarmonicDataInContinuousTimeRange
    {
        public HarmonicDataInContinuousTimeRange()
        {
            IDList = new List<short>();
            ParamList = new List<string>();
            HarmonicNumList = new List<short>();
            // DataListOfList[col] holds the values of harmonic HarmonicNumList[col]. Every column
            // must be at least as long as the first one.
            DataListOfList = new List<List<float>>();//DataColumn(0) is for 0 harmonic. The length of this column equals the maximum number of records in a table
        }
        public List<short> IDList { get; private set; }
        public List<string> ParamList { get; private set; }
        public List<short> HarmonicNumList { get; private set; }
        public List<List<float>> DataListOfList { get; private set; }


        /// <summary>
        /// Builds one compressed row per record, indexed by harmonic number, and gives each row an
        /// ID starting at startID. startID is left one past the last ID used, for example 5 with
        /// three records gives IDs 5, 6 and 7 and leaves startID at 8.
        /// </summary>
        public List<byte[]> CompressFloatMatrixToByteArrayList(string SQLParam, ref short startID)
        {
            List<byte[]> dataList = new List<byte[]>();
            int harmonicCount = HarmonicNumList.Count;
            short maxHarmonic = Int16.MinValue;
            foreach (short item in HarmonicNumList)
            {
                if (maxHarmonic < item) maxHarmonic = item;
            }
            // An empty HarmonicNumList leaves maxHarmonic at Int16.MinValue, so this array size
            // would be negative.
            float[] data = new float[maxHarmonic + 1];
            // The index maxHarmonic is not reset to NaN here, but it is always written below. The
            // data array is reused for every record, so harmonics absent from HarmonicNumList stay
            // NaN.
            for (int h = 0; h < maxHarmonic; h++)
            {
                data[h] = Single.NaN;
            }
            // Throws when DataListOfList is empty.
            int recordCount = DataListOfList.First().Count;//This for loop is based on the assumption: The length of this column equals the maximum number of records in a table
            for (int r = 0; r < recordCount; r++) //This for loop is based on the assumption: The length of this column equals the maximum number of records in a table
            {
                IDList.Add(startID);
                string paramStr = SQLParam + startID.ToString();
                ParamList.Add(paramStr);
                for (int col = 0; col < harmonicCount; col++)
                {
                    short h = HarmonicNumList[col];
                    data[h] = DataListOfList[col][r];

                }
                byte[] dataArray = SparseFloatArray.FloatArrayToByteArray(SparseFloatArray.CompressArray(data));
                dataList.Add(dataArray);
                startID++;
            }
            return dataList;
        }
    }
}
