using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Compression.Zlib;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Data;
using FENROBEX.PQDif.PQDifBinary;
using Xunit;

namespace FENROBEX.Base.Tests
{
    public class PQDifTests
    {
        private static readonly Guid Container = new Guid("89738606-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid DataSource = new Guid("89738619-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid MonitorSettings = new Guid("b48d858c-f5f5-11cf-9d89-0080c72e70a3");
        private static readonly Guid Observation = new Guid("8973861a-f1c3-11cf-9d89-0080c72e70a3");

        private static DataParameterList Parameters()
        {
            DataParameter parameter = new DataParameter(false) { ChannelName = "V1N", PhaseID = Phase.ID_PHASE_AN };
            parameter.__GenerateRandomData();
            DataParameterList list = new DataParameterList { parameter };
            list.StartTime = list.CreateTime = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            list.EndTime = list.StartTime.AddDays(1);
            return list;
        }

        private static void Write(Stream stream)
        {
            using (PQDifWriter writer = new PQDifWriter(stream, true) { Title = "test" })
            {
                writer.WriteHeader();
                writer.WriteData(Parameters(), true, true);
            }
        }

        /// <summary>
        /// Follows the record links from the start: each record's tag and (decompressed) body.
        /// </summary>
        private static List<KeyValuePair<Guid, byte[]>> ReadRecords(byte[] file)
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

        [Fact]
        public void WrittenFileIsReadBack()
        {
            string path = Path.GetTempFileName();
            using (FileStream stream = File.Open(path, FileMode.Create))
                Write(stream);
            byte[] file = File.ReadAllBytes(path);

            List<KeyValuePair<Guid, byte[]>> records = ReadRecords(file);

            Assert.Equal(new[] { Container, DataSource, MonitorSettings, Observation }, records.Select(r => r.Key));
            // The observation holds the average series as a vector of doubles.
            byte[] average = BitConverter.GetBytes(12).Concat(new double[] { 10, 20, 30, 40, 40, 40, 30, 20, 10, 0, 1, 2 }.SelectMany(BitConverter.GetBytes)).ToArray();
            byte[] observation = records[3].Value;
            Assert.Contains(Enumerable.Range(0, observation.Length), i => observation.Skip(i).Take(average.Length).SequenceEqual(average));
            using (FileStream stream = File.OpenRead(path))
            {
                int size;
                int last = PQDifWriter.FindLastRecordOffset(stream, out size);
                Assert.Equal(file.Length, last + size);
            }
            File.Delete(path);
        }

        [Fact]
        public void SecondWriterAppendsToTheFile()
        {
            string path = Path.GetTempFileName();
            using (FileStream stream = File.Open(path, FileMode.Create))
                Write(stream);
            int firstLength = (int)new FileInfo(path).Length;
            using (FileStream stream = File.Open(path, FileMode.Open))
                Write(stream);

            List<KeyValuePair<Guid, byte[]>> records = ReadRecords(File.ReadAllBytes(path));

            // No second container; the first observation now links to the appended records.
            Assert.Equal(new[] { Container, DataSource, MonitorSettings, Observation, DataSource, MonitorSettings, Observation }, records.Select(r => r.Key));
            Assert.True(new FileInfo(path).Length > firstLength);
            File.Delete(path);
        }

        [Fact]
        public void AppendingToAFileCutAfterAWholeRecordGoesOnFromIt()
        {
            string path = Path.GetTempFileName();
            using (FileStream stream = File.Open(path, FileMode.Create))
                Write(stream);
            using (FileStream stream = File.Open(path, FileMode.Open))
            {
                int size;
                // Without its observation, the monitor settings record links to the end of the file.
                stream.SetLength(PQDifWriter.FindLastRecordOffset(stream, out size));
            }
            using (FileStream stream = File.Open(path, FileMode.Open))
                Assert.True(Task.Run(() => Write(stream)).Wait(TimeSpan.FromSeconds(30)));

            Assert.Equal(new[] { Container, DataSource, MonitorSettings, DataSource, MonitorSettings, Observation },
                ReadRecords(File.ReadAllBytes(path)).Select(r => r.Key));
            File.Delete(path);
        }
    }
}
