using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Site.Common.CommonObjects;
using FENROBEX.Site.Common.Reports.UpgradeAndUpdate;
using FENROBEX.Site.DAL.Database;
using FENROBEX.Site.DAL.Request;
using FENROBEX.Server.Common.SolsaVel;
using Xunit;

namespace FENROBEX.Site.Tests
{
    /// <summary>The site's upgrade report and the site DAL's own rules.</summary>
    public class SiteReportTests
    {
        [Fact]
        public void TheUpgradeAndUpdateReportOfTheNodesIsWrittenAsPdf()
        {
            XmlDocument changes = new XmlDocument();
            changes.LoadXml("<Changes><Parameter Name=\"Nominal\" Result=\"NotEqual\" /></Changes>");
            var nodes = new List<UpgradeAndUpdateReportObject>
            {
                new UpgradeAndUpdateReportObject { VirtualName = "NodeNorth", IP = "127.0.0.1", UpgradeStatus = UpgradeAndUpdateStatus.Success,
                    ConfigurationUpdateStatus = UpgradeAndUpdateStatus.NotNeeded, PreviousVersion = new Version(4, 0), CurrentVersion = new Version(4, 1), ChangesXml = changes },
                new UpgradeAndUpdateReportObject { VirtualName = "NodeSouth", IP = "127.0.0.2", UpgradeStatus = UpgradeAndUpdateStatus.FailToConnect }
            };

            MemoryStream pdf = new MemoryStream();
            new UpgradeAndUpdateReport(nodes, "Site1").ExportToPdf(pdf);

            string text = Encoding.GetEncoding("ISO-8859-1").GetString(pdf.ToArray());
            Assert.StartsWith("%PDF", text);
            foreach (string expected in new[] { "NodeNorth", "NodeSouth", "Fail To Connect", "4.1", "----" })
                Assert.Contains(expected, text);
        }

        [Fact]
        public void ChangeTextWithPathsAndBracesKeepsThemInTheReport()
        {
            XmlDocument changes = new XmlDocument();
            changes.LoadXml("<Changes><Parameter Name=\"c:\\data\\site{1}\" Result=\"NotEqual\" /></Changes>");
            var nodes = new List<UpgradeAndUpdateReportObject> { new UpgradeAndUpdateReportObject { VirtualName = "NodeNorth", IP = "127.0.0.1", ChangesXml = changes } };

            MemoryStream pdf = new MemoryStream();
            new UpgradeAndUpdateReport(nodes, "Site1").ExportToPdf(pdf);

            // The PDF writes each backslash of the text as two.
            Assert.Contains(@"c:\\data\\site{1}", Encoding.GetEncoding("ISO-8859-1").GetString(pdf.ToArray()));
        }

        [Fact]
        public void AFailedComponentLookupNamesTheFiltersThatWereSet()
        {
            var request = new ComponentRequest { PhysicalName = "Node1", ComponentType = (SolsaVelType)1 };

            Assert.Equal("Could not ferch component information (PhisicalName = Node1;ComponentType = " + ((SolsaVelType)1) + ").",
                new Components.GetComponentException(request, null).Message);
            Assert.Equal("Could not ferch component information.", new Components.GetComponentException(new ComponentRequest(), null).Message);
        }
    }
}
