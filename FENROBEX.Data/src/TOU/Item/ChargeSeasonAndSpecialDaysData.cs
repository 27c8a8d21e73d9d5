/*
 * One season or special-day entry of a measurement charge: a selected date range plus a group that
 * resolves tariffs and steps. Most lookups test the date range first and then delegate to the
 * group. Step-based tariff checks and step retrieval skip the date test.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.TOU.Enums;

using FENROBEX.Logging;
using FENROBEX.Translator;
using FENROBEX.Data.TOU.Item.PlanRecord;
using TelroLor;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargeSeasonAndSpecialDaysData
    {
        /// <summary>
        /// A TOU consumption charge gets a DailyGroupData built with the given week start; other
        /// consumption methods and demand charges get a RageGroupData. Any other measurement type
        /// leaves the group null. The date range always starts as a new PlanRecordSeasonData.
        /// </summary>
        public ChargeSeasonAndSpecialDaysData(ChargeMeasurementData data, DayType weekStartAt)
        {
            
            if (data is ChargeConsumptionData)
            {
                if ((data as ChargeConsumptionData).CalcMeth == ChargeCalcMethEnum.TOU)
                {
                    DayAndStepsGroupData = new DailyGroupData(weekStartAt);
                }
                else
                {
                    DayAndStepsGroupData = new RageGroupData();
                }
            }
            else if (data is ChargeDemandData)
            {
                DayAndStepsGroupData = new RageGroupData();
            }

            SelectdSeasonOrSpecialDay = new PlanRecordSeasonData();
        }
        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public ChargeSeasonAndSpecialDaysData()
        {
        }
        public WeekStructure WeekStructureValue { get; set; }
        public PlanRecordSeasonData SelectdSeasonOrSpecialDay { get; set; }
        public BaseGroupData DayAndStepsGroupData { get; set; }

        /// <summary>
        /// With isSteps true, the entry answers from its group alone, whatever the date. Otherwise
        /// a null range gives false, and the timestamp must lie in the range before the group is
        /// asked.
        /// </summary>
        internal bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total, bool isSteps)
        {
            if (!isSteps && SelectdSeasonOrSpecialDay == null)
            {
                return false;
            }
            if (isSteps || SelectdSeasonOrSpecialDay.IsContainDateTime(timeSamp))
            {
                if (DayAndStepsGroupData.HasValidTariff(timeSamp, tariff, total))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no range or the timestamp lies outside it.
        /// </summary>
        internal RangeData GetStepForTariff(DateTime timeSamp, TariffData tariff, double aggragatedTill)
        {
            if (SelectdSeasonOrSpecialDay == null)
            {
                return null;
            }

            if (SelectdSeasonOrSpecialDay.IsContainDateTime(timeSamp))
            {
                return DayAndStepsGroupData.GetStepForTariff(timeSamp, tariff, aggragatedTill);
            }
            return null;
        }

        /// <summary>
        /// Only a RageGroupData group can supply steps; any other group, or none, gives false. The
        /// date range is not checked here.
        /// </summary>
        internal bool TryGetSteps(PQZDateTime localTimeStamps, out List<RangeData> steps)
        {
            steps = null;
            if (DayAndStepsGroupData is RageGroupData && (DayAndStepsGroupData as RageGroupData).TryGetStepsRecord(localTimeStamps.DateTime, out steps))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the group for a tariff with value and total both 0. Returns false when the
        /// timestamp is outside the range or the group returns null.
        /// </summary>
        internal bool TryGetTariff(PQZDateTime timeSamp, out TariffData tariff)
        {
            tariff = null;
            if (SelectdSeasonOrSpecialDay.IsContainDateTime(timeSamp.DateTime))
            {
                tariff = DayAndStepsGroupData.GetTariff(timeSamp.DateTime, 0, 0);
            }
            if (tariff == null)
            {
                return false;
            }
            return true;
        }
    }
}
