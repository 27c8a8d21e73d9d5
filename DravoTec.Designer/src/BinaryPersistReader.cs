/*
 * Rebuilds an object graph from a binary stream written by a matching writer, filling in
 * caller-supplied values through the IPersistBase Serialize overloads. Start must be called first:
 * it checks the header and sets the Java mode, the saved assembly name and the namespace mapping
 * that type lookup relies on. Objects, types and assemblies are kept in ObjPool under stream ids,
 * so each later reference to an id returns the same instance. Reading is tag-driven: a leading
 * byte picks struct, array, collection or IPersistable handling, and the private Serialize
 * overloads recurse through one another for nested values.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using System.Reflection;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer
{
	internal sealed class BinaryPersistReader : PersistBase, IPersistBase
	{
		/// <summary>
		/// Every read advances this reader, so overloads must be called in the same order the
		/// writer wrote.
		/// </summary>
		BinaryReader Input;
		ObjectIdTable ObjPool;
		/// <summary>
		/// Assembly name recorded in the stream; a type naming it resolves to testassembly instead
		/// of being loaded.
		/// </summary>
		string inp;
		string nspace;
		/// <summary>
		/// Namespace recorded at write time; it is swapped for nspace when resolving types from
		/// testassembly.
		/// </summary>
		string savedNspace;
		Assembly testassembly;
		bool Java;


		public BinaryPersistReader(Stream S)
		{
			Input = new BinaryReader(S);
			ObjPool = new ObjectIdTable();
		}

		public bool Serialize(string str, ref bool b, bool save)
		{
			b = Input.ReadBoolean();
			return true;
		}
		bool IPersistBase.Serialize(string str, ref int i, int save)
		{
			i = Input.ReadInt32();
			return true;
		}
		bool IPersistBase.Serialize(string str, ref short s, short save)
		{
			s = Input.ReadInt16();
			return true;
		}
		bool IPersistBase.Serialize(string str, ref double d, double save)
		{
			d = Input.ReadDouble();
			return true;
		}
		bool IPersistBase.Serialize(string str, ref float f, float save)
		{
			f = Input.ReadSingle();
			return true;
		}


		public bool Serialize(string str, ref string arg)
		{
			// A zero marker byte encodes null; any other value is followed by a length-prefixed
			// string.
			if (Input.ReadByte() != 0)
			{
				arg = Input.ReadString();
			}
			else
				arg= null;
			return true;
		}


		bool IPersistBase.Serialize(string str, ref Color A)
		{
			// Goes through the general object reader with Id 0, so the colour is never added to
			// ObjPool.
			A = (Color)Serialize((object)A, "A", ObjFlags.None, 0L);
			return true;
		}

		bool IPersistBase.Serialize(string str, ref Point P)
		{
			P.X = Input.ReadInt32();
			P.Y = Input.ReadInt32();

			return true;
		}

		bool IPersistBase.Serialize(string str, ref Image I)
		{
			int n;
			// A length of 0 means no image; any previous image is disposed either way.
			n = Input.ReadInt32();
			if (I != null)
				I.Dispose();
			I = null;
			if (n != 0)
			{
				byte[] b = new byte[n];
				Input.Read(b, 0, n);
				MemoryStream ms=new MemoryStream(b);
				I = Image.FromStream(ms);
			}
			return true;
		}

		bool IPersistBase.Serialize(string str, ref Font F)
		{
			bool isNull;
			long Id;
			// An id already in ObjPool returns the shared font and false, and id 0 returns null;
			// only an unseen id reads a new font body.
			object O = GetObj(out isNull, out Id);
			if (!isNull)
			{
				F = (Font)O; return false;
			}

			int Count = 0;
			float Size = 8.0F;
			FontStyle Style = FontStyle.Regular;

			((IPersistBase)this).Serialize(str, ref Count, 1);
			string[] FontName = new string[Count];
			for (int i = 0; i < Count; i++)
			{
				string TmpStr=null;
				Serialize(str, ref TmpStr);
				FontName[i] = TmpStr;
			}
			((IPersistBase)this).Serialize(str, ref Size, 8.0F);
			Style = (FontStyle)ReadEnum(str, Style, FontStyle.Regular);
			// Only the first stored name is used, so a count of 0 would leave no name to pass
			// here.
			F = new Font(FontName[0], Size, Style, GraphicsUnit.Point);
			// Registered so later references to the same id return this font.
			ObjPool.Add(F, Id);
			return true;
		}


		//kind of enum here is important in order to know how many bytes have been written
		public Enum ReadEnum(string str, Enum s, Enum def)
		{
			ulong u=0;
			// The underlying type decides the width: an int-based enum such as FontStyle reads 4
			// bytes, any other 8.
			if (Enum.GetUnderlyingType(s.GetType())==typeof(int))
				u=Input.ReadUInt32(); 
			else 
				u=Input.ReadUInt64();
			return (Enum)Enum.ToObject(s.GetType(), u);
		}
		Enum IPersistBase.Serialize(string str, Enum s, Enum def)
		{
			return ReadEnum(str, s, def);
		}

		public object Serialize(string str, object a, string typeToken, ObjFlags flags)
		{
			long Id;
			bool isNull;
			object O=GetObj(out isNull, out Id);
			if (!isNull) 
				return O;
			// A caller-supplied type token marks the object as stored without full type data.
			if (typeToken!=null) 
				flags|=ObjFlags.NoType; 
			return Serialize(a, typeToken, flags, Id);
		}



		public bool Start(object referencingAssemblyType, string token, PersFlags flags)
		{
			// The header must match token character by character, or Start returns false.
			char[] Token = Input.ReadChars(token.Length);
			for (int i = 0; i < token.Length; i++)
				if (Token[i] != token[i])
					return false;

			testassembly=referencingAssemblyType.GetType().Assembly;
			nspace=referencingAssemblyType.GetType().Namespace;
			ushort ver = Input.ReadUInt16();
			// This Int32 is read and not kept.
			Input.ReadInt32();
			// A low version byte of 1 turns on Java mode, which changes how SerializeType resolves
			// names.
			if ((ver & 255) != 1)
				Java = false;
			else
			{
				flagsValue |= PersFlags.Java;
				Java = true;
			}
			inp = Input.ReadString();
			savedNspace = Input.ReadString();
			return true;
		}

		public void Dispose()
		{
		}

		public bool CanSerialize(string s)
		{
			return false;
		}

		object GetObj(out bool isNull, out long Id)
		{
			// Id 0 yields null with isNull false, so callers stop there; an unknown id sets isNull
			// true and the caller must read the object body.
			Id = Input.ReadInt64();
			if (Id == 0)
			{
				isNull = false;
				return null;
			}
			object O = ObjPool.Find(Id);
			isNull = O == null;
			return O;
		}

		Type SerializeType(object obj, string token, out bool isType, out long TypeId)
		{
			Type type;
			isType = true;
			TypeId = Input.ReadInt64();
			if (TypeId == 0)
				return null;

			type = (Type)ObjPool.Find(TypeId);
			// The name flag is read even for a type already pooled, keeping the stream position in
			// step.
			bool hasName = Input.ReadBoolean();
			if (type != null)
			{
				isType = false;
				return type;
			}

			if (hasName)
			{
				long AssemblyId = Input.ReadInt64();
				Assembly assembly = (Assembly)ObjPool.Find(AssemblyId);
				if (assembly == null)
				{
					string assemblyName = Input.ReadString();
					// An empty name or the recorded name maps to testassembly, letting data saved
					// from one assembly load into it.
					if (assemblyName.Length == 0 || assemblyName == inp)
						assembly = testassembly;
					else
						assembly = TypeHelper.LoadAssembly(assemblyName, (flagsValue & PersFlags.FullName) != 0);
					// Caching by AssemblyId means later types in the same assembly skip the name
					// string.
					ObjPool.Add(assembly, AssemblyId);
				}

				string tokenNspace = Input.ReadString();
				string typeName = Input.ReadString();
				if (assembly == testassembly)
					tokenNspace = tokenNspace.Replace(savedNspace, nspace);
				else
					tokenNspace = TypeHelper.NormalizeName(tokenNspace);

				if (Java)
					type = TypeHelper.ResolveBindingType(type, obj, assembly, typeName, tokenNspace);
				else
				{
					string fullName = tokenNspace + typeName;
					type = assembly.GetType(fullName);
					if (type == null)
					{
						// With no existing object, all types are scanned by FullName; otherwise
						// the existing object's type is taken.
						if (obj == null)
						{
							Type[] existTypes=assembly.GetTypes(); 
							for (int k=0; k<existTypes.Length; k++)
							{
								if (existTypes[k].FullName==fullName)
								{
									type=existTypes[k];
									break;
								}
							}
						}
						else
							type = obj.GetType();
					}
				}

				if (type==null)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "Serializing: Type is null {0}{1}", tokenNspace, typeName));
			}
			else
			{
				if (obj == null)
					type = testassembly.GetType(nspace + "." + token);
				else
					type = obj.GetType();

				if (type==null)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "Serializing: Type is null {0}.{1}", nspace, token));
			}

			if (type != null)
				ObjPool.Add(type, TypeId);
			return type;
		}

		Type SerializeType()
		{
			bool b;
			long l;
			return SerializeType(null, null, out b, out l);
		}

		void Serialize(object Obj, ObjFlags f)
		{
			bool kv = (flagsValue & PersFlags.KeepOldValues) != 0;
			PropertyInfo prop=null;
			// One TypeCode applies to every item of the collection.
			TypeCode Code=(TypeCode)Input.ReadInt16();
			ObjFlags flg = (f & ObjFlags.External) != 0 ? ObjFlags.External : ObjFlags.None;

			IListPersist iser=Obj as IListPersist;
			if (iser!=null)
			{
				int[] indexes;
				object name;
				// Null indexes mean the list gives no index access, so items are appended like an
				// ordinary collection.
				iser.EnumeratedItemToIndex(null, out indexes, out name);
				if (!kv)
					iser.Clear();
				if (indexes == null)
					iser = null;
			}
			else if (kv)
			{
				if (Obj!=null)
					prop=Obj.GetType().GetProperty("Item", new Type[]{typeof(int)});
			}
			else
				TypeHelper.TryClearCollection(Obj);

			// Each item is preceded by a non-zero byte; a zero byte ends the collection.
			for (int cnt=0; Input.ReadByte()!=0; cnt++)
			{
				object oParam=null;
				int[] ind=null;
				bool rd=true;
				try
				{
					if (iser!=null)
					{
						// An indexed list stores each item's index array first; a null array skips
						// the entry without reading an item.
						ind=(int[])Serialize((string)null, null, (string)null, ObjFlags.Array);
						if (ind==null)
							rd=false;
						else if (kv)
							oParam=iser.ItemFromIndex(ind);
					}
					else if (kv && prop!=null)
						oParam=prop.GetValue(Obj, new object[]{cnt});
				}
				catch
				{
				}

				if (!rd)
					continue;

				object item=Serialize(oParam, null, Code, false, flg);
				// With KeepOldValues an existing item was filled in place, so adding it again is
				// skipped.
				if (kv && oParam!=null)
					continue;

				if (iser!=null)
					iser.SetItem(ind, item);
				else
					TypeHelper.TryAddToCollection(Obj, item);
			}
		}

		Array Serialize(Array I, ObjFlags flg)
		{
			int ind1=0, ind2=0;
			Type type=null;
			TypeCode tc=TypeCode.Object;
			ObjFlags command = (flg & ObjFlags.External) != 0 ? ObjFlags.External : ObjFlags.None;

			// The element type is optional; without it each element carries its own TypeCode.
			if (Input.ReadBoolean())
			{
				tc=(TypeCode)Input.ReadInt16();
				if (tc!=TypeCode.Object)
					type=GetTypeFromTypeCode(tc);
				else
				{
					type=SerializeType();
					tc=Type.GetTypeCode(type);
				}
			}

			// Two Int32 values follow; only the second is kept, as the element count.
			ind2=Input.ReadInt32();
			ind2=Input.ReadInt32();
			Array A=I;
			// The passed array is reused only when Reuse is set and its length already matches.
			if ((flg & ObjFlags.Reuse)==0 || I==null || ind2!=I.Length)
				A=Array.CreateInstance(type, ind2);

			// Int32 and Double arrays are read as raw values with no per-element type code.
			if (tc==TypeCode.Int32)
			{
				int[] i=(int[])A; 
				for (int k=0; k<ind2; k++) 
					i[k]=Input.ReadInt32(); 
				return A;
			}
			if (tc==TypeCode.Double)
			{
				double[] d=(double[])A; 
				for (int k=0; k<ind2; k++) 
					d[k]=Input.ReadDouble(); 
				return A;
			}
			for (ind1=0; ind1<ind2; ind1++)
			{
				object obj=null;
				if ((flagsValue & PersFlags.KeepOldValues)!=0 && I!=null && ind1<I.Length)
					obj=I.GetValue(ind1);
				// The TypeCode.Empty with isArray true makes each element read its own TypeCode.
				A.SetValue(Serialize(obj, null, TypeCode.Empty, true, command), ind1);
			}
			return A;
		}

		Color SerializeColor()
		{
			byte R;
			byte G;
			byte B;
			byte A;
			short IKnownColor; IKnownColor=Input.ReadInt16();
			switch (IKnownColor)
			{
			// -1 is an explicit ARGB value, with alpha 0 giving Transparent; -2 is Color.Empty;
			// anything else is a KnownColor.
			case -1:
				A=Input.ReadByte();
				R=Input.ReadByte();
				G=Input.ReadByte();
				B=Input.ReadByte();
				if (A!=0)
					return Color.FromArgb(A, R, G, B);
				return Color.Transparent;
			case -2:
				return Color.Empty;
			default:
				return Color.FromKnownColor((KnownColor)IKnownColor);
			}
		}

		Point SerializePoint()
		{
			int x;
			int y;
			x=Input.ReadInt32();
			y=Input.ReadInt32();
			return new Point(x, y);
		}

		object Serialize(object obj, string token, ObjFlags flg, long Id)
		{
			object copy=obj;

			// Unless old values are kept or reuse is asked for, the passed object is dropped; copy
			// still serves as fallback if creation fails.
			if ((flagsValue & PersFlags.KeepOldValues)==0 && (flg & ObjFlags.Reuse)==0) obj=null;

			// Tag byte: 5 keeps the current value, 1 a Color or Point, 4 an array; other tags read
			// a type then an instance.
			byte save=Input.ReadByte();
			if (save==5)
				return obj;
			if (save==1)
			{
				byte kind=Input.ReadByte();
				if (kind==1)
					return SerializeColor();
				if (kind==4)
					return SerializePoint();
				return null;
			}
			if (save==4)
				return Serialize(obj as Array, flg);

			bool isType;
			long TypeId;
			Type type=SerializeType(obj, token, out isType, out TypeId);
			if (type==null && obj==null)
				return null;

			object result;
			// An existing object of the same type, or any object under Reuse, is filled in place
			// instead of newly created.
			if (obj!=null && (type==obj.GetType() || (flg & ObjFlags.Reuse)!=0))
				result=obj;
			else
			{
				EventHandler handler=(flg & ObjFlags.External)!=0 ? createObjectHandler : null;
				result=TypeHelper.CreateSerializedObject(type, handler, testassembly);
				if (result==null)
					result=copy;
			}

			// Registered before reading the body so references back to this id inside it resolve
			// to the same instance.
			if (Id!=0)
				ObjPool.Add(result, Id);

			if (save==2)
			{
				Serialize(result, flg);
				// After collection items a second tag byte tells how the rest of the object is
				// read.
				save=Input.ReadByte();
			}

			switch (save)
			{
			case 0:
				{
					IPersistable ip=result as IPersistable;
					if (ip!=null) ip.Serialize(false, this);
				}
				break;
			case 2:
				// Each entry is read as a full object and appended; k only builds the token
				// string.
				for (int k=0; Input.ReadByte()!=0; k+=2)
					TypeHelper.TryAddToCollection(result, Serialize(k.ToString(cultureInfo), null, (string)null, ObjFlags.None));
				return result;
			}

			// Collections read under tag 2 return above without this callback.
			IDeserializationCallback callback=result as IDeserializationCallback;
			if (callback!=null)
				callback.OnDeserialization(null);
			return result;
		}

		object Serialize(object obj, string token, TypeCode tc, bool isArray, ObjFlags flg)
		{
			// Array elements carry their own TypeCode in the stream.
			if (isArray)
				tc=(TypeCode)Input.ReadInt16();

			switch (tc)
			{
			case TypeCode.Object:
				{
					byte cnt=Input.ReadByte();
					switch (cnt)
					{
					case 0:
						{
							bool isType;
							long TypeId;
							Type type=SerializeType(obj, null, out isType, out TypeId);
							// An enum stores its type, then its value with its own TypeCode,
							// converted back via Enum.ToObject.
							return Enum.ToObject(type, Serialize(null, token, TypeCode.Empty, true, flg));
						}
					case 1:
						// Subtag 1 is an inline object with no pool id.
						return Serialize(obj, null, ObjFlags.None, 0L);
					case 3:
						return Serialize((Array)null, ObjFlags.None);
					case 4:
						return SerializePoint();
					default:
						// Any other subtag reads an id first, so shared objects resolve through
						// ObjPool.
						return Serialize(token, obj, (string)null, flg);
					}
				}
			case TypeCode.Boolean:
				return Input.ReadBoolean();
			case TypeCode.Byte:
				return Input.ReadByte();
			case TypeCode.Char:
				return Input.ReadChar();
			case TypeCode.DateTime:
				// Dates are stored as OLE automation doubles.
				return DateConverter.FromOADate(Input.ReadDouble());
			case TypeCode.Decimal:
				return Input.ReadDecimal();
			case TypeCode.Double:
				return Input.ReadDouble();
			case TypeCode.Int16:
				return Input.ReadInt16();
			case TypeCode.Int32:
				return Input.ReadInt32();
			case TypeCode.Int64:
				return Input.ReadInt64();
			case TypeCode.SByte:
				return Input.ReadSByte();
			case TypeCode.Single:
				return Input.ReadSingle();
			case TypeCode.String:
				return Input.ReadString();
			case TypeCode.UInt16:
				return Input.ReadUInt16();
			case TypeCode.UInt32:
				return Input.ReadUInt32();
			case TypeCode.UInt64:
				return Input.ReadUInt64();
			default:
				return null;
			}
		}
	}
}
