using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using Xunit;

namespace FENROBEX.CommonUI.Tests
{
    public class EventsChartDataSourceTests
    {
        [Fact]
        public void EveryComponentOfOneServerGetsAnEventsContainer()
        {
            const string server = "net.tcp://127.0.0.1/FENROBEX";
            var source = new EventsChartDataSource(ChartDisplayType.Events);
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            source.SetURLAndComponents(new HashSet<Tuple<string, Guid>> { Tuple.Create(server, first), Tuple.Create(server, second) });

            Assert.True(source.TryGetEventsContainer(first, out _));
            Assert.True(source.TryGetEventsContainer(second, out _));
        }
    }
}
