/*
 * Wraps XmlSerializer to save objects to, and load them from, streams, text writers and readers,
 * XML writers and readers, files and strings. Convenience overloads pass a null namespace down to
 * the full overloads, which validate arguments, build a new serializer for the object's runtime
 * type or for T, and run optional hooks: objects implementing IShouldSaveBeforeSerializationCUI
 * are called just before writing, and objects implementing IInitializeAfterDeSerializationCUI are
 * called after reading. The file and string helpers only open the underlying stream or reader and
 * delegate.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace FENROBEX.CommonUI.Utils
{
    public static class XmlSerializationUtilsCUI
    {
        public static void Serialize(object obj, Stream stream, string defaultNamespace)
        {
            Validate(obj, stream);

            // Uses obj.GetType(), so a derived object is written with its own type's shape, not
            // the declared type's.
            var serializer = CreateSerializer(obj.GetType(), defaultNamespace);
            OnBeforeSerialized(obj);
            // Only this Stream overload passes CreateDefaultNamespaces; the TextWriter and
            // XmlWriter overloads let the serializer add its default namespace declarations.
            serializer.Serialize(stream, obj, CreateDefaultNamespaces());
        }

        public static void Serialize(object obj, Stream stream)
        {
            Serialize(obj, stream, null);
        }

        public static void Serialize(object obj, TextWriter writer, string defaultNamespace)
        {
            Validate(obj, writer);

            var serializer = CreateSerializer(obj.GetType(), defaultNamespace);
            OnBeforeSerialized(obj);
            serializer.Serialize(writer, obj);
        }

        public static void Serialize(object obj, TextWriter writer)
        {
            Serialize(obj, writer, null);
        }

        public static void Serialize(object obj, XmlWriter writer, string defaultNamespace)
        {
            Validate(obj, writer);

            var serializer = CreateSerializer(obj.GetType(), defaultNamespace);
            OnBeforeSerialized(obj);
            serializer.Serialize(writer, obj);
        }

        public static void Serialize(object obj, XmlWriter writer)
        {
            Serialize(obj, writer, null);
        }

        public static void SerializeToFile(object obj, string path, string defaultNamespace)
        {
            FileInfo info = new FileInfo(path);
            // Creates any missing directories on the path before the file is opened.
            if (!Directory.Exists(info.Directory.FullName))
                Directory.CreateDirectory(info.Directory.FullName);

            // An existing file is truncated to zero length before writing, so shorter output
            // leaves no trailing bytes of the previous content.
            FileMode mode = File.Exists(path) ? FileMode.Truncate : FileMode.Create;

            using (FileStream fs = new FileStream(path, mode, FileAccess.Write))
            {
                Serialize(obj, fs, defaultNamespace);
            }
        }

        public static void SerializeToFile(object obj, string path)
        {
            SerializeToFile(obj, path, null);
        }

        public static string SerializeToXmlString(object obj, string defaultNamespace)
        {
            var builder = new System.Text.StringBuilder();

            using (var writer = new StringWriter(builder))
            {
                // StringWriter reports UTF-16, so the XML declaration in the returned string names
                // utf-16 whatever encoding the string is later saved in.
                Serialize(obj, writer, defaultNamespace);

                return builder.ToString();
            }
        }

        public static string SerializeToXmlString(object obj)
        {
            return SerializeToXmlString(obj, null);
        }

        public static T Deserialize<T>(Stream stream, string defaultNamespace, params object[] args)
        {
            Validate(stream);

            var de = CreateSerializer(typeof(T), defaultNamespace).Deserialize(stream);
            // A payload whose root element does not match T makes Deserialize throw
            // InvalidOperationException before this cast.
            var obj = (T)de;
            // Only this Stream path forwards args to InitializeAfterDeSerialization; the
            // TextReader and XmlReader paths call the hook with an empty argument array.
            OnAfterDeserialized(obj, args);
            return obj;

        }

        public static T Deserialize<T>(Stream stream)
        {
            return Deserialize<T>(stream, null);
        }

        public static T Deserialize<T>(TextReader reader, string defaultNamespace)
        {
            Validate(reader);

            var des = CreateSerializer(typeof(T), defaultNamespace).Deserialize(reader);
            var obj = (T)des;
            OnAfterDeserialized(obj);
            return obj;
        }

        public static T Deserialize<T>(TextReader reader)
        {
            return Deserialize<T>(reader, null);
        }

        public static T Deserialize<T>(XmlReader reader, string defaultNamespace)
        {
            Validate(reader);

            var des = CreateSerializer(typeof(T), defaultNamespace).Deserialize(reader);
            var obj = (T)des;
            OnAfterDeserialized(obj);
            return obj;
        }

        public static T Deserialize<T>(XmlReader reader)
        {
            return Deserialize<T>(reader, null);
        }

        public static T DeserializeFromFile<T>(string path, string defaultNamespace, params object[] args)
        {
            // A missing file is not checked here; the FileStream constructor throws
            // FileNotFoundException.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("path", "File path supplied for de-serialization from is NULL\\Empty");

            // FileShare.Read lets other readers open the file while it is being deserialized but
            // blocks writers.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Deserialize<T>(fs, defaultNamespace, args);
            }
        }

        public static T DeserializeFromFile<T>(string path)
        {
            return DeserializeFromFile<T>(path, null);
        }

        public static T DeserializeFromXmlString<T>(string s, string defaultNamespace)
        {
            // Null and empty strings are rejected up front rather than reaching the serializer.
            if (string.IsNullOrEmpty(s))
                throw new ArgumentException("s", "String supplied for de-serialization is NULL\\Empty");

            using (TextReader reader = new StringReader(s))
                return Deserialize<T>(reader, defaultNamespace);
        }

        public static T DeserializeFromXmlString<T>(string s)
        {
            return DeserializeFromXmlString<T>(s, null);
        }

        private static void Validate(object obj, Stream stream)
        {
            if (obj == null)
                throw new ArgumentNullException("Object to be serialized is null");
            Validate(stream);
        }

        /// <summary>
        /// Serves both the TextWriter and XmlWriter overloads, which bind here because neither
        /// argument is a Stream.
        /// </summary>
        private static void Validate(object obj, object writer)
        {
            if (obj == null)
                throw new ArgumentNullException("Object to be serialized is null");
            if (writer == null)
                throw new ArgumentNullException("Writer to be serialized into is null");
        }

        /// <summary>
        /// Checks the single stream, reader or writer argument for null.
        /// </summary>
        private static void Validate(object stream)
        {
            if (stream == null)
                throw new ArgumentNullException("Stream to be serialized into is null");
        }

        private static XmlSerializerNamespaces CreateDefaultNamespaces()
        {
            var namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding its
            // default xmlns:xsi and xmlns:xsd attributes.
            namespaces.Add("", "");
            return namespaces;
        }

        private static void OnAfterDeserialized(object obj, params object[] args)
        {
            var init = obj as IInitializeAfterDeSerializationCUI;
            if (init != null)
                init.InitializeAfterDeSerialization(args);
        }

        private static void OnBeforeSerialized(object obj)
        {
            var saveBeforeSerialization = obj as IShouldSaveBeforeSerializationCUI;
            if (saveBeforeSerialization != null)
                saveBeforeSerialization.SaveBeforeSerialization();
        }

        /// <summary>
        /// A new serializer is built on every call; a non-empty defaultNamespace becomes the
        /// namespace for elements that declare none.
        /// </summary>
        private static XmlSerializer CreateSerializer(Type type, string defaultNamespace)
        {
            if (string.IsNullOrEmpty(defaultNamespace))
                return new XmlSerializer(type);
            return new XmlSerializer(type, defaultNamespace);
        }
    }
}
