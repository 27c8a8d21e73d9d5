/*
 * Models one 28-byte element header and the data it describes. A header is the tag bytes, a record
 * type byte, a physical type byte, an embedded flag, one zero byte, and then an 8-byte slot. For
 * embedded data that slot holds the value itself, zero-padded; otherwise it holds a 4-byte link
 * and a 4-byte size. The link is normally assigned by PQDifBinaryCollection.Add, and the
 * out-of-header data is written separately through Write or WriteData. Observation lookups map the
 * element's Guid to a tag through TagsFactory and descend into nested elements and collections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;

namespace FENROBEX.PQDif.Common.PQDifBinary
{
    public class PQDifBinaryElement : Data.IPQDIFData
    {
        /// <summary>
        /// Width of the value slot at the end of the header; embedded data is padded up to it.
        /// </summary>
        protected const int SCALAR_SIZE = 8;
        public const int ELEMENT_HEADER_SIZE = 28;
        /// <summary>
        /// Byte form of the tag, written first in every header; _ElementGuid keeps the Guid for tag
        /// lookups.
        /// </summary>
        protected byte[] _RecordTag;
        protected Common.RecordType _RecType;
        protected ID.PhysicalDataType _PhysicalType;
        protected bool _IsEmbeded = false;
        protected Guid _ElementGuid;
        /// <summary>
        /// the size in bytes of the _Data field
        /// </summary>
        protected int _ElementSize = -1;
        /// <summary>
        /// Payload of the element; assigning it through Data also records its size in _ElementSize,
        /// which only tracing and ToString read.
        /// </summary>
        protected Data.IPQDIFData _Data;
        /// <summary>
        /// the location in the file of the field that holds the size of the data
        /// </summary>
        protected int _ElementLink = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="recTag">Record id</param>
        /// <param name="recType">Record Type</param>
        /// <param name="phType">Physical Type</param>
        /// <param name="isEmbeded">is the data embeded in the record or outside the record</param>
        public PQDifBinaryElement(Guid recTag, Common.RecordType recType, ID.PhysicalDataType phType, bool isEmbeded = false)
        {
            _RecordTag = PQDifUtils.FromTagToByteArray(recTag);
            _PhysicalType = phType;
            _RecType = recType;
            _IsEmbeded = isEmbeded;
            _ElementGuid = recTag;
        }

        public Guid ElementGuid
        {
            get
            {
                return this._ElementGuid;
            }
        }

        /// <summary>
        /// Emits only the out-of-header data; the header itself comes from WriteHeader or
        /// ToByteArray.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            WriteData(bw);
        }

        public int Link
        {
            get
            {
                return this._ElementLink;
            }

            set
            {
                this._ElementLink = value;
            }
        }

        public int DataSize
        {
            get
            {
                // Reads the size from the payload each time, so a null payload throws
                // NullReferenceException.
                return (int)_Data.DataSize;
            }
        }

        public Data.IPQDIFData Data
        {
            get
            {
                return _Data;
            }

            set
            {
                this._Data = value;
                // The size is captured once at assignment; later growth of the payload is not
                // reflected in _ElementSize.
                _ElementSize = _Data.DataSize;
            }
        }

        public void DebugPrint()
        {
            Trace.TraceInformation("Tag {0} ,Type {1} ,Phys. Type {2} DataSize {3} Link {4}", _RecordTag,
                _RecType, _PhysicalType, _ElementSize, _ElementLink);
        }

        public bool IsEmbedded
        {
            get
            {
                return this._IsEmbeded;
            }
        }

        public Common.RecordType RecordType
        {
            get { return _RecType; }
        }
        /// <summary>
        /// write data + header
        /// </summary>
        /// <param name="bw"></param>
        public void WriteHeader(BinaryWriter bw)
        {
            // Rebuilding a Guid from _RecordTag needs exactly 16 bytes, or the Guid constructor
            // throws.
            Trace.TraceInformation("Start to print elemement {0} {1}", new Guid
                (_RecordTag).ToString(), _RecType);

            WriteElementHeader(bw);

            Trace.TraceInformation("End to print elemement {0} {1}", new Guid
    (_RecordTag).ToString(), _RecType);

        }
        /// <summary>
        /// write data only if not embedded
        /// </summary>
        /// <param name="bw"></param>
        public void WriteData(BinaryWriter bw)
        {
            // Embedded data was already written inside the header, so nothing is written here; a
            // null payload is skipped as well.
            if (!_IsEmbeded)
            {
                if (_Data != null)
                {
                    Trace.TraceInformation("Start to print data elemement {0} {1}", new Guid
                 (_RecordTag).ToString(), _RecType);
                    Trace.TraceInformation("Start to print data  {0} ", _Data.ToString());

                    _Data.Write(bw);

                    Trace.TraceInformation("End to print data elemement {0} {1}", new Guid
(_RecordTag).ToString(), _RecType);
                }

            }
        }

        /// <summary>
        /// Only the first matching rule applies: this element's own tag; otherwise, when the
        /// payload is an element, that inner element's tag, in which case the outer element is
        /// returned; otherwise a search of a nested collection.
        /// </summary>
        public IList<PQDifBinaryElement> GetObservationElements(Tags.PQDIFTag ObservationTag)
        {
            var result = new List<PQDifBinaryElement>();

            if (PQDifUtils.TagsFactory.GetPQDIFTag(this._ElementGuid) == ObservationTag)
            {
                result.Add(this);
            }
            else if (this.Data is PQDifBinaryElement)
            {
                PQDifBinaryElement element = this.Data as PQDifBinaryElement;
                if (PQDifUtils.TagsFactory.GetPQDIFTag(element._ElementGuid) == ObservationTag)
                    result.Add(this);
            }
            else if (this.Data is PQDifBinaryCollection)
            {
                PQDifBinaryCollection col = this.Data as PQDifBinaryCollection;
                // Nested matches pass through GetObservationElement, which re-adds them and so
                // rewrites their Link values.
                result.AddRange(col.GetObservationElement(ObservationTag).ElementsCollection);
            }
            return result;
        }

        /// <summary>
        /// Get Specific observation with value
        /// </summary>
        /// <param name="ObservationTag"></param>
        /// <param name="DataValue"></param>
        /// <returns></returns>
        public IList<PQDifBinaryElement> GetObservationElements(Tags.PQDIFTag ObservationTag, Data.IPQDIFData DataValue)
        {
            // Unlike the tag-only overload, an element whose own tag does not match returns
            // nothing and is never descended into; the value checks only run beneath a matching
            // tag.
            var result = new List<PQDifBinaryElement>();

            if (PQDifUtils.TagsFactory.GetPQDIFTag(this._ElementGuid) == ObservationTag)
            {
                // Relies on the payload's Equals, so a null payload throws here.
                if (this.Data.Equals(DataValue))
                    result.Add(this);
                else if (this.Data is PQDifBinaryElement)
                {
                    PQDifBinaryElement element = this.Data as PQDifBinaryElement;
                    if ((PQDifUtils.TagsFactory.GetPQDIFTag(element._ElementGuid) == ObservationTag) && element.Data.Equals(DataValue))
                        result.Add(this);
                }
                else if (this.Data is PQDifBinaryCollection)
                {
                    PQDifBinaryCollection col = this.Data as PQDifBinaryCollection;
                    result.AddRange(col.GetObservationElement(ObservationTag, DataValue).ElementsCollection);
                }               

            }
            return result;
        }

        private void WriteElementHeader(BinaryWriter bw)
        {
            // The first 20 bytes are tag, record type, physical type, embedded flag, and one zero
            // byte, in that order.
            bw.Write(_RecordTag);
            bw.Write((byte)_RecType);
            bw.Write((byte)_PhysicalType);
            if (_IsEmbeded)
            {
                // Embedded: flag 1, then the value inline, padded to 8 bytes, so a 4-byte value
                // gets 4 zero bytes.
                bw.Write((byte)1);
                bw.Write(new byte[1]);
                _Data.Write(bw);
                bw.Write(PadTo8byte(_Data));
            }
            else
            {
                // Not embedded: flag 0, then the link and the data size as two 4-byte ints,
                // filling the 8-byte slot.
                bw.Write((byte)0);
                bw.Write(new byte[1]);
                bw.Write(_ElementLink);
                bw.Write(_Data.DataSize);
            }
        }

        private byte[] PadTo8byte(FENROBEX.PQDif.Common.Data.IPQDIFData m_data)
        {
            // The pad length is 8 minus the value size: an 8-byte value gets none, and a value
            // over 8 bytes makes the length negative, which throws.
            return new byte[SCALAR_SIZE - m_data.DataSize];
        }


        public override string ToString()
        {
            return string.Format("Tag {0} ,Type {1} ,Phys. Type {2} DataSize {3} Link {4}", _RecordTag,
              _RecType, _PhysicalType, _ElementSize, _ElementLink);
        }

        public int GetFullDataSize()
        {
            // Embedded elements add nothing because their value lives in the header, which the
            // parent collection already counts.
            if (_IsEmbeded)
                return 0;
            else
                return _Data.GetFullDataSize();
        }

        public byte[] ToByteArray()
        {
            // Builds the same layout as WriteElementHeader in memory, using BitConverter and the
            // payload's ToByteArray.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(_RecordTag);
            bytes.Add((byte)_RecType);
            bytes.Add((byte)_PhysicalType);
            if (_IsEmbeded)
            {
                bytes.Add(1);
                bytes.AddRange(new byte[1]);
                bytes.AddRange(_Data.ToByteArray());
                bytes.AddRange(PadTo8byte(_Data));
            }
            else
            {
                bytes.Add(0);
                bytes.AddRange(new byte[1]);
                bytes.AddRange(BitConverter.GetBytes(_ElementLink));
                bytes.AddRange(BitConverter.GetBytes(_Data.DataSize));
            }
            // With RECOVER_FAULTS, a short header is zero-filled to 28 bytes; a header longer than
            // 28 gives a negative missing count, adds nothing, and is returned as it is.
            if (bytes.Count != ELEMENT_HEADER_SIZE)
            {
                if (PQDifUtils.RECOVER_FAULTS)
                {
                    // Complete with a dummy blank block to prevent from other errors 
                    // Other analyzers might return correct results with this recovery.
                    int missing = ELEMENT_HEADER_SIZE - bytes.Count;
                    for (int i = 0; i < missing; i++)
                    {
                        bytes.Add(0);
                    }
                }
                else
                {
                    // Without recovery, any header whose length is not 28 stops the build with an
                    // exception.
                    throw new Exception("Element header is not 28 bytes!");
                }
            }

            return bytes.ToArray();
        }

        public Common.RecordType DataType
        {
            get { return _RecType; }
        }

        public Common.ID.PhysicalDataType PhysicalDataType
        {
            get { return _PhysicalType; }
        }

    }
}
