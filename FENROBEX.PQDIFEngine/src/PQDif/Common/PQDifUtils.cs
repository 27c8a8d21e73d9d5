using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Tags;

namespace FENROBEX.PQDif.Common
{
    /// <summary>
    /// Sizes of the PQDIF binary layout and the helpers the PQDIF reader and writer share: the
    /// tag table, tag bytes, the header checksum, data source type identifiers and series value
    /// conversion.
    /// </summary>
    public static class PQDifUtils
    {
        public const int GUID_SIZE_IN_BYTES = 16;
        /// <summary>
        /// Record header: signature and record type tags, header size, data size, link, checksum
        /// and reserved bytes.
        /// </summary>
        public const int HEADER_SIZE_IN_BYTES = 64;
        public const int DATA_SIZE_OFFSET = 36;
        public const int NEXT_RECORD_OFFSET = 40;
        /// <summary>
        /// Collection element: tag, element type, physical type, embedded flag, reserved byte and
        /// either the embedded value or link and size.
        /// </summary>
        public const int ELEMENT_HEADER_SIZE = 28;
        public const int VALUE_EMBEDDED_LENGTH_IN_BYTES = 8;

        /// <summary>
        /// When set, unknown identifiers and odd element headers are mapped to a default instead of
        /// stopping the read or write; the reader sets it from its recoverFaults argument.
        /// </summary>
        public static bool RECOVER_FAULTS;

        /// <summary>
        /// The standard tags, filled once.
        /// </summary>
        public static readonly PQDIFTags TagsFactory = CreateTagsFactory();

        private static readonly Dictionary<DataSourceTypeID, Guid> DataSourceTypeGuids = new Dictionary<DataSourceTypeID, Guid>
        {
            { DataSourceTypeID.MEASURE, new Guid("e6b51730-f747-11cf-9d89-0080c72e70a3") },
            { DataSourceTypeID.MANUAL, new Guid("e6b51731-f747-11cf-9d89-0080c72e70a3") },
            { DataSourceTypeID.SIMULATE, new Guid("e6b51732-f747-11cf-9d89-0080c72e70a3") },
            { DataSourceTypeID.BENCHMARK, new Guid("e6b51733-f747-11cf-9d89-0080c72e70a3") },
            { DataSourceTypeID.DEBUG, new Guid("e6b51734-f747-11cf-9d89-0080c72e70a3") },
            // PQDIF has no instantaneous data source type: it is written as measured data, as FENROBEX.PQDif does.
            { DataSourceTypeID.INSTANTANEOUS, new Guid("e6b51730-f747-11cf-9d89-0080c72e70a3") },
        };

        private static PQDIFTags CreateTagsFactory()
        {
            PQDIFTags tags = new PQDIFTags();
            tags.PopulateDataSourceCollection();
            return tags;
        }

        /// <summary>
        /// The 16 bytes of a tag as PQDIF stores them (the first three fields little-endian).
        /// </summary>
        public static byte[] FromTagToByteArray(Guid tag)
        {
            return tag.ToByteArray();
        }

        /// <summary>
        /// Adler-32 of the bytes, as 4 little-endian bytes.
        /// </summary>
        public static byte[] Calculate(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return BitConverter.GetBytes((b << 16) | a);
        }

        /// <summary>
        /// Writes the 28-byte entry of each element, in order.
        /// </summary>
        public static void WriteCollectionHeaders(BinaryWriter bw, IList<PQDifBinaryElement> elements)
        {
            foreach (PQDifBinaryElement element in elements)
            {
                element.WriteHeader(bw);
            }
        }

        public static Guid DataSourceTypeToGuid(DataSourceTypeID type)
        {
            return DataSourceTypeGuids[type];
        }

        public static DataSourceTypeID GuidToDataSourceTypeID(Guid guid)
        {
            foreach (KeyValuePair<DataSourceTypeID, Guid> pair in DataSourceTypeGuids)
            {
                if (pair.Value == guid)
                    return pair.Key;
            }
            if (RECOVER_FAULTS)
                return DataSourceTypeID.MEASURE;
            throw new Exception("Data source type - " + guid.ToString() + " not exist!");
        }

        public static List<double> ObjectListToDouble(List<BaseValue> values)
        {
            return values.Select(v => Convert.ToDouble(ValueOf(v))).ToList();
        }

        public static List<float> ObjectListToFloat(List<BaseValue> values)
        {
            return values.Select(v => Convert.ToSingle(ValueOf(v))).ToList();
        }

        public static List<short> ObjectListToShort(List<BaseValue> values)
        {
            return values.Select(v => Convert.ToInt16(ValueOf(v))).ToList();
        }

        public static List<int> ObjectListToInt(List<BaseValue> values)
        {
            return values.Select(v => Convert.ToInt32(ValueOf(v))).ToList();
        }

        /// <summary>
        /// The number a series value holds (a FENROBEXValue of any numeric type).
        /// </summary>
        private static object ValueOf(BaseValue value)
        {
            return value.GetType().GetProperty("Value").GetValue(value, null);
        }
    }
}
