using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace FENROBEX.Server.Common.Xml
{
    /// <summary>
    /// Utility class with methods to serialize and de-serialize objects to and from XML.
    /// </summary>
    public static class XmlSerializationUtils
    {
        #region Serialize methods

        /// <summary>
        /// Serializes the object to the given stream.
        /// </summary>
        /// <remarks>
        /// <para>If an exception occurs, the stream is not closed.</para>
        /// <para>
        /// Uses UTF8 encoding. As in, writes the XML info with the stream encoding denoted as UTF8.
        /// This does not modify the object. In other words, if the source object is not itself UTF8 encoded,
        /// it will remain with that encoding despite this method writing the serialized XML as UTF8.
        /// </para>
        /// </remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="stream">Stream to serialize into.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        public static void Serialize(object obj, Stream stream, string defaultNamespace)
        {
            // Arguments are checked before the serializer is built, so a null object fails with
            // ArgumentNullException instead of a NullReferenceException from obj.GetType().
            Validate(obj, stream);

            // The serializer is built from the runtime type, not the declared one, so a derived
            // instance is written with its own members. Building it throws
            // InvalidOperationException for a type XmlSerializer cannot handle, and the
            // pre-serialization hook is then never called.
            XmlSerializer serializer = CreateSerializer(obj.GetType(), defaultNamespace);

            // allow any pre-serialization processing
            OnBeforeSerialized(obj);

            // serialize the object to the stream
            serializer.Serialize(stream, obj);
        }

        /// <summary>
        /// Serializes the object to the given stream.
        /// </summary>
        /// <remarks>If an exception occurs, the stream is not closed.</remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="stream">Stream to serialize into.</param>
        public static void Serialize(object obj, Stream stream)
        {
            // A null namespace makes CreateSerializer use the type's own XML namespace.
            Serialize(obj, stream, null);
        }

        /// <summary>
        /// Serializes the object using a writer.
        /// </summary>
        /// <remarks>If an exception occurs, the writer is not closed.</remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="writer">Writer to serialize into.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        public static void Serialize(object obj, TextWriter writer, string defaultNamespace)
        {
            // The same validation covers TextWriter and XmlWriter, because the writer is checked
            // only for null.
            Validate(obj, writer);

            XmlSerializer serializer = CreateSerializer(obj.GetType(), defaultNamespace);

            // allow any pre-serialization processing
            OnBeforeSerialized(obj);

            // serialize the object to the TextWriter
            serializer.Serialize(writer, obj);
        }

        /// <summary>
        /// Serializes the object using a writer.
        /// </summary>
        /// <remarks>If an exception occurs, the writer is not closed.</remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="writer">Writer to serialize into.</param>
        public static void Serialize(object obj, TextWriter writer)
        {
            Serialize(obj, writer, null);
        }

        /// <summary>
        /// Serializes the object using an <see cref="XmlWriter"/>.
        /// </summary>
        /// <remarks>If an exception occurs, the writer is not closed.</remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="writer">Writer to serialize into.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        public static void Serialize(object obj, XmlWriter writer, string defaultNamespace)
        {
            // Validation happens first, so a null object or writer never reaches serializer
            // construction.
            Validate(obj, writer);

            XmlSerializer serializer = CreateSerializer(obj.GetType(), defaultNamespace);

            // allow any pre-serialization processing
            OnBeforeSerialized(obj);

            // serialize the object to the XmlWriter
            serializer.Serialize(writer, obj);
        }

        /// <summary>
        /// Serializes the object using an <see cref="XmlWriter"/>.
        /// </summary>
        /// <remarks>If an exception occurs, the writer is not closed.</remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="writer">Writer to serialize into.</param>
        public static void Serialize(object obj, XmlWriter writer)
        {
            Serialize(obj, writer, null);
        }
        #endregion

        #region SerializeToFile methods

        /// <summary>
        /// Serializes the object to a file.
        /// </summary>
        /// <remarks>If the file already exists, it is overwritten.</remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="path">Path to file.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        public static void SerializeToFile(object obj, string path, string defaultNamespace)
        {
            // truncate an existing file, otherwise create a new one
            FileMode mode = File.Exists(path) ? FileMode.Truncate : FileMode.Create;

            // Unlike the stream overloads, this method owns the stream, and the using block closes
            // the file even when serialization throws.
            using (FileStream stream = new FileStream(path, mode, FileAccess.Write))
            {
                Serialize(obj, stream, defaultNamespace);
            }
        }

        /// <summary>
        /// Serializes the object to a file.
        /// </summary>
        /// <remarks>If the file already exists, it is overwritten.</remarks>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="path">Path to file.</param>
        public static void SerializeToFile(object obj, string path)
        {
            SerializeToFile(obj, path, null);
        }

        /// <summary>
        /// Serializes the object into an XML string.
        /// </summary>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        /// <returns>Serialized XML.</returns>
        public static string SerializeToXmlString(object obj, string defaultNamespace)
        {
            // StringWriter reports UTF-16 as its encoding, so the XML declaration in the returned
            // string says utf-16, not utf-8.
            StringBuilder sb = new StringBuilder();

            using (StringWriter textWriter = new StringWriter(sb))
            {
                Serialize(obj, textWriter, defaultNamespace);
                // The text is read from the builder before the writer is disposed at the end of
                // the using block.
                return sb.ToString();
            }
        }

        /// <summary>
        /// Serializes the object into an XML string.
        /// </summary>
        /// <param name="obj">Object to be serialized.</param>
        /// <returns>Serialized XML.</returns>
        public static string SerializeToXmlString(object obj)
        {
            return SerializeToXmlString(obj, null);
        }
        #endregion

        #region Deserialize methods

        /// <summary>
        /// De-serializes into an object from the given stream.
        /// </summary>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <remarks>If an exception occurs, the stream is not closed.</remarks>
        /// <param name="stream">Stream to de-serialize from.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        /// <param name="args">Arguments to be passed to <see cref="IInitializeAfterDeSerialization"/>.</param>
        /// <returns>De-serialized object.</returns>
        public static T Deserialize<T>(Stream stream, string defaultNamespace, params object[] args)
        {
            // Only null is rejected here. An empty or malformed stream surfaces as
            // InvalidOperationException from XmlSerializer.Deserialize.
            Validate(stream);

            XmlSerializer serializer = CreateSerializer(typeof(T), defaultNamespace);

            // The serializer is built for typeof(T), so the result is either a T or null, and the
            // cast only fails if it is null and T is a value type.
            T obj = (T) serializer.Deserialize(stream);
            // The hook runs only after the whole object graph has been read, so
            // InitializeAfterDeSerialization can rely on every member being set. The args are
            // passed through unchanged.
            OnAfterDeserialized(obj, args);

            return obj;
        }

        /// <summary>
        /// De-serializes into an object from the given stream.
        /// </summary>
        /// <remarks>If an exception occurs, the stream is not closed.</remarks>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <param name="stream">Stream to de-serialize from.</param>
        /// <returns>De-serialized object.</returns>
        public static T Deserialize<T>(Stream stream)
        {
            return Deserialize<T>(stream, null);
        }

        /// <summary>
        /// De-serializes into an object from a <see cref="TextReader"/>.
        /// </summary>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <remarks>If an exception occurs, the reader is not closed.</remarks>
        /// <param name="reader">Reader to de-serialize from.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        /// <returns>De-serialized object.</returns>
        public static T Deserialize<T>(TextReader reader, string defaultNamespace)
        {
            Validate(reader);

            XmlSerializer serializer = CreateSerializer(typeof(T), defaultNamespace);

            // The hook is called with an empty argument array here, since this overload takes no
            // args.
            T obj = (T) serializer.Deserialize(reader);
            OnAfterDeserialized(obj);

            return obj;
        }

        /// <summary>
        /// De-serializes into an object from a <see cref="TextReader"/>.
        /// </summary>
        /// <remarks>If an exception occurs, the reader is not closed.</remarks>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <param name="reader">Reader to de-serialize from.</param>
        /// <returns>De-serialized object.</returns>
        public static T Deserialize<T>(TextReader reader)
        {
            return Deserialize<T>(reader, null);
        }

        /// <summary>
        /// De-serializes into an object from a <see cref="XmlReader"/>.
        /// </summary>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <remarks>If an exception occurs, the reader is not closed.</remarks>
        /// <param name="reader">Reader to de-serialize from.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        /// <returns>De-serialized object.</returns>
        public static T Deserialize<T>(XmlReader reader, string defaultNamespace)
        {
            Validate(reader);

            XmlSerializer serializer = CreateSerializer(typeof(T), defaultNamespace);

            // Reading starts at the reader's current position, so a reader already moved past the
            // root element fails to deserialize.
            T obj = (T) serializer.Deserialize(reader);
            OnAfterDeserialized(obj);

            return obj;
        }

        /// <summary>
        /// De-serializes into an object from a <see cref="XmlReader"/>.
        /// </summary>
        /// <remarks>If an exception occurs, the reader is not closed.</remarks>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <param name="reader">Reader to de-serialize from.</param>
        /// <returns>De-serialized object.</returns>
        public static T Deserialize<T>(XmlReader reader)
        {
            return Deserialize<T>(reader, null);
        }
        #endregion

        #region DeserializeFromFile methods

        /// <summary>
        /// De-serializes an object from a file.
        /// </summary>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <param name="path">Path to file.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        /// <param name="args">Arguments to be passed to <see cref="IInitializeAfterDeSerialization"/>.</param>
        /// <returns>De-serialized object.</returns>
        public static T DeserializeFromFile<T>(string path, string defaultNamespace, params object[] args)
        {
            // This check runs before opening the file, so a null or empty path never reaches
            // FileStream.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("path", "File path supplied for de-serialization from is NULL\\Empty");
            }

            // FileShare.Read lets other readers open the file at the same time but blocks writers.
            // FileMode.Open throws FileNotFoundException for a missing file instead of creating
            // one.
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Deserialize<T>(fileStream, defaultNamespace, args);
            }
        }

        /// <summary>
        /// De-serializes an object from a file.
        /// </summary>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <param name="path">Path to file.</param>
        /// <returns>De-serialized object.</returns>
        public static T DeserializeFromFile<T>(string path)
        {
            return DeserializeFromFile<T>(path, null);
        }

        /// <summary>
        /// De-serializes an object from an XML string.
        /// </summary>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <param name="s">String containing XML.</param>
        /// <param name="defaultNamespace">Default XML namespace.</param>
        /// <returns>De-serialized object.</returns>
        public static T DeserializeFromXmlString<T>(string s, string defaultNamespace)
        {
            // A null or empty string is rejected before parsing, which gives a clearer error than
            // the XML parser would.
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentException("s", "String supplied for de-serialization is NULL\\Empty");
            }

            using (TextReader textReader = new StringReader(s))
            {
                return Deserialize<T>(textReader, defaultNamespace);
            }
        }

        /// <summary>
        /// De-serializes an object from an XML string.
        /// </summary>
        /// <typeparam name="T">The type of object to de-serialize into.</typeparam>
        /// <param name="s">String containing XML.</param>
        /// <returns>De-serialized object.</returns>
        public static T DeserializeFromXmlString<T>(string s)
        {
            return DeserializeFromXmlString<T>(s, null);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Validates the serialization parameters and throws if invariants 
        /// are broken.
        /// </summary>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="stream">Stream to serialize into/FROM.</param>
        private static void Validate(object obj, Stream stream)
        {
            // This check runs before the stream check, so a call where both are null reports the
            // object.
            if (obj == null)
            {
                throw new ArgumentNullException("Object to be serialized is null");
            }

            Validate(stream);
        }

        /// <summary>
        /// Validates the serialization parameters and throws if invariants 
        /// are broken.
        /// </summary>
        /// <param name="obj">Object to be serialized.</param>
        /// <param name="writer">Writer to serialize into. Can be used for <see cref="TextWriter"/> or <see cref="XmlWriter"/>.</param>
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

        /// <summary>
        /// Validates the de-serialization parameters and throws if invariants 
        /// are broken.
        /// </summary>
        /// <param name="stream">Stream to de-serialize from.</param>
        private static void Validate(object stream)
        {
            // Shared by every deserialize overload, so any reader or stream type passes as long as
            // it is not null.
            if (stream == null)
            {
                throw new ArgumentNullException("Stream to be serialized into is null");
            }
        }

        /// <summary>
        /// Creates default namespaces for the serializer to use to avoid having it
        /// add them at runtime.
        /// </summary>
        /// <returns>An empty default namespace.</returns>
        private static XmlSerializerNamespaces CreateDefaultNamespaces()
        {
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding xsi
            // and xsd declarations to the root element when this is passed to Serialize.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            return ns;
        }

        /// <summary>
        /// Performs interface initializations, if needed.
        /// </summary>
        /// <param name="obj">Object to initialize.</param>
        /// <param name="args">Arguments to pass to initialization.</param>
        private static void OnAfterDeserialized(object obj, params object[] args)
        {
            // A null result fails the type test, so deserializing an empty object never calls the
            // hook.
            if (obj is IInitializeAfterDeSerialization)
                ((IInitializeAfterDeSerialization) obj).InitializeAfterDeSerialization(args);
        }

        /// <summary>
        /// Performs interface pre-serialization initializations, if needed.
        /// </summary>
        /// <param name="obj">Object to initialize.</param>
        private static void OnBeforeSerialized(object obj)
        {
            // Only objects that implement the interface are touched. All other objects are
            // serialized exactly as they are.
            if (obj is IShouldSaveBeforeSerialization)
                ((IShouldSaveBeforeSerialization) obj).SaveBeforeSerialization();
        }

        /// <summary>
        /// Creates a XmlSerializer for the given type, using the default namespace if one is supplied.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="defaultNamespace">The default namespace.</param>
        /// <returns>The serializer.</returns>
        [System.Diagnostics.DebuggerStepThrough]
        private static XmlSerializer CreateSerializer(Type type, string defaultNamespace)
        {
            // An empty namespace is treated the same as null, so passing "" never sets an empty
            // default namespace on the serializer.
            return string.IsNullOrEmpty(defaultNamespace) ? new XmlSerializer(type) : new XmlSerializer(type, defaultNamespace);
        }
        #endregion
    }
}
