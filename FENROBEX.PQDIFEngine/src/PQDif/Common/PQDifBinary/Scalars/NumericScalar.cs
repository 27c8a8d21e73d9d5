/*
 * Wraps one numeric value of generic type T as a scalar record, choosing its byte width, encoding
 * and physical type by testing the runtime type of the stored value. DataSize, ToByteArray and
 * PhysicalDataType each run their own chain of type tests, so supporting another type means
 * extending all three chains. Write streams the ToByteArray bytes unchanged.
 */
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Text;

namespace FENROBEX.PQDif.Common.PQDifBinary.Scalars
{
    class NumericScalar<T> : IPQDIFData
    {
        /// <summary>
        /// T has no constraint, so any value can be stored; an unsupported one only fails when a
        /// size, bytes or type is requested.
        /// </summary>
        private T _Value;

        public NumericScalar(T value)
        {
            _Value = value;
        }
        
        public void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.ToByteArray());
        }

        public override string ToString()
        {
            return _Value.ToString();
        }

		public int DataSize
		{
			get 
			{
				// Widths follow the CLR types: 2 for short, 4 for int, uint and float, 8 for long,
				// ulong and double. Any other T, and a null value, falls through to the exception.
				if (_Value is int)
				{
					return 4;
				}
				else if (_Value is uint)
				{
					return 4;
				}
				else if (_Value is long)
				{
					return 8;
				}
				else if (_Value is ulong)
				{
					return 8;
				}
				else if (_Value is float || _Value is float)
				{
					return 4;
				}
				else if (_Value is double)
				{
					return 8;
				}
                else if (_Value is short)
                {
                    return 2;
                }
				else
				{
					throw new Exception("Unknown numeric type");
				}
			}
		}

		public int GetFullDataSize()
		{
			return DataSize;
		}

        public byte[] ToByteArray()
        {
            if (_Value is int)
            {
                // Except for ulong below, each branch converts to the type it just tested, so the
                // value is unchanged and BitConverter yields exactly DataSize bytes in host byte
                // order.
                return BitConverter.GetBytes(Convert.ToInt32(_Value));
            }
            else if (_Value is uint)
            {
                return BitConverter.GetBytes(Convert.ToUInt32(_Value));
            }
            else if (_Value is long)
            {
                return BitConverter.GetBytes(Convert.ToInt64(_Value));
            }
            else if (_Value is ulong)
            {
                // Converting to double keeps the 8-byte width that DataSize reports for ulong; a
                // double holds integers exactly only up to 2^53.
                return BitConverter.GetBytes(Convert.ToDouble(_Value));
            }
            else if (_Value is float || _Value is float)
            {
                return BitConverter.GetBytes(Convert.ToSingle(_Value));
            }
            else if (_Value is double)
            {
                return BitConverter.GetBytes(Convert.ToDouble(_Value));
            }
            else if (_Value is short)
            {
                return BitConverter.GetBytes(Convert.ToInt16(_Value));
            }
            else
            {
                throw new Exception("Unknown numeric type");
            }
        }

        public RecordType DataType
        {
            get { return RecordType.Scalar; }
        }

        public PhysicalDataType PhysicalDataType
        {
            get {
                {
                    // E.g. int maps to INTEGER4, short to INTEGER2 and double to REAL8; branches
                    // are tested in order and the first match wins.
                    if (_Value is char)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_INTEGER1;
                    }
                    else if (_Value is int)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_INTEGER4;
                    }
                    else if (_Value is short)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_INTEGER2;
                    }
                    else if (_Value is byte)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER1;
                    }
                    else if (_Value is ushort)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2;
                    }
                    else if (_Value is uint)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4;
                    }
                    else if (_Value is double)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_REAL8;
                    }
                    else if (_Value is float || _Value is float)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_REAL4;
                    }
                    else if (_Value is long)
                    {
                        return PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4;
                    }
                    else if (_Value is ulong)
                    {
                        // ulong is written as an 8-byte real.
                        return PhysicalDataType.ID_PHYS_TYPE_REAL8;
                    }

                    else
                    {
                        // Reached for any type not tested above and for a null value, since a null
                        // never matches an is test.
                        throw new Exception("Unknown numeric type");
                    }
                }
            }
        }
    }
}
