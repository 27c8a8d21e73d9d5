/*
 * Range penalty for kWh or kW samples. A sample is charged at the range's tariff when adding it
 * brings the running sum into PenaltyRangeData's range and its time falls inside the optional
 * shift.
 */
using FENROBEX.Data.TOU.Enums;
using System;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargePenaltiesConsumptionDemandData : ChargePenaltiesParameterData
    {
        /// <summary>
        /// Consumption selects KWh and Demand selects KW; any other charge type leaves Unit at its
        /// default.
        /// </summary>
        public ChargePenaltiesConsumptionDemandData(ChargeTypeEnum chargeType = ChargeTypeEnum.Consumption)
        {
            switch (chargeType)
            {
                case ChargeTypeEnum.Consumption:
                    Unit = ChargeUnitsEnum.KWh;
                break;

                case ChargeTypeEnum.Demand:
                    Unit = ChargeUnitsEnum.KW;
                break;
            }
        }

        public Item.RangeData PenaltyRangeData { get; set; }

        /// <summary>
        /// Returns 0 when the sum after this sample is outside the range, or when the sample's hour
        /// and minute fall outside the given shift. The object casts force a reference comparison,
        /// so a passed tariff must be the very instance the range holds. Example: 10 units at price
        /// 50 gives 10 * 50 / 100 = 5.
        /// </summary>
        public override double CalculatePenalty(Tuple<DateTime, double> val, double aggregatedSum, TariffData tariff = null, ShiftData shift = null)
        {
            double penaltyValue = 0;
            if (!InRange(aggregatedSum + val.Item2))
            {
                return 0;
            }
            if (shift != null && !shift.IsTimeStampInShift(val.Item1.Hour, val.Item1.Minute))
            {
                return 0;
            }
            if (tariff == null || (object)PenaltyRangeData.Tariff == (object)tariff)
            {
                penaltyValue = val.Item2 * (double)PenaltyRangeData.Tariff.GetPrice(val.Item1) / 100;
            }
            return penaltyValue;
        }

        public override bool InRange(double val)
        {
            return PenaltyRangeData.InRange(val);
        }
    }
}
