/*
 * Decodes the binary parts of a PQDIF record: it maps a record-type byte to a RecordType, turns a
 * 64-byte record header into a PQDifBinaryRecordHeader after checking its signature and type
 * GUIDs, and converts raw value bytes into scalar or vector data objects. BuildValueData is the
 * entry point for values: it sends Scalar records to BuildScalarData and Vector records to
 * BuildVectorData, and each of those switches on the physical data type to pick the concrete
 * object. The helpers share no state.
 */
using System;
using System.Linq;
using System.Text;

using FENROBEX.PQDif.Common;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Vectors;

namespace FENROBEX.PQDif.Reader
{
	/// <summary>
	/// Static class with useful methods for reading and building PQDifs
	/// </summary>
	public static class PQDifReaderUtils
	{
		/// <summary>
		/// Get the PQDifTag Record type for the byte code recieved
		/// </summary>
		/// <param name="RecordTypeByte">the byte</param>
		/// <returns>the Record type of the header</returns>
		public static RecordType GetRecordType(byte RecordTypeByte)
		{
			// Byte 1 gives Collection and 2 gives Scalar. Every other value, including 0 or 3,
			// falls through to Vector.
			if (RecordTypeByte == 1)
				return RecordType.Collection;
			else if (RecordTypeByte == 2)
				return RecordType.Scalar;
			else
				return RecordType.Vector;
		}
		/// <summary>
		/// Parse the byte array into a Record Header
		/// </summary>
		/// <param name="RecordHeaderBytes">the Record Header Byte Array</param>
		/// <returns>structured header object</returns>
		public static PQDifBinaryRecordHeader ParseRecordHeader(byte[] RecordHeaderBytes)
		{
			// The header must be exactly 64 bytes. Only the first 48 are decoded: signature at
			// 0-15, type GUID at 16-31, then header size, data size, next link and checksum at 32,
			// 36, 40 and 44. These match the offsets the linker uses.
			if (RecordHeaderBytes.Length != 64)
				throw new ArgumentException("Length of the byte array is not valid ! (is not 64 bytes)");

			// index is a running cursor. Each field advances it by its width, so the order of the
			// blocks below fixes the layout.
			byte[] tempArrayByte; int index = 0;

			// Signature
			tempArrayByte = new byte[PQDifUtils.GUID_SIZE_IN_BYTES];
			// The Guid(byte[]) constructor reads its first three fields little-endian, so the
			// bytes are compared in the same form the tags factory produces.
			Array.Copy(RecordHeaderBytes, index, tempArrayByte, 0, PQDifUtils.GUID_SIZE_IN_BYTES);
			index += PQDifUtils.GUID_SIZE_IN_BYTES;
			Guid recordSignature = new Guid(tempArrayByte);
			
			// Check if its a valid Record Header with the guid
			if(!recordSignature.Equals(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.guidRecordSignaturePQDIF)))
				throw new Exception("PQDif signature GUID not valid!");

			// Record Type Guid - Container / Non Container
			tempArrayByte = new byte[PQDifUtils.GUID_SIZE_IN_BYTES];
			Array.Copy(RecordHeaderBytes, index, tempArrayByte, 0, PQDifUtils.GUID_SIZE_IN_BYTES);
			index += PQDifUtils.GUID_SIZE_IN_BYTES;
			Guid recTypeGuid = new Guid(tempArrayByte);
			// An unknown record-type GUID throws here rather than producing a header with an
			// unrecognised type.
			if (!PQDifUtils.TagsFactory.ContainsGuid(recTypeGuid))
				throw new Exception("Tags factory not contains record type GUID - " + recTypeGuid.ToString());

			// HeaderSize
			tempArrayByte = new byte[sizeof(Int32)];
			Array.Copy(RecordHeaderBytes, index, tempArrayByte, 0, sizeof(Int32));
			index += sizeof(Int32);
			// BitConverter decodes in the host's byte order. On a little-endian machine the bytes
			// 40 00 00 00 give 64.
			int headerSize = BitConverter.ToInt32(tempArrayByte,0);

			// DataSize
			tempArrayByte = new byte[sizeof(Int32)];
			Array.Copy(RecordHeaderBytes, index, tempArrayByte, 0, sizeof(Int32));
			index += sizeof(Int32);
			int dataSize = BitConverter.ToInt32(tempArrayByte, 0);

			// NextLink
			tempArrayByte = new byte[sizeof(Int32)];
			Array.Copy(RecordHeaderBytes, index, tempArrayByte, 0, sizeof(Int32));
			index += sizeof(Int32);
			// The linker in this document follows this link only when it is greater than zero. It
			// treats zero as the end of the record chain.
			Int32 linkToNexRecord = BitConverter.ToInt32(tempArrayByte, 0);

			// CheckSum
			tempArrayByte = new byte[sizeof(UInt32)];
			Array.Copy(RecordHeaderBytes, index, tempArrayByte, 0, sizeof(UInt32));
			index += sizeof(UInt32);
			UInt32 checkSum = BitConverter.ToUInt32(tempArrayByte, 0);

			// The type GUID goes through the constructor and the other fields through the
			// initializer. Bytes 48-63 are not kept.
			return new PQDifBinaryRecordHeader(recTypeGuid)
			{
				RecordSignature = recordSignature,
				HeaderSize = headerSize,
				DataSize = dataSize,
				LinkToNexRecord = linkToNexRecord,
				CheckSum = checkSum
			};
		}

		/// <summary>
		/// Buidl a Value Data object from  a Byte Array
		/// </summary>
		/// <param name="DataType">The Physical Data Type</param>
		/// <param name="BytesArrayValue">The value</param>
		/// <param name="RecType">The Build Record Type</param>
		/// <returns>Value Data object depending on the Record type</returns>
		public static IPQDIFData BuildValueData(PhysicalDataType DataType, byte[] BytesArrayValue, RecordType RecType)
		{
			// Build Scalar Data
			if (RecType == RecordType.Scalar)
				return BuildScalarData(DataType, BytesArrayValue);
			// Build Vector Data
			else if (RecType == RecordType.Vector)
				return BuildVectorData(DataType, BytesArrayValue);

			// Collection records reach this throw, so callers must handle them before asking for
			// value data.
			throw new ArgumentException("Record type not valid, BuildValueData");
		}

		/// <summary>
		/// Build a scalar data object 
		/// </summary>
		/// <param name="DataType">The Physical Data Type</param>
		/// <param name="BytesArrayValue">The Value of the scalar</param>
		/// <returns>a scalar data object depending on the physical type (string / double / int)</returns>
		static IPQDIFData BuildScalarData(PhysicalDataType DataType, byte[] BytesArrayValue)
		{
			// Every case reads from offset 0 and ignores trailing bytes. An array shorter than the
			// type's width makes BitConverter or the indexer throw.
			switch (DataType)
			{
				case PhysicalDataType.ID_PHYS_TYPE_INTEGER1:
					// A single signed byte is read for this 1-byte type.
					return new PQDifScalar<sbyte>(unchecked((sbyte)BytesArrayValue[0]));
				case PhysicalDataType.ID_PHYS_TYPE_INTEGER2:
					return new PQDifScalar<short>(BitConverter.ToInt16(BytesArrayValue, 0));
				case PhysicalDataType.ID_PHYS_TYPE_INTEGER4:
					return new PQDifScalar<int>(BitConverter.ToInt32(BytesArrayValue, 0));
				case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER1:
					return new PQDifScalar<byte>(BytesArrayValue[0]);
				case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2:
					return new PQDifScalar<UInt16>(BitConverter.ToUInt16(BytesArrayValue, 0));
				case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4:
					return new PQDifScalar<UInt32>(BitConverter.ToUInt32(BytesArrayValue, 0));
				case PhysicalDataType.ID_PHYS_TYPE_REAL8:
					return new PQDifScalar<double>(BitConverter.ToDouble(BytesArrayValue, 0));
				case PhysicalDataType.ID_PHYS_TYPE_REAL4:
					return new PQDifScalar<float>(BitConverter.ToSingle(BytesArrayValue, 0));
				// The value is a real float at offset 0 followed by an imaginary float at offset
				// 4, so 8 bytes are needed.
				case PhysicalDataType.ID_PHYS_TYPE_COMPLEX8:
					float r = BitConverter.ToSingle(BytesArrayValue, 0);
					float i = BitConverter.ToSingle(BytesArrayValue, sizeof(float));
					return new ComplexFloatScalar(r, i);
				// This case uses two doubles, real at offset 0 and imaginary at offset 8, so 16
				// bytes are needed.
				case PhysicalDataType.ID_PHYS_TYPE_COMPLEX16:
					double rr = BitConverter.ToDouble(BytesArrayValue, 0);
					double ii = BitConverter.ToDouble(BytesArrayValue, sizeof(double));
					return new ComplexDoubleScalar(rr, ii);
				// The 4-byte value is read as Int32 and widened into a long scalar.
				case PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4:
					return new PQDifScalar<long>(BitConverter.ToInt32(BytesArrayValue, 0));
				// Character scalars come back as a StringVector over the whole array, using ASCII
				// here and UTF-16 little-endian for CHAR2.
				case PhysicalDataType.ID_PHYS_TYPE_CHAR1:
					var scalarChar = new StringVector();
					scalarChar.Set(BytesArrayValue, System.Text.Encoding.ASCII);
					return scalarChar;
				case PhysicalDataType.ID_PHYS_TYPE_CHAR2:
					var scalarChar2 = new StringVector();
					scalarChar2.Set(BytesArrayValue, System.Text.Encoding.Unicode);
					return scalarChar2;
				case PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF:
					DateTimeScalar dts = new DateTimeScalar(BytesArrayValue);
					dts.ToByteArray();
					return dts;
				case PhysicalDataType.ID_PHYS_TYPE_GUID:
					return new GUIDScalar(BytesArrayValue);

			}

			// Any type not listed, such as BOOLEAN1, ends here with an exception.
			throw new ArgumentException("Unhandle Scalar data type " + DataType.ToString());
		}

		/// <summary>
		/// Build Vector Data
		/// </summary>
		/// <param name="DataType">The physical data type</param>
		/// <param name="BytesArrayValue">The Value</param>
		/// <returns>vector IPQDIF object</returns>
		static IPQDIFData BuildVectorData(PhysicalDataType DataType, byte[] BytesArrayValue)
		{
			// A vector value is a 4-byte element count followed by the packed elements, so fewer
			// than 4 bytes cannot hold even the count.
			if(BytesArrayValue.Length < 4)
				throw new ArgumentException("Size of byte array should be bigger then 4, BuildVectorData");

			byte[] tmpByteArray = new byte[4];
			Array.Copy(BytesArrayValue, 0, tmpByteArray, 0, 4);

			// For example, a prefix of 03 00 00 00 on a little-endian host gives 3. For REAL8 that
			// means 24 bytes of payload.
			int nVectorSize = BitConverter.ToInt32(tmpByteArray, 0);

			// The payload is everything after the count. A 4-byte input yields an empty payload.
			byte[] bufValues = new byte[BytesArrayValue.Length - 4];
			Array.Copy(BytesArrayValue, 4, bufValues, 0, BytesArrayValue.Length - 4);

			switch (DataType)
			{
				// String vectors ignore nVectorSize and decode the whole payload with the chosen
				// encoding.
				case PhysicalDataType.ID_PHYS_TYPE_CHAR1:
					var strVecC1 = new StringVector();
					strVecC1.Set(bufValues, System.Text.Encoding.ASCII);
					return strVecC1;
				case PhysicalDataType.ID_PHYS_TYPE_CHAR2:
					var strVecC2 = new StringVector();
					strVecC2.Set(bufValues, System.Text.Encoding.Unicode);
					return strVecC2;
				// Numeric vectors receive both the payload and the element count from the prefix.
				case PhysicalDataType.ID_PHYS_TYPE_REAL8:
					var dblVector = new DoubleVector();
					dblVector.Set(bufValues, nVectorSize);
					return dblVector;
				case PhysicalDataType.ID_PHYS_TYPE_REAL4:
					var snlVector = new FloatVector();
					snlVector.Set(bufValues, nVectorSize);
					return snlVector;
				case PhysicalDataType.ID_PHYS_TYPE_INTEGER1:
					var s1 = new CharVector();
					s1.Set(bufValues, nVectorSize);
					return s1;
				case PhysicalDataType.ID_PHYS_TYPE_INTEGER2:
					var s2 = new ShortVector();
					s2.Set(bufValues, nVectorSize);
					return s2;
				case PhysicalDataType.ID_PHYS_TYPE_INTEGER4:
					var s3 = new IntVector();
					s3.Set(bufValues, nVectorSize);
					return s3;
				case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4:
					var s33 = new UIntVector();
					s33.Set(bufValues, nVectorSize);
					return s33;
				case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2:
					var s22 = new UushortVector();
					s22.Set(bufValues, nVectorSize);
					return s22;
				// BOOLEAN1 and timestamp vectors are both kept as raw bytes in a ByteVector.
				case PhysicalDataType.ID_PHYS_TYPE_BOOLEAN1:
					var s4 = new ByteVector();
					s4.Set(bufValues, nVectorSize);
					return s4;
				case PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF:
					var s5 = new ByteVector();
					s5.Set(bufValues, nVectorSize);
					return s5;
			}

			// Vector types with no case, such as UNS_INTEGER1, COMPLEX8, GUID or BOOLEAN4, throw
			// here.
			throw new ArgumentException("Unhandle Vector data type " + DataType.ToString());
		}
	}
}
