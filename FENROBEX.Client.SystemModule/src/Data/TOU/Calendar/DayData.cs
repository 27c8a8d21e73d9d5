/*
 * Holds one calendar day's date and its day parts, split into a plan collection and a tariff
 * collection. AddDayParts routes every part of an incoming collection by CalendarDayType: Plan
 * parts go to the plan collection and any other type to the tariff collection. The two
 * TariffDataCollection properties derive, on each read, the distinct tariffs used by the matching
 * collection.
 */
using System;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.ItemCollection;

namespace FENROBEX.Client.SystemModule.Data.TOU.Calendar
{
    public class DayData
    {
        #region private fields

        private DateTime _Date;
        private DayPartDataCollection _PlanDayPartsCollection;
        private DayPartDataCollection _TariffDayPartsCollection;

        #endregion private fields

        #region constructors



        /// <summary>
        /// Both collections exist from construction, so their getters never return null; Date stays
        /// at DateTime's default until set.
        /// </summary>
        public DayData()
        {
            
            _PlanDayPartsCollection = new DayPartDataCollection();
            _TariffDayPartsCollection = new DayPartDataCollection();
        }


        #endregion constructors


        #region public properties

        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        public DayPartDataCollection PlanDayPartsCollection
        {
            get { return _PlanDayPartsCollection; }
        }

        public DayPartDataCollection TariffDayPartsCollection
        {
            get { return _TariffDayPartsCollection; }
        }

        

        #region collections for Calendar builders
        /// <summary>
        /// Built anew on every read from the tariff-side parts, so changes made to the returned
        /// collection are not kept.
        /// </summary>
        public TariffDataCollection TariffDataCollection
        {
            get
            {
                return _TariffDayPartsCollection.TariffDataCollection;
            }
        }

        public TariffDataCollection PlanTariffDataCollection
        {
            get
            {
                return _PlanDayPartsCollection.TariffDataCollection;
            }
        }
        #endregion collections for Calendar builders

        #endregion public properties


        #region public methods

        /// <summary>
        /// Parts are appended in their incoming order; nothing is sorted or merged here.
        /// </summary>
        public void AddDayParts(DayPartDataCollection oneDayParts, CalendarDayType type)
        {
            foreach (DayPartData part in oneDayParts.Items)
            {
                this.AddPart(part, type);
            }
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// Any type other than Plan lands in the tariff collection.
        /// </summary>
        private void AddPart(DayPartData dayPart, CalendarDayType type)
        {
            if(type == CalendarDayType.Plan)
            {
                this._PlanDayPartsCollection.Add(dayPart);
            }
            else
            {
                this._TariffDayPartsCollection.Add(dayPart);
            }
            
        }
        #endregion private methods
    }
}
