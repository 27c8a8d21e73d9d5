/*
 * Builds a packed byte buffer of values of one SQL type, with one subclass per type, each writing
 * into the base class's _Data array at the _Ptr cursor through base helpers or direct copies.
 * Every subclass takes an element count in its constructor and passes the base a byte capacity
 * computed from a per-item size, so the default of 16 items becomes 128 bytes for bigint or 4096
 * for varchar. Callers append items with the typed AddValue or AddNull overloads, or with the
 * Object overload, which checks IsNull first, then converts through IConvertible with the current
 * culture, and finally falls back to a cast. Each class is tagged with a one-byte indicator
 * attribute.
 */
using System;
using System.Globalization;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;

/// <summary>
/// a mimic type util class for Microsoft
///SQL Server 2005.NET Common Language Runtime (CLR) to facilitate 
///passing a list of values to a Table Valued Function (TVF) where the 
///SqlParameterCollection doesn't support your lists datatype.
/// </summary>
namespace FENROBEX.Server.DataBase.DBFramework.SQLListCreator
{
    /// <summary>
    /// Carries a single byte chosen per list class; AttributeUsage limits it to classes, and the
    /// value is fixed at construction and only readable afterwards.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    class FirstByteSQLTypeIndicatorAttribute : Attribute
    {
        private byte _sqlTypeIndicator;

        public FirstByteSQLTypeIndicatorAttribute(byte sqlTypeIndicator)
        {
            this._sqlTypeIndicator = sqlTypeIndicator;
        }

        public byte SqlTypeIndicator
        {
            get { return this._sqlTypeIndicator; }
        }
    }

    /// <summary>
    /// Thrown by SQLRowversionListCreator.AddValue when its Object.Equals check against the
    /// reserved null marker succeeds.
    /// </summary>
    [Serializable]
    public class BadLuckArgumentException : ArgumentException
    {
        internal BadLuckArgumentException()
            : base("The chances of this value being passed in by chance " +
                    "along are 1 in " + 66.ToString() + ", I smell a Rat.")
        { }
    }


    [FirstByteSQLTypeIndicator(0x6A)]
    public class SQLBigIntListCreator : SQLListCreator
    {
        /// <summary>
        /// Eight bytes per item, so the default 16-item capacity is 128 bytes.
        /// </summary>
        const int UNIT_SIZE = sizeof(Int64);

        public SQLBigIntListCreator()
            : this(16)
        { }

        public SQLBigIntListCreator(int size) : base(size * UNIT_SIZE)
        { }


        public void AddNull()
        {
            SetNullInt64();
        }

        public void AddValue(Int64 value)
        {
            SetInt64(value);
        }

        /// <summary>
        /// A null input writes a null entry. Anything IConvertible, such as an int or the string
        /// "42", goes through ToInt64 with the current culture, which can throw FormatException or
        /// OverflowException. Other objects are unboxed and must be exactly Int64, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public override void AddValue(Object value)
        {
            if (IsNull(value))
            {
                AddNull();
                return;
            }

            IConvertible val = value as IConvertible;
            if (val != null)
            {
                this.AddValue(val.ToInt64(CultureInfo.CurrentCulture));
            }
            else
            {
                this.AddValue((Int64)value);
            }
        }
    }

    [FirstByteSQLTypeIndicator(0x6D)]
    public class SQLFloatListCreator : SQLListCreator
    {
        /// <summary>
        /// Four bytes per item, so the default capacity is 64 bytes.
        /// </summary>
        const int UNIT_SIZE = sizeof(Single);

        public SQLFloatListCreator()
            : this(16)
        { }

        public SQLFloatListCreator(int size) : base(size * UNIT_SIZE)
        { }


        public void AddNull()
        {
            SetNullInt();
        }

        public void AddValue(Single value)
        {
            // BitConverter gives the four bytes in the machine's byte order, and SetBytes appends
            // them.
            SetBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// The SqlSingle branch comes after the IConvertible test, so it is only reached for values
        /// that do not implement IConvertible; its Value property is unwrapped before the typed
        /// overload runs.
        /// </summary>
        public override void AddValue(Object value)
        {
            if (IsNull(value))
            {
                AddNull();
                return;
            }

            IConvertible val = value as IConvertible;
            if (val != null)
            {
                this.AddValue(val.ToSingle(CultureInfo.CurrentCulture));
            }
            else if (value is SqlSingle)
            {
                AddValue(((SqlSingle)value).Value);
            }
            else
            {
                this.AddValue((Single)value);
            }
        }
    }


    [FirstByteSQLTypeIndicator(0x65)]
    public class SQLIntListCreator : SQLListCreator
    {
        public SQLIntListCreator()
            : this(16)
        { }

        /// <summary>
        /// Capacity is the element count times four bytes.
        /// </summary>
        public SQLIntListCreator(int size) : base(size * sizeof(int))
        { }


        public void AddNull()
        {
            SetNullInt();
        }

        public void AddValue(Int32 i)
        {
            SetInt(i);
        }

        /// <summary>
        /// Non-Int32 IConvertible values such as a long or a decimal are narrowed by ToInt32, which
        /// throws OverflowException outside the Int32 range; for example, 3000000000L fails.
        /// </summary>
        public override void AddValue(Object value)
        {
            if (IsNull(value))
            {
                AddNull();
                return;
            }

            IConvertible val = value as IConvertible;
            if (val != null)
            {
                this.AddValue(val.ToInt32(CultureInfo.CurrentCulture));
            }
            else
            {
                this.AddValue((Int32)value);
            }
        }
    }


    [FirstByteSQLTypeIndicator(0x6B)]
    public class SQLMoneyListCreator : SQLListCreator
    {
        const int UNIT_SIZE = sizeof(Int64);

        public SQLMoneyListCreator()
            : this(16)
        { }

        public SQLMoneyListCreator(int size) : base(size * UNIT_SIZE)
        { }


        public void AddNull()
        {
            this.SetNullInt64();
        }

        /// <summary>
        /// Money is stored as a scaled 64-bit integer: the decimal is multiplied by 10000 and
        /// truncated toward zero, so 12.34567 becomes 123456.7 and then 123456. Results outside the
        /// Int64 range throw OverflowException.
        /// </summary>
        public void AddValue(Decimal value)
        {
            this.SetInt64((Int64)(value * 10000));
        }

        /// <summary>
        /// Every input path converts to Decimal first so that it ends in the scaling overload; a
        /// SqlMoney is unwrapped through its Value property.
        /// </summary>
        public override void AddValue(Object value)
        {
            if (IsNull(value))
            {
                AddNull();
                return;
            }

            IConvertible val = value as IConvertible;
            if (val != null)
            {
                this.AddValue(val.ToDecimal(CultureInfo.CurrentCulture));
            }
            else if (value is SqlMoney)
            {
                AddValue(((SqlMoney)value).Value);
            }
            else
            {
                this.AddValue((Decimal)value);
            }
        }
    }


    [FirstByteSQLTypeIndicator(0x66)]
    public class SQLNvarcharListCreator : SQLListCreator
    {
        public SQLNvarcharListCreator()
            : this(16)
        { }

        /// <summary>
        /// Reserves 16 bytes per item up front; each write then calls CheckArrayBounds with its
        /// actual byte count.
        /// </summary>
        public SQLNvarcharListCreator(int size) : base(16 * size)
        { }


        public void AddNull()
        {
            SetNullInt16();
        }

        /// <summary>
        /// Each entry is an Int16 byte-length prefix followed by the UTF-16 little-endian text; for
        /// example, "abc" gives a prefix of 6 and six text bytes. Text is cut to 4000 characters
        /// first, so the prefix tops out at 8000 and fits in Int16.
        /// </summary>
        public void AddValue(String value)
        {
            if (value == null)
            {
                AddNull();
                return;
            }
            if (value.Length > 4000)
            {
                value = value.Substring(0, 4000);
            }

            CheckArrayBounds(value.Length * sizeof(char) + sizeof(Int32));
            SetInt16((Int16)(value.Length * sizeof(char)));
            // The text is encoded at the current _Ptr after the prefix write, and _Ptr is then
            // moved past it by hand because GetBytes does not move the cursor.
            Encoding.Unicode.GetBytes(value, 0, value.Length, this._Data, _Ptr);
            this._Ptr += (value.Length * sizeof(char));
        }

        public override void AddValue(Object value)
        {

            if (IsNull(value))
            {
                AddNull();
                return;
            }
            // Non-string IConvertible values, such as numbers or dates, become their
            // current-culture text, so a DateTime's stored form depends on the thread culture.
            IConvertible val = value as IConvertible;
            if (val != null)
            {
                this.AddValue(val.ToString(CultureInfo.CurrentCulture));
            }
            else
            {
                this.AddValue((String)value);
            }
        }
    }


    [FirstByteSQLTypeIndicator(0x6D)]
    public class SQLRowversionListCreator : SQLListCreator
    {
        const int UNIT_SIZE = sizeof(Int64);
        /// <summary>
        /// Eight-byte marker written in place of a null rowversion.
        /// </summary>
        static readonly Byte[] _nullRowversion = { 0x4C, 0x75, 0x6D, 0x75, 0x6D, 0x62, 0x61, 0x21 };

        public SQLRowversionListCreator()
            : this(16)
        { }

        public SQLRowversionListCreator(int size) : base(size * UNIT_SIZE)
        { }


        public void AddNull()
        {
            CheckArrayBounds(UNIT_SIZE);
            _nullRowversion.CopyTo(this._Data, _Ptr);
            this._Ptr += UNIT_SIZE;
        }


        /// <summary>
        /// Accepts only non-null arrays of exactly eight bytes, copies them verbatim at _Ptr, and
        /// advances the cursor by eight.
        /// </summary>
        public void AddValue(Byte[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            if (value.Length != UNIT_SIZE)
            {
                throw new ArgumentException();
            }
            if (Object.Equals(value, _nullRowversion))
            {
                throw new BadLuckArgumentException();
            }

            CheckArrayBounds(UNIT_SIZE);
            value.CopyTo(this._Data, _Ptr);
            this._Ptr += UNIT_SIZE;
        }

        /// <summary>
        /// Non-null values are cast straight to Byte[]; any other type throws InvalidCastException.
        /// </summary>
        public override void AddValue(Object value)
        {
            if (IsNull(value))
            {
                AddNull();
                return;
            }
            AddValue((Byte[])value);
        }
    }


    [FirstByteSQLTypeIndicator(0x69)]
    public class SQLUniqueidentifierListCreator : SQLListCreator
    {
        /// <summary>
        /// Sixteen bytes per item, the size of a Guid.
        /// </summary>
        const int UNIT_SIZE = 16;
        /// <summary>
        /// Sixteen-byte marker written in place of a null identifier.
        /// </summary>
        static readonly Byte[] _nullGuidBytes = { 0x50, 0x61, 0x74, 0x72, 0x69, 0x63, 0x65, 0x20, 0x4C, 0x75, 0x6D, 0x75, 0x6D, 0x62, 0x61, 0x21 };

        public SQLUniqueidentifierListCreator()
            : this(16)
        { }

        public SQLUniqueidentifierListCreator(int size) : base(size * UNIT_SIZE)
        { }


        public void AddNull()
        {
            CheckArrayBounds(UNIT_SIZE);
            _nullGuidBytes.CopyTo(this._Data, _Ptr);
            this._Ptr += UNIT_SIZE;
        }

        public void AddValue(Guid value)
        {
            CheckArrayBounds(UNIT_SIZE);
            // ToByteArray yields the 16 bytes in the .NET layout, where the first three fields are
            // little-endian, and they are copied verbatim.
            value.ToByteArray().CopyTo(this._Data, _Ptr);
            this._Ptr += UNIT_SIZE;
        }

        public override void AddValue(Object value)
        {
            if (IsNull(value))
            {
                AddNull();
                return;
            }
            // Only a boxed Guid survives the unbox; strings or other types throw
            // InvalidCastException.
            AddValue((Guid)value);
        }
    }


    [FirstByteSQLTypeIndicator(0x67)]
    public class SQLVarcharListCreator : SQLListCreator
    {
        public SQLVarcharListCreator()
            : this(16)
        { }

        /// <summary>
        /// Reserves 256 bytes per item, so the default is 4096 bytes.
        /// </summary>
        public SQLVarcharListCreator(int size) : base(256 * size)
        { }


        public void AddNull()
        {
            SetNullInt16();
        }

        /// <summary>
        /// Each entry is an Int16 length prefix followed by one ASCII byte per character, so the
        /// character count equals the byte count. Text is cut to 8000 characters, which still fits
        /// in Int16. Encoding.ASCII encodes characters outside ASCII as '?'.
        /// </summary>
        public void AddValue(String value)
        {
            if (value == null)
            {
                AddNull();
                return;
            }
            if (value.Length > 8000)
            {
                value = value.Substring(0, 8000);
            }

            CheckArrayBounds(value.Length + sizeof(Int32));
            SetInt16((Int16)value.Length);
            Encoding.ASCII.GetBytes(value, 0, value.Length, this._Data, _Ptr);
            // The cursor advances by the character count, which equals the bytes written for
            // ASCII.
            this._Ptr += value.Length;
        }

        public override void AddValue(Object value)
        {
            if (IsNull(value))
            {
                AddNull();
                return;
            }
            IConvertible val = value as IConvertible;
            if (val != null)
            {
                this.AddValue(val.ToString(CultureInfo.CurrentCulture));
            }
            else
            {
                this.AddValue((String)value);
            }
        }
    }
}
