/*
 * Base type for the day or step grouping that a season or special-day entry delegates to. It holds
 * an ID, a name and a day-set count, and exposes tariff lookups by timestamp.
 * ChargeSeasonAndSpecialDaysData stores one of these and forwards its HasValidTariff, GetTariff
 * and GetStepForTariff calls to it, so results depend on the derived instance held. At this level
 * GetTariff and HasValidTariff throw NotImplementedException and SetDay does nothing.
 */
using System;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Logging;
using FENROBEX.Translator;
using FENROBEX.Data.TOU.Utils;

namespace FENROBEX.Data.TOU.Item
{
    public class BaseGroupData
    {
        protected const int DEFAULT_DAYS_NUMBER = 2;
        protected const int DEFAULT_RANGE_SETS_NUMBER = 1;
        protected const int NUMBER_OF_DAYS_A_WEEK = 7;

        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private int _DaysSetNumber;
        public int DaysSetNumber
        {
            get { return _DaysSetNumber; }
            set { _DaysSetNumber = value; }
        }

        /// <summary>
        /// The default group has ID 1, Name "Default" and DaysSetNumber 2; the (id, name)
        /// constructor below sets the same day-set count.
        /// </summary>
        public BaseGroupData()
        {
            _ID = 1;
            _Name = "Default";
            _DaysSetNumber = DEFAULT_DAYS_NUMBER;
        }

        public virtual TariffData GetTariff(DateTime timeSamp, double value, double total)
        {
            throw new NotImplementedException();
        }

        public virtual bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns null here, which ChargeSeasonAndSpecialDaysData.GetStepForTariff passes back to
        /// its caller unchanged.
        /// </summary>
        public virtual RangeData GetStepForTariff(DateTime timeSamp, TariffData tariff, double aggragatedTill)
        {
            return null;
        }

        public BaseGroupData(int id, string name)
        {
            _ID = id;
            _Name = name;
            _DaysSetNumber = DEFAULT_DAYS_NUMBER;
        }

        public virtual void SetDay(int day, BaseRecordData dayRec)
        {
        }
    }
}
