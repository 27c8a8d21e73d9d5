/*
 * Holds one numeric value and writes it as raw bytes through a BinaryWriter wherever an IData is
 * expected. DataSize and ToByteArray test the same types in the same order, so the reported size
 * matches the bytes Write emits.
 */
using System;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    class NumericScalar<T> : IData
    {
        private T _value;

        public NumericScalar(T value)
        {
            _value = value;
        }

        public void Write(BinaryWriter bw)
         {
            bw.Write(ToByteArray());
        }

        /// <summary>
        /// 4 for 32-bit integers and float, 8 for 64-bit integers and double; any other T, such as
        /// short, throws.
        /// </summary>
        public int DataSize
        {
            get {
                if (_value is Int32)
                    return 4;
                if (_value is UInt32)
                    return 4;
                if (_value is Int64)
                    return 8;
                if (_value is UInt64)
                    return 8;
                if (_value is float || _value is float)
                    return 4;
                if (_value is Double)
                    return 8;

                throw new Exception("Unknown numeric type");
            }
        }

        /// <summary>
        /// No header bytes are added, so this equals DataSize.
        /// </summary>
        public int GetFullDataSize()
        {
            return DataSize;
        }

        /// <summary>
        /// BitConverter uses machine byte order, e.g. Int32 1 gives 01 00 00 00 on little-endian
        /// hardware.
        /// </summary>
        public byte[] ToByteArray()
        {
            if (_value is Int32)
                return BitConverter.GetBytes(Convert.ToInt32(_value));
            if (_value is UInt32)
                return BitConverter.GetBytes(Convert.ToUInt32(_value));
            if (_value is Int64)
                return BitConverter.GetBytes(Convert.ToInt64(_value));
            if (_value is UInt64)
                return BitConverter.GetBytes(Convert.ToUInt64(_value));
            if (_value is float || _value is float)
                return BitConverter.GetBytes(Convert.ToSingle(_value));
            if (_value is Double)
                return BitConverter.GetBytes(Convert.ToDouble(_value));

            throw new Exception("Unknown numeric type");            
        }
    }
}
