using System;
using System.Collections.Generic;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using TelroLor;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class EventTests
    {
        [Fact]
        public void EventSetsWrittenToXmlReadBack()
        {
            var events = new[] { EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_INITIATED, EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_DONE };
            var custom = new[] { Tuple.Create(EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_SHUTDOWN_SEQUENCE_INITIATED, 7u) };

            string xml = EventXMLUtility.WriteEventsAndCustomEvents(events, custom, true);
            EventXMLUtility.ReadEventsAndCustomEVents(xml, out List<EventClass> readEvents, out List<Tuple<EventClass, uint>> readCustom);
            Assert.Equal(events, readEvents.ToArray());
            Assert.Equal(custom, readCustom.ToArray());

            EventXMLUtility.ReadEventsAndCustomEVents(EventXMLUtility.WriteEventsAndCustomEvents(new EventClass[0], new Tuple<EventClass, uint>[0], true), out readEvents, out readCustom);
            Assert.Empty(readEvents);
            Assert.Empty(readCustom);
        }

        [Fact]
        public void FiltersAndSeverityHandleRangeEndsAndEmptyFilters()
        {
            var ev = new SystemEvent(Guid.NewGuid(), EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_INITIATED, new PQZDateTime(2024, 1, 1));
            var classes = new ClassFilter();
            classes.AddMinMaxValues(65534, 65535);
            Assert.Equal(2, classes.GetAllEventClassed().Count);
            classes.AddMinMaxValues(0, 1);
            Assert.True(classes.IsEventPassFilter(ev));

            Assert.False(new IsAggregatedFilter().IsEventPassFilter(ev));
            Assert.Equal("", new ObjectIDFilter().ValuesToString());
            Assert.Equal("", new SeverityFilter().ValuesToString());
            Assert.Equal(255, PQEvent.CalculateSevirity(PQZTimeSpan.FromSeconds(60), 0, null));
        }
    }
}
