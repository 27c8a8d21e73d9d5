/*
 * Wraps a list of DayPartData making up a day's schedule, with adding, matching removal, sorting
 * and filling of gaps between parts. FillEmptyParts walks the parts in their current order and
 * inserts parts with TariffData.Empty for uncovered spans. It then sorts the list using
 * DayPartData's own ordering. TariffDataCollection derives the distinct tariffs present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.ItemCollection;

namespace FENROBEX.Client.SystemModule.Data.TOU.Calendar
{
    public class DayPartDataCollection
    {

        #region private fields

        private List<DayPartData> _DayPartDataCollection;

        #endregion private fields

        #region constructors

        public DayPartDataCollection()
        {
            _DayPartDataCollection = new List<DayPartData>();
        }


        #endregion constructors

        #region public methods

        public void Add(DayPartData part)
        {
            _DayPartDataCollection.Add(part);
        }

        public void Add(List<DayPartData> partList)
        {
            foreach (DayPartData part in partList)
            {
                this.Add(part);
            }
        }

        /// <summary>
        /// Matches by tariff, start and end rather than by reference, and removes the first match
        /// only. Returning right after the removal stops the foreach from continuing over a list
        /// that was just modified, which would throw.
        /// </summary>
        public void Remove(DayPartData part)
        {
            foreach (DayPartData onePart in _DayPartDataCollection)
            {
                if (onePart.Tariff.Equals(part.Tariff) && onePart.Start.Equals(part.Start) && onePart.End.Equals(part.End))
                {
                    _DayPartDataCollection.Remove(onePart);
                    return;
                }
            }

        }
        #endregion public methods

        #region public properties

        public int Size
        {
            get 
            {
                return _DayPartDataCollection.Count;
            }
        }

        #endregion

        #region public methods

        public void Clear()
        {
            _DayPartDataCollection.Clear();
        }

        /// <summary>
        /// A list with no parts is left as is. The tracker empty starts with both ends at
        /// HoursAndMinutesData.First and follows the end of each visited part. Example: after a
        /// part ending 12:00, a part starting 14:00 gets a gap part from 12:00 to 13:59 added
        /// before it, while a part starting exactly at the tracked end adds nothing. No gap is
        /// added after the last part.
        /// </summary>
        public void FillEmptyParts()
        {
            if(_DayPartDataCollection.Count < 1)
            {
                return;
            }
            List<DayPartData> newPartsList = new List<DayPartData>();

            DayPartData empty = new DayPartData(HoursAndMinutesData.First,
                            HoursAndMinutesData.First, TariffData.Empty);

            foreach (DayPartData part in _DayPartDataCollection)
            {
                if(part.Start.Equals(empty.End))
                {
                    empty.Start = part.Start;
                    empty.End = part.End;
                }
                else
                {
                    HoursAndMinutesData tmpData = new HoursAndMinutesData(part.Start.Hours, part.Start.Minutes);
                    // The gap ends one minute before the next part starts, computed on a separate
                    // value built from that start.
                    tmpData.AddMinutes(-1);

                    newPartsList.Add(new DayPartData(new HoursAndMinutesData(empty.End.Hours, empty.End.Minutes),
                            tmpData, TariffData.Empty));
                    empty.Start = part.Start;
                    empty.End = part.End;
                }
            }

            // Gap parts are appended at the end, so the Sort call is what places them between
            // their neighbours.
            this.Add(newPartsList);

            this.Sort();
        }

        public void Sort()
        {
            // List.Sort with no comparer relies on DayPartData's default comparison.
            _DayPartDataCollection.Sort();
        }

        #endregion

        #region public properties

        /// <summary>
        /// Returns the live list, so callers that change it change this collection.
        /// </summary>
        public List<DayPartData> Items
        {
            get { return _DayPartDataCollection; }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the collection is empty; the same holds for
        /// Last.
        /// </summary>
        public DayPartData First
        {
            get { return _DayPartDataCollection[0]; }
        }

        public DayPartData Last
        {
            get { return _DayPartDataCollection[_DayPartDataCollection.Count - 1]; }
        }


        #region collections for Calendar builders
        /// <summary>
        /// Built fresh on each read; a tariff is added only if IsExist does not already report it,
        /// giving each distinct tariff once in first-seen order.
        /// </summary>
        public TariffDataCollection TariffDataCollection
        {
            get
            {
                TariffDataCollection retVal = new TariffDataCollection();
                foreach (DayPartData part in _DayPartDataCollection)
                {
                    if (!retVal.IsExist(part.Tariff))
                    {
                        retVal.Add(part.Tariff);
                    }
                }
                return retVal;
            }
        }
        #endregion collections for Calendar builders
        #endregion
    }
}
