namespace FENROBEX.DBFramework.SQLListCreator {
    using System;
    using System.Data.SqlTypes;
    using System.Globalization;

    /// <summary>
    /// Creates a list parameter to be sent to SQL Stored Procedures,
    /// containing Float values.
    /// </summary>
    [FirstByteSQLTypeIndicator(SQLFirstByteIndicator.Float)]
    public class SQLFloatListCreator : SQLListCreator {
        /// <summary>
        /// Each float is written as its 4 IEEE bytes, so the capacity passed to the base is 4 times
        /// the item count.
        /// </summary>
        private const int UNIT_SIZE = 4; //Number of bytes per unit.

        /// <summary>
        /// Default initial list capacity.
        /// </summary>
        public SQLFloatListCreator()
            : this(16) {
        }

        /// <summary>
        /// Default initial list capacity.
        /// </summary>
        public SQLFloatListCreator(int size)
            : base(UNIT_SIZE * size) {
        }

        /// <summary>
        /// Adds a Null Float.
        /// </summary>
        public void AddNull() {
            // A null float uses the same 4-byte null marker as an integer, keeping every entry the
            // same width.
            SetNullInt();
        }

        /// <summary>
        /// Adds a Float.
        /// </summary>
        /// <param name="value">Float value.</param>
        public void AddValue(float value) {
            // BitConverter writes in machine byte order, so the receiving side must read floats in
            // that same order.
            SetBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Adds one item to the list.
        /// </summary>
        /// <param name="value">An object that represents a Float.</param>
        public override void AddValue(object value) {
            if (IsNull(value)) {
                AddNull();
                return;
            }

            IConvertible convValue = value as IConvertible;

            if (convValue != null) {
                // Conversion to Single can lose precision for doubles and decimals; strings are
                // parsed with the current culture.
                AddValue(convValue.ToSingle(CultureInfo.CurrentCulture));
                return;
            }

            // Reached only for values that are not IConvertible.
            if (value is SqlSingle) {
                AddValue(((SqlSingle)value).Value);
                return;
            }

            // Anything else must be a boxed float, or this unbox throws.
            AddValue((float)value);
        }
    }
}
