using System;
using System.IO;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Data;
using FENROBEX.PQDif.PQDifBinary;

namespace FENROBEX.PQDIF.Tests
{
    internal static class PQDIFFiles
    {
        /// <summary>
        /// A PQDIF file with one day of a V1N channel, as FENROBEX.PQDif's writer makes it.
        /// </summary>
        public static byte[] OneDayOfV1N()
        {
            DataParameter parameter = new DataParameter(false) { ChannelName = "V1N", PhaseID = Phase.ID_PHASE_AN };
            parameter.__GenerateRandomData();
            DataParameterList list = new DataParameterList { parameter };
            list.StartTime = list.CreateTime = list.TriggeredTime = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            list.EndTime = list.StartTime.AddDays(1);
            MemoryStream stream = new MemoryStream();
            using (PQDifWriter writer = new PQDifWriter(stream, true) { Title = "test" })
            {
                writer.WriteHeader();
                writer.WriteData(list, true, true);
            }
            return stream.ToArray();
        }
    }
}
