/*
 * Wraps one numeric value as a PQDIF scalar, choosing its byte encoding and physical type code
 * from the value's runtime type rather than from T, so a PQDifScalar<object> holding an int
 * behaves as an int. Write sends the raw ToByteArray bytes to the stream with no length or type
 * header, and PhysicalDataType reports the type code that describes those bytes.
 */
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;
using System.IO;

namespace FENROBEX.PQDif.Common.PQDifBinary.Scalars
{
    public partial class PQDifScalar<T> : IPQDIFData
    {
        private T _Value;
        public PQDifScalar(T Value)
        {
            _Value = Value;
        }

        /// <summary>
        /// Returns true only for the listed runtime types; a null reference or a bool, decimal,
        /// string or sbyte value gives false, because every is test fails for it.
        /// </summary>
        public bool IsValueTypeValid()
        {
            if (_Value is char
            || _Value is int
            || _Value is Int16
            || _Value is byte
            || _Value is UInt16
            || _Value is UInt32
            || _Value is double
            || _Value is float
            || _Value is Single
            || _Value is Int64
            || _Value is UInt64)
            {
                return true;
            }
            return false;
        }


        public T Value { get { return _Value; } }

        /// <summary>
        /// BinaryWriter.Write(byte[]) writes only the array contents, so the bytes written equal
        /// the width of the value's type, for example 4 for an int.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(ToByteArray());
        }

        /// <summary>
        /// Returns DataSize rather than a length measured from ToByteArray.
        /// </summary>
        public int GetFullDataSize()
        {
            return DataSize;
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, which is little-endian on the usual .NET
        /// platforms. The widths are: byte/sbyte 1, short/ushort/char 2, int/uint/float 4,
        /// long/ulong/double 8. For example, Int32 1 gives 01 00 00 00, and double 1.0 gives 00 00
        /// 00 00 00 00 F0 3F.
        /// </summary>
        public byte[] ToByteArray()
        {
            // The boxed value has exactly one runtime type, so the order of these tests doesn't
            // change which branch runs; a value matching none of them, such as bool, decimal or
            // null, reaches the throw at the end.
            if (_Value is Int32)
            {
                return BitConverter.GetBytes(Convert.ToInt32(_Value));
            }

            if (_Value is UInt32)
            {
                return BitConverter.GetBytes(Convert.ToUInt32(_Value));
            }

            if (_Value is Int64)
            {
                return BitConverter.GetBytes(Convert.ToInt64(_Value));
            }

            if (_Value is UInt64)
            {
                return BitConverter.GetBytes(Convert.ToDouble(_Value));
            }

            if (_Value is float || _Value is Single)
            {
                return BitConverter.GetBytes(Convert.ToSingle(_Value));
            }

            if (_Value is double)
            {
                return BitConverter.GetBytes(Convert.ToDouble(_Value));
            }

            if (_Value is Int16)
            {
                return BitConverter.GetBytes(Convert.ToInt16(_Value));
            }

            if (_Value is UInt16)
            {
                return BitConverter.GetBytes(Convert.ToUInt16(_Value));
            }

            if (_Value is char)
            {
                return BitConverter.GetBytes(Convert.ToChar(_Value));
            }

            if (_Value is byte)
            {
                return new byte[] { Convert.ToByte(_Value) };
            }

            if (_Value is sbyte)
            {
                // unchecked reinterprets the sign bit instead of failing on negatives: sbyte -1
                // becomes byte 255 (0xFF) and -128 becomes 128.
                return new byte[] { unchecked((byte)Convert.ToSByte(_Value)) };
            }

            throw new Exception("Unknown numeric type");
        }

        public RecordType DataType
        {
            // The same for every T; the value's type affects only PhysicalDataType and the bytes.
            get { return RecordType.Scalar; }
        }


        public PhysicalDataType PhysicalDataType
        {
            get
            {
                // A value matching none of these tests, such as UInt64 or decimal, gets the REAL8
                // code from the final return.
                if (_Value is char || _Value is sbyte)
                    return PhysicalDataType.ID_PHYS_TYPE_INTEGER1;

                if (_Value is Int32)
                    return PhysicalDataType.ID_PHYS_TYPE_INTEGER4;

                if (_Value is Int16)
                    return PhysicalDataType.ID_PHYS_TYPE_INTEGER2;

                if (_Value is byte)
                    return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER1;

                if (_Value is UInt16)
                    return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2;

                if (_Value is UInt32)
                    return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4;

                if (_Value is double)
                    return PhysicalDataType.ID_PHYS_TYPE_REAL8;

                if (_Value is float || _Value is Single)
                    return PhysicalDataType.ID_PHYS_TYPE_REAL4;

                // no such type, map Int64 as 4byte
                if (_Value is Int64)
                    return PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4;

                // default data type
                return PhysicalDataType.ID_PHYS_TYPE_REAL8;
            }
        }
    }




}
