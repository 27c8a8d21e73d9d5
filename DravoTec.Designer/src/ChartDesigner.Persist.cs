/*
 * Writes an object graph to a stream as a binary BLOB. Start writes a header naming the root
 * object's assembly and namespace. The IPersistBase overloads then write raw values in the order
 * they are called, with no property names, so a reader must request them in the same order.
 * Reference objects, fonts, types and assemblies get ids from one ObjectIDGenerator, and only a
 * first occurrence writes its contents, which stops cycles. Nested objects, collections and arrays
 * pass through the header writer, the data writer and the list and array writers, which call each
 * other recursively. ObjectIdTable is a dictionary from id to instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer
  {

  #region Class PersistWriter

  /// <summary>
  /// Stores all data to a binary BLOB.
  /// </summary>

  sealed class PersistWriter : PersistBase, IPersistBase
    {
    /// <summary>
    /// Writer stream for writing object states.
    /// </summary>

    BinaryWriter m_binWriter;
    /// <summary>
    /// Shared by GetId and WriteType, so objects, fonts, types and assemblies all draw ids from one
    /// sequence, and each is written in full only the first time it is seen.
    /// </summary>
    ObjectIDGenerator m_objIdGen;
    /// <summary>
    /// Assembly of the root object, set by Start. WriteType writes an empty descriptor for this
    /// assembly instead of repeating it.
    /// </summary>
    Assembly m_lastAssembly;

    public PersistWriter( Stream stm )
      {
      m_binWriter = new BinaryWriter( stm );
      m_objIdGen = new ObjectIDGenerator();
      // The writer always sets the full-name flag, so GetAssemblyDescriptor always passes true to
      // TypeHelper.
      flagsValue |= PersFlags.FullName;
      }

    string GetAssemblyDescriptor( Assembly assembly )
      {
      return TypeHelper.GetAssemblyFullName( assembly, ( flagsValue & PersFlags.FullName ) != 0 );
      }

    #region IPersistBase Members

    /// <summary>
    /// The property name and default are ignored here and in the other value overloads. Every value
    /// is written, so the stream's layout depends only on the order of calls.
    /// </summary>
    public bool Serialize( string propName, ref bool b, bool bDefault )
      {
      m_binWriter.Write( b );
      return true;
      }

    bool IPersistBase.Serialize( string propName, ref int i, int iDefault )
      {
      m_binWriter.Write( i );
      return true;
      }

    bool IPersistBase.Serialize( string propName, ref short s, short sDefault )
      {
      m_binWriter.Write( s );
      return true;
      }

    bool IPersistBase.Serialize( string propName, ref double d, double dDefault )
      {
      m_binWriter.Write( d );
      return true;
      }

    bool IPersistBase.Serialize( string propName, ref float f, float fDefault )
      {
      m_binWriter.Write( f );
      return true;
      }
    
    /// <summary>
    /// A null string becomes a single 0 byte. Otherwise a 1 byte precedes the length-prefixed
    /// string, so a reader can tell null from empty.
    /// </summary>
    public bool Serialize( string propName, ref string v )
      {
      if( v == null )
        m_binWriter.Write( (byte)0 );
      else
        {
        m_binWriter.Write( (byte)1 );
        m_binWriter.Write( v );
        }
      return true;
      }

    /// <summary>
    /// Two 1 bytes precede a short code. The code is -2 for an empty color and the KnownColor value
    /// for a system color. Any other color, including named non-system colors, gets -1 followed by
    /// its A, R, G and B bytes.
    /// </summary>
    bool IPersistBase.Serialize( string propName, ref Color clr )
      {
      m_binWriter.Write( (byte)1 );
      m_binWriter.Write( (byte)1 );

      if( clr.IsEmpty )
        m_binWriter.Write( (short)( -2 ) );
      else
        {
        if( clr.IsSystemColor )
          m_binWriter.Write( (short)clr.ToKnownColor() );
        else
          {
          m_binWriter.Write( (short)( -1 ) );
          m_binWriter.Write( clr.A );
          m_binWriter.Write( clr.R );
          m_binWriter.Write( clr.G );
          m_binWriter.Write( clr.B );
          }
        }

      return true;
      }

    bool IPersistBase.Serialize( string _errorBalkPropName, ref Point pt )
      {
      m_binWriter.Write( pt.X );
      m_binWriter.Write( pt.Y );
      return true;
      }

    /// <summary>
    /// Writes an int byte count and then the encoded image. A null image is written as a count of 0
    /// with no bytes.
    /// </summary>
    bool IPersistBase.Serialize( string _errorBalkPropName, ref Image img )
      {
      if( img == null )
        {
        m_binWriter.Write( (int)0 );
        return true;
        }

      MemoryStream iSave = new MemoryStream();

      // The image's own format is tried first. If that save throws ArgumentException or
      // COMException, the image is saved as PNG instead.
      try
        {
        img.Save( iSave, img.RawFormat );
        }
      catch( System.ArgumentException )
        {
        img.Save( iSave, System.Drawing.Imaging.ImageFormat.Png ); // Non-persistable format
        }
      catch( System.Runtime.InteropServices.COMException )
        {
        img.Save( iSave, System.Drawing.Imaging.ImageFormat.Png );
        }

      byte[] iBytes = iSave.ToArray();
      m_binWriter.Write( iBytes.Length );
      m_binWriter.Write( iBytes );
      return true;
      }

    bool IPersistBase.Serialize( string propName, ref Font font )
      {
      // GetId writes the font's id, 0 for null. Only on a font's first occurrence do a version of
      // 1, the name, the size in points and the style follow, so a repeated font costs just its
      // id.
      if( GetId( font ) )
        {
        FontStyle style = font.Style;
        string name = font.Name;
        int version = 1;
        float floatSize = font.SizeInPoints;

        ( (IPersistBase)this ).Serialize( propName, ref version, 1 );
        Serialize( propName, ref name );
        ( (IPersistBase)this ).Serialize( propName, ref floatSize, 8f );
        SerializeEnum( propName, style, FontStyle.Regular );
        }

      return true;
      }

    public Enum SerializeEnum( string _errorBalkPropName, Enum value, Enum enumDefaults )
      {
      // Enums whose underlying type is int take 4 bytes. Every other underlying type, uint
      // included, is widened through Convert.ToInt64 to 8 bytes.
      if( Enum.GetUnderlyingType( value.GetType() ) == typeof( int ) )  // do not use TypeCode here (Enum's can be UInt32)
        m_binWriter.Write( Convert.ToInt32( value, cultureInfo ) );
      else
        m_binWriter.Write( Convert.ToInt64( value, cultureInfo ) );
      return value;
      }

    Enum IPersistBase.Serialize( string propName, Enum value, Enum valueDefault )
      {
      return SerializeEnum( propName, value, valueDefault );
      }

    /// <summary>
    /// Serializes the state of sub-object once per identity (checks for circular references).
    /// </summary>
    /// <param name="obj">The object to serialize.</param>
    /// <param name="fullName">When given, the type of the object is not written.</param>
    /// <returns>The object passed in.</returns>

    public object Serialize( string _errorBalkPropName, object obj, string fullName, ObjFlags flags )
      {
      // A null object writes id 0 and a repeated one writes only its id. Only a first occurrence
      // goes on to write a header and contents.
      if( GetId( obj ) )
        {
        // Any non-null fullName sets NoType, so WriteType writes false and leaves out the type
        // name. The fullName value itself is never written.
        if( fullName != null )
          flags |= ObjFlags.NoType;

        Serialize( obj, flags );
        }

      return obj;
      }

    #endregion

    #region Start

    /// <summary>
    /// Called when serialization starts.
    /// </summary>

    public bool Start( object obj, string name, PersFlags flags )
      {
      ushort headerCode = 0;
      int headerReserved = 0;
      // The name's characters are written without a length prefix, so a reader must know how many
      // to read. The short code and the int reserved field are always zero.
      m_binWriter.Write( name.ToCharArray() );
      m_binWriter.Write( headerCode );
      m_binWriter.Write( headerReserved );

      // The header ends with the root's assembly descriptor and namespace. A null namespace is
      // written as an empty string.
      Type objType = obj.GetType();
      m_lastAssembly = objType.Assembly;
      m_binWriter.Write( GetAssemblyDescriptor( m_lastAssembly ) );
      string tns = objType.Namespace; 

      if( tns != null )
        m_binWriter.Write( tns );
      else
        m_binWriter.Write( string.Empty );

      return true;
      }

    #endregion

    #region Dispose

    public void Dispose()
      {
      // Flushes the writer but does not close it, so the caller still owns the stream.
      m_binWriter.Flush();
      }

    #endregion

    #region CanSerialize

    /// <summary>
    /// Verifies whether the value can be written.
    /// </summary>

    public bool CanSerialize( string propName )
      {
      return true;
      }

    #endregion

    #region GetId

    /// <summary>
    /// Writes a long id, 0 for null. Returns true only for a non-null object seen for the first
    /// time.
    /// </summary>
    bool GetId( object obj )
      {
      if( obj == null )
        {
        m_binWriter.Write( (long)0 );
        return false;
        }

      bool firstTime;
      long id = m_objIdGen.GetId( obj, out firstTime );
      m_binWriter.Write( id );
      return firstTime;
      }

    #endregion

    #region WriteType

    /// <summary>
    /// Writes the type's id, then a bool for whether type information is wanted. The assembly id,
    /// descriptor, namespace and name follow only on the type's first occurrence with NoType clear.
    /// The result is that first-occurrence flag.
    /// </summary>
    bool WriteType( Type type, out long id, ObjFlags flags )
      {
      bool fhasId;
      bool writeType;

      id = m_objIdGen.GetId( type, out fhasId );
      m_binWriter.Write( id );

      if( id == 0 )
        return true;

      writeType = ( flags & ObjFlags.NoType ) == 0;
      m_binWriter.Write( writeType );

      if( fhasId && writeType )
        {
        bool assemblyFirstTime;
        Assembly assembly = type.Assembly;
        long assemblyId = m_objIdGen.GetId( assembly, out assemblyFirstTime );
        m_binWriter.Write( assemblyId );

        // An assembly's descriptor is written only once, after its first id. An empty string
        // stands for the root object's assembly.
        if( assemblyFirstTime )
          {
          if( assembly == m_lastAssembly )
            m_binWriter.Write( string.Empty );
          else
            m_binWriter.Write( GetAssemblyDescriptor( assembly ) );
          }

        string space = type.Namespace ?? string.Empty;
        m_binWriter.Write( space );
        // The name is FullName with the namespace cut off, keeping the dot. Namespace A.B with
        // type A.B.C gives .C, and a nested A.B.Outer+Inner gives .Outer+Inner. Without a
        // namespace, the whole FullName is written.
        string nonSpacedName = type.FullName.Substring( space.Length );
        m_binWriter.Write( nonSpacedName );
        }
      return fhasId;
      }

    bool WriteType( Type type )
      {
      long id;
      return WriteType( type, out id, ObjFlags.None );
      }

    #endregion

    #region WriteList

    /// <summary>
    /// Writes nothing for an object that is not IEnumerable. Otherwise the item type code comes
    /// from a public indexer taking an int, or is Object when there is none. Each item follows a 1
    /// byte, and a 0 byte ends the list.
    /// </summary>
    void WriteList( Type type, object obj )
      {
      IEnumerable list = obj as IEnumerable;
      IListPersist listPers = obj as IListPersist;

      if( list == null )
        return;

      Type itemType = null;
      TypeCode itemTypeCode = TypeCode.Object;
      PropertyInfo piItem = type.GetProperty( "Item", new Type[ 1 ] { typeof( int ) } );

      if( piItem != null )
        {
        itemType = piItem.PropertyType;
        itemTypeCode = Type.GetTypeCode( itemType );
        }

      m_binWriter.Write( (short)itemTypeCode );

      IEnumerator enm = list.GetEnumerator();

      try
        {
        while( enm.MoveNext() )
          {
          object item = enm.Current;
          m_binWriter.Write( (byte)1 );

          object content = item;
          bool hasContent = true;

          // For an IListPersist list, each item is first mapped to an index array and its content.
          // The indexes are written as an array, and a null index array, written as id 0, means no
          // content follows.
          if( listPers != null )
            {
            int[] indexes;

            listPers.EnumeratedItemToIndex( item, out indexes, out content );
            Serialize( null, indexes, null, ObjFlags.Array );

            if( indexes == null )
              hasContent = false;
            }

          if( hasContent )
            Serialize( content, itemType, null, false );
          }
        }
      finally
        {
        // Disposes the enumerator even if writing an item throws.
        IDisposable dis = enm as IDisposable;
        if( dis != null )
          dis.Dispose();
        }

      m_binWriter.Write( (byte)0 );
      }

    #endregion

    #region WriteArray

    /// <summary>
    /// Writes whether the type has an element type. For Object elements, the element type follows.
    /// A constant 1 and the length of dimension 0 come next.
    /// </summary>
    void WriteArray( Type type, object obj )
      {
      Type elemType;  // current type and type of each array item may differ

      TypeCode elemTypeCode;

      int size;
      int count;

      Array array = (Array)obj;
      bool isVector = type.HasElementType;
      m_binWriter.Write( isVector );

      if( isVector )
        {
        elemType = type.GetElementType(); // assumming type is array
        elemTypeCode = Type.GetTypeCode( elemType );
        m_binWriter.Write( (short)elemTypeCode );

        // Only Object element types need a type record. Primitive elements are identified by their
        // type code alone.
        if( elemTypeCode == TypeCode.Object )
          WriteType( elemType );
        }
      else
        {
        elemType = null;
        elemTypeCode = TypeCode.Object;
        }

      size = 1;
      m_binWriter.Write( size );

      // iterate and dump

      size = array.GetLength( 0 );

      m_binWriter.Write( size );

      // int and double arrays are written as raw values with no per-element code. Any other
      // element type goes element by element through the data writer, which writes each element's
      // code. This lets object[] elements keep their runtime type.
      switch( elemTypeCode )
        {
        case TypeCode.Int32:
          {
          int[] a = (int[])obj;
          for( count=0; count < size; count++ )
            m_binWriter.Write( a[ count ] );
          }
          break;

        case TypeCode.Double:
          {
          double[] a = (double[])obj;
          for( count=0; count < size; count++ )
            m_binWriter.Write( a[ count ] );
          }
          break;

        default:
          {
          IEnumerator enm = array.GetEnumerator();

          try
            {
            while( enm.MoveNext() )
              {
              object elem = enm.Current;
              Serialize( elem, elemType, null, isVector );
              }
            }
          finally
            {
            IDisposable dis = enm as IDisposable;
            if( dis != null )
              dis.Dispose();
            }
          }
          break;
        }
      }

    #endregion

    #region WriteHeader

    /// <summary>
    /// Saves object header of a single unique object or a collection.
    /// </summary>

    void Serialize( object obj, ObjFlags flags )
      {
      // Writes a tag byte. An array writes 4 and its contents, and then nothing more. A collection
      // writes 2, its type and its list, followed by a second tag. That second tag is 0 plus the
      // object's own state if it is IPersistable, otherwise 3. A plain IPersistable writes 0, its
      // type and its state, and anything else writes only 5.
      long id;
      Type type;
      bool isCollection = false;

      type = obj.GetType();

      if( ( flags & ObjFlags.Collection ) != 0 )
        {
        m_binWriter.Write( (byte)2 );
        WriteType( type, out id, flags );
        isCollection = true;
        WriteList( type, obj );
        }

      if( ( flags & ObjFlags.Array ) != 0 )
        {
        m_binWriter.Write( (byte)4 );
        WriteArray( type, obj );
        return;
        }

      IPersistable ipe = obj as IPersistable;

      if( ipe != null )
        {
        m_binWriter.Write( (byte)0 );

        // A collection already wrote its type above, so it is not written twice.
        if( !isCollection )
          WriteType( type, out id, flags );

        // This writer is handed to the object's own Serialize, so its properties come back through
        // the IPersistBase overloads above.
        ipe.Serialize( true, this );
        }

      else if( ( flags & ObjFlags.Collection ) != 0 )
        m_binWriter.Write( (byte)3 );

      else
        m_binWriter.Write( (byte)5 );
      }

    #endregion

    #region WriteData

    /// <summary>
    /// Serializes the data of object.
    /// </summary>

    void Serialize( object obj, Type type, string propName, bool isArray )
      {
      // With isArray set, the type code is written first so each element carries its own code. A
      // null value has code Empty and writes nothing after that.
      TypeCode code;

      if( obj == null )
        code = TypeCode.Empty;
      else
        {
        // With no declared type, or with an object element type, the runtime type decides the
        // encoding. An int inside an object[] is therefore written as Int32.
        if( type == null || ( isArray && type == typeof( object ) ) )
          type = obj.GetType();

        code = Type.GetTypeCode( type );
        }

      if( isArray )
        m_binWriter.Write( (short)code );

      // Object-coded values get a second tag. It is 0 for an enum, with its type and underlying
      // value, and 1 for Color or another struct. Point gets 4, an array gets 3, and a reference
      // object gets 2 and goes through the id check, so shared or circular references are written
      // once.
      if( code == TypeCode.Object )
        {
        if( type.IsEnum )
          {
          m_binWriter.Write( (byte)0 );
          WriteType( type );
          // The recursive call passes the underlying type, such as Int32, so the value takes the
          // primitive path below.
          Serialize( obj, Enum.GetUnderlyingType( type ), propName, isArray );
          }

        else if( type.IsValueType )
          {
          if( obj is System.Drawing.Color )
            {
            Color cl = (Color)obj;
            // This tag byte comes before the two 1 bytes that the Color overload writes itself.
            m_binWriter.Write( (byte)1 );

            ( (IPersistBase)this ).Serialize( propName, ref cl );
            }

          else if( obj is Point )
            {
            Point pt = (Point)obj;
            m_binWriter.Write( (byte)4 );
            m_binWriter.Write( pt.X );
            m_binWriter.Write( pt.Y );
            }

          else
            {
            m_binWriter.Write( (byte)1 );
            // Other structs get no id, so each one is written in full through the header writer.
            Serialize( obj, ObjFlags.None );
            }
          }

        else if( type.IsArray )
          {
          m_binWriter.Write( (byte)3 );
          WriteArray( type, obj );
          }

        else
          {
          m_binWriter.Write( (byte)2 );
          Serialize( propName, obj, null, ObjFlags.None );
          }

        return;
        }

      #region Binary

      // Type codes without a case here, such as DBNull, write no value.
      switch( code )
        {
        case TypeCode.Boolean:
          m_binWriter.Write( (bool)obj );
          break;
        case TypeCode.Char:
          m_binWriter.Write( (char)obj );
          break;
        case TypeCode.SByte:
          m_binWriter.Write( (sbyte)obj );
          break;
        case TypeCode.Byte:
          m_binWriter.Write( (byte)obj );
          break;
        case TypeCode.Int16:
          m_binWriter.Write( (short)obj );
          break;
        case TypeCode.UInt16:
          m_binWriter.Write( (ushort)obj );
          break;
        case TypeCode.Int32:
          m_binWriter.Write( (int)obj );
          break;
        case TypeCode.UInt32:
          m_binWriter.Write( (uint)obj );
          break;
        case TypeCode.Int64:
          m_binWriter.Write( (long)obj );
          break;
        case TypeCode.UInt64:
          m_binWriter.Write( (ulong)obj );
          break;
        case TypeCode.Single:
          m_binWriter.Write( (float)obj );
          break;
        case TypeCode.Double:
          m_binWriter.Write( (double)obj );
          break;
        case TypeCode.Decimal:
          m_binWriter.Write( (decimal)obj );
          break;
        case TypeCode.DateTime:
          {
          DateTime dt = (DateTime)obj;
          // The date goes through DateConverter.PackDate, and the type of its result sets how many
          // bytes are written.
          m_binWriter.Write( DateConverter.PackDate( dt ) );
          }
          break;
        case TypeCode.String:
          m_binWriter.Write( (string)obj );
          break;
        }

      #endregion
      }

    #endregion
    }

  #endregion

  #region Class ObjectIdTable

  /// <summary>
  /// Maps ids to instances. Add overwrites any entry with the same id, and Find returns null for an
  /// unknown id.
  /// </summary>
  sealed class ObjectIdTable
    {
    Dictionary<long, object> _objIdGen;

    public ObjectIdTable()
      {
      _objIdGen = new Dictionary<long, object>();
      }

    public object Find( long id )
      {
      object instance;

      _objIdGen.TryGetValue( id, out instance );

      return instance;
      }

    public void Add( object instance, long id )
      {
      _objIdGen[ id ] = instance;
      }
    }

  #endregion
  }
