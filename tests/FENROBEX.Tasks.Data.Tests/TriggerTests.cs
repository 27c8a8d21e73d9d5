using System;
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Triggers.Schedule.Enums;
using TelroLor;
using Xunit;

namespace FENROBEX.Tasks.Data.Tests
{
    public class TriggerTests
    {
        [Fact]
        public void EventAndDailyTriggersSurviveTheirXml()
        {
            var events = new List<EventClass> { EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_REBOOT_MANUAL };
            var custom = new List<Tuple<EventClass, uint>> { Tuple.Create(EventClass.PQDIF_EVENT, 3u) };
            var eventTrigger = new FENROBEXEventTrigger(events, custom, 1000, 2000);
            var readEvent = (FENROBEXEventTrigger)FENROBEXTriggerUtility.ParseXMLString(FENROBEXTriggerUtility.GetXMLString(eventTrigger));
            Assert.Equal(events, readEvent.SelectedEvents);
            Assert.Equal(custom, readEvent.SelectedCustomEvents);
            Assert.Equal(1000, readEvent.PreMarginPQZTimeSpanTicks);
            Assert.Equal(2000, readEvent.PostMarginPQZTimeSpanTicks);

            var start = new PQZDateTime(2024, 3, 1, 0, 0, 0);
            var daily = new DailyTrigger(2, PQZTimeSpan.FromHours(6), TimeSpan.FromHours(2), 1.5, 3, DataDurationLength.Days, start, TimeSpan.FromHours(2), false);
            var readDaily = (DailyTrigger)FENROBEXTriggerUtility.ParseXMLString(FENROBEXTriggerUtility.GetXMLString(daily));
            Assert.Equal(ScheduleModeEnum.DayInterval, readDaily.ScheduleMode);
            Assert.Equal(2, readDaily.DayReoccurrence);
            Assert.Equal(PQZTimeSpan.FromHours(6).TicksTelroLor, readDaily.TimeSpanSinceMidnight.TicksTelroLor);
            Assert.Equal(start.TicksTelroLor, readDaily.StartTime.TicksTelroLor);
            Assert.Equal(PQZDateTime.MaxValue, readDaily.EndTime);
            Assert.Equal(1.5, readDaily.ShiftFromNextExecutionInHours);
            Assert.Equal(DataDurationLength.Days, readDaily.DataDurationType);
        }
    }
}
