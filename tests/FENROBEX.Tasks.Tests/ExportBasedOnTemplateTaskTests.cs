using System;
using System.Linq;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Utils;
using Xunit;

namespace FENROBEX.Tasks.Tests
{
    /// <summary>
    /// The Export Based On Template task's templates (FENROBEX.Tasks.ExportBasedOnTemplateCommon): the wizard writes
    /// them into the task's configuration as BasedOnTemplateDataContainer XML and the task reads them back before it
    /// fills the layout (a Word template) with each component's data. The fill itself (FENROBEX.CommonUI's
    /// ExportToWord) needs WPF types, which Mono lacks.
    /// </summary>
    public class ExportBasedOnTemplateTaskTests
    {
        [Fact]
        public void LayoutTemplateWithoutParameterTemplatesIsReadBackFromTheWizardsXml()
        {
            const string layout = "<WordTemplate><Styles></Styles><Sturcture><Text><Content>Report: [InvestigationName]</Content></Text></Sturcture></WordTemplate>";
            string xml = new BasedOnTemplateDataContainer { LayoutTemplate = new LayoutTemplateData { Name = "Layout", Xml = layout } }.ToXmlStr();

            BasedOnTemplateDataContainer read = null;
            var parse = System.Threading.Tasks.Task.Run(() => BasedOnTemplateXMLUtility.TryParseXML(xml, out read));

            Assert.True(parse.Wait(TimeSpan.FromSeconds(10)), "the reader did not finish");
            Assert.True(parse.Result.Item1, parse.Result.Item2);
            Assert.Empty(read.ParameterTemplates);
            Assert.Equal("Layout", read.LayoutTemplate.Name);
            WordElementBase text = read.LayoutTemplate.Template.DocumentStructure.Single();
            Assert.Equal(WordElementType.Text, text.ElementType);
            Assert.True(text.TryGetPropertyValue(WordElementPropertyType.Content, out string content));
            Assert.Equal("Report: [InvestigationName]", content);
        }

        [Fact]
        public void TaskXmlCutOffInsideTheLayoutTemplateIsReadToItsEnd()
        {
            const string layout = "<WordTemplate><Styles></Styles><Sturcture><Text><Content>Report</Content></Text></Sturcture></WordTemplate>";
            string xml = new BasedOnTemplateDataContainer { LayoutTemplate = new LayoutTemplateData { Name = "Layout", Xml = layout } }.ToXmlStr();
            string cut = xml.Substring(0, xml.IndexOf("<Template>", xml.IndexOf("<LayoutTemplate>")) + "<Temp".Length);

            BasedOnTemplateDataContainer read = null;
            var parse = System.Threading.Tasks.Task.Run(() => BasedOnTemplateXMLUtility.TryParseXML(cut, out read));

            Assert.True(parse.Wait(TimeSpan.FromSeconds(10)), "the reader did not finish");
        }
    }
}
