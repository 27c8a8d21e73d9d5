/*
 * Maps serialized type and assembly names back to live types and builds objects for a chart
 * serializer. LoadAssembly and ReplaceProductNamespace rewrite the first segment after "DravoTec."
 * to "WebForms" and attach the token from GetPublicKeyToken before loading. ResolveType, FindType
 * and CreateInstance turn names into types and then instances, falling back to int[] and double[]
 * for "System." array names. ClearCollection and AddToCollection fill collections that may not
 * implement IList. SerializerStub runs an object graph's own Serialize code while handing back
 * defaults, and PersistBase2 holds persistence settings and a TypeCode-to-Type table.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using DravoTec.WebForms.Galleries;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
    internal static class TypeHelper
    {
        /// <summary>
        /// Lazily filled cache for GetPublicKeyToken; it stays null until the first call, and the
        /// same array is returned after that.
        /// </summary>
        private static byte[] publicKeyToken;

        [SpecialName]
        public static byte[] GetPublicKeyToken()
        {
            // Two threads making the first call at once may each parse the string, and the second
            // assignment then replaces the first array.
            if (TypeHelper.publicKeyToken == null)
            {
                string s = "a1878e2052c08dce";
                // Each byte comes from two hex characters, so the array is half the string's
                // length.
                byte[] array = new byte[s.Length / 2];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = byte.Parse(s.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                TypeHelper.publicKeyToken = array;
            }
            return TypeHelper.publicKeyToken;
        }

        public static Type ResolveType(Assembly assembly, string typeName)
        {
            // A direct lookup in the given assembly wins. The array fallback below is used only
            // when that lookup fails.
            Type type = assembly.GetType(typeName);
            if (type != null)
            {
                return type;
            }
            // For "System.Int32[]" (14 characters), Substring(7, 14 - 9) skips the 7-character
            // "System." and drops the trailing "[]", leaving "Int32". Only Int32 and Double are
            // mapped; any other element type returns null.
            if (typeName.EndsWith("[]") && typeName.StartsWith("System."))
            {
                typeName = typeName.Substring(7, typeName.Length - 9);
                if (typeName == "Int32")
                {
                    return typeof(int[]);
                }
                if (typeName == "Double")
                {
                    return typeof(double[]);
                }
            }
            return null;
        }

        public static object CreateInstance(Type type, EventHandler createObject, Assembly assembly)
        {
            // A subscriber to createObject gets the first chance to supply the instance. If it
            // leaves Object null, construction falls through to reflection.
            if (createObject != null)
            {
                CreateSerializedObjectEventArgs createSerializedObjectEventArgs = new CreateSerializedObjectEventArgs(type, assembly);
                createObject(null, createSerializedObjectEventArgs);
                object result = createSerializedObjectEventArgs.Object;
                if (result != null)
                {
                    return result;
                }
            }
            // Only a public instance constructor with no parameters is accepted. Arrays have none,
            // so they reach the name-based branch below.
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
            if (constructor != null)
            {
                return constructor.Invoke(BindingFlags.Default, null, new object[0], null);
            }
            string text = type.FullName;
            // Non-array types without a usable constructor give null rather than an exception.
            if (!text.EndsWith("[]"))
            {
                return null;
            }
            // "System.Double[]" becomes "System.Double" here and yields an empty double[]. Other
            // element types are looked up in the array type's own assembly, and the result is an
            // empty array of that type.
            text = text.Substring(0, text.Length - 2);
            if (text.StartsWith("System."))
            {
                if (text == "System.Int32")
                {
                    return new int[0];
                }
                if (text == "System.Double")
                {
                    return new double[0];
                }
            }
            Type elementType = type.Assembly.GetType(text);
            if (elementType == null)
            {
                return null;
            }
            return Array.CreateInstance(elementType, 0);
        }

        public static void ThrowSerializeClassError(Type type)
        {
            throw new TypeLoadException(Chart.FormatResource("ErrSerializeClass", new object[]
            {
                type.ToString()
            }));
        }

        public static Type FindType(Type type, object instance, Assembly assembly, string typeName, string namespaceName)
        {
            // Fallback search list: the assemblies and namespaces of Bar and IGalleryType are
            // tried in this order after the caller's assembly.
            Type[] array = new Type[]
            {
                typeof(Bar),
                typeof(IGalleryType)
            };
            int i = array.Length;
            int j = 0;
            // "$" is turned into "+", the separator reflection uses for nested type names.
            typeName = typeName.Replace("$", "+");
            // namespaceName and typeName are joined with no separator added, so any dot must
            // already be part of one of them.
            type = assembly.GetType(namespaceName + typeName);
            while (j < i && type == null)
            {
                assembly = array[j].Assembly;
                namespaceName = array[j].Namespace;
                j++;
                type = assembly.GetType(namespaceName + typeName);
            }
            // When no assembly knows the name, the runtime type of the given instance is used. If
            // instance is null, the result is null.
            if (type == null && instance != null)
            {
                type = instance.GetType();
            }
            return type;
        }

        public static Assembly LoadAssembly(string assemblyName, bool fullName)
        {
            // Only the part before the first comma (the simple name) is compared and rewritten.
            // The rest of a full name, such as version or culture, is kept only when fullName is
            // true.
            int num = assemblyName.IndexOf(',');
            string text = assemblyName;
            if (num != -1)
            {
                text = assemblyName.Substring(0, num);
            }
            // mscorlib and System.Drawing are not loaded by name. The already loaded assemblies of
            // int and Color are returned instead.
            if (text == "mscorlib")
            {
                return typeof(int).Assembly;
            }
            if (text == "System.Drawing")
            {
                return typeof(Color).Assembly;
            }
            text = TypeHelper.ReplaceProductNamespace(text);
            if (fullName && num != -1)
            {
                assemblyName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", text, assemblyName.Substring(num));
            }
            else
            {
                assemblyName = text;
            }
            // The token is set on the parsed AssemblyName, so the value from GetPublicKeyToken is
            // the one used for Assembly.Load whatever the string carried. A failed load surfaces
            // as Assembly.Load's exception.
            AssemblyName name = new AssemblyName(assemblyName);
            name.SetPublicKeyToken(TypeHelper.GetPublicKeyToken());
            return Assembly.Load(name);
        }

        public static string GetAssemblyName(Assembly assembly, bool fullName)
        {
            string name = assembly.FullName;
            // With fullName false, "Name, Version=..., Culture=..." is cut to "Name". A name with
            // no comma is returned whole.
            if (!fullName)
            {
                int num = name.IndexOf(',');
                if (num != -1)
                {
                    name = name.Substring(0, num);
                }
            }
            return name;
        }

        public static string NormalizeTypeName(string typeName)
        {
            return TypeHelper.ReplaceProductNamespace(typeName);
        }

        /// <summary>
        /// Replaces the segment right after the first "DravoTec." with the namespace from
        /// GetNamespaceName; e.g. "DravoTec.X.Bar" becomes "DravoTec.WebForms.Bar". Names without a
        /// following dot are left unchanged.
        /// </summary>
        internal static string ReplaceProductNamespace(string typeName)
        {
            string prefix = "DravoTec.";
            int num = typeName.IndexOf(prefix);
            if (num >= 0)
            {
                // For "DravoTec.X.Bar", num moves to 9 and segmentEnd is 10. The one-character "X"
                // is removed and the namespace name is inserted at index 9.
                num += prefix.Length;
                int segmentEnd = typeName.IndexOf('.', num);
                if (segmentEnd >= 0)
                {
                    typeName = typeName.Remove(num, segmentEnd - num);
                    typeName = typeName.Insert(num, TypeHelper.GetNamespaceName());
                }
            }
            return typeName;
        }

        internal static bool ClearCollection(object collection)
        {
            // IList is used directly when available. Other types need a public method named
            // "Clear" found by reflection.
            IList list = collection as IList;
            if (list == null)
            {
                // GetMethod looks by name alone, so a type with more than one public Clear
                // overload makes it throw AmbiguousMatchException. A type with none returns false.
                MethodInfo method = collection.GetType().GetMethod("Clear");
                if (method != null)
                {
                    method.Invoke(collection, BindingFlags.Default, null, new object[0], null);
                    return true;
                }
                return false;
            }
            else
            {
                list.Clear();
            }
            return true;
        }

        internal static bool AddToCollection(object collection, object item)
        {
            // Same pattern as ClearCollection: IList.Add first, otherwise a reflected public "Add"
            // called with the single item.
            IList list = collection as IList;
            if (list == null)
            {
                MethodInfo method = collection.GetType().GetMethod("Add");
                if (method != null)
                {
                    // The item is passed as is. Invoke throws if its type does not match the Add
                    // parameter.
                    method.Invoke(collection, BindingFlags.Default, null, new object[]
                    {
                        item
                    }, null);
                    return true;
                }
                return false;
            }
            else
            {
                list.Add(item);
            }
            return true;
        }

        [SpecialName]
        internal static string GetNamespaceName()
        {
            return "WebForms";
        }

        internal static bool IsSimpleType(Type type)
        {
            // Decimal and DateTime are not primitive in .NET, so they return false here, as does
            // any enum.
            return type.IsPrimitive || type == typeof(string) || type == typeof(Point) || type == typeof(Color);
        }
    }

    /// <summary>
    /// Dummy class.
    /// </summary>
    /// <exclude/>
    internal sealed class SerializerStub : IPersistBase
    {
        /// <summary>
        /// Persistence flags. VerboseValues decides whether Serialize(string, ref string) keeps or
        /// nulls the string.
        /// </summary>
        private PersFlags flags;
        private int fileContents;
        private int fileVersion;
        private CultureInfo culture;
        /// <summary>
        /// Maps GetHashCode values to objects already visited, so an object reached twice is
        /// handled once and returned as the first instance stored.
        /// </summary>
        private ObjectIdTable objectTable;

        internal SerializerStub(PersFlags flags)
        {
            this.culture = CultureInfo.InvariantCulture;
            this.flags = flags;
            this.objectTable = new ObjectIdTable();
        }

        public bool Serialize(string name, ref bool value, bool defaultValue)
        {
            // Each value-typed overload overwrites the caller's field with defaultValue, so an
            // object that serializes through this stub has its members reset to their defaults.
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
        {
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
        {
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
        {
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
        {
            value = defaultValue;
            return true;
        }

        public bool Serialize(string name, ref string value)
        {
            // Without VerboseValues the string is cleared to null. With it, the caller's value is
            // left as it was.
            if ((this.flags & PersFlags.VerboseValues) == 0)
            {
                value = null;
            }
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Color value)
        {
            value = Color.Empty;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Point value)
        {
            value = Point.Empty;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Font value)
        {
            value = null;
            return true;
        }

        /// <summary>
        /// Unlike the Font overload, which nulls the value, the Image reference is left untouched.
        /// </summary>
        bool IPersistBase.Serialize(string name, ref Image value)
        {
            return true;
        }

        public Enum SerializeEnum(string name, Enum value, Enum defaultValue)
        {
            // The incoming value is ignored, and defaultValue is returned for the caller to
            // assign.
            return defaultValue;
        }

        Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
        {
            return this.SerializeEnum(name, value, defaultValue);
        }

        public object Serialize(string name, object obj, string typeName, ObjFlags objFlags)
        {
            if (obj == null)
            {
                return null;
            }
            // Lookup is by hash code, so two distinct objects with equal hash codes are treated as
            // the same entry.
            object existing = this.objectTable.GetObject((long)obj.GetHashCode());
            if (existing != null)
            {
                return existing;
            }
            // Children are walked only when DontClearChildren is set. Each element is passed with
            // Default flags, so an element's own children are not walked further.
            if ((objFlags & ObjFlags.DontClearChildren) != ObjFlags.Default)
            {
                IEnumerable enumerable = obj as IEnumerable;
                if (enumerable != null)
                {
                    IEnumerator enumerator = enumerable.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            object current = enumerator.Current;
                            this.Serialize(name, current, null, ObjFlags.Default);
                        }
                    }
                    finally
                    {
                        // Disposing the enumerator by hand matches what foreach does for
                        // IEnumerator types that also implement IDisposable.
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            // The object is registered before its own Serialize runs, so a reference cycle back to
            // it returns it from the table instead of recursing again.
            this.objectTable.SetObject(obj, (long)obj.GetHashCode());
            IPersistable persistable = obj as IPersistable;
            if (persistable != null)
            {
                // The object's own persistence code is driven against this stub, so every value it
                // reads comes from the default-returning overloads above.
                persistable.Serialize(false, this);
            }
            return obj;
        }

        PersFlags IPersistBase.Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        int IPersistBase.FileContents
        {
            get
            {
                return this.fileContents;
            }
            set
            {
                this.fileContents = value;
            }
        }

        int IPersistBase.FileVersion
        {
            get
            {
                return this.fileVersion;
            }
            set
            {
                this.fileVersion = value;
            }
        }

        /// <summary>
        /// Always reports the invariant culture set in the constructor; the setter discards the
        /// assigned value.
        /// </summary>
        CultureInfo IPersistBase.Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
            }
        }

        /// <summary>
        /// Start, CanSerialize and OpenElement accept every call by returning true, so callers
        /// never skip a section.
        /// </summary>
        public bool Start(object obj, string name, PersFlags flags)
        {
            return true;
        }

        public void Dispose()
        {
        }

        public bool CanSerialize(string name)
        {
            return true;
        }

        /// <summary>
        /// Always null. Code reading this delegate therefore falls back to reflection, as in
        /// TypeHelper.CreateInstance.
        /// </summary>
        EventHandler IPersistBase.CreateObjectDelegate
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public bool OpenElement(string name)
        {
            return true;
        }

        public void CloseElement()
        {
        }
    }

    /// <exclude/>
    internal class PersistBase2
    {
        /// <summary>
        /// Several of these constants share a value; for example, ElementKindZero and
        /// ElementKindTwo are both 0. They cannot be told apart by value, and two such constants
        /// cannot both be case labels in one switch.
        /// </summary>
        protected const long DefaultLength = 0L;
        protected const byte ElementKindOne = 1;
        protected const byte ElementKindZero = 0;
        protected const byte ElementKindTwo = 0;
        protected const byte ElementKindThree = 1;
        protected const byte ElementKindFour = 2;
        protected const byte ElementKindFive = 3;
        protected const byte ContentKindZero = 0;
        protected const byte ContentKindOne = 1;
        protected const byte ContentKindTwo = 2;
        protected const byte ContentKindThree = 3;
        protected const byte ContentKindFour = 4;
        protected const byte ContentKindFive = 5;
        protected const byte VersionKindZero = 0;
        protected const byte VersionKindOne = 1;
        protected const byte VersionKindFour = 4;
        protected PersFlags flags;
        protected int fileContents;
        protected int fileVersion;
        protected CultureInfo culture;
        /// <summary>
        /// Optional hook for creating objects during reading. Callers can pass it to
        /// TypeHelper.CreateInstance, which raises it before trying reflection.
        /// </summary>
        protected EventHandler createObjectDelegate;

        /// <summary>
        /// Settings start as the invariant culture, zeroed flags and counters, and no delegate.
        /// </summary>
        public PersistBase2()
        {
            this.culture = CultureInfo.InvariantCulture;
        }

        public PersFlags Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        public int FileContents
        {
            get
            {
                return this.fileContents;
            }
            set
            {
                this.fileContents = value;
            }
        }

        public int FileVersion
        {
            get
            {
                return this.fileVersion;
            }
            set
            {
                this.fileVersion = value;
            }
        }

        /// <summary>
        /// The setter ignores its value, so Culture stays invariant for every instance.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
            }
        }

        public EventHandler CreateObjectDelegate
        {
            get
            {
                return this.createObjectDelegate;
            }
            set
            {
                this.createObjectDelegate = value;
            }
        }

        public bool OpenElement(string name)
        {
            return true;
        }

        public void CloseElement()
        {
        }

        protected static Type GetTypeFromTypeCode(TypeCode typeCode)
        {
            // Only nine TypeCodes are mapped. String, Single, SByte, the unsigned integers, Empty,
            // Object and DBNull fall through to null; for example, TypeCode.String gives null.
            switch (typeCode)
            {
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
                case TypeCode.Double:
                    return typeof(double);
                case TypeCode.Decimal:
                    return typeof(decimal);
                case TypeCode.DateTime:
                    return typeof(DateTime);
            }
            return null;
        }
    }
}
