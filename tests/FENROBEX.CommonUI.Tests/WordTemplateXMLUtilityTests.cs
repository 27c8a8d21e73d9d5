using System;
using System.Linq;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using Xunit;

namespace FENROBEX.CommonUI.Tests
{
    public class WordTemplateXMLUtilityTests
    {
        private static WordTemplate Read(string xml)
        {
            var read = System.Threading.Tasks.Task.Run(() => WordTemplateXMLUtility.ReadWordTemplate(xml));
            Assert.True(read.Wait(TimeSpan.FromSeconds(10)), "the reader did not finish");
            return read.Result;
        }

        [Fact]
        public void TemplateWithoutStylesIsReadWithAnEmptyStyleMap()
        {
            WordTemplate template = Read("<WordTemplate><Styles /><Sturcture><Text><Content>Report</Content></Text></Sturcture></WordTemplate>");

            Assert.Empty(template.StylesMap);
            Assert.Equal(WordElementType.Text, template.DocumentStructure.Single().ElementType);
        }

        [Fact]
        public void EmptyTextBlockKeepsTheElementsThatFollowIt()
        {
            WordTemplate template = Read("<WordTemplate><Styles></Styles><Sturcture><TextBlock /><Text><Content>Report</Content></Text></Sturcture></WordTemplate>");

            Assert.Equal(new[] { WordElementType.TextBlock, WordElementType.Text }, template.DocumentStructure.Select(e => e.ElementType).ToArray());
        }
    }
}
