using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FENROBEX.Compression.Zlib;
using FENROBEX.Logger;
using FENROBEX.PQDif;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Site.Jobs;
using Xunit;

namespace FENROBEX.Site.Tests
{
    /// <summary>
    /// The site's PQDIF job writes what its nodes answer: the job asks each node for graphs
    /// (through the site's request manager, which reaches the node's SQL Server database) and hands
    /// the node's GraphResponse to PQDifExport. Here the test plays the node and supplies that
    /// response; the export is the job's own code.
    /// </summary>
    public class SitePQDifJobTests
    {
        static readonly Guid Container = new Guid("89738606-f1c3-11cf-9d89-0080c72e70a3");
        static readonly Guid DataSource = new Guid("89738619-f1c3-11cf-9d89-0080c72e70a3");
        static readonly Guid MonitorSettings = new Guid("b48d858c-f5f5-11cf-9d89-0080c72e70a3");
        static readonly Guid Observation = new Guid("8973861a-f1c3-11cf-9d89-0080c72e70a3");

        static GraphResponse NodeAnswer(params string[] codes)
        {
            GraphRequest request = new GraphRequest(Guid.Empty);
            request.StartTime = new DateTime(2024, 3, 4, 10, 0, 0, DateTimeKind.Utc);
            request.EndTime = request.StartTime.AddHours(1);
            request.NumberOfPoints = 5;
            GraphResponse response = new GraphResponse(request);
            response.NodeVirtualName = "Feeder 7";
            response.NodePhysicalName = "PNode_7";
            foreach (string name in codes)
                foreach (ParameterCode code in CodeFactory.GenerateNewCodeItem(name))
                {
                    Graph graph = new Graph(code);
                    graph.NominalValues = new NominalRecord { NominalV1 = 230, NominalV2 = 230, NominalV3 = 230, NominalFrequency = 50 };
                    float offset = code.ParameterAttribute == CodesAttribute.Min ? -1 : code.ParameterAttribute == CodesAttribute.Max ? 1 : 0;
                    graph.AddVector(code.ParameterAttribute.ToString(), new List<float> { 230 + offset, 231 + offset, 232 + offset, float.NaN, 234 + offset });
                    response.AddGraph(graph);
                }
            return response;
        }

        /// <summary>
        /// Follows the record links from the start: each record's tag and (decompressed) body.
        /// </summary>
        static List<KeyValuePair<Guid, byte[]>> ReadRecords(byte[] file)
        {
            List<KeyValuePair<Guid, byte[]>> records = new List<KeyValuePair<Guid, byte[]>>();
            int offset = 0;
            do
            {
                Guid tag = new Guid(file.Skip(offset + 16).Take(16).ToArray());
                byte[] body = file.Skip(offset + 64).Take(BitConverter.ToInt32(file, offset + 36)).ToArray();
                records.Add(new KeyValuePair<Guid, byte[]>(tag, tag == Container ? body : ZLibWrapper.Uncompress(body)));
                offset = BitConverter.ToInt32(file, offset + 40);
            } while (offset > 0);
            return records;
        }

        static bool Holds(byte[] body, byte[] part)
        {
            return Enumerable.Range(0, body.Length - part.Length + 1).Any(i => body.Skip(i).Take(part.Length).SequenceEqual(part));
        }

        [Fact]
        public void NodeGraphsAreWrittenAsAPQDifFile()
        {
            string path = Path.GetTempFileName();
            new PQDifExport(new SolsaVelLog("SitePQDifJobTests")).ExportToPQDif(new PQDifExportSettings(path, false, NodeAnswer("RMS_V1"), false));

            List<KeyValuePair<Guid, byte[]>> records = ReadRecords(File.ReadAllBytes(path));
            File.Delete(path);

            Assert.Equal(new[] { Container, DataSource, MonitorSettings, Observation }, records.Select(r => r.Key));
            // The data source is named after the node that answered.
            Assert.True(Holds(records[1].Value, Encoding.ASCII.GetBytes("Feeder 7")));
            // The average series as the node sent it, with the missing (NaN) point written as 0.
            byte[] average = BitConverter.GetBytes(5).Concat(new double[] { 230, 231, 232, 0, 234 }.SelectMany(BitConverter.GetBytes)).ToArray();
            Assert.True(Holds(records[3].Value, average));
            // The time series spreads the hour over the five points, in seconds.
            byte[] time = BitConverter.GetBytes(5).Concat(new double[] { 0, 900, 1800, 2700, 3600 }.SelectMany(BitConverter.GetBytes)).ToArray();
            Assert.True(Holds(records[3].Value, time));
        }

        [Fact]
        public void AnEmptyNodeAnswerLeavesTheFileEmpty()
        {
            string path = Path.GetTempFileName();
            new PQDifExport(new SolsaVelLog("SitePQDifJobTests")).ExportToPQDif(new PQDifExportSettings(path, false, NodeAnswer(), false));

            Assert.Equal(0, new FileInfo(path).Length);
            File.Delete(path);
            Assert.Throws<ArgumentNullException>(() => new PQDifExport(new SolsaVelLog("SitePQDifJobTests")).ExportToPQDif(new PQDifExportSettings(path, false, null, false)));
        }

        [Fact]
        public void AnEventsPhaseMaskSelectsItsTriggerChannels()
        {
            // Bits 1, 2 and 4 are phases A, B and C; bit 8 turns them into line-to-line phases.
            Assert.Equal(new[] { Phase.ID_PHASE_AN, Phase.ID_PHASE_CN }, PQDifExport.GetCombinedPhases(0x5));
            Assert.Equal(new[] { Phase.ID_PHASE_AB, Phase.ID_PHASE_BC }, PQDifExport.GetCombinedPhases(0xB));
        }
    }
}
