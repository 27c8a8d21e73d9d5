/*
 * Pairs an upper and a lower compliance limit under one statistic rule and gives the pair value
 * equality. GroupCode starts at -1 until assigned. Equals first requires the same rule and group
 * code, then compares the limits with MeasurementComplianceLimit.Equals. It accepts only two
 * shapes: both limits present, or a high limit alone.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.Enums;


namespace FENROBEX.Client.PQModule.Data
{
    public class HighLowLimits : IEquatable<HighLowLimits>
    {
        public HighLowLimits(MeasurementComplianceLimit highLimit, MeasurementComplianceLimit lowLimit, StatisticRuleEnum ruleType)
        {
            HighLimit = highLimit;
            LowLimit = lowLimit;
            GroupCode = -1;
            RuleType = ruleType;
        }

        public StatisticRuleEnum RuleType { get; private set; }

        public int GroupCode { get; set; }

        public MeasurementComplianceLimit HighLimit { get; set; }

        public MeasurementComplianceLimit LowLimit { get; set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as HighLowLimits);
        }

        public bool Equals(HighLowLimits other)
        {
            if (other == null)
                return false;

            if (other == this)
                return true;

            if (RuleType != other.RuleType)
            {
                return false;
            }

            if (other.GroupCode != GroupCode)
            {
                return false;
            }

            // When the other pair has both limits, both are compared. A null LowLimit on this side
            // then counts as unequal, because MeasurementComplianceLimit.Equals returns false for
            // null.
            if (other.HighLimit != null && other.LowLimit != null)
            {
                return other.HighLimit.Equals(HighLimit) && other.LowLimit.Equals(LowLimit);
            }
            else if (HighLimit != null && other.HighLimit != null)
            {
                if (LowLimit != null || other.LowLimit != null)
                {
                    return false;
                }
                else
                {
                    return HighLimit.Equals(other.HighLimit);
                }
            }
            return false;
        }

        /// <summary>
        /// XORs the hashes of whichever limits are present. The rule and group code are left out,
        /// and a pair with no limits falls back to its reference hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (HighLimit != null && LowLimit != null)
            {
                return HighLimit.GetHashCode() ^ LowLimit.GetHashCode();
            }
            else if (HighLimit != null)
            {
                return HighLimit.GetHashCode();
            }
            else if (LowLimit != null)
            {
                return LowLimit.GetHashCode();
            }
            return base.GetHashCode();
        }
    }
}
