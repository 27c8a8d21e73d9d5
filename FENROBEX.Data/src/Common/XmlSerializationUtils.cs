/*
 * Wraps XmlSerializer for streams, writers, readers, files and strings. Every serialize path
 * validates its arguments, builds a serializer for the object's runtime type, lets an
 * IShouldSaveBeforeSerialization object prepare itself, and then writes. Every deserialize path
 * builds a serializer for T, reads and casts, then lets an IInitializeAfterDeSerialization result
 * finish its setup. Overloads without a namespace pass null, which selects a serializer with no
 * default namespace, and the file and string helpers only open and dispose the stream or reader
 * around these calls.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace FENROBEX.Data.Common
{
    public static class XmlSerializationUtils
    {
        #region Serialization

        public static void Serialize(object obj, Stream stream, string defaultNamespace)
        {
            Validate(obj, stream);

            // Using obj.GetType() rather than a declared type lets a subclass serialize with its
            // own members.
            XmlSerializer serializer = CreateSerializer(obj.GetType(), defaultNamespace);
            OnBeforeSerialized(obj);
            // Only this Stream path passes the empty prefix map, which drops the xmlns:xsi and
            // xmlns:xsd declarations XmlSerializer otherwise writes. The TextWriter and XmlWriter
            // paths keep them.
            serializer.Serialize(stream, obj, CreateDefaultNamespaces());
        }

        public static void Serialize(object obj, Stream stream)
        {
            Serialize(obj, stream, null);
        }

        public static void Serialize(object obj, TextWriter writer, string defaultNamespace)
        {
            Validate(obj, writer);

            XmlSerializer serializer = CreateSerializer(obj.GetType(), defaultNamespace);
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

            XmlSerializer serializer = CreateSerializer(obj.GetType(), defaultNamespace);
            OnBeforeSerialized(obj);
            serializer.Serialize(writer, obj);
        }

        public static void Serialize(object obj, XmlWriter writer)
        {
            Serialize(obj, writer, null);
        }

        public static void SerializeToFile(object obj, string path, string defaultNamespace)
        {
            FileInfo fi = new FileInfo(path);
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(fi.Directory.FullName))
            {
                Directory.CreateDirectory(fi.Directory.FullName);
            }
            // if file already exist, open it to override
            FileMode fileMode = System.IO.File.Exists(path) ? FileMode.Truncate : FileMode.Create;
            // Truncate empties an existing file first, so a shorter document leaves none of the
            // old bytes behind.
            using (var stream = new FileStream(path, fileMode, FileAccess.Write))
            {
                Serialize(obj, stream, defaultNamespace);
            }
        }

        public static void SerializeToFile(object obj, string path)
        {
            SerializeToFile(obj, path, null);
        }

        public static string SerializeToXmlString(object obj, string defaultNamespace)
        {
            StringBuilder stringBuilder = new StringBuilder();
            using (var stringWriter = new StringWriter(stringBuilder))
            {
                Serialize(obj, stringWriter, defaultNamespace);
                // StringWriter reports UTF-16, so the XML declaration in this string names utf-16
                // whatever encoding the text is later saved in.
                return stringBuilder.ToString();
            }
        }

        public static string SerializeToXmlString(object obj)
        {
            return SerializeToXmlString(obj, null);
        }

        #endregion Serialization

        #region Deserialization

        public static T Deserialize<T>(Stream stream, string defaultNamespace, params object[] args)
        {
            // A null stream throws ArgumentNullException before any serializer is built.
            Validate(stream);

            XmlSerializer serializer = CreateSerializer(typeof(T), defaultNamespace);
            // Malformed XML, or a root element that does not match T, surfaces as
            // InvalidOperationException from XmlSerializer.
            T result = (T)serializer.Deserialize(stream);
            // Only the stream path forwards args to the hook. The TextReader and XmlReader paths
            // call it with an empty array.
            OnAfterDeserialized(result, args);
            return result;
        }

        public static T Deserialize<T>(Stream stream)
        {
            return Deserialize<T>(stream, null);
        }

        public static T Deserialize<T>(TextReader reader, string defaultNamespace)
        {
            Validate(reader);

            XmlSerializer serializer = CreateSerializer(typeof(T), defaultNamespace);
            T result = (T)serializer.Deserialize(reader);
            OnAfterDeserialized(result);
            return result;
        }

        public static T Deserialize<T>(TextReader reader)
        {
            return Deserialize<T>(reader, null);
        }

        public static T Deserialize<T>(XmlReader reader, string defaultNamespace)
        {
            Validate(reader);

            XmlSerializer serializer = CreateSerializer(typeof(T), defaultNamespace);
            T result = (T)serializer.Deserialize(reader);
            OnAfterDeserialized(result);
            return result;
        }

        public static T Deserialize<T>(XmlReader reader)
        {
            return Deserialize<T>(reader, null);
        }

        public static T DeserializeFromFile<T>(string path, string defaultNamespace, params object[] args)
        {
            // Checked before opening, so an empty path fails with an ArgumentException naming
            // path.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("File path supplied for de-serialization from is NULL\\Empty", "path");

            // FileShare.Read lets others read the file at the same time but not write to it, and a
            // missing file throws FileNotFoundException.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // read the xml data from file
                return Deserialize<T>(stream, defaultNamespace, args);
            }
        }

        public static T DeserializeFromFile<T>(string path)
        {
            return DeserializeFromFile<T>(path, null);
        }

        public static T DeserializeFromXmlString<T>(string s, string defaultNamespace)
        {
            if (string.IsNullOrEmpty(s))
                throw new ArgumentException("String supplied for de-serialization is NULL\\Empty", "s");

            using (TextReader reader = new StringReader(s))
            {
                return Deserialize<T>(reader, defaultNamespace);
            }
        }

        public static T DeserializeFromXmlString<T>(string s)
        {
            return DeserializeFromXmlString<T>(s, null);
        }

        #endregion Deserialization

        private static void Validate(object obj, Stream stream)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("Object to be serialized is null");
            }

            Validate(stream);
        }

        /// <summary>
        /// Serves both TextWriter and XmlWriter, which is why writer is typed as object.
        /// </summary>
        private static void Validate(object obj, object writer)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("Object to be serialized is null");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("Writer to be serialized into is null");
            }
        }

        private static void Validate(object stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("Stream to be serialized into is null");
            }
        }

        private static XmlSerializerNamespaces CreateDefaultNamespaces()
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace tells XmlSerializer to emit no
            // namespace declarations of its own.
            namespaces.Add(string.Empty, string.Empty);
            return namespaces;
        }

        private static void OnAfterDeserialized(object obj, params object[] args)
        {
            // A result that is null or lacks the interface is returned as it is.
            IInitializeAfterDeSerialization item = obj as IInitializeAfterDeSerialization;
            if (item != null)
            {
                item.InitializeAfterDeSerialization(args);
            }
        }

        private static void OnBeforeSerialized(object obj)
        {
            IShouldSaveBeforeSerialization item = obj as IShouldSaveBeforeSerialization;
            if (item != null)
            {
                item.SaveBeforeSerialization();
            }
        }

        private static XmlSerializer CreateSerializer(Type type, string defaultNamespace)
        {
            // A non-empty defaultNamespace becomes the namespace of every element that does not
            // set its own.
            if (string.IsNullOrEmpty(defaultNamespace))
            {
                return new XmlSerializer(type);
            }
            else
            {
                return new XmlSerializer(type, defaultNamespace);
            }
        }
    }
}
