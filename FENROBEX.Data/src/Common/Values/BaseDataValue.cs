/*
 * Adds a DataValueStatus, defaulting to OK, to a FENROBEXValue. Two values are equal only with
 * equal status, type and value. Implementing IValueStatus makes IsDataVauleAvilable report data
 * only while the status is OK.
 */
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Common.Values
{
    public class BaseDataValue<T> : FENROBEXValue<T>, IValueStatus
    {
        #region Properties

        public DataValueStatus Status { get; set; }

        #endregion Properties

        public BaseDataValue(T value, FENROBEXType type, DataValueStatus status = DataValueStatus.OK) : base(value, type)
        {
            Status = status;
        }

        public override bool Equals(object obj)
        {
            BaseDataValue<T> other = obj as BaseDataValue<T>;
            if (other == null)
            {
                return false;
            }

            if (!this.Status.Equals(other.Status))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Status.GetHashCode() ^ base.GetHashCode();
        }
    }
}
