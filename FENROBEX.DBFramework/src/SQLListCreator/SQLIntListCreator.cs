namespace FENROBEX.DBFramework.SQLListCreator {
    using System;
    using System.Globalization;
    
    /// <summary>
    /// Creates a list parameter to be sent to SQL Stored Procedures,
    /// containing Integer values.
    /// </summary>
    [FirstByteSQLTypeIndicator(SQLFirstByteIndicator.Integer)]
    public class SQLIntListCreator : SQLListCreator {
        /// <summary>
        /// Default initial list capacity.
        /// </summary>
        public SQLIntListCreator() : this(16) {
        }

        /// <summary>
        /// Default initial list capacity.
        /// </summary>
        public SQLIntListCreator(int size) : base(4 * size) {
        }

        /// <summary>
        /// Adds a Null Integer.
        /// </summary>
        public void AddNull() {
            // A null entry is written with the same 4-byte width as a value.
            SetNullInt();
        }

        /// <summary>
        /// Adds an Integer.
        /// </summary>
        /// <param name="value">Integer value.</param>
        public void AddValue(int value) {
            // Each integer takes 4 bytes, matching the 4 times capacity in the constructor.
            SetInt(value);
        }

        /// <summary>
        /// Adds one item to the list.
        /// </summary>
        /// <param name="value">An object that represents an Integer.</param>
        public override void AddValue(object value) {
            if (IsNull(value)) {
                AddNull();
                return;
            }

            IConvertible convValue = value as IConvertible;

            if (convValue != null) {
                // Strings are parsed with the current culture; out-of-range or fractional values
                // follow IConvertible rules and may throw or round.
                AddValue(convValue.ToInt32(CultureInfo.CurrentCulture));
            }
            else {
                // Anything else must be a boxed int, or this unbox throws.
                AddValue((int)value);
            }
        }
    }
}
