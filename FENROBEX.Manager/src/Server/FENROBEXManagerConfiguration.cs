using System;
using System.Xml;
using System.IO;

using FENROBEX.DBFramework;

namespace FENROBEX.Server
{
    /// <summary>
    /// Represents the server configuration..
    /// </summary>
    public class FENROBEXManagerConfiguration
    {
        private const string DEFAULT_HttpBaseHostAdressURI = "http://localhost/FENROBEXManager";

        private const string DEFAULT_NamedPipeHostAdressURI = "net.pipe://localhost/FENROBEXManager";

        private const string DEFAULT_HttpsHostAdressURI = "https://localhost/FENROBEXManager";

        /// <summary>
        /// Casting -1 gives a value that need not be a named member of DataSourceType, so "no data
        /// source chosen" stays distinct from every real kind. Load falls back to it when the
        /// stored name fails to parse.
        /// </summary>
        private const FENROBEX.DBFramework.DataSourceType DEFAULT_DataSourceType = (FENROBEX.DBFramework.DataSourceType)(-1);

        private const string DEFAULT_DataSourceConnectionString = "";

        private const bool DEFAULT_EnableBasicHttpHost = true;

        private const bool DEFAULT_EnableNamedPipeHost = true;

        private const bool DEFAULT_EnableHttpsHost = true;

        private const bool DEFAULT_EnableComponentScan = true;

        private const bool DEFAULT_EnableServerPublicize = true;

        /// <summary>
        /// "ELSSRVR_$$$$$$$$$$";
        /// </summary>
        public const string DEFAULT_LocalServerPhysicalName = "ELSSRVR_$$$$$$$$$$";

        private const string DEFAULT_ComponentsDirectory = "SolsaVels";

        private readonly string _FullFileName;

        private Version _ServerVersion;

        private string _ServerVersionString;

        private string _HttpBaseHostAdressURIString;

        private Uri _HttpBaseHostAdressURI;

        private string _NamedPipeHostAdressURIString;

        private Uri _NamedPipeHostAdressURI;

        private string _HttpsAddressURIString;

        private Uri _HttpsHostAddressURI;

        private string _LoggerPath;

        private DataSourceType _DataSourceType;

        private string _DataSourceConnectionString;

        private bool _EnableBasicHttpHost;

        private bool _EnableNamedPipeHost;

        private bool _EnableHttpsHost;

        private string _ComponentsDirectory;

        private string _LocalServerPhysicalName;

        private string _LocalServerConnectionString;

        /// <summary>
        /// Gets or Sets the <see cref="System.Version"/> of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The <see cref="System.Version"/> of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public Version ServerVersion
        {
            get { return _ServerVersion; }
            set { _ServerVersion = value; }
        }

        /// <summary>
        /// Gets or Sets the HttpBaseHostAdressURIString of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The HttpBaseHostAdressURIString of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string HttpBaseHostAdressURIString
        {
            get { return _HttpBaseHostAdressURIString; }
            set
            {
                _HttpBaseHostAdressURIString = value;
                // The Uri is built on every set, so a malformed address throws here and leaves the
                // string field already changed to the bad value.
                _HttpBaseHostAdressURI = new Uri(value);
            }
        }

        /// <summary>
        /// Gets the HttpBaseHostAdressURI of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The HttpBaseHostAdressURI of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public Uri HttpBaseHostAdressURI
        {
            // Built anew from the string on each read, so callers never share one Uri instance
            // with the configuration.
            get { return new Uri(_HttpBaseHostAdressURIString); }
        }


        /// <summary>
        /// Gets or Sets the NamedPipeHostAdressURIString of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The NamedPipeHostAdressURIString of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string NamedPipeHostAdressURIString
        {
            get { return _NamedPipeHostAdressURIString; }
            set
            {
                _NamedPipeHostAdressURIString = value;
                _NamedPipeHostAdressURI = new Uri(value);
            }
        }

        /// <summary>
        /// Gets the NamedPipeHostAdressURI of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The NamedPipeHostAdressURI of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public Uri NamedPipeHostAdressURI
        {
            get { return new Uri(_NamedPipeHostAdressURIString); }
        }

        /// <summary>
        /// Gets or Sets the HttpsAddressURIString of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The HttpsAddressURIString of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string HttpsAddressURIString
        {
            get { return _HttpsAddressURIString; }
            set
            {
                _HttpsAddressURIString = value;
                _HttpsHostAddressURI = new Uri(value);
            }
        }

        /// <summary>
        /// Gets the HttpsAddressURI of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The HttpsAddressURI of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public Uri HttpsAddressURI
        {
            get { return new Uri(_HttpsAddressURIString); }
        }

        /// <summary>
        /// Gets or Sets the LoggerPath of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The LoggerPath of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string LoggerPath
        {
            get { return _LoggerPath; }
            set { _LoggerPath = value; }
        }

        /// <summary>
        /// Gets or Sets the DataSourceConnectionString of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The DataSourceConnectionString of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string DataSourceConnectionString
        {
            get { return _DataSourceConnectionString; }
            set { _DataSourceConnectionString = value; }
        }

        /// <summary>
        /// Gets or Sets the DataSourceType of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The DataSourceType of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public DataSourceType DataSourceType
        {
            get { return _DataSourceType; }
            set { _DataSourceType = value; }
        }

        /// <summary>
        /// Gets or Sets the EnableBasicHttpHost of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The EnableBasicHttpHost of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public bool EnableBasicHttpHost
        {
            get { return _EnableBasicHttpHost; }
            set { _EnableBasicHttpHost = value; }
        }

        /// <summary>
        /// Gets or Sets the EnableNamedPipeHost of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The EnableNamedPipeHost of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public bool EnableNamedPipeHost
        {
            get { return _EnableNamedPipeHost; }
            set { _EnableNamedPipeHost = value; }
        }

        /// <summary>
        /// Gets or Sets the EnableHttpsHost of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The EnableHttpsHost of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public bool EnableHttpsHost
        {
            get { return _EnableHttpsHost; }
            set { _EnableHttpsHost = value; }
        }

        /// <summary>
        /// Gets or Sets the ComponentsDirectory of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The ComponentsDirectory of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string ComponentsDirectory
        {
            get { return _ComponentsDirectory; }
            set { _ComponentsDirectory = value; }
        }

        /// <summary>
        /// Gets or Sets the LocalServerPhysicalName of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The LocalServerPhysicalName of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string LocalServerPhysicalName
        {
            get { return _LocalServerPhysicalName; }
            set
            {
                // Null or empty falls back to the default name, so the property never holds an
                // empty name once set through here.
                if (string.IsNullOrEmpty(value))
                {
                    _LocalServerPhysicalName = DEFAULT_LocalServerPhysicalName;
                    return;
                }
                _LocalServerPhysicalName = value;
            }
        }

        /// <summary>
        /// Gets or Sets the LocalServerConnectionString of this <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        /// <value>The LocalServerConnectionString of this <see cref="FENROBEXManagerConfiguration"/>.</value>
        public string LocalServerConnectionString
        {
            get { return _LocalServerConnectionString; }
            set { _LocalServerConnectionString = value; }
        }

        /// <summary>
        /// Create a new <see cref="FENROBEXManagerConfiguration"/>.
        /// </summary>
        public FENROBEXManagerConfiguration(string FullFileName)
        {
            // The file is named here, but nothing is read or written until Load or Save is called.
            _FullFileName = FullFileName;
            //Set defaults
            _LocalServerPhysicalName = DEFAULT_LocalServerPhysicalName;
            _LocalServerConnectionString = string.Empty;
            // These three go through the property setters rather than the fields, so the Uri
            // fields are filled as well and the defaults are checked as URIs.
            HttpBaseHostAdressURIString = DEFAULT_HttpBaseHostAdressURI;
            NamedPipeHostAdressURIString = DEFAULT_NamedPipeHostAdressURI;
            HttpsAddressURIString = DEFAULT_HttpsHostAdressURI;
            _DataSourceType = DEFAULT_DataSourceType;
            _DataSourceConnectionString = DEFAULT_DataSourceConnectionString;
            _EnableBasicHttpHost = DEFAULT_EnableBasicHttpHost;
            _EnableNamedPipeHost = DEFAULT_EnableNamedPipeHost;
            _EnableHttpsHost = DEFAULT_EnableHttpsHost;
            _ComponentsDirectory = DEFAULT_ComponentsDirectory;
        }

        /// <summary>
        /// Writes every setting to the file, replacing it entirely. LoggerPath,
        /// DataSourceConnectionString and ComponentsDirectory are not among the elements written,
        /// so values set for them are not kept by a save and reload.
        /// </summary>
        public void Save()
        {

            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            using (XmlWriter xmlWriter = XmlWriter.Create(_FullFileName, xmlSettings))
            {

                xmlWriter.WriteStartElement("FENROBEXConfiguration");


                // A missing version is written as an empty element, which Load's TryParse turns
                // back into null.
                if (ServerVersion == null)
                {
                    xmlWriter.WriteElementString(@"ServerVersion", string.Empty);
                }
                else
                {
                    xmlWriter.WriteElementString(@"ServerVersion", ServerVersion.ToString());
                }
                xmlWriter.WriteElementString(@"HttpBaseHostAdressURI", HttpBaseHostAdressURIString);
                xmlWriter.WriteElementString(@"NamedPipeHostAdressURI", NamedPipeHostAdressURIString);
                xmlWriter.WriteElementString(@"HttpsHostAddressURI", HttpsAddressURIString);

                // Written as XML Schema booleans ("true"/"false"), the only form Load's
                // ReadElementContentAsBoolean accepts besides "1" and "0".
                xmlWriter.WriteElementString(@"EnableBasicHttpHost", XmlConvert.ToString(EnableBasicHttpHost));
                xmlWriter.WriteElementString(@"EnableNamedPipeHost", XmlConvert.ToString(EnableNamedPipeHost));
                xmlWriter.WriteElementString(@"EnableHttpsHost", XmlConvert.ToString(EnableHttpsHost));

                // Enum.ToString writes a name for a defined member. For the -1 default it writes
                // "-1", which Enum.Parse in Load accepts and turns back into -1.
                xmlWriter.WriteElementString(@"DataSourceType", DataSourceType.ToString());

                xmlWriter.WriteElementString(@"LocalServerPhysicalName", LocalServerPhysicalName);
                xmlWriter.WriteElementString(@"LocalServerConnectionString", LocalServerConnectionString);

                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
            }
        }

        /// <summary>
        /// Reloads the configuration from file.
        /// </summary>
        public void Load()
        {
            // With no file present, defaults are written out only when the target directory
            // already exists. Otherwise the in-memory defaults are used and nothing is created.
            if (File.Exists(_FullFileName) == false)
            {
                if (Directory.Exists(Path.GetDirectoryName(_FullFileName)))
                    Save();
            }
            else
            {
                XmlTextReader xmlReader = null;
                try
                {
                    xmlReader = new XmlTextReader(_FullFileName);
                    // Walks every node and matches elements by name alone, so element order does
                    // not matter and unknown elements are ignored. An element that is missing
                    // leaves its current value untouched.
                    while (xmlReader.Read())
                    {
                        xmlReader.MoveToElement();
                        switch (xmlReader.Name)
                        {
                            case "ServerVersion":
                                // ReadElementString moves the reader past the element, so the
                                // following Read may skip a node. This is harmless with one
                                // element per setting.
                                _ServerVersionString = xmlReader.ReadElementString();
                                // A version that does not parse leaves _ServerVersion null rather
                                // than failing the load.
                                Version.TryParse(_ServerVersionString, out _ServerVersion);
                                break;
                            case "HttpBaseHostAdressURI":
                                _HttpBaseHostAdressURIString = xmlReader.ReadElementString();
                                // A bad URI throws here, and the empty catch below then ends the
                                // load. Settings read before it keep their file values, and the
                                // rest keep their earlier values.
                                _HttpBaseHostAdressURI = new Uri(_HttpBaseHostAdressURIString);
                                break;


                            case "NamedPipeHostAdressURI":
                                _NamedPipeHostAdressURIString = xmlReader.ReadElementString();
                                _NamedPipeHostAdressURI = new Uri(_NamedPipeHostAdressURIString);
                                break;
                            case "HttpsHostAddressURI":
                                _HttpsAddressURIString = xmlReader.ReadElementString();
                                _HttpsHostAddressURI = new Uri(_HttpsAddressURIString);
                                break;
                            case "LoggerPath":
                                _LoggerPath = xmlReader.ReadElementString();
                                break;
                            case "DataSourceType":
                                string value = xmlReader.ReadElementString();
                                try
                                {
                                    // An unknown name falls back to the unset default instead of
                                    // aborting the load.
                                    _DataSourceType = (DataSourceType)Enum.Parse(typeof(DataSourceType), value);
                                }
                                catch
                                {
                                    _DataSourceType = DEFAULT_DataSourceType;
                                }
                                break;
                            case "DataSourceConnectionString":
                                _DataSourceConnectionString = xmlReader.ReadElementString();
                                break;
                            case "EnableBasicHttpHost":
                                // An empty element such as <EnableBasicHttpHost /> has no content
                                // to read, so the current value is kept.
                                if (xmlReader.IsEmptyElement)
                                    break;
                                _EnableBasicHttpHost = xmlReader.ReadElementContentAsBoolean();
                                break;
                            case "EnableNamedPipeHost":
                                if (xmlReader.IsEmptyElement)
                                    break;
                                _EnableNamedPipeHost = xmlReader.ReadElementContentAsBoolean();
                                break;
                            case "EnableHttpsHost":
                                if (xmlReader.IsEmptyElement)
                                    break;
                                _EnableHttpsHost = xmlReader.ReadElementContentAsBoolean();
                                break;
                            case "LocalServerPhysicalName":
                                // Read straight into the field, bypassing the setter's fallback,
                                // so an empty element leaves the name empty.
                                _LocalServerPhysicalName = xmlReader.ReadElementString();
                                break;
                            case "LocalServerConnectionString":
                                _LocalServerConnectionString = xmlReader.ReadElementString();
                                break;
                            default:
                                break;

                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // The reader is closed even after an error that the empty catch has swallowed.
                    if (xmlReader != null)
                        xmlReader.Close();
                }
            }
        }

    }
}
