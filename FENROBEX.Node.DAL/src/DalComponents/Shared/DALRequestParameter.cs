/*
 * Holds one database field mapping together with the codes and attributes requested for it, and
 * the data that moves between callers and storage for that field. Incoming values arrive in one of
 * three ways. AddChannelData sorts them into plain, per-channel or digital-IO tables.
 * GetSimpleValue and GetMultiChannelValue then pack one row of those tables into a long, a
 * statistics blob or a byte array. Stored blobs come back through SubmitRawData, which keeps them
 * in row order; GetMultiChannelSimpleData and GetStatisticValue decode them on demand, and the
 * decoded arrays are cached per attribute. Every getter is driven by the mapping's own code type,
 * so the values submitted must match that code.
 */
#region Imports

using FENROBEX.Node.Common;
using static FENROBEX.Node.DAL.Database.Summaries;
using FENROBEX.Node.DAL.Shared;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using System;
using System.Collections;
using FENROBEX.Node;
using FENROBEX.DBFramework;
using System.Collections.Generic;
using System.Linq;
using System.Text;
#endregion

namespace FENROBEX.Node.DAL.DalComponents.Shared
{
    public class DALRequestParameter: IEnumerable<KeyValuePair<ParameterCode,List<object>>>
    {
        /// <summary>
        /// Every forwarding property and every code-type decision below reads this mapping, which
        /// is set once in the constructor.
        /// </summary>
        private DBParameterMapping _DBParam;

        public string FieldName
        {
            get {
                return _DBParam.FieldName;
            }
        }

        internal IndexType Index
        {
            get {
                return _DBParam.Index;
            }
        }
        public DBDataType FieldDataType
        {
            get
            {
                return _DBParam.FieldDataType;
            }
        }
        internal ParameterClass Class
        {
            get
            {
                return _DBParam.Class;
            }
        }


        /// <summary>
        /// Uses == on the stored mapping, so unless DBParameterMapping overloads that operator this
        /// is a reference comparison.
        /// </summary>
        public bool Contains(DBParameterMapping DBParam)
        {
            return _DBParam == DBParam;
        }


        public HashSet<CodesAttribute> RequestedAttribute
        {
            get {
                return _RequestedAttribute;
            }
        }
        public HashSet<ParameterCode> RequestedCodes
        {
            get {
                return _RequestedCodes;
            }
        }
        public DBDataType ParameterDataType
        {
            get
            {
                return _ParameterDataType;
            }
        }
        public string Group
        {
            get
            {
                return _DBParam.Group;
            }
        }
        public DBParameterMapping DBParam
        {
            get
            {
                return _DBParam;
            }
        }

        /// <summary>
        /// Values per code for plain fields; AddCodeRequest puts a null value under a code, and
        /// AddChannelData puts a real list there. The enumerator of this class walks only this
        /// table.
        /// </summary>
        Dictionary<ParameterCode, List<object>> _SimpleData;
        /// <summary>
        /// Per attribute, the value list of each single-harmonic, IO or user-value code;
        /// GetMultiChannelValue builds one array per attribute from it.
        /// </summary>
        Dictionary<CodesAttribute, Dictionary<ParameterCode, List<object>>> _ChannelData;
        /// <summary>
        /// Raw stored entries per attribute in row order, padded with nulls by SubmitRawData;
        /// UnCompressValues and GetStatisticValue read from here.
        /// </summary>
        Dictionary<CodesAttribute, List<object>> _RawData;
        /// <summary>
        /// Per-row DigitalStatus lists for digital input, digital output and relay channels, keyed
        /// by channel number.
        /// </summary>
        Dictionary<int, List<DigitalStatus>> _IOValues;
        /// <summary>
        /// Filled only by AddCodeRequest and AddParameter; no other member of this class reads it,
        /// only the public property exposes it.
        /// </summary>
        HashSet<ParameterCode> _RequestedCodes;
        HashSet<CodesAttribute> _RequestedAttribute;
        /// <summary>
        /// Highest channel or harmonic number passed to AddChannelData, over all code types and
        /// attributes; -1 until one arrives. Array sizes in GetMultiChannelValue come from it.
        /// </summary>
        int _MaxChannel;
        /// <summary>
        /// Row position that SubmitRawData will fill next, counted from 1, with one counter for all
        /// attributes.
        /// </summary>
        int _InternalIndexCounter;
        /// <summary>
        /// Float unless the mapping's code is an IOCode or UserValueCode; it picks the decoder in
        /// UnCompressValues and the branch in GetMultiChannelSimpleData.
        /// </summary>
        public readonly DBDataType _ParameterDataType;
        /// <summary>
        /// Cache of decoded rows per attribute; a null list marks an attribute that had no raw
        /// data.
        /// </summary>
        Dictionary<CodesAttribute, List<object[]>> _UnCompressMultiChannleValue;

        #region Constructor
        /// <summary>
        /// Creates empty tables. The type of the mapping's code fixes the value type for the whole
        /// life of the instance.
        /// </summary>
        public DALRequestParameter(DBParameterMapping DBParam)
        {
            _SimpleData = new Dictionary<ParameterCode, List<object>>();
            _ChannelData = new Dictionary<CodesAttribute, Dictionary<ParameterCode, List<object>>>();
            _IOValues = new Dictionary<int, List<DigitalStatus>>();
            _DBParam = DBParam;
            _RawData = new Dictionary<CodesAttribute, List<object>>();

            _RequestedAttribute = new HashSet<CodesAttribute>();
            _RequestedCodes = new HashSet<ParameterCode>();
            _MaxChannel = -1;
            _InternalIndexCounter = 1;

            _UnCompressMultiChannleValue = new Dictionary<CodesAttribute, List<object[]>>();

            _ParameterDataType = DBDataType.Float;

            if (DBParam.Code is IOCode || DBParam.Code is UserValueCode)
            {
                _ParameterDataType = DBDataType.Double;
            }

        }
        #endregion

        #region Add Request Code + Attribute
        /// <summary>
        /// Must use for simple fields.
        /// </summary>
        /// <param name="Param"></param>
        public void AddCodeRequest(ParameterCode Param)
        {
            // A code may be added here only once; a second call throws AmbiguousMatchException,
            // not an ArgumentException.
            if (_SimpleData.ContainsKey(Param)) {
                throw new System.Reflection.AmbiguousMatchException("Code already added to request");
            }
            // The null value keeps the code visible to enumeration before any data has been added
            // for it.
            _SimpleData.Add(Param, null);
            _RequestedCodes.Add(Param);
        }
        /// <summary>
        /// To request a value code
        /// </summary>
        /// <param name="Parameter"></param>
        public void AddParameter(ParameterCode Parameter)
        {
            // Only records the request; repeated codes are absorbed by the HashSet and no data
            // slot is created.
            _RequestedCodes.Add(Parameter);
        }

        /// <summary>
        /// To request an attribute
        /// </summary>
        /// <param name="Attribute"></param>
        public void AddAttribute(CodesAttribute Attribute)
        {
            _RequestedAttribute.Add(Attribute);
        }
        #endregion

        #region Submit Raw Data
        /// <summary>
        /// Use for compress/multichannel fields.
        /// </summary>
        /// <param name="Attribute"></param>
        /// <param name="Data"></param>
        /// <param name="IndexCounter"></param>
        public void SubmitRawData(CodesAttribute Attribute, object Data, int IndexCounter)
        {
            // For any other parameter class the call does nothing, with no error.
            if (_DBParam.Class == ParameterClass.MultiChannelParameter 
                || _DBParam.Class == ParameterClass.ClsA_MultiChannelParameter 
                || _DBParam.Class == ParameterClass.ThreeSec_MultiChannelParameter
                || _DBParam.Class == ParameterClass.TenMin_MultiChannelParameter
                || _DBParam.Class == ParameterClass.Statistic)
            {
                if (!_RawData.ContainsKey(Attribute))
                {
                    _RawData.Add(Attribute, new List<object>());
                }
                
                // Fills skipped rows with nulls so list positions follow IndexCounter. Starting at
                // counter 1: IndexCounter 1 stores the data at position 0 and moves the counter to
                // 2; IndexCounter 4 then adds two nulls, stores at position 3, and leaves the
                // counter at 5.
                for (int i = _InternalIndexCounter; i < IndexCounter; i++)
                {
                    _RawData[Attribute].Add(null);
                    _InternalIndexCounter++;
                }

                _RawData[Attribute].Add(Data);
                _InternalIndexCounter++;
            }
        }
        #endregion


        #region Channel Data
        /// <summary>
        /// Submit multichannel data.
        /// </summary>
        /// <param name="Param"></param>
        /// <param name="Value"></param>
        public void AddChannelData(ParameterCode Param, List<object> Value)
        {
            // Single-harmonic, IO and user-value codes outside the Statistic group go to the
            // channel tables; every other code, Statistic-group codes included, falls through to
            // _SimpleData.
            if (Param is SingleHarmonicCode || Param is IOCode || Param is UserValueCode) // add for user defined value
            {
                if (Param.Group != CodesGroup.Statistic)
                {
                    if (Param is IOCode)
                    {
                        // Digital IO values are cast to DigitalStatus one by one, so a list
                        // holding any other boxed type throws InvalidCastException.
                        if (((IOCode)Param).IOType == CodeIOType.DigitalInput || ((IOCode)Param).IOType == CodeIOType.DigitalOutput || ((IOCode)Param).IOType == CodeIOType.Relay)
                        {
                            int channel = ((IOCode)Param).Channel;
                            List<DigitalStatus> data = new List<DigitalStatus>();
                            foreach (object item in Value)
                            {
                                data.Add((DigitalStatus)item);
                            }
                            // Dictionary.Add throws ArgumentException if this channel was already
                            // added; the early return keeps digital channels out of _ChannelData
                            // and leaves _MaxChannel unchanged.
                            _IOValues.Add(channel, data);
                            return;
                        }
                    }

                    // The per-attribute table is created on first use; a code added twice under
                    // one attribute throws from Dictionary.Add.
                    if (!_ChannelData.ContainsKey(Param.ParameterAttribute))
                    {
                        _ChannelData.Add(Param.ParameterAttribute, new Dictionary<ParameterCode, List<object>>());
                    }
                    _ChannelData[Param.ParameterAttribute].Add(Param, Value);

                    // Each branch raises _MaxChannel when needed. After harmonics 3 and 7 and IO
                    // channel 2 have been added, it is 7.
                    if (Param is SingleHarmonicCode)
                    {
                        if (((SingleHarmonicCode)(Param)).SingleHarmonicNumber > _MaxChannel)
                        {
                            _MaxChannel = ((SingleHarmonicCode)(Param)).SingleHarmonicNumber;
                        }
                    }
                    if (Param is IOCode)
                    {
                        if (((IOCode)Param).Channel > _MaxChannel)
                        {
                            _MaxChannel = ((IOCode)Param).Channel;
                        }
                    }
                    if (Param is UserValueCode)
                    {
                        if (((UserValueCode)Param).Channel > _MaxChannel)
                        {
                            _MaxChannel = ((UserValueCode)Param).Channel;
                        }
                    }

                    return;
                }
            }
            // Adding a code that is already present in _SimpleData throws ArgumentException.
            _SimpleData.Add(Param, Value);
        }
        #endregion

        #region Get Result Values
        /// <summary>
        /// Used for simple data.
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public object GetSimpleValue(int Index)
        {
            // The branch is chosen by the mapping's code and not by what was submitted. Index
            // selects the same row in every channel's list, so each list must have more than Index
            // entries.
            if (_DBParam.Code is IOCode)
            {
                if (((IOCode)_DBParam.Code).IOType == CodeIOType.DigitalInput || ((IOCode)_DBParam.Code).IOType == CodeIOType.DigitalOutput || ((IOCode)_DBParam.Code).IOType == CodeIOType.Relay)
                {
                    // Packs two bits per channel with channel 0 in the top pair: shift = (32 -
                    // (channel + 1)) * 2, so channel 0 shifts by 62 and channel 31 by 0. Off on
                    // channel 1 gives 1 << 60.
                    long FinalResult = 0;
                    foreach (int iChannel in _IOValues.Keys)
                    {
                        long INT_value = 0;
                        // The switch has no default case, so any other status leaves 0 for that
                        // channel.
                        switch (_IOValues[iChannel][Index])
                        {
                            case DigitalStatus.NotExist:
                                INT_value = (long)0;//0000 0000 0000 0000
                                break;
                            case DigitalStatus.Off:
                                INT_value = (long)1;//0000 0000 0000 0001
                                break;
                            case DigitalStatus.On:
                                INT_value = (long)2;//0000 0000 0000 0010
                                break;
                            case DigitalStatus.OnOff:
                                INT_value = (long)3;//0000 0000 0000 0011
                                break;
                        }
                        int BitShifter = (32 - (iChannel + 1));
                        BitShifter = BitShifter * 2;
                        INT_value = (long)(INT_value << BitShifter);
                        FinalResult = FinalResult | INT_value;
                    }
                    return FinalResult;
                }
            }
            // The stored value at Index must be a StatisticData. It is encoded by
            // CompressStatistics, which gives null when its DataMap is empty.
            if (_DBParam.Code is StatisticsCode)
            {
                ParameterCode _Param = _DBParam.Code;
                StatisticData Data = (StatisticData)_SimpleData[_Param][Index];
                return CompressStatistics(Data);
            }

            // Returns the boxed value as stored for the mapping's own code; a missing key throws
            // KeyNotFoundException.
            ParameterCode Param = _DBParam.Code;
            return _SimpleData[Param][Index];
        }
        /// <summary>
        /// Used for multichannel data.
        /// </summary>
        /// <param name="Attribute"></param>
        /// <param name="Index"></param>
        /// <returns></returns>
        public object GetMultiChannelValue(CodesAttribute Attribute, int Index)
        {
            // Returns null when the mapping's code is not one of the three channel types, or when
            // nothing was added under Attribute.
            ParameterCode param = _DBParam.Code;

            if (param is SingleHarmonicCode || param is IOCode || param is UserValueCode)
            {
                if (_ChannelData.ContainsKey(Attribute))
                {
                    if (param is SingleHarmonicCode)
                    {
                        #region SingleHarmonicCode
                        // The array has one slot per channel up to _MaxChannel, and slots that no
                        // code fills stay NaN. With harmonics 0, 2 and 5 the array has 6 slots,
                        // and slots 1, 3 and 4 stay NaN.
                        float[] result = new float[_MaxChannel + 1];
                        for (int i = 0; i < _MaxChannel + 1; i++)
                        {
                            result[i] = float.NaN;
                        }
                        foreach (KeyValuePair<ParameterCode, List<object>> pair in _ChannelData[Attribute])
                        {
                            int iChannel = ((SingleHarmonicCode)(pair.Key)).SingleHarmonicNumber;
                            // A code with harmonic number -1 whose first value is NaN marks the
                            // whole row as absent, and null is returned in place of bytes.
                            if (iChannel == -1 && double.IsNaN((double)(pair.Value[0])))
                            {
                                result = null;
                            }
                            else
                            {
                                // Values must be boxed doubles: the unbox to double comes before
                                // the narrowing to float.
                                result[iChannel] = (float)(double)(pair.Value[Index]);
                            }
                        }

                        byte[] BytesToReturn;
                        if (result == null)
                        {
                            BytesToReturn = null;
                        }
                        else {
                            // The float array first goes through CompressArray and is then turned
                            // into bytes.
                            float[] ResultCompress = FENROBEX.Node.Common.SparseFloatArray.CompressArray(result);
                            BytesToReturn = FENROBEX.Node.Common.SparseFloatArray.FloatArrayToByteArray(ResultCompress);
                        
                        }
                        return BytesToReturn;
                        #endregion
                    }
                    else if (param is IOCode)
                    {
                        #region IOCode
                        //Contain double to accept high or low.
                        double[] result;
                        int MaxChannel;
                        MaxChannel = _MaxChannel;

                        // float.NaN widens to double NaN, so unfilled IO channels are NaN in the
                        // double array as well.
                        result = new double[MaxChannel + 1];
                        for (int i = 0; i < MaxChannel + 1; i++)
                        {
                            result[i] = float.NaN;
                        }

                        foreach (KeyValuePair<ParameterCode, List<object>> pair in _ChannelData[Attribute])
                        {
                            int iChannel = ((IOCode)(pair.Key)).Channel;
                            result[iChannel] = (double)(pair.Value[Index]);
                        }
                        // The IO and user-value branches serialize the double array directly, with
                        // no CompressArray step.
                        byte[] BytesToReturn = FENROBEX.Node.Common.SparseDoubleArray.DoubleArrayToByteArray(result);
                        return BytesToReturn;
                        #endregion
                    }
                    //add for user defined 
                    else if (param is UserValueCode)
                    {
                        #region UserValueCode
                        //Contain double to accept high or low.
                        double[] result;
                        int MaxChannel;
                        MaxChannel = _MaxChannel;

                        result = new double[MaxChannel + 1];
                        for (int i = 0; i < MaxChannel + 1; i++)
                        {
                            result[i] = float.NaN;
                        }

                        foreach (KeyValuePair<ParameterCode, List<object>> pair in _ChannelData[Attribute])
                        {
                            int iChannel = ((UserValueCode)(pair.Key)).Channel;
                            result[iChannel] = (double)(pair.Value[Index]);
                        }
                        byte[] BytesToReturn = FENROBEX.Node.Common.SparseDoubleArray.DoubleArrayToByteArray(result);
                        return BytesToReturn;
                        #endregion
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// For specific use of Statistic Value
        /// </summary>
        /// <returns></returns>
        public List<object> GetStatisticValue()
        {
            // Statistic blobs are read only from the CodesAttribute.Base list; a DBNull row gives
            // a null entry so positions stay aligned.
            List<object> _Return = new List<object>();

            // Only raw data counts here; an instance with no raw entries returns null, not an
            // empty list.
            if (_RawData.Count > 0)
            {
                #region Series Statistic Value

                // Each non-DBNull entry is cast to byte[] and decoded by UncompressStatistics, so
                // the output has one item per Base row, in the same order.
                for (int i = 0; i < _RawData[CodesAttribute.Base].Count; i++)
                {
                    if (!(_RawData[CodesAttribute.Base][i] is DBNull))
                    {
                        byte[] CompressByteArray = (byte[])_RawData[CodesAttribute.Base][i];

                        StatisticData SD = UncompressStatistics(CompressByteArray);
                        _Return.Add(SD);
                    }
                    else
                    {
                        _Return.Add(null);
                    }
                }
                #endregion
            }
            else
            {
                //not supported other than statistic value.
                return null;
            }
            return _Return;
        }


        #region New NON static UnCompress Data
        /// <summary>
        /// Get Each Multichannel Data From Index
        /// </summary>
        /// <param name="Param"></param>
        /// <param name="Index"></param>
        /// <returns></returns>
        public List<object> GetMultiChannelSimpleData(ParameterCode Param, int Index)
        {
            // Gives one value per stored row, taken at channel Index of each decoded row. Only the
            // attribute of Param and whether it is a SingleHarmonicCode matter; the value type
            // comes from _ParameterDataType.
            CodesAttribute Attribute = Param.ParameterAttribute;

            // Decoding happens once per attribute; later calls, with any Index, reuse the cache.
            if (!_UnCompressMultiChannleValue.ContainsKey(Attribute))
            {
                UnCompressValues(Attribute);
            }

            List<object> Result = new List<object>();
            // Example for a non-harmonic float code at Index 1, with decoded rows [1.5, NaN, 2],
            // null and [3]: NaN becomes 0, the missing row gives NaN, and the short row gives 0,
            // so the result is [0, NaN, 0].
            switch (_ParameterDataType)
            {
                case DBDataType.Float:
                    float R;
                    if (_UnCompressMultiChannleValue[Attribute] != null) //There is SOME DATA!!!!! COOL!!!
                    {
                        foreach (object[] item in _UnCompressMultiChannleValue[Attribute])
                        {
                            if (item != null)
                            {
                                if (item.Length > Index)
                                {
                                    R = (float)item[Index];
                                    if (float.IsNaN(R))
                                    {
                                        Result.Add(0.0f);
                                    }
                                    else
                                    {
                                        Result.Add(R);
                                    }
                                }
                                else
                                {
                                    Result.Add(0.0f);
                                }
                            }
                            else
                            {
                                // A missing row reads as 0 for single-harmonic codes but as NaN
                                // for others; the Double branch below follows the same rules.
                                if (Param is SingleHarmonicCode)
                                {
                                    Result.Add(0.0f);
                                }
                                else
                                {
                                    Result.Add(float.NaN);
                                }
                            }
                        }
                    }
                    break;
                case DBDataType.Double:
                    double DR;
                    if (_UnCompressMultiChannleValue[Attribute] != null) //There is SOME DATA!!!!! COOL!!!
                    {
                        foreach (object[] item in _UnCompressMultiChannleValue[Attribute])
                        {
                            if (item != null)
                            {
                                if (item.Length > Index)
                                {
                                    DR = (double)item[Index];
                                    if (double.IsNaN(DR))
                                    {
                                        Result.Add(0.0d);
                                    }
                                    else
                                    {
                                        Result.Add(DR);
                                    }
                                }
                                else
                                {
                                    Result.Add(0.0d);
                                }
                            }
                            else
                            {
                                if (Param is SingleHarmonicCode)
                                {
                                    Result.Add(0.0d);
                                }
                                else
                                {
                                    Result.Add(double.NaN);
                                }
                            }
                        }
                    }
                    break;
                default:
                    // _ParameterDataType is set only in the constructor, to Float or Double.
                    throw new NotSupportedException();
            }

            return Result;
        }
        private void UnCompressValues(CodesAttribute Attribute)
        {
            // An attribute with no raw data is cached as null, so GetMultiChannelSimpleData
            // returns an empty list for it.
            if (!_RawData.ContainsKey(Attribute))
            {
                _UnCompressMultiChannleValue[Attribute] = null;
                return;
            }

            _UnCompressMultiChannleValue.Add(Attribute, new List<object[]>());

            foreach (object item in _RawData[Attribute])
            {
                // Null padding rows from SubmitRawData and DBNull entries both become null rows,
                // which keeps decoded positions aligned with raw positions.
                if (item == null || item.GetType() == DBNull.Value.GetType())
                {
                    _UnCompressMultiChannleValue[Attribute].Add(null);
                }
                else
                {
                    if (_ParameterDataType == DBDataType.Float)
                    {
                        // Each blob is turned into an array and then passed through
                        // DeCompressArray; the elements are boxed so both value types fit one
                        // cache.
                        float[] UnCompressResult = FENROBEX.Node.Common.SparseFloatArray.ByteArrayToFloatArray((byte[])item);
                        UnCompressResult = FENROBEX.Node.Common.SparseFloatArray.DeCompressArray(UnCompressResult);
                        _UnCompressMultiChannleValue[Attribute].Add(UnCompressResult.Cast<object>().ToArray());
                    }
                    else if (_ParameterDataType == DBDataType.Double)
                    {
                        double[] UnCompressResult = FENROBEX.Node.Common.SparseDoubleArray.ByteArrayToDoubleArray((byte[])item);
                        UnCompressResult = FENROBEX.Node.Common.SparseDoubleArray.DeCompressArray(UnCompressResult);
                        _UnCompressMultiChannleValue[Attribute].Add(UnCompressResult.Cast<object>().ToArray());
                    }
                }
            }
        }
        #endregion
        #endregion

        #region IEnumerator
        IEnumerator<KeyValuePair<ParameterCode, List<object>>> IEnumerable<KeyValuePair<ParameterCode, List<object>>>.GetEnumerator()
        {
            // Both enumerators walk only _SimpleData, so channel, digital-IO and raw data never
            // appear in enumeration.
            return _SimpleData.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _SimpleData.GetEnumerator();
        }
        #endregion


        
        /// <summary>
        /// Encodes a StatisticData into the byte layout that UncompressStatistics reads back, or
        /// returns null when DataMap is empty.
        /// </summary>
        private byte[] CompressStatistics(StatisticData SD)
        {
            bool bFull = false;
            if (SD.DataMap.Count > 0)
            {
                bFull = true;
            }

            if (bFull)
            {
                List<byte> BytesaArray = new List<byte>();

                List<int> Keys = new List<int>(SD.DataMap.Keys);

                // The first and last keys in DataMap's enumeration order are written as the key
                // range.
                int iKeyBeginning = Keys[0];
                int iKeyEnd = Keys[Keys.Count - 1];
                float[] Values = SD.StatisticsValue;

                // Layout: a flag byte of 1, a method byte of 0, start and end times, first and
                // last key (4 bytes each), one step byte, SumDuration, the byte length of the key
                // block, the key block, and then the value block.
                BytesaArray.Add((byte)1);
                BytesaArray.Add((byte)0);
                BytesaArray.AddRange(BitConverter.GetBytes(SD.TrueStartTime));
                BytesaArray.AddRange(BitConverter.GetBytes(SD.TrueEndTime));
                BytesaArray.AddRange(BitConverter.GetBytes(iKeyBeginning));
                BytesaArray.AddRange(BitConverter.GetBytes(iKeyEnd));
                BytesaArray.Add((byte)SD.StatisticsValueStepEnum);
                BytesaArray.AddRange(BitConverter.GetBytes(SD.SumDuration));

                int[] Indexes;
                float[] FilledValues;
                // Keys and values come from GetKeysAndValues and are written as parallel sparse
                // arrays.
                SD.GetKeysAndValues(out Indexes, out FilledValues);

                byte[] _SD = FENROBEX.Node.Common.SparseIntArray.IntArrayToByteArray(Indexes);

                // The length prefix lets the reader find where the key block ends and the value
                // block begins.
                BytesaArray.AddRange(BitConverter.GetBytes(_SD.Length));
                BytesaArray.AddRange(_SD);

                byte[] _SV = FENROBEX.Node.Common.SparseFloatArray.FloatArrayToByteArray(FilledValues);
                BytesaArray.AddRange(_SV);

                return BytesaArray.ToArray();
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Rebuilds a StatisticData from a blob. The second byte picks the layout; any method other
        /// than ValuesAndKeys or FixedStep throws NotSupportedException.
        /// </summary>
        private StatisticData UncompressStatistics(byte[] CompressData)
        {
            StatisticData SD = new StatisticData();

            int iIndex = 0;

            // The first byte is read but does not affect decoding.
            byte FirstFlag = (CompressData[iIndex]);

            iIndex++;
            int SecondFlag = CompressData[iIndex];
            StatisticCompression Method = (StatisticCompression)((byte)SecondFlag);

            switch (Method)
            {
                case StatisticCompression.ValuesAndKeys:
                    {
                        #region FullData
                        // Both layouts read the same header: times as Int64 at offsets 2 and 10,
                        // start and end key at 18 and 22, step byte at 26, and SumDuration as a
                        // double at 27, which puts the next field at offset 35.
                        iIndex++;
                        SD.TrueStartTime = BitConverter.ToInt64(CompressData, iIndex);
                        iIndex += 8;
                        SD.TrueEndTime = BitConverter.ToInt64(CompressData, iIndex);
                        iIndex += 8;

                        // In this layout the start and end keys are read only to move past them.
                        int iStartKey = BitConverter.ToInt32(CompressData, iIndex);
                        iIndex += 4;
                        int iEndKey = BitConverter.ToInt32(CompressData, iIndex);
                        iIndex += 4;
                        SD.StatisticsValueStepEnum = (StatisticDataStep)((int)(CompressData[iIndex]));
                        iIndex++;

                        StatisticData.GetStepValue(SD.StatisticsValueStepEnum);

                        SD.SumDuration = BitConverter.ToDouble(CompressData, iIndex);
                        iIndex += 8;

                        int KeysLength = BitConverter.ToInt32(CompressData, iIndex);
                        iIndex += 4;

                        byte[] KeysBytes = new byte[KeysLength];
                        Array.Copy(CompressData, iIndex, KeysBytes, 0, KeysLength);
                        int[] Keys = FENROBEX.Node.Common.SparseIntArray.ByteArrayToIntArray(KeysBytes);
                        iIndex += KeysLength;

                        // The value block is read with the same byte count as the key block.
                        byte[] ValuesBytes = new byte[KeysLength];
                        Array.Copy(CompressData, iIndex, ValuesBytes, 0, KeysLength);
                        float[] Values = FENROBEX.Node.Common.SparseFloatArray.ByteArrayToFloatArray(ValuesBytes);

                        #region SD.DataMap.Add
                        SortedDictionary<int, StatisticDouble> _sD = new SortedDictionary<int, StatisticDouble>();
                        // Keys and values are paired by position; a repeated key would make
                        // SortedDictionary.Add throw ArgumentException.
                        for (int i = 0; i < Keys.Length; i++)
                        {
                            _sD.Add(Keys[i], new StatisticDouble((double)Values[i]));
                        }

                        SD.DataMap = _sD;
                        #endregion
                        #endregion
                    }
                    break;
                case StatisticCompression.FixedStep:
                    {
                        #region DoubleSparse
                        iIndex++;
                        SD.TrueStartTime = BitConverter.ToInt64(CompressData, iIndex);
                        iIndex += 8;
                        SD.TrueEndTime = BitConverter.ToInt64(CompressData, iIndex);
                        iIndex += 8;


                        int iStartKey = BitConverter.ToInt32(CompressData, iIndex);
                        iIndex += 4;
                        int iEndKey = BitConverter.ToInt32(CompressData, iIndex);
                        iIndex += 4;

                        SD.StatisticsValueStepEnum = (StatisticDataStep)((int)(CompressData[iIndex]));
                        iIndex++;

                        // The step is the value from GetStepValue times 100, truncated to an int.
                        int StatisticStep = (int)(StatisticData.GetStepValue(SD.StatisticsValueStepEnum) * 100);

                        SD.SumDuration = BitConverter.ToDouble(CompressData, iIndex);
                        iIndex += 8;

                        // Everything after the header is taken as the value block; there is no key
                        // block or length prefix in this layout.
                        byte[] DeCompressedBytes = new byte[CompressData.Length - iIndex];
                        Array.Copy(CompressData, iIndex, DeCompressedBytes, 0, CompressData.Length - iIndex);

                        float[] Values = FENROBEX.Node.Common.SparseFloatArray.ByteArrayToFloatArray(DeCompressedBytes);

                        #region SD.DataMap.Add
                        SortedDictionary<int, StatisticDouble> _sD = new SortedDictionary<int, StatisticDouble>();
                        for (int i = 0; i < Values.Length; i++)
                        {
                            if (!float.IsNaN(Values[i]))
                            {
                                // Keys come from position. With start key 1000, a step value of
                                // 0.5 (so 50) and values [3, NaN, 4], the entries are 1000→3 and
                                // 1100→4, and the NaN slot is skipped.
                                int Key = iStartKey + (i * StatisticStep);
                                _sD.Add(Key, new StatisticDouble((double)Values[i]));
                            }
                        }

                        SD.DataMap = _sD;
                        #endregion
                        #endregion
                    }
                    break;
                default:
                    throw new NotSupportedException("Not supported type.");
            }
            return SD;
        }
    }
}
