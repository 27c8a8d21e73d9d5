using System;
using System.Globalization;

namespace FENROBEX.DBFramework.SQLListCreator
{
    /// <summary>
    /// Creates a set of SQL bigint values, each of which is made of an array of 8 bytes.
    /// </summary>
    [FirstByteSQLTypeIndicator(106)]
    public class SQLBigIntListCreator : SQLListCreator
    {
        /// <summary>
        ///   The number of bytes that make a int64
        /// </summary>
        private const int UNIT_SIZE = 8;

        #region Constructors

        /// <summary>
        ///     Constructor of the class.
        /// </summary>
        public SQLBigIntListCreator() : this(16)
        {
        }

        /// <summary>
        ///     Constructor of the class using a initial NBTEXT array of specific size.
        /// </summary>
        /// <param name="size">Number of units to be reserved as initial size of the buffer.</param>
        public SQLBigIntListCreator(int size) : base(UNIT_SIZE * size)
        {
        }

        #endregion

        #region Create methods

        /// <summary>
        ///     Adds the NULL value to the end of the array of bytes.
        /// </summary>
        public void AddNull()
        {
            // The base class writes the bigint null marker and advances the write position.
            this.SetNullInt64();
        }

        /// <summary>
        ///     Adds the received value to the end of the array of bytes.
        /// </summary>
        /// <param name="value">Value to be added.</param>
        public void AddValue(long value)
        {
            this.SetInt64(value);
        }
        #endregion
        #region Override of abstract

        public override void AddValue(object value)
        {
            if (this.IsNull(value))
            { this.AddNull(); return; }

            // Any IConvertible is converted, with strings parsed under the current culture. For
            // example, "42" gives 42, and the double 2.5 rounds to the even 2. Format and overflow
            // errors propagate.
            IConvertible iConvert = value as IConvertible;
            if (iConvert != null)
            {
                this.AddValue(iConvert.ToInt64(CultureInfo.CurrentCulture));
                return;
            }
            this.AddValue((long)value);
        }


        #endregion
    }
}
