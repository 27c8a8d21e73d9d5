using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using Xunit;

namespace FENROBEX.ServerCommon.Tests
{
    public class GraphAndRequestTests
    {
        [Fact]
        public void ARequestWithoutPriorityIsReadWithNormalPriority()
        {
            FENROBEXRequest request = FENROBEXRequest.FromXml("<FENROBEXRequest Version=\"1.0.0.0\"><Header /><RequestItems /></FENROBEXRequest>");
            Assert.Equal(FENROBEXRequest.RequestPriority.Normal, request.Priority);
        }

        [Fact]
        public void AGraphRoundTripsThroughTheDataContractSerializer()
        {
            Graph graph = new Graph(CodeFactory.GenerateNewCodeItem("RMS_V1")[0]);
            graph.AddVector("Min", new List<float> { 229f, 231f });
            DataContractSerializer serializer = new DataContractSerializer(typeof(Graph));
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, graph);
            stream.Position = 0;

            Graph copy = (Graph)serializer.ReadObject(stream);
            Assert.Equal("RMS_V1~Min", copy.GetChanelUniqueKey());
            Assert.Equal(typeof(float), copy.VectorValuesType);
            Assert.Equal(new List<float> { 229f, 231f }, copy.GetGraphData<float>("Min"));
        }

        [Fact]
        public void ComplianceEntriesOfTwoStandardsAreWrittenAsOneEntryEach()
        {
            long hour = TimeSpan.FromHours(1).Ticks;
            ComplianceGraph graph = new ComplianceGraph((ComplianceCode)CodeFactory.GenerateNewCodeItem("COMPLIANCE_EN50160_OVERALL_PERIOD_STATUS")[0]);
            graph.StartTime.AddRange(new[] { 0L, 2 * hour });
            graph.EndTime.AddRange(new[] { hour, 3 * hour });
            graph.Standards.AddRange(new[] { CodeComplianceStandard.EN50160, CodeComplianceStandard.NVE });
            GraphResponse response = new GraphResponse(new GraphRequest(Guid.Empty));
            response.FormatParameters.GenerateTimeVector = false;
            response.AddGraph(graph);

            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
                response.ToPQDIFXML(writer);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml.ToString());

            IEnumerable<string> entries = doc.SelectNodes("//StandardEntry").Cast<XmlNode>().Select(e =>
                e["StandardName"].InnerText + " " + e["StartTimeTicks"].InnerText + "-" + e["EndTimeTicks"].InnerText);
            Assert.Equal(new[] { "EN50160 0-" + hour, "NVE " + 2 * hour + "-" + 3 * hour }, entries);
        }
    }
}
