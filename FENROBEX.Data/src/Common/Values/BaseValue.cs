using System;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Common.Values
{
    /// <summary>
    /// BaseValue is the superclass containing attribute Type saying its' Value type (suported by FENROBEX)
    /// </summary>
    public abstract class BaseValue : IComparable, IComparable<BaseValue>
    {
        #region Protected Fields

        protected FENROBEXType _Type;

        #endregion Protected Fields

        #region C Ctors

        /// <summary>
        /// Holds the value's FENROBEX type; subclasses add the payload.
        /// </summary>
        public BaseValue(FENROBEXType type)
        {
            _Type = type;
        }

        /// <summary>
        /// The string must name a FENROBEXType member; Enum.TryParse is case-sensitive here, so "real8"
        /// would not match REAL8.
        /// </summary>
        public BaseValue(string fenrobexTypeString)
        {
            if (string.IsNullOrEmpty(fenrobexTypeString))
            {
                // The string is passed as the parameter name, so for an empty input ParamName is
                // empty too.
                throw new ArgumentNullException(fenrobexTypeString);
            }

            FENROBEXType typeOut;
            if (!Enum.TryParse(fenrobexTypeString, out typeOut))
            {
                throw new Exception("The fenrobexType '" + fenrobexTypeString + "' not supported");
            }

            _Type = typeOut;
        }

        #endregion C Ctors

        #region Properites

        public FENROBEXType Type
        {
            get
            {
                return _Type;
            }
        }

        #endregion Properites

        #region Methods

        public abstract string ToStringOneWord();

        /// <summary>
        /// One value by default; list types and NoValue override this count.
        /// </summary>
        public virtual int GetNumOfValues()
        {
            return 1;
        }

        /// <summary>
        /// True when the value holds data: NoValue holds none, and a value with a status must be OK.
        /// </summary>
        public bool IsDataVauleAvilable()
        {
            if (this is NoValue)
                return false;

            IValueStatus valueStatus = this as IValueStatus;
            return valueStatus == null || valueStatus.Status == DataValueStatus.OK;
        }

        /// <summary>
        /// The value as a double; NaN when it holds no number.
        /// </summary>
        public virtual double GetValueDouble()
        {
            return double.NaN;
        }

        #region Override

        public override bool Equals(object obj)
        {
            BaseValue other = obj as BaseValue;
            if (other == null)
            {
                return false;
            }

            // At this level only the type is compared, so subclasses add their own payload checks
            // before calling this.
            return this._Type.Equals(other.Type);
        }

        public override int GetHashCode()
        {
            return _Type.GetHashCode();
        }

        #endregion Override

        #region IComparable Members

        public int CompareTo(object obj)
        {
            BaseValue value = obj as BaseValue;
            // A non-BaseValue argument becomes null, which sorts it after this value.
            return CompareTo(value);
        }

        public virtual int CompareTo(BaseValue other)
        {
            if (other == null)
            {
                // Null sorts after any value; any two non-null values count as equal at this
                // level.
                return -1;
            }
            return 0;
        }

        #endregion IComparable Members

        #endregion Methods
    }
}
