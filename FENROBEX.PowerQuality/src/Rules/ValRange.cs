using System;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    /// <summary>
    /// The class for specifying a range of values.<para/>
    /// You can set these fields : MaxVal, MinVal and rangeType
    /// </summary>
    public class ValRange
    {
        public float MaxVal { get; set; }

        public float MinVal { get; set; }

        public RangeEnum RangeType;


        /// <summary>
        /// RangeType is set to None ; <br/>
        /// MinVal is set to float.MinValue and MaxVal is set to float.MaxValue
        /// </summary>
        public ValRange()
        {
            this.RangeType = RangeEnum.None;
            this.MaxVal = float.MaxValue;
            this.MinVal = float.MinValue;
        }

        /// <summary>
        /// For comparing between the two instances
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // An instance of a derived type never equals a plain ValRange, because the runtime
            // types must match.
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            ValRange other = obj as ValRange;
            // Uses float != comparison. A NaN bound never equals itself, so a range with a NaN
            // bound cannot be found as a dictionary key, even with itself.
            if ((this.MinVal != other.MinVal) || (this.MaxVal != other.MaxVal) || (this.RangeType != other.RangeType))
            {
                return false;
            }
            return true;
        }

        
        /// <summary>
        /// for HashCalculation
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal ranges give equal hashes. Because this hash is a sum, swapped min and max
            // collide, which is legal but weakens the spread of keys.
            return MinVal.GetHashCode() + MaxVal.GetHashCode() + RangeType.GetHashCode();
        }

       
    }
}
