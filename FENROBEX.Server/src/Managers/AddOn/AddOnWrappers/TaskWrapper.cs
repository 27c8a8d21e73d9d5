/*
 * Wraps a task add-in as an ITaskFactory and describes it as XML. The base constructor activates
 * the add-in first, and this constructor then reads the TaskGroup and TaskType qualifications and
 * keeps the details text. CreateInstance, Request and Initialize forward to the add-in when one is
 * active, and otherwise return null or do nothing. Both ToString overloads write the same Task
 * element, and the second adds a list of compliances.
 */
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Common.AddOns;
using System.Xml;
using System.Text;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers
{
    public class TaskWrapper : BaseWrapper<ITaskFactory>, ITaskFactory
    {
        #region Private fields
        private string _details;
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;
        private string _configuration;
        #endregion // Private fields
        #region Constructors
        /// <summary>
        /// details is kept as given and appears as the Details element in both ToString outputs.
        /// </summary>
        public TaskWrapper(AddInToken token, string details, bool isLicenceValid, bool isEmbedded)
            : base(token, isLicenceValid, isEmbedded)
        {
            IDictionary<string, string> Qualifications;
            // Read after the base constructor has run StartAddon. A missing segment or key leaves
            // TaskGroup or TaskType null.
            if (token.QualificationData.TryGetValue(AddInSegmentType.AddIn, out Qualifications))
            {
                var group = string.Empty;
                if (Qualifications.TryGetValue("TaskGroup", out group))
                {
                    TaskGroup = group;
                }

                var type = string.Empty;
                if (Qualifications.TryGetValue("TaskType", out type))
                {
                    TaskType = type;
                }
            }

            _details = details;
        }
        #endregion // Constructors
        #region Properties

        public Version Version
        {
            get
            {
                return GetAddOnVersion();
            }
        }


        public string Details
        {
            get
            {
                return _details;
            }
        }

        #endregion // Properties
        #region Methods

        public override string ToString()
        {
            var m = new MemoryStream();

            // new UTF8Encoding() writes no byte-order mark, so the returned string starts directly
            // with the XML declaration.
            using (var textWriter = new XmlTextWriter(m, new UTF8Encoding()))
            {
                textWriter.WriteStartDocument();
                textWriter.WriteStartElement("Task");
                textWriter.WriteElementString("Group", TaskGroup);
                textWriter.WriteElementString("Code", GetAddOnCode());
                textWriter.WriteElementString("Version", Version.ToString());
                textWriter.WriteElementString("Type", TaskType);
                textWriter.WriteElementString("Details", _details);
                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
            }

            // Disposing the writer also closes m. ToArray still works on a closed MemoryStream, so
            // its bytes are copied into a new stream for reading.
            var ms = new MemoryStream(m.ToArray());

            // StreamReader decodes as UTF-8 by default, which matches the writer's encoding.
            var result = new StreamReader(ms).ReadToEnd();

            return result;
        }

        public string ToString(List<Tuple<string, string>> compliances)
        {
            var m = new MemoryStream();

            using (var textWriter = new XmlTextWriter(m, new UTF8Encoding()))
            {
                textWriter.WriteStartDocument();
                textWriter.WriteStartElement("Task");
                textWriter.WriteElementString("Group", TaskGroup);
                textWriter.WriteElementString("Code", GetAddOnCode());
                textWriter.WriteElementString("Version", Version.ToString());
                textWriter.WriteElementString("Type", TaskType);
                textWriter.WriteElementString("Details", _details);
                textWriter.WriteStartElement("Compliances");
                // Each tuple becomes a Compliance element with Item1 as Code and Item2 as Name. An
                // empty list gives an empty Compliances element, and a null list throws here.
                foreach (var c in compliances)
                {
                    textWriter.WriteStartElement("Compliance");
                    textWriter.WriteElementString("Code", c.Item1);
                    textWriter.WriteElementString("Name", c.Item2);
                    textWriter.WriteEndElement();
                }
                textWriter.WriteEndElement();
                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
            }

            var ms = new MemoryStream(m.ToArray());

            var result = new StreamReader(ms).ReadToEnd();

            return result;
        }

        #endregion // Methods
        #region IConnectorBase

        public override AddOnTypeEnum GetAddOnType()
        {
            return AddOnTypeEnum.Task;
        }

        public string TaskGroup
        {
            get; private set;
        }

        public string TaskType
        {
            get; private set;
        }
        #endregion
        #region ITaskFactory Members

        /// <summary>
        /// Returns null when no add-in is active, so callers check the result before using the
        /// task.
        /// </summary>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            if (Addon != null)
                return Addon.CreateInstance(taskID, taskName);
            return null;
        }

        public string Status { get;  private set; }

        /// <summary>
        /// The arguments are stored even when no add-in is active. IsInitialized turns true only
        /// when the call reaches the add-in.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _configuration = configuration;
            if (Addon != null)
            {
                Addon.Initialize(configuration, binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest);
                IsInitialized = true;
            }
        }
        public string Request(string request)
        {
            if (Addon != null)
                return Addon.Request(request);

            return null;
        }

        public byte[] Request(byte[] request)
        {
            if (Addon != null)
                return Addon.Request(request);

            return null;
        }

        #endregion // IConnectorBase
    }
}
