/*
 * Rebuilds values and object graphs from a binary stream by reading items strictly in the order a
 * matching writer emitted them; the leading string argument of every Serialize overload is never
 * read, so position alone decides meaning. Start must run first: it checks the leading identifier
 * and records the own assembly and namespace, the version mode, and the writer's assembly name and
 * namespace, which ReadType later uses to map stored type names to local types. Primitive, string,
 * drawing and enum overloads read directly. Object reads go through ReadObject, which dispatches
 * on a state byte to colors, points, arrays, collections or IPersistable members, and through
 * ReadValue, which dispatches on a TypeCode. Objects, types and assemblies are kept in objectTable
 * under nonzero 64-bit ids, so a repeated id yields the same instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	internal sealed class BinaryPersistReader : PersistBase2, DravoTec.WebForms.Internal.IPersistBase
	{
		/// <summary>
		/// Wraps the stream given to the constructor; every read below advances it, so skipping or
		/// reordering a read shifts all later values.
		/// </summary>
		private BinaryReader reader;
		/// <summary>
		/// Maps nonzero 64-bit ids to objects, fonts, types and assemblies already read; id 0 is
		/// never stored and means no cached entry.
		/// </summary>
		private ObjectIdTable objectTable;
		/// <summary>
		/// Set by Start; in ReadType an assembly name equal to this, or empty, resolves to
		/// ownAssembly instead of being loaded.
		/// </summary>
		private string writerAssemblyName;
		/// <summary>
		/// Set by Start; for types in ownAssembly every occurrence of writerNamespace in a stored
		/// namespace is replaced by ownNamespace.
		/// </summary>
		private string ownNamespace, writerNamespace;
		private Assembly ownAssembly;
		/// <summary>
		/// True only when the low byte of the version read in Start is 1; it makes ReadType use
		/// TypeHelper.FindType instead of direct name lookup.
		/// </summary>
		bool findTypes;

		/// <summary>
		/// Nothing is read here; the header is consumed by Start.
		/// </summary>
		public BinaryPersistReader(Stream A_0)
		{
            reader = new BinaryReader(A_0);
			objectTable = new ObjectIdTable();
		}

		/// <summary>
		/// Reads one byte as a bool; the default A_2 is ignored because the stream always holds a
		/// value.
		/// </summary>
		public bool Serialize(string A_0, ref bool A_1, bool A_2)
		{
			A_1 = reader.ReadBoolean();
			return true;
		}

		/// <summary>
		/// BinaryReader reads little-endian, so this overload and the short, double and float ones
		/// consume exactly 4, 2, 8 and 4 bytes.
		/// </summary>
		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref int A_1, int A_2)
		{
            A_1 = reader.ReadInt32();
			return true;
		}

		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref short A_1, short A_2)
		{
            A_1 = reader.ReadInt16();						
			return true;
		}

		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref double A_1, double A_2)
		{
            A_1 = reader.ReadDouble();
			return true;
		}

		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref float A_1, float A_2)
		{
            A_1 = reader.ReadSingle();
			return true;
		}

		/// <summary>
		/// A marker byte comes first: zero means the writer stored null and no string follows;
		/// otherwise a length-prefixed string follows.
		/// </summary>
		public bool Serialize(string A_0, ref string A_1)
		{
            if (reader.ReadByte() != 0)
            {
                A_1 = reader.ReadString();
            }
            else
            {
                A_1 = null;
			}
			return true;
		}

		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref System.Drawing.Color A_1)
		{
            // Goes through ReadObject with id 0, so the color is not cached; ReadObject returns a
            // color only for state byte 1 followed by sub-tag 1.
            A_1 = (System.Drawing.Color)this.ReadObject(A_1, "A", 0, 0);
			return true;
		}

		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref System.Drawing.Point A_1)
		{
            // Same layout as ReadPoint: X then Y, with no marker or cache id before them.
            A_1.X = reader.ReadInt32();
            A_1.Y = reader.ReadInt32();
			return true;
		}

		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref Image A_1)
		{
            MemoryStream ms;
            // The length is read before the old image is released, so an existing image is always
            // disposed and a length of 0 leaves A_1 null.
            int len = reader.ReadInt32();            
			if(A_1 != null)
			{
                A_1.Dispose();
                A_1 = null;
			}
			if(len != 0)
			{
                byte[] buffer = new byte[len];

                reader.Read(buffer, 0, len);
				
				// The MemoryStream is kept alive with the image, because Image.FromStream needs
				// its stream for as long as the image is used.
				ms = new MemoryStream(buffer);
				A_1 = Image.FromStream(ms);				
			}
			return true;
		}

		bool DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, ref Font A_1)
		{			
			FontStyle fs = 0;
            string[] fns;
			int i,ims;
            float size=8.0f;
            object tmpObj;
            bool bSer;
            long lId;

            // A zero id gives a null font and false; a known id gives the cached font and false;
            // only a new id makes bSer true and the body follow.
            tmpObj = this.ReadCachedObject(out bSer, out lId);
            if (bSer)
            {
                ims = 0;
                size = 8.0f;
                fs = FontStyle.Regular;
                ((DravoTec.WebForms.Internal.IPersistBase)this).Serialize(A_0, ref ims, 1);
                fns = new string[ims];

                for (i = 0; i < ims; i++)
                {
                    string tmp = null;
                    Serialize(A_0, ref tmp);
                    fns[i] = tmp;
                }

                ((DravoTec.WebForms.Internal.IPersistBase)this).Serialize(A_0, ref size, 8);
                fs = (FontStyle)this.ReadEnum(A_0, (Enum)fs, (Enum)FontStyle.Regular);
                // Only the first family name is used and the size is always taken as points.
                A_1 = new Font(fns[0], size, fs, GraphicsUnit.Point);
                // Registering the font under its id lets a later reference with the same id return
                // this instance without rereading the body.
                objectTable.SetObject((object)A_1, lId);

				return true;
			}
			else
			{
                A_1 = (Font)tmpObj;
				return false;
			}
        }

        /// <summary>
        /// The enum type comes from the runtime type of A_1, so A_1 must be non-null; A_0 and A_2
        /// are not used. An Int32-based enum consumes 4 bytes; any other underlying type, even byte
        /// or short, consumes 8.
        /// </summary>
        public Enum ReadEnum(string A_0,Enum A_1,Enum A_2)
		{
            ulong val=0;

            if(Enum.GetUnderlyingType(A_1.GetType())==typeof(Int32))
            {
                val=reader.ReadUInt32();
                return (Enum)Enum.ToObject(A_1.GetType(),val);
            }
            val = reader.ReadUInt64();
            return (Enum)Enum.ToObject(A_1.GetType(),val);                
		}

        Enum DravoTec.WebForms.Internal.IPersistBase.Serialize(string A_0, Enum A_1, Enum A_2)
        {
            return (this.ReadEnum(A_0,A_1,A_2));
        }

        /// <summary>
        /// Every object starts with a cache id: a known id returns the cached instance, and id 0
        /// returns null with nothing further read. A new id is passed to ReadObject, which
        /// registers the built object under it.
        /// </summary>
        public object Serialize(string A_0, object A_1, string A_2, DravoTec.WebForms.Internal.ObjFlags A_3)
		{
            object o;
            bool temp;
            long ix;

            o = this.ReadCachedObject(out temp, out ix);
            if (!temp)
            {
                return o;
			}
            if (A_2 != null)
            {
                // A supplied type name marks member info as trusted for ReadObject and the code it
                // calls.
                A_3 |= DravoTec.WebForms.Internal.ObjFlags.TrustMemberInfo;
			}

            return this.ReadObject(A_1, A_2, A_3, ix);
		}

		/// <summary>
		/// Returns false as soon as a character of the stored identifier differs from A_1, leaving
		/// the assembly, namespace and mode fields unset.
		/// </summary>
		public bool Start(object A_0, string A_1, DravoTec.WebForms.Internal.PersFlags A_2)
		{
            int tb,i;
            ushort ver;
            char [] idtxt;

            i=A_1.Length;
            idtxt=reader.ReadChars(i);

            for(tb=0;tb<i;tb++)
            {
                if(idtxt[tb]!=A_1[tb])
                {
                    return false;
                } 
			}
            // Local type lookups and instance creation later use the assembly and namespace of the
            // object being filled.
            ownAssembly = A_0.GetType().Assembly;
            ownNamespace = A_0.GetType().Namespace;
            ver = reader.ReadUInt16();
            // A 32-bit value follows the version and is skipped.
            reader.ReadInt32();

            // Example: version 0x0201 has low byte 1, so the Pickled flag is set and findTypes is
            // on; 0x0102 turns findTypes off.
            if((ver & 0xFF)!=1)
            {
                findTypes=false;
            }
            else
            {
                flags |= DravoTec.WebForms.Internal.PersFlags.Pickled;
                findTypes = true;
            }
            writerAssemblyName = reader.ReadString();
            writerNamespace = reader.ReadString();
            
            return true;
        }


		/// <summary>
		/// Does nothing, so the BinaryReader and the underlying stream stay open and remain the
		/// caller's to close.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Always false: this reader never asks whether a member may be serialized.
		/// </summary>
		public bool CanSerialize(string A_0)
		{
			return false;
		}

        /// <summary>
        /// Returns three distinct cases: id 0 gives null and false, a known id gives the cached
        /// object and false, and an unknown id gives null and true, telling the caller to read the
        /// body and register it under A_1.
        /// </summary>
        private object ReadCachedObject(out bool A_0,out long A_1)
        {
            object tmp;

            A_1 = reader.ReadInt64();

            if (A_1 != 0)
            {
                tmp = objectTable.GetObject(A_1);

                if (tmp != null)
                {
                    A_0 = false;
                    return tmp;
                }
                else
                {
                    A_0 = true;
                    return null;
				}
            }
            A_0 = false;
            return null;
		}

        /// <summary>
        /// A_2 stays true unless the type came from the cache; id 0 returns null without reading
        /// anything more.
        /// </summary>
        private Type ReadType(object A_0,string A_1,out bool A_2,out long A_3)
        {
            Type t=null;
            long lRef;
            bool hasRef;

            Assembly asm;
            string ns,tn,asmname;
            int i;
            Type [] types;
            Type t2;

            A_2 = true;
            A_3 = reader.ReadInt64();

            if(A_3==0)
            {
                return null;
            }

            t=(Type)objectTable.GetObject(A_3);
            // The reference flag is read even when the type is cached, because the writer emits it
            // in both cases.
            hasRef=reader.ReadBoolean();
            if(t!=null)
            {
                A_2 = false;
                return t;
            }

            if (!hasRef)
            {
				// Without a stored reference the type is the runtime type of the hint object, or
				// else A_1 looked up in ownNamespace of ownAssembly.
				if(A_0!=null)
				{
					t=A_0.GetType();
				}
				else
				{
					t=ownAssembly.GetType(ownNamespace+"."+A_1);
				}

                if(t==null)
                {
                    System.Diagnostics.Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture,
                        "Serializing: Type is null {0}.{1}",ownNamespace,A_1));
                }
            }
            else
            {
                // Assemblies have their own cache ids; only the first occurrence carries the
                // assembly name string.
                lRef = reader.ReadInt64();
                asm = (Assembly)objectTable.GetObject(lRef);

                if (asm == null)
                {
                    asmname = reader.ReadString();

                    if (asmname.Length == 0 || asmname == writerAssemblyName)
                    {
                        asm = ownAssembly;
                    }
                    else
                    {
                        // Loading is delegated to TypeHelper.LoadAssembly, which is told whether
                        // the StrongTrustedExtensions flag is set.
                        asm = TypeHelper.LoadAssembly(asmname, (flags & PersFlags.StrongTrustedExtensions) != 0);
                    }
                    objectTable.SetObject(asm, lRef);
                }

                ns = reader.ReadString();
                tn = reader.ReadString();

                if (asm == this.ownAssembly)
                {
                    ns = ns.Replace(writerNamespace, ownNamespace);
                }
                else
                {
                    ns = TypeHelper.NormalizeTypeName(ns);
                }

                if (findTypes)
                {
                    t = TypeHelper.FindType(t, A_0, asm, tn, ns);
                }
                else
                {
                    // The namespace and name are joined without a separator, so the stored
                    // namespace carries its trailing dot: for example "A.B." and "C" give "A.B.C".
                    t = asm.GetType(ns + tn);

                    if (t == null)
                    {
                        if (A_0 != null)
                        {
                            t = A_0.GetType();
                        }
                        else
                        {
                            // Scans every type of the assembly for a full-name match when GetType
                            // fails and no hint object exists.
                            types = asm.GetTypes();
                            for (i = 0; i < types.Length; i++)
                            {
                                t2 = types[i];
                                if (t2.FullName == ns + tn)
                                {
                                    t = t2;
                                    break;
                                }
                            }
                        }
                    }
                }

                // An unresolved type is only traced; the null result is returned and not cached,
                // so the same id is resolved again next time.
                if (t == null)
                {
                    System.Diagnostics.Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture,
                        "Serializing: Type is null {0}{1}",ns,tn));
                }
            }

            if (t != null)
            {
                objectTable.SetObject(t, A_3);
            }

            return t;
        }

        private Type ReadType()
        {
            bool bCached;
            long lCached;
            return this.ReadType(null, null, out bCached, out lCached);
        }

        private void ReadVector(object A_0,ObjFlags A_1)
		{
            int i;
            object obj;
            object enumerated;
            object value;
            IListPersist pers;
            int[] indexes;
            int[] index;
			ObjFlags of;
            // With WithoutTypes set, the reader updates the existing collection in place instead
            // of clearing and refilling it.
            bool bUpdate = ((flags & PersFlags.WithoutTypes) != 0);
            bool bRead;
            PropertyInfo pi = null;

            // One TypeCode is shared by all elements; ReadValue then reads no per-element code
            // unless the code is Object.
            TypeCode tc = (TypeCode)reader.ReadInt16();

            of = A_1 & ObjFlags.StrongTypedPoints;
            pers = A_0 as IListPersist;

            if (pers == null)
            {
                if (!bUpdate)
                {
                    TypeHelper.ClearCollection(A_0);
                }
                else if (A_0 != null)
                {
                    pi = A_0.GetType().GetProperty("Item", new Type[] { typeof(int) });
                }
            }
            else
            {
                // Called with null to learn whether the list supports index addressing; if it
                // returns no indexes, the list is filled like a plain collection.
                pers.EnumeratedItemToIndex(null, out indexes, out enumerated);

                if (!bUpdate)
                {
                    pers.Clear();
                }
                if (indexes == null)
                {
                    pers = null;
                }
            }

            // Each element is preceded by a nonzero byte and a zero byte ends the list, so the
            // count is never stored.
            for (i = 0; reader.ReadByte() != 0; i++)
            {
                obj = null;
                index = null;
                bRead = true;

                try
                {
                    if (pers != null)
                    {
                        // An indexed list stores each element's int[] index as a cached object
                        // first; a null index skips the element entirely.
                        index = (int[])Serialize(null, null, null, ObjFlags.Indexes);
                        if (index == null)
                        {
                            bRead = false;
                        }
                        else if (bUpdate)
                        {
                            obj = pers.ItemFromIndex(index);
                        }
                    }
                    else if (bUpdate && pi != null)
                    {
                        // In update mode the existing element at position i is fetched through the
                        // int indexer so its value is read into it.
                        obj = pi.GetValue(A_0, new object[] { i });
                    }
                }
                catch
                {
                }

                if (!bRead)
                {
                    continue;
                }

                value = this.ReadValue(obj, null, tc, false, of);

                // An existing element was filled in place during ReadValue, so it is not added or
                // set again.
                if (bUpdate && obj != null)
                {
                    continue;
                }

                if (pers == null)
                {
                    TypeHelper.AddToCollection(A_0, value);
                }
                else
                {
                    pers.SetItem(index, value);
                }
            }
		}

        private Array ReadArray(Array A_0, ObjFlags A_1)
        {
            int i=0,len=0;
            Type t;
            TypeCode tc;
            ObjFlags of;
            Array m;
            int[] indexes;
            double[] vals;
            object obj;

            of = A_1 & ObjFlags.StrongTypedPoints;

            // When no element type is stored, it comes from the existing array, or object if there
            // is none, and each element carries its own type code.
            if(reader.ReadBoolean())
			{
                tc=(TypeCode)reader.ReadInt16();

                if (tc != TypeCode.Object)
                {
                    t = PersistBase2.GetTypeFromTypeCode(tc);
                }
                else
                {
                    t = this.ReadType();
                    tc = Type.GetTypeCode(t);
                }
			}
			else
			{
                t = A_0 != null ? A_0.GetType().GetElementType() : typeof(object);
                tc = TypeCode.Object;
			}

            len=reader.ReadInt32();
            // Two Int32 values follow; only the second is kept as the length.
            len=reader.ReadInt32();

            m = A_0;
            // The existing array is reused only with UseExisting and an equal length; otherwise a
            // new array of the element type is created.
            if ((A_1 & ObjFlags.UseExisting) == 0 || len != A_0.Length)
            {
                m = Array.CreateInstance(t, len);
            }

            // Int32 and Double arrays are stored as raw values without per-element type codes.
            switch(tc)
			{
                case TypeCode.Int32:
                    indexes = (int[])m;
					for(i=0;i<len;i++)
					{
                        indexes[i]=reader.ReadInt32();
					}
					return indexes;
                case TypeCode.Double:
                    vals = (double[])m;
					for(i=0;i<len;i++)
					{
                        vals[i]=reader.ReadDouble();
					}
					return vals;
			}

            for(i=0;i<len;i++)
			{
                obj = null;
                // In update mode the existing element at the same position, if any, is passed to
                // ReadValue as the target.
                if ((flags & PersFlags.WithoutTypes) != 0 && A_0 != null && i < A_0.Length)
                {
                    obj = A_0.GetValue(i);
                }

                m.SetValue(this.ReadValue(obj,null,TypeCode.Empty,true,of),i);
			}
			return m;
        }

		private Color ReadColor()
		{
			byte r;
			byte g;
			byte b;
			byte a;
			short val;

            // A tag of -1 means explicit ARGB bytes, -2 means Color.Empty, and any other value is
            // read as a KnownColor number.
            val = reader.ReadInt16();

			switch(val)
			{
				case -1:
                    a = reader.ReadByte();
                    r = reader.ReadByte();
                    g = reader.ReadByte();
                    b = reader.ReadByte();
                    // Any color with alpha 0 becomes Color.Transparent, whatever its RGB bytes:
                    // a=0, r=255 still gives Transparent.
                    if (a == 0)
                    {
                        return Color.Transparent;
                    }
					return Color.FromArgb(a,r,g,b);

                case -2:
                    return Color.Empty;
				default:
					return Color.FromKnownColor((KnownColor)val);				
			}		
		}

		private Point ReadPoint()
		{
			// C# evaluates arguments left to right, so X is read before Y.
			return new Point(reader.ReadInt32(),reader.ReadInt32());			
		}

        private object ReadObject(object A_0, string A_1, ObjFlags A_2, long A_3)
        {
            Type t;
            bool bounds;
            long typeId;
            byte state,b;
            object _t;
            object prev = A_0;
            int key;
            IPersistable pers;
            IDeserializationCallback cb;

            // Unless WithoutTypes or UseExisting applies, the passed object is dropped and a new
            // instance is built; prev still holds it.
            if ((flags & PersFlags.WithoutTypes) == 0 && (A_2 & ObjFlags.UseExisting) == 0)
            {
                A_0 = null;
            }

            state = reader.ReadByte();

            switch (state)
            {
                // State 5 returns the target unchanged with nothing more read; 1 reads a sub-tag
                // (1 color, 4 point, otherwise null); 4 is an array. Other states continue with a
                // type.
                case 5:
                    return A_0;
                case 1:
                    b = reader.ReadByte();
                    if (b == 1)
                    {
                        return this.ReadColor();
                    }
                    if (b == 4)
                    {
                        return this.ReadPoint();
                    }
                    return null;
                case 4:
                    return this.ReadArray(A_0 as Array, A_2);
            }

            t = this.ReadType(A_0, A_1, out bounds, out typeId);

            if (t == null && A_0 == null)
            {
                return null;
            }

            if ((A_0 != null) && (t == A_0.GetType() || (A_2 & ObjFlags.UseExisting) != 0))
            {
                _t = A_0;
            }
            else
            {
                // A createObjectDelegate is passed only when StrongTypedPoints is set; if creation
                // yields null, the original object from prev is used.
                _t = TypeHelper.CreateInstance(t, (A_2 & ObjFlags.StrongTypedPoints) != 0 ? createObjectDelegate : null, ownAssembly);
                if (_t == null)
                {
                    _t = prev;
                }
            }

            if (A_3 != 0)
            {
                // Registering before the members are read means a nested reference to the same id
                // returns this instance instead of building another.
                objectTable.SetObject(_t, A_3);
            }

            if (state == 2)
            {
                // State 2 first reads vector contents, then a second state byte that decides what
                // follows.
                this.ReadVector(_t, A_2);
                state = reader.ReadByte();
            }

			if(state == 0)
			{
				pers=_t as IPersistable;
                if(pers!=null)
                {
					pers.Serialize(false,this);
                }
			}
            else if (state == 2)
            {
                key = 0;
                while ((b = reader.ReadByte()) != 0)
                {
                    // Entries are read until a zero byte, and each gets a key name of 0, 2, 4 and
                    // so on formatted with the culture field; this path returns early, so the
                    // deserialization callback is not called.
                    TypeHelper.AddToCollection(_t, Serialize(key.ToString(culture), null, null, 0));
                    key += 2;
                }
                return _t;
            }

            // After members are read, an IDeserializationCallback object is notified with a null
            // sender.
            cb = _t as IDeserializationCallback;
            if (cb != null)
            {
                cb.OnDeserialization(null);
            }

            return _t;
		}

		private object ReadValue(object A_0,string A_1,TypeCode A_2,bool A_3,ObjFlags A_4)
		{
            byte state;
            Type t;
            long l;
            bool b;
            double d;

			// With A_3 true the TypeCode is read from the stream; otherwise the caller's A_2
			// decides how to read.
			if(A_3)
			{
                A_2 = (TypeCode)reader.ReadInt16();
			}

			if(A_2==TypeCode.Object)
			{
                state = reader.ReadByte();
				
				// State 0 is an enum: its type, then its underlying value with its own type code,
				// combined by Enum.ToObject.
				if(state==0)
				{
                    t = this.ReadType(A_0, null, out b, out l);
					return Enum.ToObject(t,this.ReadValue(null,A_1,TypeCode.Empty,true,A_4));
				}
				if(state==1)
				{
					return this.ReadObject(A_0,null,0,0);
				}
				if(state==3)
				{
					return this.ReadArray(null,0);
				}
				if(state==4)
				{
					return this.ReadPoint();
				}
				// Any other state reads a cache id through Serialize, so shared objects are
				// restored once and reused.
				return this.Serialize(A_1,A_0,null,A_4);
			}

			switch(A_2)
			{
				case TypeCode.Empty:
					return null;
				case TypeCode.DBNull:
					return null;
				case TypeCode.Boolean:
					return reader.ReadBoolean();
				case TypeCode.Char:
					return reader.ReadChar();
				case TypeCode.SByte:
					return reader.ReadSByte();
				case TypeCode.Byte:
					return reader.ReadByte();
				case TypeCode.Int16:
					return reader.ReadInt16();
				case TypeCode.UInt16:
					return reader.ReadUInt16();
				case TypeCode.Int32:
					return reader.ReadInt32();
				case TypeCode.UInt32:
					return reader.ReadUInt32();
				case TypeCode.Int64:
					return reader.ReadInt64();
				case TypeCode.UInt64:
					return reader.ReadUInt64();
				case TypeCode.Single:
					return reader.ReadSingle();
				case TypeCode.Double:
					return reader.ReadDouble();
				case TypeCode.Decimal:
					return reader.ReadDecimal();
				case TypeCode.DateTime:
					d = reader.ReadDouble();					
					// DateTime values are stored as a double and turned back by
					// DrawingHelper.FromOADateValue.
					return DrawingHelper.FromOADateValue(d);			
				case TypeCode.String:
					return reader.ReadString();			
			}
			// Empty, DBNull and unlisted type codes consume no bytes and yield null.
			return null;
		}
	}
}
