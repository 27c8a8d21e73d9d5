using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using Xunit;

namespace FENROBEX.CommonUI.Tests
{
    public class TemplatesAndChartsTests
    {
        [Fact]
        public void FlatPresetKeepsEveryTopologyBlock()
        {
            // An older preset in the flat layout: Parameter elements straight under each block.
            string xml = "<ParametersTemplate><TemplateVersion>1.0</TemplateVersion><TemplateType>Investigation</TemplateType>"
                + "<TopologyParameters><TopologyType>WYE</TopologyType><Parameter>V1</Parameter></TopologyParameters>"
                + "<TopologyParameters><TopologyType>DELTA</TopologyType><Parameter>V12</Parameter></TopologyParameters>"
                + "</ParametersTemplate>";

            TemplateBase template = ParametersTemplatesXMLUtility.ReadParametersTemplate(xml, "Voltages", out bool shouldBeDeleted);

            Assert.False(shouldBeDeleted);
            Assert.Equal(new[] { TemplateTopologyEnum.WYE, TemplateTopologyEnum.DELTA }, template.GetAllTopologies().Select(t => t.Topology).ToArray());
            Assert.Equal(new[] { "V12" }, template.GetCharts(TemplateTopologyEnum.DELTA).Charts.Single().Parameters);
        }

        [Fact]
        public void ZeroRadiansIsZeroDegreesInThe0To360Mode()
        {
            Assert.Equal(0d, CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(0d, AngleModeEnum.From0To360Degrees));
            Assert.Equal(90d, CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(System.Math.PI / 2, AngleModeEnum.From0To360Degrees), 6);
        }
    }
}
