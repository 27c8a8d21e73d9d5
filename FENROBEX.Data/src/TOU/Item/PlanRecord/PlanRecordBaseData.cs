using System;

namespace FENROBEX.Data.TOU.Item.PlanRecord
{
    /// <summary>
    /// What every plan record has: identity, name, colour, priority, period and day group.
    /// </summary>
    public class PlanRecordBaseData
    {
        public PlanRecordBaseData()
        {
            ID = Guid.NewGuid();
            Name = string.Empty;
            TimePeriod = new TimePeriodData();
        }

        public PlanRecordBaseData(Guid id, TimePeriodData timePeriod, int priority, BaseGroupData groupObj, string name, string color)
        {
            ID = id;
            TimePeriod = timePeriod;
            Priority = priority;
            GroupObj = groupObj;
            Name = name;
            Color = color;
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public int Priority { get; set; }

        public TimePeriodData TimePeriod { get; set; }

        public BaseGroupData GroupObj { get; set; }
    }
}
