/*
 * Writes an object graph to a stream in a compact binary form, serving as the IPersistBase target
 * that persistable objects write their fields into. Start writes the header and records the root's
 * assembly, so it must come first. One ObjectIDGenerator numbers objects, types and assemblies, so
 * each is written in full only the first time it appears and as a bare id after that.
 * SerializeObjectBody picks the collection, array or IPersistable path for an object, and
 * WriteValue tags each nested value by its TypeCode. ObjectIdTable is a separate map from ids to
 * objects.
 */
namespace DravoTec.WebForms {
	using System;
	using System.IO;
	using System.Collections;
	using System.Drawing;
	using System.Reflection;
	using System.Runtime.Serialization;

	using DravoTec.WebForms.Internal;
	
	/// <summary>
	/// Writes each value in call order with no field names, so a reader has to request fields in
	/// exactly the same order.
	/// </summary>
	internal sealed class BinaryPersistWriter: PersistBase2, IPersistBase {
        private BinaryWriter _myBw;
		/// <summary>
		/// Objects, types and assemblies share this one id space, so an id is unique across all
		/// three kinds.
		/// </summary>
		private ObjectIDGenerator _myIdGenerator;
		/// <summary>
		/// Set by Start; type records from this assembly write an empty assembly name instead of
		/// repeating it.
		/// </summary>
		private Assembly _myCurrentAssembly;
		
		public BinaryPersistWriter(Stream A_0) {
			_myBw = new BinaryWriter(A_0);			
			_myIdGenerator = new ObjectIDGenerator();
			// Setting U makes _SerializeTypeAssembly pass true to TypeHelper.GetAssemblyName.
			flags |= PersFlags.U;
		}

		// TYPE SERIALIZATION (COMMON)

		private string _SerializeTypeAssembly(Assembly A_0) {
			return TypeHelper.GetAssemblyName(A_0, (flags & PersFlags.U) != 0);
		}
	
		// SERIALIZE

		public bool Serialize(string A_0, ref bool A_1, bool A_2) {
			// The name and default value are ignored; only the raw value is written, as in the
			// other primitive overloads.
			_myBw.Write(A_1);
			return true;
		}

		bool IPersistBase.Serialize(string A_0, ref Int32 A_1, Int32 A_2) {
			_myBw.Write(A_1);
			return true;
		}

		bool IPersistBase.Serialize(string A_0, ref Int16 A_1, Int16 A_2) {
			_myBw.Write(A_1);
			return true;
		}

		bool IPersistBase.Serialize(string A_0, ref Double A_1, Double A_2) {
			_myBw.Write(A_1);
			return true;
		}

		bool IPersistBase.Serialize(string A_0, ref Single A_1, Single A_2) {
			_myBw.Write(A_1);
			return true;
		}

		/// <summary>
		/// A presence byte comes first: 0 for null with nothing after it, otherwise 1 and then the
		/// length-prefixed string; "ab" gives 01 02 61 62.
		/// </summary>
		public bool Serialize(string A_0, ref String A_1) {
			byte bNull = (byte)0;

			if (A_1 == null) {
				_myBw.Write(bNull);
			}
			else {
				_myBw.Write((byte)1);
				_myBw.Write(A_1);
			}
			return true;
		}

		/// <summary>
		/// Two constant 1 bytes come first, then a short: -2 for an empty color, the KnownColor
		/// value for a system color, or -1 followed by the A, R, G and B bytes. Named non-system
		/// colors such as Color.Red take the ARGB path, so opaque red is 01 01 FF FF FF FF 00 00.
		/// </summary>
		bool IPersistBase.Serialize(string A_0, ref Color A_1) {
			_myBw.Write((byte)1);
			_myBw.Write((byte)1);
			if (A_1.IsEmpty) {
				_myBw.Write((short)-2);
			}
			else if (A_1.IsSystemColor) {
				_myBw.Write((short)A_1.ToKnownColor());
			}
			else {
				_myBw.Write((short)-1);
				_myBw.Write(A_1.A);
				_myBw.Write(A_1.R);
				_myBw.Write(A_1.G);
				_myBw.Write(A_1.B);
			}
			return true;
		}

		bool IPersistBase.Serialize(string A_0, ref Point A_1) {
			_myBw.Write(A_1.X);
			_myBw.Write(A_1.Y);
			return true;
		}

		/// <summary>
		/// The image is written as an int byte count followed by the bytes, with a count of 0 for
		/// null. If saving in the image's own format throws ArgumentException or COMException, it
		/// is saved as PNG instead.
		/// </summary>
		bool IPersistBase.Serialize(string A_0, ref Image A_1) {
			if (A_1 != null) {
				MemoryStream ms = new MemoryStream();
				try {
					A_1.Save(ms, A_1.RawFormat);
				}
				catch (ArgumentException ae) {
					A_1.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				}
				catch (System.Runtime.InteropServices.COMException ae) {
					A_1.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				}
				byte [] data = ms.ToArray();
				_myBw.Write(data.Length);
				_myBw.Write(data);
			}
			else {
				_myBw.Write(0);
			}
			return true;
		}

		bool IPersistBase.Serialize(string A_0, ref Font A_1) {
			// A repeated font writes only its id and a null font writes 0; otherwise the constant
			// 1, the name, the size in points and the style follow.
			if (WriteObjectId(A_1)) {
				FontStyle vals = A_1.Style;
				string familyName = A_1.Name;
				int familyNameLen = 1;
				float pointSize = A_1.SizeInPoints;

				((IPersistBase)this).Serialize(A_0, ref familyNameLen, 1);
				this.Serialize(A_0, ref familyName);
				((IPersistBase)this).Serialize(A_0, ref pointSize, 8f);
				WriteEnum(A_0, vals, FontStyle.Regular);
			}
			
			return true;
		}
		
		/// <summary>
		/// Only int-based enums take 4 bytes; every other underlying type, byte and short included,
		/// is widened to an 8-byte long. The value is returned unchanged, and the name and default
		/// are not used.
		/// </summary>
		public Enum WriteEnum(String A_0, Enum A_1, Enum A_2) {
			if (Enum.GetUnderlyingType(A_1.GetType()) == typeof(int))
				_myBw.Write(Convert.ToInt32(A_1, culture));
			else
				_myBw.Write(Convert.ToInt64(A_1, culture));

			return A_1;
		}

		Enum IPersistBase.Serialize(String A_0, Enum A_1, Enum A_2) {
			return this.WriteEnum(A_0, A_1, A_2);
		}

		public Object Serialize(string A_0, Object A_1, String A_2, ObjFlags A_3) {
			// A non-null third argument sets ObjFlags.U, which makes WriteTypeInfo skip the
			// assembly and name record.
			if (A_2 != null)
				A_3 |= ObjFlags.U;

			if (!WriteObjectId(A_1)) {
				return A_1;
			}

			SerializeObjectBody(A_1, A_3);
			return A_1;
		}

		public bool Start(Object A_0, String A_1, PersFlags A_2) {
			ushort flags = 0;
			int resolver = (int)0;
			string defaultNamespace;

			// Writing a char array adds no length prefix, so a reader must already know the
			// header's length.
			_myBw.Write(A_1.ToCharArray());
			_myBw.Write(flags);
			_myBw.Write(resolver);
			Type type = A_0.GetType();			
			_myCurrentAssembly = type.Assembly;
			_myBw.Write(_SerializeTypeAssembly(_myCurrentAssembly));
			defaultNamespace = type.Namespace;
			if (defaultNamespace == null)
				defaultNamespace = string.Empty;
			_myBw.Write(defaultNamespace);
			return true;
		}
	
		/// <summary>
		/// Only flushes; the writer is not disposed, so the stream stays open and belongs to the
		/// caller.
		/// </summary>
		public void Dispose() {
			_myBw.Flush();
		}

		public bool CanSerialize(string A_0) {
			return true;
		}
			
		// Private helpers

		private bool WriteObjectId(Object A_0) {
			// Null is written as id 0. Otherwise true is returned only the first time an object is
			// seen, so shared references and cycles come out as back-references: a font used twice
			// is written once with its body, then as its id alone.
			if (A_0 == null) {
				_myBw.Write(0L);
				return false;
			}
			long myId;
			bool firstTime;
			myId = _myIdGenerator.GetId(A_0, out firstTime);
			_myBw.Write(myId);
			return firstTime;
		}

		private bool WriteTypeInfo(Type A_0, out long A_1, ObjFlags A_2) {
			bool myIsFirstTime = false;
			bool myIsFirstAssembly = false;
			bool myWritesAssembly;
			Assembly assembly;

			// The type id is written first, then a flag saying whether an assembly record may
			// follow.
			A_1 = _myIdGenerator.GetId(A_0, out myIsFirstTime);
			_myBw.Write(A_1);
			if (A_1 == 0)
				return true;
			myWritesAssembly = ((A_2 & ObjFlags.U) == 0);
			_myBw.Write(myWritesAssembly);
			// The name is written only the first time the type is seen and only when U is clear.
			// It is written as the assembly id, then the assembly name if the assembly is new,
			// then the namespace and the rest of FullName. For System.Drawing.Point these are
			// "System.Drawing" and ".Point".
			if (myIsFirstTime && myWritesAssembly) {
				string defaultNamespace, nsTypeName;
				long assemblyId;

				assembly = A_0.Assembly;
				assemblyId = _myIdGenerator.GetId(assembly, out myIsFirstAssembly);
				_myBw.Write(assemblyId);
				if (myIsFirstAssembly) {
					if (assembly != _myCurrentAssembly)
						_myBw.Write(_SerializeTypeAssembly(assembly));
					else
						_myBw.Write(string.Empty);
				}
				defaultNamespace = A_0.Namespace;
				if (defaultNamespace == null)
					defaultNamespace = string.Empty;
				_myBw.Write(defaultNamespace);
				// FullName starts with the namespace, so cutting off its length leaves the rest,
				// including the leading dot. For a type with no namespace, an empty namespace is
				// written and the whole FullName follows.
				nsTypeName = A_0.FullName.Substring(defaultNamespace.Length);
				_myBw.Write(nsTypeName);
			}
			return myIsFirstTime;
		}

		private bool WriteType(Type A_0) {
			long tmpLong;
			// Passing no flags means the type name is written the first time the type is seen.
			return WriteTypeInfo(A_0, out tmpLong, 0);
		}

		private void WriteCollection(Type A_0, object A_1) {
			TypeCode type = TypeCode.Object;
			Type elementType = null;
			IEnumerable items = A_1 as IEnumerable;
			IListPersist ilp = A_1 as IListPersist;
			int i;

			// Anything that is not IEnumerable writes nothing at all, not even the element code or
			// the end marker.
			if (items == null)
				return;
			// The element TypeCode comes from an int indexer; without one it is Object, and each
			// item's runtime type is used.
			PropertyInfo pinfo = A_0.GetProperty("Item", new Type[] { typeof(int) });

			if (pinfo != null) {
				elementType = pinfo.PropertyType;
				type = Type.GetTypeCode(elementType);
			}
			_myBw.Write((short)type);
			i = 0;
			foreach (object item in items) {
				object itemValue = item;
				bool hasValue = true;

				// Each item is preceded by byte 1, and byte 0 ends the list.
				_myBw.Write((byte)1);
				if (ilp != null) {
					int[] itemIndex;

					ilp.EnumeratedItemToIndex(item, out itemIndex, out itemValue);
					this.Serialize(null, itemIndex, null, ObjFlags.Index);
					// For IListPersist collections, a null index means the item's value is left
					// out.
					hasValue = itemIndex != null;
				}
				if (hasValue) {
					this.WriteValue(itemValue, elementType, null, false);
				}
				i++;
			}
			_myBw.Write((byte)0);
		}

		private void WriteArray(Type A_0, object A_1) {
			Array array = (Array)A_1;
			bool hasElementType = A_0.HasElementType;
			Type elementType;
			TypeCode eltype;
			int length;

			_myBw.Write(hasElementType);
			if (hasElementType) {
				elementType = A_0.GetElementType();
				eltype = Type.GetTypeCode(elementType);
				_myBw.Write((short)eltype);
				// Only Object element types carry a type record; primitive element types are
				// identified by the TypeCode alone.
				if (eltype == TypeCode.Object)
					this.WriteType(elementType);
			}
			else {
				elementType = null;
				eltype = TypeCode.Object;
			}
			_myBw.Write(1);
			length = array.GetLength(0);
			_myBw.Write(length);
			// double and int arrays are written raw. An int[] {3, 4} becomes true, short 9, int 1,
			// int 2, 3, 4. Other arrays tag each element with its TypeCode.
			switch (eltype) {
				case TypeCode.Double:
					double[] download = (double[])A_1;
					for (int i = 0; i < length; i++) {
						_myBw.Write(download[i]);
					}
					break;
				case TypeCode.Int32:
					int[] iarray = (int[])A_1;
					for (int i = 0; i < length; i++) {
						_myBw.Write(iarray[i]);
					}
					break;
				default:
					foreach (object element in array) {
						this.WriteValue(element, elementType, null, hasElementType);
					}
					break;
			}
		}

		private void SerializeObjectBody(Object A_0, ObjFlags A_1) {
				bool myHasType;
				Type a1t = A_0.GetType();
				long myTypeId;
				IPersistable a1p;

				myHasType = false;
				// Marker 2 is followed by the type record and the collection items, after which a
				// closing marker comes below.
				if ((A_1 & ObjFlags.R) != 0) {
					_myBw.Write((byte)2);
					WriteTypeInfo(a1t, out myTypeId, A_1);
				
					// Serialize object contents					
					myHasType = true;
					WriteCollection(a1t, A_0);
				}
				if ((A_1 & ObjFlags.Index) != 0) {
					_myBw.Write((byte)4);
					WriteArray(a1t, A_0);
					return;
				}
				a1p = A_0 as IPersistable;
				// Objects that are neither IPersistable nor indexed end with marker 3 when R is
				// set and marker 5 otherwise, and no fields are written.
				if (a1p == null) {
					if ((A_1 & ObjFlags.R) != 0) {
						_myBw.Write((byte)3);
					}
					else {
						_myBw.Write((byte)5);
					}
					return;
				}
				_myBw.Write((byte)0);
				if (!myHasType) {
					WriteTypeInfo(a1t, out myTypeId, A_1);
				}
				// The object writes its own fields by calling back into this writer's Serialize
				// overloads.
				a1p.Serialize(true, this);
		}

		private void WriteValue(Object A_0, System.Type A_1, String A_2, bool A_3) {
			TypeCode vt; 
			if (A_0 == null) {
				vt = TypeCode.Empty;
			}
			else {
				// A declared type takes precedence over the runtime type; a null value becomes
				// Empty and writes only the optional tag.
				if (A_1 == null)
					A_1 = A_0.GetType();
				vt = Type.GetTypeCode(A_1);
			}
			if (A_3) {
				_myBw.Write((short)vt);
			}

			if (vt == TypeCode.Object) {
				// An enum writes 0, its type record and then its underlying value, repeating the
				// tag if tagging is on.
				if (A_1.IsEnum) {
					_myBw.Write((byte)0);
					this.WriteType(A_1);
					WriteValue(A_0, Enum.GetUnderlyingType(A_1), A_2, A_3);
					return;
				}
				if (A_1.IsValueType) {
					if (A_0 is Color) {
						Color color = (Color)A_0;

						_myBw.Write((byte)1);
						((IPersistBase)this).Serialize(A_2, ref color);
						return;
					}
					if (A_0 is Point) {
						Point point = (Point)A_0;

						_myBw.Write((byte)4);
						_myBw.Write(point.X);
						_myBw.Write(point.Y);
						return;
					}
					// Structs other than Color and Point go straight to SerializeObjectBody with
					// no object id, so they are never shared.
					_myBw.Write((byte)1);
					this.SerializeObjectBody(A_0, 0);
					return;
				}
				if (A_1.IsArray) {
					_myBw.Write((byte)3);
					WriteArray(A_1, A_0);
					return;
				}
				// Other reference types go through Serialize, which writes an object id so repeats
				// become back-references.
				_myBw.Write((byte)2);
				this.Serialize(A_2, A_0, null, 0);
				return;
			}

			switch (vt) {
				case TypeCode.Empty: 		// 0
				case TypeCode.Object: 		// 1
				case TypeCode.DBNull: 		// 2
					break;
				case TypeCode.String:		// 18
					// There is no presence byte here, unlike Serialize(string); null was already
					// mapped to Empty above.
					_myBw.Write((string)A_0);
					break;
				case TypeCode.Byte:
					_myBw.Write((byte)A_0);
					break;
				case TypeCode.SByte:
					_myBw.Write((sbyte)A_0);
					break;
				case TypeCode.Boolean: 		// 3
					_myBw.Write((bool)A_0);
					break;
				case TypeCode.Char: 		// 4
					_myBw.Write((char)A_0);
					break;
				case TypeCode.Int16:
					_myBw.Write((short)A_0);
					break;
				case TypeCode.UInt16: 		// 8
					_myBw.Write((ushort)A_0);
					break;
				case TypeCode.UInt32: 		// 10
					_myBw.Write((uint)A_0);
					break;
				case TypeCode.Int32:
					_myBw.Write((int)A_0);
					break;
				case TypeCode.Int64:
					_myBw.Write((long)A_0);
					break;
				case TypeCode.UInt64:
					_myBw.Write((ulong)A_0);
					break;
				case TypeCode.Single:
					_myBw.Write((Single)A_0);
					break;
				case TypeCode.Double:
					_myBw.Write((Double)A_0);
					break;
				case TypeCode.Decimal:
					_myBw.Write((decimal)A_0);
					break;
				case TypeCode.DateTime:
					DateTime d = (DateTime)A_0;
					// The DateTime is converted by DrawingHelper.ToOADateValue before it is
					// written.
					_myBw.Write(DrawingHelper.ToOADateValue(d));
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Maps ids to objects. SetObject overwrites any earlier object with the same id, and GetObject
	/// returns null for an unknown id.
	/// </summary>
	internal sealed class ObjectIdTable {
		private System.Collections.Generic.Dictionary<long, object> _myObjLookupTable;
		public ObjectIdTable() {
			_myObjLookupTable = new System.Collections.Generic.Dictionary<long, object>();
		}

		public object GetObject(long A_0) {
			object myRet;
			_myObjLookupTable.TryGetValue(A_0, out myRet);
			return myRet;
		}

		public void SetObject(object A_0, long A_1) {
			_myObjLookupTable[A_1] = A_0;
		}
	}
}
