namespace FENROBEX.DBFramework.SQLListCreator {
    using System;
    using System.Data.SqlTypes;
    using System.Globalization;
    
    /// <summary>
    /// Creates a list parameter to be sent to SQL Stored Procedures,
    /// containing Money values.
    /// </summary>
    [FirstByteSQLTypeIndicator(SQLFirstByteIndicator.Money)]
    public class SQLMoneyListCreator : SQLListCreator {
        /// <summary>
        /// Money values are packed as a 64-bit integer, so each entry takes 8 bytes; the
        /// constructor multiplies the requested item count by this to size the buffer.
        /// </summary>
        private const int UNIT_SIZE = 8; //Number of bytes per unit.

        /// <summary>
        /// Default initial list capacity.
        /// </summary>
        public SQLMoneyListCreator()
            : this(16) {
        }

        /// <summary>
        /// Default initial list capacity.
        /// </summary>
        public SQLMoneyListCreator(int size)
            : base(UNIT_SIZE * size) {
        }

        /// <summary>
        /// Adds a Null Money.
        /// </summary>
        public void AddNull() {
            SetNullInt64();
        }

        /// <summary>
        /// Adds a Money.
        /// </summary>
        /// <param name="value">Money value.</param>
        public void AddValue(decimal value) {
            // SQL Money stores four decimal places as a scaled integer, so 12.3456 becomes 123456;
            // any digits past the fourth are truncated by the cast, not rounded.
            SetInt64((long)(value * 10000));
        }

        /// <summary>
        /// Adds one item to the list.
        /// </summary>
        /// <param name="value">An object that represents a Money.</param>
        public override void AddValue(object value) {
            // Null is checked first so a null or DB null becomes a null entry instead of reaching
            // the conversions below.
            if (IsNull(value)) {
                AddNull();
                return;
            }

            // Most boxed numbers and strings implement IConvertible; strings are parsed with the
            // current culture, so "1,5" means different values under different locales.
            IConvertible convValue = value as IConvertible;

            if (convValue != null) {
                AddValue(convValue.ToDecimal(CultureInfo.CurrentCulture));
                return;
            }

            // SqlMoney is checked after IConvertible, so this branch is reached only when the
            // value does not implement IConvertible.
            if (value is SqlMoney) {
                AddValue(((SqlMoney)value).Value);
                return;
            }

            // Anything else must be a boxed decimal, or this unbox throws InvalidCastException.
            AddValue((decimal)value);
        }
    }
}
