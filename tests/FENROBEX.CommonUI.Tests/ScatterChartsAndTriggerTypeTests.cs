using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using Xunit;

namespace FENROBEX.CommonUI.Tests
{
    public class ScatterChartsAndTriggerTypeTests
    {
        [Fact]
        public void TransparentChartYAxisIgnoresASeriesWithoutRange()
        {
            var settings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.CUSTOM) { CustomScatterEventAreaType = ChartAreaLayerType.Transparent };

            var minMax = ScatterEventsChartUtils.GetAxisYMinMaxByType(settings, new List<Tuple<float, float>> { new Tuple<float, float>(0, 150), null });

            Assert.Equal(150f, minMax.Item2);
        }

        [Fact]
        public void StoredContinuousTriggerReadsBackAsContinuousNotNone()
        {
            // The edit wizard casts the stored TaskTriggerType byte to TriggerType.
            var read = (TriggerType)(byte)FENROBEX.Data.Tasks.Enums.TaskTriggerType.Continuous;

            Assert.Equal(TriggerType.Continuous, read);
            Assert.NotEqual(TriggerType.None, read);
        }
    }
}
