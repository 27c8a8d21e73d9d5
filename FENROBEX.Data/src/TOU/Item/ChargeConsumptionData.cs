/*
 * Consumption charge that matches samples and tariffs against a list of special-day entries and a
 * list of season entries. Each check first requires Unit to equal the unit converted from the calc
 * type, and accepts only the three consumption calc types. Special days are tried before seasons,
 * and the first entry that answers yes wins. When CalcMeth is Steps the special-day list is
 * skipped, and seasons are queried with isSteps true, which makes them ignore their date range.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Logging;
using FENROBEX.Translator;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Data.TOU.Item;
using TelroLor;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargeConsumptionData : ChargeMeasurementData
    {
        /// <summary>
        /// Replaces both lists the base constructor created with the caller's lists, which may be
        /// null; each method here treats a null list as empty.
        /// </summary>
        public ChargeConsumptionData(ChargeUnitsEnum unit, ChargeCalcMethEnum calcMeth, List<ChargeSeasonAndSpecialDaysData> chargeSeasonList, List<ChargeSeasonAndSpecialDaysData> chargeSpecialList)
        {
            Unit = unit;
            CalcMeth = calcMeth;
            SeasonDataList = chargeSeasonList;
            SpecialDataList = chargeSpecialList;
        }

        /// <summary>
        /// The base constructor has already created an empty SeasonDataList; this fills the
        /// SpecialDataList declared in this class.
        /// </summary>
        public ChargeConsumptionData()
        {
            SpecialDataList = new List<ChargeSeasonAndSpecialDaysData>();
        }

        public ChargeCalcMethEnum CalcMeth { get; set; }
        /// <summary>
        /// Declares its own SpecialDataList, hiding the inherited property of the same name. Code
        /// in this class reads this list, while ChargeMeasurementData.TryGetStepsList reads the
        /// inherited one.
        /// </summary>
        public List<ChargeSeasonAndSpecialDaysData> SpecialDataList { get; set; }

        /// <summary>
        /// Returns true as soon as any special entry's selected date range contains the day, and
        /// false for a null or empty list. Calc method and unit are not consulted.
        /// </summary>
        public bool ContainsSpecialDay(DateTime day)
        {
            if (SpecialDataList == null)
            {
                return false;
            }

            foreach (var special in SpecialDataList)
            {
                if (special.SelectdSeasonOrSpecialDay.IsContainDateTime(day))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false on a unit mismatch, for example a KWh charge asked about a calc type that
        /// converts to another unit. It also returns false for any non-consumption calc type.
        /// Entries receive aggregatedTill as their running total.
        /// </summary>
        public override bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            var isSteps = (CalcMeth == ChargeCalcMethEnum.Steps) ? true : false;
            if (Unit != UnitsUtils.CovnvertToChargeUnits(calcType))
            {
                return false;
            }
            switch (calcType)
            {
                case EnergyCalcType.ConsuptionAct:
                case EnergyCalcType.ConsumtionReact:
                case EnergyCalcType.ConsumptionApp:
                    if (SpecialDataList != null && !isSteps)
                    {
                        foreach (var special in SpecialDataList)
                        {
                            if (special.HasValidTariff(timeSamp, tariff, aggregatedTill, isSteps))
                            {
                                return true;
                            }
                        }
                    }
                    if (SeasonDataList != null)
                    {
                        foreach (var season in SeasonDataList)
                        {
                            if (season.HasValidTariff(timeSamp, tariff, aggregatedTill, isSteps))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Walks the entries the same way as HasValidTariff, except that entries get a null tariff
        /// and receive total, not aggregatedTill, as their running total.
        /// </summary>
        public override bool IsSampleBelongs(DateTime dateTime, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            var isSteps = (CalcMeth == ChargeCalcMethEnum.Steps) ? true : false;
            if (Unit != UnitsUtils.CovnvertToChargeUnits(calcType))
            {
                return false;
            }
            switch (calcType)
            {
                case EnergyCalcType.ConsuptionAct:
                case EnergyCalcType.ConsumtionReact:
                case EnergyCalcType.ConsumptionApp:
                    if (SpecialDataList != null && !isSteps)
                    {
                        foreach (var special in SpecialDataList)
                        {
                            if (special.HasValidTariff(dateTime, null, total, isSteps))
                            {
                                return true;
                            }
                        }
                    }
                    if (SeasonDataList != null)
                    {
                        foreach (var season in SeasonDataList)
                        {
                            if (season.HasValidTariff(dateTime, null, total, isSteps))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finds the tariff in force at a timestamp without any unit or calc-type check. Special
        /// days are tried first unless CalcMeth is Steps, then seasons. The out tariff is null
        /// whenever false is returned.
        /// </summary>
        public bool TryGetTariff(PQZDateTime timeStamp, out TariffData tariff)
        {
            var isSteps = (CalcMeth == ChargeCalcMethEnum.Steps) ? true : false;
            tariff = null;
            if (SpecialDataList != null && !isSteps)
            {
                foreach (var special in SpecialDataList)
                {
                    if (special.TryGetTariff(timeStamp, out tariff))
                    {
                        return true;
                    }
                }
            }

            if (SeasonDataList != null)
            {
                foreach (var season in SeasonDataList)
                {
                    if (season.TryGetTariff(timeStamp, out tariff))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
