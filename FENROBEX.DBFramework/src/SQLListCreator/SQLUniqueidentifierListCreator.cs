using System;

namespace FENROBEX.DBFramework.SQLListCreator
{
    /// <summary>
    /// Creates a set of SQL uniqueidentifiers, each of which is made of an array of 16 bytes.
    /// </summary>
    [FirstByteSQLTypeIndicator(105)]
    public class SQLUniqueidentifierListCreator : SQLListCreator
    {
        /// <summary>
        ///   The number of bytes that make a uniqueidentifier
        /// </summary>
        private const int UNIT_SIZE = 16;

        #region Constructors

        /// <summary>
        ///     Constructor of the class.
        /// </summary>
        public SQLUniqueidentifierListCreator() : this(16)
        {
        }

        /// <summary>
        ///     Constructor of the class using a initial NBTEXT array of specific size.
        /// </summary>
        /// <param name="size">Number of values to be reserved as initial size of the buffer.</param>
        public SQLUniqueidentifierListCreator(int size) : base(UNIT_SIZE * size)
        {
        }

        #endregion

        #region Create methods

        /// <summary>
        ///     Adds the NULL value to the end of the array of bytes.
        /// </summary>
        public void AddNull()
        {
            // Called before each write of UNIT_SIZE bytes at _Ptr.
            CheckArrayBounds(UNIT_SIZE);
            // The null marker is a fixed 16-byte pattern written in the slot where a value would
            // go.
            _nullGuidBytes.CopyTo(_Data, _Ptr);
            // Every entry takes exactly 16 bytes, so the n-th entry starts 16 * n bytes after the
            // first one.
            _Ptr += UNIT_SIZE;
        }

        /// <summary>
        /// Static and shared by all instances, so its contents must not be modified.
        /// </summary>
        static readonly byte[] _nullGuidBytes = new byte[]
            { (byte)80, (byte)97, (byte)116, (byte)114, (byte)105, (byte)99, (byte)101, (byte)32, (byte)76, (byte)117, (byte)109, (byte)117, (byte)109, (byte)98, (byte)97, (byte)33 };

        /// <summary>
        ///     Adds the received value to the end of the array of bytes.
        /// </summary>
        /// <param name="value">Value to be added.</param>
        public void AddValue(Guid value)
        {
            CheckArrayBounds(UNIT_SIZE);
            // Guid.ToByteArray returns 16 bytes with the first three fields in little-endian
            // order.
            byte[] decimalBytes = value.ToByteArray();
            decimalBytes.CopyTo(_Data, _Ptr);
            _Ptr += UNIT_SIZE;
        }

      
        #endregion
        #region Override of abstract

        public override void AddValue(object value)
        {
            if (this.IsNull(value))
            { this.AddNull(); return; }

            // A non-null value must be a boxed Guid. Any other type, such as a string, throws
            // InvalidCastException.
            this.AddValue((Guid)value);
        }


        #endregion
    }
}
