namespace FENROBEX.Site.Common.TOU_Data
{
    /// <summary>
    /// A Container fro Tariff switch times
    /// </summary>
    public class TariffRecordCollection
    {
        /// <summary>
        /// Time resolution Constant to trim mili sec values on TariffRecords Start Time
        /// </summary>
        private const long TIME_RESOLUTION = System.TimeSpan.TicksPerMinute;

        System.Collections.Generic.List<TariffRecord> _TariffRecordCollection;
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public TariffRecordCollection()
        {
            _TariffRecordCollection = new System.Collections.Generic.List<TariffRecord>();
        }

        /// <summary>
        /// Removes all TariffRecords.
        /// </summary>
        public void Clear()
        {
            _TariffRecordCollection.Clear();
        }

        /// <summary>
        /// All TariffRecords Collection.
        /// </summary>
        public System.Collections.Generic.List<TariffRecord> Items
        {
            // Returns the live list, so changes made through it change this collection; the search
            // in FindTariffRecordIndex relies on ascending Start order.
            get
            { return _TariffRecordCollection; }
        }

        /// <summary>
        /// Add TariffRecord
        /// </summary>
        /// <param name="rec"></param>
        public void Add(TariffRecord rec)
        {
            _TariffRecordCollection.Add(rec);
        }

        /// <summary>
        /// Debug output of Tariffs
        /// </summary>
        /// <param name="_FilePath"></param>
        public void ToText(string _FilePath)
        {
            // A StreamWriter given only a path overwrites an existing file; each line is the
            // record's ToString().
            System.IO.TextWriter tw = new System.IO.StreamWriter(_FilePath);

            foreach (TariffRecord t in _TariffRecordCollection)
                tw.WriteLine(t);

            tw.Close();
        }
        /// <summary>
        /// Get Dictionary of Tariff.
        /// Where double is the percentage of the period the tariff is in effect.
        /// Tariff the Tariffs Class.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public System.Collections.Generic.Dictionary<Tariff, double> GetTariffCollection(System.DateTime start, System.DateTime end)
        {
            System.Collections.Generic.Dictionary<Tariff, double> curCol = new System.Collections.Generic.Dictionary<Tariff, double>();

            System.DateTime startTime = start;
            System.DateTime endTime = end;

            // -1 means start lies before the first switch time, so no tariff covers it and an
            // empty dictionary is returned.
            var index = FindTariffRecordIndex(start.Ticks, 0);
            if (index < 0)
                return curCol;

            double totalSec = (end - start).TotalSeconds;

            // Start falls in the last record's span, which has no end, so that tariff gets the
            // whole period: 100.
            if (index == _TariffRecordCollection.Count - 1)
            {
                curCol.Add(_TariffRecordCollection[index].Tariff, (endTime - startTime).TotalSeconds * (100.0 / totalSec));
                return curCol;
            }

            // Each pass books the seconds from startTime to the next switch to the current tariff,
            // then moves startTime to that switch. Seconds for a tariff that comes up again
            // within the period are summed.
            while (startTime < endTime && index < _TariffRecordCollection.Count)
            {
                // The next switch is at or after end, so the rest of the period goes to the
                // current tariff.
                if ((_TariffRecordCollection.Count > (index + 1)) && (_TariffRecordCollection[index + 1].Start >= endTime.Ticks) && (_TariffRecordCollection[index].Start <= startTime.Ticks))
                {
                    AddSeconds(curCol, _TariffRecordCollection[index].Tariff, (endTime - startTime).TotalSeconds);
                    break;
                }
                if (_TariffRecordCollection.Count > (index + 1))
                {
                    AddSeconds(curCol, _TariffRecordCollection[index].Tariff, new System.TimeSpan(_TariffRecordCollection[index + 1].Start - startTime.Ticks).TotalSeconds);
                    startTime = new System.DateTime(_TariffRecordCollection[index + 1].Start);
                }
                else
                {
                    AddSeconds(curCol, _TariffRecordCollection[index].Tariff, (end - startTime).TotalSeconds);
                    break;
                }
                index++;
            }

            // Keys are copied first because writing to the dictionary while enumerating Keys
            // throws InvalidOperationException. Seconds become percent of the period: 1800 s of a
            // 7200 s period gives 25.
            var list = System.Linq.Enumerable.ToList(curCol.Keys);
            for (int i = 0; i < list.Count; i++)
                curCol[list[i]] = (curCol[list[i]]) * (100 / totalSec);

            return curCol;
        }
        /// <summary>
        /// Find Index of TariffRecord in List
        /// </summary>
        /// <param name="timeTicks"></param>
        /// <param name="startSearchIndex"></param>
        /// <returns></returns>
        private int FindTariffRecordIndex(long timeTicks, int startSearchIndex)
        {
            // Reads [0] first, so an empty collection throws ArgumentOutOfRangeException.
            if (timeTicks < _TariffRecordCollection[0].Start)
                return -1;
            int index;
            // Returns the first index whose span from its Start up to the next Start holds the
            // time; if none does, the loop ends on Count - 1 and the last record is taken as in
            // effect.
            for (index = startSearchIndex; index < (_TariffRecordCollection.Count - 1); index++)
            {
                TariffRecord current = _TariffRecordCollection[index];
                TariffRecord next = _TariffRecordCollection[index + 1];

                if ((current.Start <= timeTicks) && (next.Start > timeTicks))
                    return index;
            }

            return index;
        }

        /// <summary>
        /// Returns the Tariff that is in effect at particular date time.
        /// Finds relevant Tariff Record
        /// </summary>
        /// <param name="timeTicks"></param>
        /// <param name="startSearchIndex"></param>
        /// <returns></returns>
        private Tariff FindTariff(long timeTicks, int startSearchIndex)
        {
            int index = FindTariffRecordIndex(timeTicks, startSearchIndex);

            return _TariffRecordCollection[index].Tariff;
        }

        private static void AddSeconds(System.Collections.Generic.Dictionary<Tariff, double> col, Tariff tariff, double seconds)
        {
            double existing;
            col.TryGetValue(tariff, out existing);
            col[tariff] = existing + seconds;
        }
    }
}
