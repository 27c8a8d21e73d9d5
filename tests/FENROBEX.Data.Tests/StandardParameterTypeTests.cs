using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using TelroLor;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class StandardParameterTypeTests
    {
        // PQZ XML carries a standard parameter by name only; the reader parses the value with the type
        // the standard mapping gives the member.
        [Fact]
        public void TaskConfigurationKeepsEveryValueThroughPQZXml()
        {
            var start = new PQZDateTime(2024, 3, 5, 10, 20, 30, 1, 2, 3);
            var task = new ConfigurationParameterAndValueContainer();
            task.AddParamWithValue(StandardConfigurationEnum.TASK_TEMP_FOLDER_590, "/var/tmp/reports");
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)2);
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_TIME, start);
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE, true);
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, 1.5);
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_EVENT_PRE_MARGIN_TIME_SPAN_TICKS, 123456789012L);
            task.AddParamWithValue(StandardConfigurationEnum.EventsParameters, new ListValuesContainer<string>(new List<string> { "SAG", "SWELL" }));

            var read = PQZxmlReader.ReadConfigurationAndValueContainer(PQZxmlWriter.WriteParameterAndValueContainer(task, true));

            Assert.Equal(7, read.Count);
            Assert.Equal("/var/tmp/reports", read.GetConfigurationValue<string>(StandardConfigurationEnum.TASK_TEMP_FOLDER_590));
            Assert.Equal((byte)2, read.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE));
            Assert.Equal(start, read.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_START_TIME));
            Assert.True(read.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE));
            Assert.Equal(1.5, read.GetConfigurationValue<double>(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS));
            Assert.Equal(123456789012L, read.GetConfigurationValue<long>(StandardConfigurationEnum.STD_TASK_EVENT_PRE_MARGIN_TIME_SPAN_TICKS));
            Assert.Equal(new[] { "SAG", "SWELL" }, read.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.EventsParameters));
        }
    }
}
