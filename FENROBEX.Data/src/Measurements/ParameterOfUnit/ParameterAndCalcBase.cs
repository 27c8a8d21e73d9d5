/*
 * Pairs a group string with a calculation base as a small value key: Equals compares both parts
 * with their own Equals, GetHashCode XORs their hashes so equal pairs hash alike, and ToString
 * joins them with a space. Group must be non-null before Equals or GetHashCode is called, because
 * both call methods on it.
 */
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.ParameterOfUnit
{
    public class ParameterAndCalcBase
    {
        public string Group { get; set; }
        public CalculationBase CalcBase { get; set; }

        public ParameterAndCalcBase(string group, CalculationBase calcBase)
        {
            Group = group;
            CalcBase = calcBase;
        }

        public override bool Equals(object obj)
        {
            var p = obj as ParameterAndCalcBase;
            if (p == null)
            {
                return false;
            }

            if (!Group.Equals(p.Group))
            {
                return false;
            }

            if (!CalcBase.Equals(p.CalcBase))
            {
                return false;
            }

            return true;
        }
        public override int GetHashCode()
        {
            return Group.GetHashCode() ^ CalcBase.GetHashCode();
        }

        public override string ToString()
        {
            return Group + " " + CalcBase.ToString();
        }
    }
}
