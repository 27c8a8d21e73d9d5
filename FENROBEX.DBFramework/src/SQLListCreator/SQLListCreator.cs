using System;
using System.Data.SqlTypes;

namespace FENROBEX.DBFramework.SQLListCreator
{
    /// <summary>
    /// Builds a list of values in one binary parameter for a SQL function: the first byte is the
    /// type indicator of the creator class (its FirstByteSQLTypeIndicator attribute), then the
    /// values one after the other in machine byte order. A null takes the width of a value: the
    /// smallest value of its integer width, or the null pattern of the creator.
    /// </summary>
    public abstract class SQLListCreator
    {
        protected byte[] _Data;
        protected int _Ptr;

        protected SQLListCreator(int size)
        {
            FirstByteSQLTypeIndicatorAttribute indicator = (FirstByteSQLTypeIndicatorAttribute)Attribute.GetCustomAttribute(GetType(), typeof(FirstByteSQLTypeIndicatorAttribute));
            _Data = new byte[size + 1];
            _Data[0] = indicator.SqlType;
            _Ptr = 1;
        }

        public abstract void AddValue(object value);

        /// <summary>
        /// The list as written so far, type indicator first.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] list = new byte[_Ptr];
            Array.Copy(_Data, list, _Ptr);
            return list;
        }

        protected bool IsNull(object value)
        {
            return value == null || value is DBNull || (value is INullable && ((INullable)value).IsNull);
        }

        /// <summary>
        /// Makes room for count more bytes at _Ptr.
        /// </summary>
        protected void CheckArrayBounds(int count)
        {
            if (_Ptr + count > _Data.Length)
            {
                Array.Resize(ref _Data, Math.Max(_Data.Length * 2, _Ptr + count));
            }
        }

        protected void SetBytes(byte[] bytes)
        {
            CheckArrayBounds(bytes.Length);
            bytes.CopyTo(_Data, _Ptr);
            _Ptr += bytes.Length;
        }

        protected void SetInt16(int value)
        {
            SetBytes(BitConverter.GetBytes((short)value));
        }

        protected void SetInt(int value)
        {
            SetBytes(BitConverter.GetBytes(value));
        }

        protected void SetInt64(long value)
        {
            SetBytes(BitConverter.GetBytes(value));
        }

        protected void SetNullInt16()
        {
            SetInt16(short.MinValue);
        }

        protected void SetNullInt()
        {
            SetInt(int.MinValue);
        }

        protected void SetNullInt64()
        {
            SetInt64(long.MinValue);
        }
    }
}
