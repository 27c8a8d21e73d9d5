using System;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Server.DBScripts;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public abstract class XmlBasedObject : IXmlConvertable
    {
        private Version _Version = null;
        private string _OriginalXml = null;

        public XmlBasedObject()
        {
            InitValues();
            _Version = new System.Version(1, 0, 0, 0);
            _OriginalXml = null;
        }
        protected XmlBasedObject(string XmlRequest)
            : this()
        {
            // this() has already run InitValues once, so an override runs twice; LoadXml is then
            // called from the constructor, before any subclass constructor body executes.
            InitValues();
            _OriginalXml = XmlRequest;
            LoadXml(XmlRequest);
        }

        void IXmlConvertable.LoadXml(string XMLString)
        {
            // Stored before parsing, so a parse that throws still leaves the new text here.
            _OriginalXml = XMLString;
            LoadXml(XMLString);
        }
        string IXmlConvertable.ToXml()
        {
            return ToString();
        }

        public Version Version
        {
            set { _Version = value; }
            get { return _Version; }
        }
        public string OriginalXml
        {
            get { return _OriginalXml; }
            set { _OriginalXml = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            // Fragment level lets the subclass write several top-level nodes, or none, without an
            // error.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            XmlWriter w = XmlWriter.Create(sb, settings);
            ToXml(w);
            // Close flushes the writer; reading sb before this could miss buffered output.
            w.Close();

            return sb.ToString();
        }

        protected abstract void LoadXml(XmlReader XmlReader);
        protected abstract void ToXml(XmlWriter Writer);
        protected virtual void InitValues() { }

        protected void LoadXml(string XMLString)
        {
            if (string.IsNullOrEmpty(XMLString))
            {
                throw new ArgumentNullException("XMLString");
            }

            // Prepare XML content
            using (StringReader TextReader = new StringReader(XMLString))
            {
                XmlReaderSettings ReaderSettings = new XmlReaderSettings();
                ReaderSettings.IgnoreComments = true;
                // Entity expansion is capped at 1,048,576 characters; 0 places no limit on
                // document size.
                ReaderSettings.MaxCharactersFromEntities = 1048576;
                ReaderSettings.MaxCharactersInDocument = 0;

                using (XmlReader Ret = XmlReader.Create(TextReader, ReaderSettings))
                {
                    // Skips the declaration, whitespace and comments so the subclass starts on the
                    // root element.
                    Ret.MoveToContent();
                    LoadXml(Ret); ;
                }
            }
        }

        protected void ReadVersion(XmlReader XmlReader)
        {
            // When found, the reader is left on the attribute node.
            if (!XmlReader.MoveToAttribute("Version"))
            {
                throw new InvalidXmlFormatException("Version attribute is missing");
            }

            string VersionString = XmlReader.GetAttribute("Version");

            if (string.IsNullOrEmpty(VersionString))
            {
                throw new InvalidXmlFormatException("Version attribute is empty");
            }

            try
            {
                // "1.2" succeeds, "1" has too few parts, "1.x" fails to parse and "1.-1" is out of
                // range; ArgumentOutOfRangeException derives from ArgumentException, so its catch
                // must stay first.
                _Version = new Version(VersionString);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new InvalidXmlFormatException("Invalid version. A major, minor, build, or revision component is less than zero.", ex);
            }
            catch (ArgumentException ex)
            {
                throw new InvalidXmlFormatException("Invalid version. Version has fewer than two components or more than four components.", ex);
            }
            catch (FormatException ex)
            {
                throw new InvalidXmlFormatException("Invalid version. At least one component of version does not parse to an integer.", ex);
            }
            catch (OverflowException ex)
            {
                throw new InvalidXmlFormatException("Invalid version. At least one component of version represents a number greater than MaxValue.", ex);
            }

        }

    }
}
