/*
 * Provides reflection helpers and two IPersistBase-style persisters for the persistence code.
 * TypeHelper resolves type names and builds empty instances in three tiers: an optional
 * create-object handler, then a public parameterless constructor, then zero-length arrays. It also
 * clears or fills collections through IList or, failing that, a public Clear or Add method found
 * by name. InMemoryPersister answers IPersistBase calls with no backing store, giving back the
 * caller's old or empty values while visiting each object once per hash code. PersistBase holds
 * the flags, file contents and version, culture and create-object handler shared by persistence
 * classes, and maps TypeCode values to types.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections;
using System.Globalization;
using DravoTec.Designer.Internal;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer 
{
    internal static class TypeHelper 
    {
        /// <summary>
        /// Holds the result of GetCachedBytes: null until the first call, then the same array
        /// instance goes to every caller, so a caller that writes into it changes what later
        /// callers see.
        /// </summary>
        private static byte[] pubkey;

        //strong name key
        public static byte[] GetCachedBytes() {
            if (pubkey == null) {
                string hex = "a1878e2052c08dce";
                // Each two-character pair becomes one byte, so the array is half the string's
                // length; integer division means an odd trailing character would be dropped.
                byte[] bytes = new byte[hex.Length / 2];
                for (int index = 0; index < bytes.Length; index++) {
                    bytes[index] = byte.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                pubkey = bytes;
            }
            return pubkey;
        }

        /// <summary>
        /// Searches only the given assembly. When that fails, the only names rescued are
        /// System.Int32[] and System.Double[], whose types live in the core library rather than in
        /// that assembly; every other miss returns null.
        /// </summary>
        public static Type ResolveType(Assembly assembly, string typeName) 
        {
            Type t = assembly.GetType(typeName);

            if (t == null) 
            {
                if (typeName.EndsWith("[]")) 
                {
                    if (typeName.StartsWith("System.")) {
                        // Strips the 7-character "System." prefix and the 2-character "[]" suffix,
                        // e.g. "System.Int32[]" (14 characters) gives Substring(7, 5) = "Int32".
                        typeName = typeName.Substring(7, typeName.Length - 9);
                        if (typeName == "Int32")
                            return typeof(int[]);
                        if (typeName == "Double")
                            return typeof(double[]);
                    }
                }
                return null;
            }

            return t;
        }


        /// <summary>
        /// Returns null when no tier applies, e.g. a class whose constructors all take arguments
        /// and that is not an array type.
        /// </summary>
        public static object CreateSerializedObject(Type type, EventHandler createObjectDelegate,
            System.Reflection.Assembly mainAssembly)
        {
            if (createObjectDelegate != null) {
				// give a chance to the designer to create the object 
                DravoTec.Designer.Internal.CreateSerializedObjectEventArgs e = new DravoTec.Designer.Internal.CreateSerializedObjectEventArgs(type, mainAssembly);
                // The sender is null. The handler answers by setting e.Object, and leaving it null
                // lets the default construction below run.
                createObjectDelegate(null, e);
                object data = e.Object;
                if (data != null)
                    return data;
            }

            // Only a public instance constructor with no parameters qualifies. Array types have
            // none, so they fall through to the array handling below.
            var c = type.GetConstructor(BindingFlags.Public | BindingFlags.Instance,
                null, Type.EmptyTypes, null);
            if (c != null) 
                return c.Invoke(BindingFlags.Default, null, new object[0], null);

            string typeName = type.FullName;

            if (typeName.EndsWith("[]")) {
                // E.g. "Shapes.Node[]" becomes "Shapes.Node", which is then looked up in the array
                // type's own assembly.
                typeName = typeName.Substring(0, typeName.Length - 2);
                // special arrays
                if (typeName.StartsWith("System.")) {
                    if (typeName == "System.Int32")
                        return new int[0];
                    if (typeName == "System.Double")
                        return new double[0];
                }
                // create array of element type
                Type elementType = type.Assembly.GetType(typeName);
                // The result has length zero, so the caller gets an empty container rather than
                // null.
                if (elementType != null)
                    return (Array.CreateInstance(elementType, 0));
            }
            return null;
        }

		public static Assembly LoadAssembly(string path, bool check)
		{
            return Assembly.Load(path);
		}

		public static string GetAssemblyFullName(Assembly assembly, bool files)
		{
			return assembly.FullName;
		}

        public static string NormalizeName(string path)
        {
            return path;
        }

		public static Type ResolveBindingType(Type type, object data, Assembly assembly, string typeName, string typeId)
		{
			return type;
		}

        /// <summary>
        /// Always throws, using the type's ToString text as the message, so it never returns
        /// normally.
        /// </summary>
        public static void ThrowTypeLoadError(Type type) {
            throw new System.TypeLoadException(type.ToString());
        }

        /// <summary>
        /// This method search for a Clear method and invoke it if found
        /// </summary>
        static internal bool TryClearCollection(object collection)
        {
            // if IList is available, use it since it is more efficient
            var list = collection as IList;
            // Arrays also implement IList; for them Clear resets the elements to their default
            // values instead of shortening the array.
            if (list != null) {
                list.Clear();
                return true;
            } 
            
            // Looks up the method by name only. A null collection throws NullReferenceException
            // here, because the as-cast above yields null rather than throwing, and a type with
            // several public Clear overloads makes GetMethod throw AmbiguousMatchException.
            var clear = collection.GetType().GetMethod("Clear");
            if (clear == null)
                return false;
            // Invoked with no arguments, so a Clear method that requires parameters makes Invoke
            // throw rather than this method returning false.
            clear.Invoke(collection, BindingFlags.Default, null, new object[0], null);
            return true;
        }


        static internal bool TryAddToCollection(object collection, object item)
        {
            // if IList is available, use it since it is more efficient
            var list = collection as IList;
            if (list != null) {
                // Arrays are fixed-size IList implementations, so for them Add throws
                // NotSupportedException instead of this method returning false.
                list.Add(item);
                return true;
            }

            // Reached by collections such as HashSet<T>, which have a public Add but do not
            // implement IList; the item is passed as the single argument.
            var add = collection.GetType().GetMethod("Add");
            if (add == null)
                return false;
            add.Invoke(collection, BindingFlags.Default, null, new object[]{item}, null);
            return true;
        }


        internal static string UiToolkitName() {
            return "WinForms";
        }

        /// <summary>
        /// Any CLR primitive counts, including IntPtr and UIntPtr, as do string, Color and Point.
        /// Decimal, DateTime and enum types are neither primitive nor listed, so they return false.
        /// </summary>
        internal static bool IsSimpleType(Type type) {
            if (type == typeof(int) ||
				type == typeof(uint) ||
				type == typeof(long) ||
				type == typeof(ulong) ||
				type == typeof(float) ||
				type == typeof(double) ||
				type == typeof(byte) ||
				type == typeof(sbyte) ||
				type == typeof(short) ||
				type == typeof(ushort) ||
				type == typeof(bool) ||
				type == typeof(char) ||
				type == typeof(System.Drawing.Color) ||
				type == typeof(string) ||
                type == typeof(System.Drawing.Point) ||
                type.IsPrimitive) {
                return true;
            }
            return false;
        }
    }

	/// <summary>
	/// Behaves as a persister with no backing store. The numeric and bool overloads hand back the
	/// caller's old value, Color, Point and Font are reset to empty, and Start, CanSerialize and
	/// OpenElement report success, so IPersistBase code runs unchanged while nothing is read.
	/// ProductInfo.ReadMachineConfiguration returns one when the registry persister fails to start.
	/// </summary>
	internal sealed class InMemoryPersister : IPersistBase
	{
        /// <summary>
        /// Only the string overload tests these flags, checking for KeepOldValues.
        /// </summary>
        private PersFlags fs;
        private int fc;
        private int fv;

        /// <summary>
        /// Culture to be used when serializing the current object graph
        /// </summary>
        private System.Globalization.CultureInfo culture;
        /// <summary>
        /// Records the objects Serialize(object) has already visited, keyed by their GetHashCode
        /// value.
        /// </summary>
        private ObjectIdTable cacher;

        internal InMemoryPersister(PersFlags inflags) {
            culture = System.Globalization.CultureInfo.InvariantCulture;
            fs = inflags;
            cacher = new ObjectIdTable();
        }

        public bool Serialize(string s, ref bool val, bool oldVal) {
            // The value is replaced by oldVal, so a read through this persister yields whatever
            // default the caller passed in.
            val = oldVal;
            return true;
        }

        bool IPersistBase.Serialize(string elementName, ref int val, int oldVal) {
            val = oldVal;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref short val, short oldVal) {
            val = oldVal;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref double val, double oldVal) {
            val = oldVal;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref float val, float oldVal) {
            val = oldVal;
            return true;
        }

        public bool Serialize(string name, ref string val) {
            // Without KeepOldValues the string is cleared to null; with it the caller's value
            // survives, which is the mode ProductInfo uses.
            if ((fs & PersFlags.KeepOldValues) == 0)
                val = null;

            return true;
        }

        bool IPersistBase.Serialize(string name, ref System.Drawing.Color val) {
            // Unlike the numeric overloads, Color, Point and Font ignore the caller's value and
            // come back empty.
            val = System.Drawing.Color.Empty;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref System.Drawing.Point val) {
            val = System.Drawing.Point.Empty;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref System.Drawing.Font font) {
            font = null;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref System.Drawing.Image image) {
            // The image is left exactly as the caller passed it.
            return true;
        }

        public Enum SerializeEnum(string name, Enum val, Enum oldValue) {
            return oldValue;
        }

        Enum IPersistBase.Serialize(string name, Enum val, Enum oldValue) {
            // Returns oldValue, matching the numeric overloads.
            return SerializeEnum(name, val, oldValue);
        }

        public object Serialize(string s, object obj, string memberName, ObjFlags flags) {
            // When obj is null, both branches return null, so no instance is created here,
            // collection or not.
            if (obj == null) { //creation of instance
                if ((flags & ObjFlags.Collection) != 0) { //collection
                    return null;
                }
                return obj;
            }

            // A non-null Find result means this hash code was already registered; the stored
            // object is returned without being walked again.
            object old = cacher.Find((long)obj.GetHashCode());

            if (old != null)
                return old;

            if ((flags & ObjFlags.Collection) != 0) {
                var list = obj as System.Collections.IEnumerable;
                if (list != null) {
                    // Each element is visited with ObjFlags.None and no member name, so a nested
                    // collection is not enumerated itself but still reaches IPersistable.Serialize
                    // if it implements that interface.
                    foreach (var item in list)
                        Serialize(s, item, null, ObjFlags.None);
                }
            }

            // Registration comes before the IPersistable.Serialize call below, so if that call
            // leads back to this same object, the lookup above returns it and the recursion stops.
            cacher.Add(obj, (long)obj.GetHashCode());

            IPersistable goForPersist = obj as IPersistable;
            if (goForPersist != null) {
                goForPersist.Serialize(false, this);
            }

            return obj;
        }

        PersFlags IPersistBase.Flags {
            get { return fs; }
            set { fs = value; }
        }

        int IPersistBase.FileContents {
            get { return fc; }
            set { fc = value; }
        }

        int IPersistBase.FileVersion {
            get { return fv; }
            set { fv = value; }
        }

        System.Globalization.CultureInfo IPersistBase.Culture {
            get { return culture; }
            // Assignments are discarded; Culture always reports the InvariantCulture set in the
            // constructor.
            set { }
        }

        public bool Start(object obj, string nameSpace, PersFlags inFlags) {
            return true;
        }

        public void Dispose() {
        }

        public bool CanSerialize(string name) {
            return true;
        }

        EventHandler IPersistBase.CreateObjectDelegate {
            // Always null, and the setter ignores its value, so this persister never offers a
            // create-object handler.
            get { return null; }
            set { }
        }

        public bool OpenElement(string name) {
            return true;
        }

        public void CloseElement() {
        }
    }

    /// <summary>
    /// Root of all persistence classes
    /// </summary>
    internal class PersistBase
    {
        #region Constants

        protected const long ZeroValue = 0x00000000;

        protected const byte OptionOne = 0x01;
        protected const byte OptionZero = 0x00;
        protected const byte ModeZero = 0x00;
        protected const byte ModeOne = 0x01;
        protected const byte ModeTwo = 0x02;
        protected const byte ModeThree = 0x03;

        protected const byte StateZero = 0x00;
        protected const byte StateOne = 0x01;
        protected const byte StateTwo = 0x02;
        protected const byte StateThree = 0x03;
        protected const byte StateFour = 0x04;
        protected const byte StateFive = 0x05;

        protected const byte LevelZero = 0x00;
        protected const byte LevelOne = 0x01;
        protected const byte LevelFour = 0x04;

        #endregion

        /// <summary>
        /// Persistence flags
        /// </summary>
        protected PersFlags flagsValue;
        /// <summary>
        /// Contents of a binary file being deserialized
        /// </summary>
        protected int fileContentsValue;
        /// <summary>
        /// Version of a binary file being deserialized
        /// </summary>
        protected int fileVersionValue;

        /// <summary>
        /// Culture to be used when serializing the current object graph
        /// </summary>
        protected System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture;

        protected EventHandler createObjectHandler;

        public PersFlags Flags {
            get { return flagsValue; }
            set { flagsValue = value; }
        }

        public int FileContents {
            get { return fileContentsValue; }
            set { fileContentsValue = value; }
        }

        public int FileVersion {
            get { return fileVersionValue; }
            set { fileVersionValue = value; }
        }

        /// <summary>
        /// Culture to be used when serializing the current object graph
        /// </summary>
        public System.Globalization.CultureInfo Culture {
            get { return cultureInfo; }
            // Assigned cultures are dropped, so cultureInfo keeps its initial InvariantCulture
            // unless a subclass writes the protected field directly.
            set { }
        }

        public EventHandler CreateObjectDelegate {
            get { return createObjectHandler; }
            set { createObjectHandler = value; }
        }

        /// <summary>
        /// OpenElement always succeeds and CloseElement does nothing, so element nesting has no
        /// effect unless a subclass hides these members.
        /// </summary>
        public bool OpenElement(string name) {
            return true;
        }
        public void CloseElement() {
        }

        /// <summary>
        /// Maps a TypeCode to its type. Codes not listed return null.
        /// </summary>
        protected static Type GetTypeFromTypeCode(TypeCode c) {
            // E.g. TypeCode.String, SByte, UInt16, UInt32 and UInt64 fall through to null,
            // although Char and Byte are mapped.
            switch (c) {
            case TypeCode.Boolean:
                return typeof(bool);
            case TypeCode.Char:
                return typeof(char);
            case TypeCode.Byte: 
                return typeof(byte);
            case TypeCode.Int16:
                return typeof(short);
            case TypeCode.Int32:
                return typeof(int);
            case TypeCode.Int64:
                return typeof(long);
            case TypeCode.Single:
                return typeof(float);
            case TypeCode.Double:
                return typeof(double);
            case TypeCode.Decimal:
                return typeof(Decimal);
            case TypeCode.DateTime:
                return typeof(DateTime);
            }
            return null;
        }
    }

}
