/*
 * Shared base for consumption and demand charges: a unit reported through GetUnits, plus season
 * and special-day lists that the constructor creates empty. TryGetStepsList walks special entries
 * before seasons and returns the steps of the first entry that yields any.
 */
using System;
using System.Collections.Generic;
using TelroLor;

namespace FENROBEX.Data.TOU.Item
{
    public abstract class ChargeMeasurementData : ChargeBaseData
    {
        public ChargeMeasurementData()
        {
            SeasonDataList = new List<ChargeSeasonAndSpecialDaysData>();
            SpecialDataList = new List<ChargeSeasonAndSpecialDaysData>();
        }

        public Enums.ChargeUnitsEnum Unit { get; set; }

        public override Enums.ChargeUnitsEnum GetUnits()
        {
            return Unit;
        }
        public List<ChargeSeasonAndSpecialDaysData> SeasonDataList { get; set; }
        public List<ChargeSeasonAndSpecialDaysData> SpecialDataList { get; set; }

        public virtual RangeData GetStepsList(DateTime dateTime, TariffData tariff, double aggregatedTill, Enums.EnergyCalcType calcType)
        {
            return null;
        }

        /// <summary>
        /// Only entries whose group is a RageGroupData can yield steps, and steps is null whenever
        /// false is returned. Unlike the ChargeConsumptionData lookups, special entries are tried
        /// even for step-based charges. This method reads the SpecialDataList declared here, not
        /// the one ChargeConsumptionData redeclares.
        /// </summary>
        public virtual bool TryGetStepsList(PQZDateTime localTimeStamp, out List<RangeData> steps)
        {
            steps = null;
            if (SpecialDataList != null)
            {
                foreach (var special in SpecialDataList)
                {
                    if (!special.TryGetSteps(localTimeStamp, out steps))
                    {
                        continue;
                    }
                    return true;
                }
            }

            if (SeasonDataList != null)
            {
                foreach (var season in SeasonDataList)
                {
                    if (!season.TryGetSteps(localTimeStamp, out steps))
                    {
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
