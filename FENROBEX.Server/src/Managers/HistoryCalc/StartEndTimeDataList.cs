using System.Collections.Generic;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Components;
using FENROBEX.Data.Configurations;
using TelroLor;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Synchronize;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.HistoryCalc.Enums;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    /// <summary>
    /// Holds one recalculation group's start and end time. The cycles-only flag can be lowered
    /// after construction but never raised again.
    /// </summary>
    public class StartEndTimeData
    {
        private long _startTime;
        private long _endTime;
        // if this flag is set then only syn collections are built
        private bool _buildCyclesOnly;
        public StartEndTimeData(long startTime, long endTime, bool buildCyclesOnly)
        {
            _startTime = startTime;
            _endTime = endTime;
            _buildCyclesOnly = buildCyclesOnly;
        }
        public long StartTime { get { return _startTime; } }
        public long EndTime { get { return _endTime; } }
        /// <summary>
        /// The setter ANDs the new value in. Once any writer passes false the flag stays false:
        /// true &amp; false gives false, and false &amp; true gives false.
        /// </summary>
        public bool BuildCyclesOnly { get { return _buildCyclesOnly; } set { _buildCyclesOnly &= value; } }
    }

    public class StartEndTimeDataList
    {
        private List<StartEndTimeData> _list;
        public StartEndTimeDataList()
        {
            _list = new List<StartEndTimeData>();
        }

        /// <summary>
        /// Pairs the two lists index by index. endTimeList must have at least as many entries as
        /// startTimeList or indexing throws. Every entry starts with full building, not
        /// cycles-only.
        /// </summary>
        public StartEndTimeDataList(List<long> startTimeList, List<long> endTimeList)
        {
            _list = new List<StartEndTimeData>();

            for (int i = 0; i < startTimeList.Count; i++)
            {
                _list.Add(new StartEndTimeData(startTimeList[i], endTimeList[i], false));
            }
        }

        public List<StartEndTimeData> List { get { return _list; } }

        /// <summary>
        /// Deduplicates on start time alone. An entry with the same start but a different end is
        /// merged into the existing entry, and its end time is discarded.
        /// </summary>
        public void Add(StartEndTimeData startEndData)
        {
            // we may have duplication of the same start and end. we need to make sure this is the same data
            var found = _list.Find(x=> x.StartTime == startEndData.StartTime);
            // Merging can only turn cycles-only off, because of the AND in the setter. A group
            // requested in both modes is therefore fully built.
            if(found != null)
            {
                // found. we take the result as false since we need all op the kinds to be build as the start and end time are the same
                found.BuildCyclesOnly = startEndData.BuildCyclesOnly;
            }
            else
            {
                // This branch runs only for a new start time, so the list holds at most one entry
                // per start time. The search is linear, so Add costs O(n).
                _list.Add(startEndData);
            }
        }
    }
}
