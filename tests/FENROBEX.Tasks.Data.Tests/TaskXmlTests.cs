using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using Xunit;

namespace FENROBEX.Tasks.Data.Tests
{
    public class TaskXmlTests
    {
        [Fact]
        public void AResolutionWithoutParametersDoesNotHideTheNextOne()
        {
            var voltage = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1SEC_QAVG_CH_1");
            var byResolution = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>
            {
                { ResolutionTypeData.HalfCycle, new HashSet<MeasurementParameterBase>() },
                { ResolutionTypeData.Cycle, new HashSet<MeasurementParameterBase> { voltage } },
            };

            var read = TaskXMLUtility.ReadTaskResolutionParameters(TaskXMLUtility.WriteTaskResolutionParameters(byResolution, true));

            Assert.Equal(ResolutionTypeData.Cycle, Assert.Single(read.Keys));
        }

        [Fact]
        public void TagValuesOfStandardParametersSurviveTheirXml()
        {
            var name = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_NAME);
            var password = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PASSWORD);
            var values = new ConfigurationParametersAndValuesContainer();
            values.AddConfigurationParametersAndValues(name, new List<BaseValue> { ConfigurationParametersUtils.GetConfigurationValue(name.ParameterType, "North") });
            values.AddConfigurationParametersAndValues(password, new List<BaseValue> { ConfigurationParametersUtils.GetConfigurationValue(password.ParameterType, "secret") });

            var read = new SortedTagsAndValuesList(null, new SortedTagsAndValuesList(null, values).WriteSelectedTagsAndValuesToXML()).SelectedTagsAndValues;

            Assert.Equal("North", read.GetConfigurationParameterValues(name).Single().ToString());
            Assert.Equal("secret", read.GetConfigurationParameterValues(password).Single().ToString());
        }
    }
}
