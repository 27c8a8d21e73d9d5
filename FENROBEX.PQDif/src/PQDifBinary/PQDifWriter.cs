/*
 * Writes power-quality measurements as a chain of binary PQDIF records on top of BinaryWriter. It
 * writes a container header first, then, on each WriteData call, an optional data source record, a
 * monitor settings record and an observation record. Each record is built in memory as nested
 * PQDifCollection and PQDifBinaryElement trees, laid out by SetOffsets and written by
 * WriteToBinary, while _nextIndex holds the absolute offset where the next record begins. The
 * constructor follows the next-record links already in the stream, so a writer opened on a chain
 * of two or more records skips the header and appends. When it appends, the final observation
 * patches the old last record's link. WriteHeader must run, or existing records must have been
 * found, before WriteData, and the data source properties should be set before the first
 * WriteData.
 */
namespace FENROBEX.PQDif.PQDifBinary
{
    using Data;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 
    /// </summary>
    public class PQDifWriter : BinaryWriter
    {
        /// <summary>
        /// GUID tags for the container, data source, monitor settings and observation records. The
        /// same values appear as strings where WriteHeader, WriteDataSourceHeader,
        /// WriteMonitorSettings and WriteObservation create their record headers.
        /// </summary>
        private static readonly Guid TAG_CONTAINER = new Guid("89738606-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_DATASOURCE = new Guid("89738619-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_MONITORSETTINGS = new Guid("b48d858c-f5f5-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_OBSERVATION = new Guid("8973861a-f1c3-11cf-9d89-0080c72e70a3");
        /// <summary>
        /// Size of general record
        /// </summary>
        protected const ulong RECORD_BYTE_SIZE = 0x40;
        /// <summary>
        /// Size of header record
        /// </summary>
        protected const int HEADER_RECORD_BYTE_SIZE = 0x40;
        /// <summary>
        /// Default value for undefined fields
        /// </summary>
        protected const string UNDEFINED = "UNDEFINED";
        private const int SIZE_INT4 = 4;
        private const int SIZE_GUID = 0x10;
        private const int HEADER_SIZE = 0x40;
        private const int HEAD_SIZE_OFFSET = 0x20;
        /// <summary>
        /// Byte position of the data size field inside each 64-byte record header.
        /// FindLastRecordOffset adds the 64 header bytes to the value read here to get a record's
        /// full length.
        /// </summary>
        private const int DATA_SIZE_OFFSET = 0x24;
        /// <summary>
        /// Byte position of the next-record link inside the header. FindLastRecordOffset reads it
        /// to walk the chain, and UpdateLastRecord overwrites it when data is appended.
        /// </summary>
        private const int NEXT_RECORD_OFFSET = 0x28;
        private const int HEADER_REC_TYPE_OFFSET = 0x10;
        /// <summary>
        /// Creation date
        /// </summary>
        protected DateTime _creation;
        /// <summary>
        /// Version
        /// </summary>
        protected Version _version;
        /// <summary>
        /// Algorithm
        /// </summary>
        protected CompressionAlgorihtmID _compressionAlgorithmID;
        /// <summary>
        /// Compression type
        /// </summary>
        protected CompressionStyleID _compressionStyleID;
        /// <summary>
        /// Set once from the constructor argument. It makes the data source, monitor settings and
        /// observation records compressed, while WriteHeader always builds the container
        /// uncompressed.
        /// </summary>
        private bool _toCompress;
        /// <summary>
        /// Init never assigns this field, so it stays null until DataSourceVersion is set.
        /// </summary>
        private Version _versionDS;
        private string _nameDS;
        private string _serialNumberDS;
        private DataSourceTypeID _dataSourceTypeID;
        private string _vendorID;
        private string _equipmentID;
        private DateTime _effective;
        /// <summary>
        /// Absolute stream offset where the next record will start. Each record writer uses it as
        /// ExternalOffset and then adds the finished record's DataSize plus the 64-byte header. For
        /// example, a header with 0x90 data bytes on a fresh stream moves it from 0 to 0xD0.
        /// </summary>
        private int _nextIndex;
        /// <summary>
        /// Set by WriteHeader or by finding existing records in the stream; WriteData throws while
        /// it is false.
        /// </summary>
        private bool _headerRecordExists;
        /// <summary>
        /// True only when the stream already held a chain of at least two records. WriteHeader then
        /// returns at once, and the last observation relinks the old chain end.
        /// </summary>
        private bool _isDataAppended;
        /// <summary>
        /// File name
        /// </summary>
        protected string _fileName = string.Empty;
        /// <summary>
        /// Language
        /// </summary>
        protected string _language = string.Empty;
        /// <summary>
        /// Title
        /// </summary>
        protected string _title = string.Empty;
        /// <summary>
        /// Author's name
        /// </summary>
        protected string _author = string.Empty;
        /// <summary>
        /// Subject
        /// </summary>
        protected string _subject = string.Empty;
        /// <summary>
        /// Application, which created file
        /// </summary>
        protected string _application = string.Empty;
        /// <summary>
        /// Security
        /// </summary>
        protected string _security = string.Empty;
        /// <summary>
        /// Owner, location and time zone of the data source. Their setters raise _dataSourceChanged
        /// when the value actually differs.
        /// </summary>
        private string _ownerDS = string.Empty;
        private string _locationDS = string.Empty;
        private string _timeZoneDS = string.Empty;
        /// <summary>
        /// Install and removal times for the monitor settings record; install starts at
        /// construction time, removal stays at its default until set.
        /// </summary>
        private DateTime _timeInstalled;
        private DateTime _timeRemoved;
        /// <summary>
        /// Monitor settings time installed
        /// </summary>
        public DateTime TimeInstalled
        {
            get { return _timeInstalled; }
            // Init sets this to the UTC construction time; each monitor settings record writes the
            // value current at that moment.
            set { _timeInstalled = value; }
        }
        /// <summary>
        /// Monitor settings time removed
        /// </summary>
        public DateTime TimeRemoved
        {
            get { return _timeRemoved; }
            // If left at the DateTime default, WriteMonitorSettings writes the current UTC time
            // instead.
            set { _timeRemoved = value; }
        }

        /// <summary>
        /// The data source definition should be recorded only once. For multiple data parameters with the same channel 
        /// definition this value should be set to false (to make the output more compact).
        /// </summary>
        protected bool _dataSourceChanged = true;
        /// <summary>
        /// Offset and total size of the record that ended the chain when the stream was opened, or
        /// -1 when no such record was found. UpdateLastRecord needs both values to relink that
        /// record.
        /// </summary>
        private int _lastRecordOffset = -1;
        private int _lastRecordSize = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="PQDifWriter"/> class.
        /// </summary>
        /// <param name="output">The output stream.</param>
        /// <param name="toCompress">True if the files should be compressed, otherwise false.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public PQDifWriter(Stream output, bool toCompress) : base(output, System.Text.Encoding.Unicode)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            // Defaults are set first; the stream scan then decides whether this writer starts
            // fresh or appends.
            Init(toCompress);
            CheckForExistingData(output);
        }

        #region Открытие существующего потока и дозапись в него данных
        /// <summary>
        /// Chooses between a fresh file and appending. A found offset above zero means the chain
        /// has at least two records, and _nextIndex then points just past the last one: a last
        /// record at 0x300 with 0x180 bytes gives 0x480. An offset of zero, from an empty stream or
        /// a single record, leaves the writer in fresh mode, so WriteHeader will write a new
        /// container.
        /// </summary>
        private void CheckForExistingData(Stream output)
        {
            int lastRecordOffset = 0;
            int lastRecordSize = 0;
            lastRecordOffset = FindLastRecordOffset(output, out lastRecordSize);
            if (lastRecordOffset > 0 && lastRecordOffset < Int32.MaxValue)
            {
                _isDataAppended = true;
                _nextIndex = lastRecordOffset + lastRecordSize;
                _lastRecordOffset = lastRecordOffset;
                _headerRecordExists = true;
                _lastRecordSize = lastRecordSize;
            }

            // Moves the writer to the end of what the stream already holds, so new records go
            // after the existing bytes instead of overwriting them.
            Seek((int)output.Length, SeekOrigin.Begin);
        }

        /// <summary>
        /// Finds the last record offset.
        /// </summary>
        /// <param name="stream">Ссылка на найденный поток.</param>
        /// <param name="recordSize">Размер последней записи</param>
        /// <returns></returns>
        public static int FindLastRecordOffset(Stream stream, out int recordSize)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            byte[] br = new byte[HEADER_RECORD_BYTE_SIZE];
            int nextRecordOffset = 0;
            recordSize = -1;
            // Saved so the finally block can put the caller's stream back where it was.
            long oldPosition = stream.Position;
            try
            {
                stream.Position = 0;
                while (stream.CanRead && stream.Length > 0)
                {
                    // Links pointing past the last full header are rejected below, so only a
                    // stream shorter than one header gets here. The result is then 0, with
                    // recordSize left at -1.
                    if (stream.Read(br, 0, HEADER_RECORD_BYTE_SIZE) < HEADER_RECORD_BYTE_SIZE)
                    {
                        break;
                    }
                    // Steps back to the start of the header. The bytes stay in br, and the
                    // position is replaced anyway when a link is followed.
                    stream.Position -= HEADER_RECORD_BYTE_SIZE;
                    // The link is read as a 32-bit integer in machine byte order from offset 0x28
                    // of the header just read.
                    int nextIndex = BitConverter.ToInt32(br, NEXT_RECORD_OFFSET);
                    // A next-record link of zero or less, or one whose header lies past the end of
                    // the stream, marks the last record in the chain, so its size is read instead
                    // of following the link.
                    if (nextIndex <= 0 || nextIndex >= Int32.MaxValue || nextIndex > stream.Length - HEADER_RECORD_BYTE_SIZE)
                    {
                        // Full length of the last record: the data size stored at 0x24 plus the
                        // 64-byte header.
                        recordSize = BitConverter.ToInt32(br, DATA_SIZE_OFFSET) + HEADER_RECORD_BYTE_SIZE;
                        break;
                    }
                    // Remembers this record as the latest one reached before jumping to it; this
                    // is the value finally returned.
                    nextRecordOffset = nextIndex;

                    stream.Position = nextRecordOffset;
                }
            }
            catch (Exception err)
            {
                // An I/O error ends the walk, and the offset reached so far is still returned.
                Trace.WriteLine(err);
            }
            finally
            {
                try
                {
                    // Restoring the position can fail too, for example on a closed stream, so it
                    // has its own guard.
                    stream.Position = oldPosition;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("PQDifWriter.FindLastRecordOffset {0}", ex);
                }
            }
            return nextRecordOffset;
        }
        #endregion


        #region Initialzation
        /// <summary>
        /// Initializes the data.
        /// </summary>
        /// <param name="toCompress">if set to <c>true</c> [to compress].</param>
        private void Init(bool toCompress)
        {
            // Default file version 1.5.1.5. CreateVersion later writes it as four unsigned
            // integers in the container record.
            _version = new Version(1, 5, 1, 5);
            _nameDS = UNDEFINED;
            _locationDS = UNDEFINED;
            // Creation and effective times are fixed here and have no public setter; the install
            // time can still be overwritten through TimeInstalled.
            _creation = DateTime.UtcNow;
            // Fixed identifier strings, exposed read-only through VendorID and EquipmentID.
            _vendorID = "ID_VENDOR_ELSPEC";
            _equipmentID = "ID_EQUIP_ELSPEC_G4K";
            _toCompress = toCompress;
            _application = UNDEFINED;
            _language = UNDEFINED;
            _serialNumberDS = UNDEFINED;
            _effective = DateTime.UtcNow;
            _timeInstalled = DateTime.UtcNow;

            // Without compression, the algorithm and style fields keep their enum defaults, and
            // WriteHeader leaves both attributes out.
            if (_toCompress)
            {
                _compressionAlgorithmID = CompressionAlgorihtmID.ID_COMP_ALG_ZLIB;
                _compressionStyleID = CompressionStyleID.ID_COMP_STYLE_RECORDLEVEL;
            }

        }
        #endregion

        #region Header Основной заголовок
        /// <summary>
        /// File name were to write data
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            // Written as the internal file name vector of the container record; it is empty unless
            // set.
            set { _fileName = value; }
        }
        /// <summary>
        /// Creation time of data file
        /// </summary>
        public DateTime FileDateTimeCreation
        {
            // Fixed at construction by Init; there is no setter.
            get { return _creation; }
        }
        /// <summary>
        /// Language of title
        /// </summary>
        public string Language
        {
            get { return _language; }
            // Init sets this to UNDEFINED; WriteHeader writes whatever value is current when it
            // runs.
            set { _language = value; }
        }

        /// <summary>
        /// Application which created the file
        /// </summary>
        public string Application
        {
            get { return _application; }
            set { _application = value; }
        }
        /// <summary>
        /// Security level
        /// </summary>
        public string Security
        {
            get { return _security; }
            set { _security = value; }
        }
        internal CompressionAlgorihtmID CompressionAlgorithmID
        {
            // WriteHeader writes this value only when compression was requested at construction.
            get { return _compressionAlgorithmID; }
            set { _compressionAlgorithmID = value; }
        }
        /// <summary>
        /// Author's name
        /// </summary>
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        internal Version VersionInfo
        {
            // Read by WriteHeader through CreateVersion, which writes Major, Minor, Build and
            // Revision in that order.
            get { return _version; }
            set { _version = value; }
        }
        /// <summary>
        /// Title of file
        /// </summary>
        public string Title
        {
            // Written as the title vector of the container record.
            get { return _title; }
            set { _title = value; }
        }
        #endregion

        #region Края каждого Источнка Данных
        #region Информация об Источнике
        /// <summary>
        /// Data Source owner's name
        /// </summary>
        public string DataSourceOwner
        {
            get { return _ownerDS; }
            set
            {
                // Only a real change flags the data source for rewriting, so assigning the same
                // owner again keeps the output compact.
                if (_ownerDS != value)
                {
                    _dataSourceChanged = true;
                }
                _ownerDS = value;
            }
        }
        /// <summary>
        /// Gets or sets the data source time zone.
        /// </summary>
        /// <value>
        /// The data source time zone.
        /// </value>
        public string DataSourceTimeZone
        {
            get { return _timeZoneDS; }
            set
            {
                // A different time zone makes the next WriteData emit a new data source record.
                if (_timeZoneDS != value)
                {
                    _dataSourceChanged = true;
                }

                _timeZoneDS = value;
            }
        }

        /// <summary>
        /// Data Source location
        /// </summary>
        public string DataSourceLocation
        {
            get { return _locationDS; }
            set
            {
                // A different location makes the next WriteData emit a new data source record.
                if (_locationDS != value)
                {
                    _dataSourceChanged = true;
                }
                _locationDS = value;
            }
        }

        internal DateTime Effective
        {
            // Set once in Init and reused as the effective time in both the data source and the
            // monitor settings records.
            get { return _effective; }
        }
        #endregion

        #region Производитель / Данные по Устройству от которого получена запись


        /// <summary>
        /// Data Source version
        /// </summary>
        public Version DataSourceVersion
        {
            get { return _versionDS; }
            // Null until assigned. The data source record writes a fixed version string instead of
            // this value.
            set { _versionDS = value; }
        }

        /// <summary>
        /// Имя Источника
        /// </summary>
        public string DataSourceName
        {
            get { return _nameDS; }
            // Unlike owner, location and time zone, a new name does not raise _dataSourceChanged.
            // It reaches the file only when a data source record is written for another reason, or
            // on the first WriteData.
            set { _nameDS = value; }
        }

        /// <summary>
        /// Data Source serial number
        /// </summary>
        public string DataSourceSerialNumber
        {
            get { return _serialNumberDS; }
            // Written as the serial number vector in the data source record; a change does not by
            // itself cause a rewrite.
            set { _serialNumberDS = value; }
        }

        /// <summary>
        /// Type ID of Source
        /// </summary>
        public DataSourceTypeID DataSourceTypeID
        {
            get { return _dataSourceTypeID; }
            // PQDifUtils.DataSourceTypeToString turns this into a GUID string when the data source
            // record is built; a change does not cause a rewrite.
            set { _dataSourceTypeID = value; }
        }

        internal string VendorID
        {
            get { return _vendorID; }
        }

        internal string EquipmentID
        {
            get { return _equipmentID; }
        }
        #endregion 
        #endregion
        #region функции записи хедера и данных в поток
        /// <summary>
        /// Writes the header. Если в поток дозаписываются данные (файл был открыт на доступ записи, то функция не выполняется)
        /// </summary>
        public void WriteHeader()
        {
            // When the stream already had a record chain, its existing container is kept and no
            // second one is written.
            if (_isDataAppended)
            {
                return;
            }

            //----РАСПОЛОЖЕНИЕ ФАЙЛА----
            PQDifBinaryRecord pqdifContainerRecord = new PQDifBinaryRecord(false);
            // The container is built uncompressed whatever _toCompress says, and its offsets start
            // at 0.
            pqdifContainerRecord.ExternalOffset = 0;
            pqdifContainerRecord.RecordHeader = new PQDifBinaryRecordHeader("89738606-f1c3-11cf-9d89-0080c72e70a3");

            #region Number of atributes ---------------
            // Eight attributes: version, file name, creation time, language, title, author,
            // application and subject. Compression adds style and algorithm, for ten. This count
            // must match the elements added below.
            int numAttr = 10;          //количество атрибутов во втором контейнере
            if (!_toCompress)
            {
                numAttr = 8;
            }
            PQDifCollection pqdifCollection = new PQDifCollection(numAttr);
            pqdifContainerRecord.RecordBody.Add(pqdifCollection);

            #region Version and Internal File Name (char [])
            // Each non-embedded element goes into the collection, and its data also goes into the
            // record body. AddElement wraps this pattern elsewhere.
            PQDifBinaryElement pqdifElement = CreateVersion(VersionInfo, "89738607-f1c3-11cf-9d89-0080c72e70a3");
            pqdifCollection.Add(pqdifElement);
            pqdifContainerRecord.RecordBody.Add(pqdifElement.Data);

            StringVector vFileName = new StringVector(FileName, true);

            pqdifElement = new PQDifBinaryElement("89738608-f1c3-11cf-9d89-0080c72e70a3", RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = vFileName;
            pqdifCollection.Add(pqdifElement);
            pqdifContainerRecord.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region Creation date (uns)

            DateTimeScalar vIntFileName = new DateTimeScalar(FileDateTimeCreation);
            pqdifElement = new PQDifBinaryElement("89738609-f1c3-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false);
            pqdifElement.Data = vIntFileName;
            pqdifCollection.Add(pqdifElement);
            pqdifContainerRecord.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region Language

            StringVector vLanguage = new StringVector(Language, true);
            pqdifElement = new PQDifBinaryElement("8973860c-f1c3-11cf-9d89-0080c72e70a3", RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = vLanguage;
            pqdifCollection.Add(pqdifElement);
            pqdifContainerRecord.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region Title

            StringVector vTitle = new StringVector(Title, true);
            pqdifElement = new PQDifBinaryElement("8973860d-f1c3-11cf-9d89-0080c72e70a3", RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = vTitle;
            pqdifCollection.Add(pqdifElement);
            pqdifContainerRecord.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region Author

            StringVector vAuthor = new StringVector(Author, true);
            pqdifElement = new PQDifBinaryElement("8973860f-f1c3-11cf-9d89-0080c72e70a3", RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = vAuthor;
            pqdifCollection.Add(pqdifElement);
            pqdifContainerRecord.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region Application

            StringVector vApplication = new StringVector(Application, true);
            pqdifElement = new PQDifBinaryElement("89738614-f1c3-11cf-9d89-0080c72e70a3", RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = vApplication;
            pqdifCollection.Add(pqdifElement);
            pqdifContainerRecord.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region Subject

            // Subject is built here but added only after the compression attributes, which makes
            // it the last entry in the collection.
            StringVector vSubject = new StringVector(_subject, true);
            PQDifBinaryElement subjectElement = new PQDifBinaryElement("89738623-f1c3-11cf-9d89-0080c72e70a3", RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            subjectElement.Data = vSubject;
            #endregion
            #region класс компрессии и алгоритм

            // Style and algorithm are embedded integers, so unlike the other attributes their data
            // is not added to the record body.
            if (_toCompress)
            {
                NumericScalar<int> nsCompressStyle = new NumericScalar<int>((int)_compressionStyleID);
                pqdifElement = new PQDifBinaryElement("8973861b-f1c3-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                pqdifElement.Data = nsCompressStyle;
                pqdifCollection.Add(pqdifElement);

            }
            if (_toCompress)
            {
                NumericScalar<int> nsCompressAlgorithm = new NumericScalar<int>((int)_compressionAlgorithmID);
                pqdifElement = new PQDifBinaryElement("8973861c-f1c3-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                pqdifElement.Data = nsCompressAlgorithm;
                pqdifCollection.Add(pqdifElement);
            }
            #endregion

            pqdifCollection.Add(subjectElement);
            pqdifContainerRecord.RecordBody.Add(subjectElement.Data);
            #endregion

            // Offsets can only be computed once every element is in place, and they must be
            // computed before writing.
            pqdifContainerRecord.SetOffsets();
            pqdifContainerRecord.WriteToBinary(this);

            // Advances past this record. On a fresh stream _nextIndex starts at 0, so it becomes
            // the container's full length.
            _nextIndex = pqdifContainerRecord.RecordHeader.DataSize + HEADER_RECORD_BYTE_SIZE + _nextIndex;
            _headerRecordExists = true;
        }

        /// <summary>
        /// Writes the data.
        /// </summary>
        /// <param name="parameterList">DataParameter list to write</param>
        /// <param name="last">Last List</param>
        /// <param name="addMonitorSettings">True - if need to write observation and datasourse headers, False - channel definitions only</param>
        /// <exception cref="System.Exception">PQDifWriter.WriteData: Header record is not created</exception>
        public void WriteData(DataParameterList parameterList, bool last, bool addMonitorSettings)
        {
            // Data records must follow a container, either one written by WriteHeader or one found
            // in the stream when it was opened.
            if (!_headerRecordExists)
            {
                throw new Exception("PQDifWriter.WriteData: Header record is not created");
            }

            // The list must be non-null and non-empty and must span a positive time range. Each
            // parameter must be non-null and carry data, as group entries or as series. Any
            // violation throws before a single byte is written.
            if (parameterList == null)
            {
                throw new ArgumentNullException("parameterList");
            }
            if (parameterList.Count == 0)
            {
                throw new ArgumentException("parameterList is empty");
            }
            if (parameterList.StartTime >= parameterList.EndTime)
            {
                throw new ArgumentException("parameterList: Invalid datetime range");
            }
            foreach (DataParameter parameter in parameterList)
            {
                if (parameter == null)
                {
                    throw new ArgumentNullException("paramete in parameterList is null");
                }
                if (parameter.GroupParameter)
                {
                    if (parameter.GroupParameterData.Count == 0)
                    {
                        throw new ArgumentException(string.Format("parameter {0} has no data", parameter.ChannelName));
                    }
                }
                else if (parameter.DataSeriesList.Count == 0)
                {
                    throw new ArgumentException(string.Format("parameter {0} has no data", parameter.ChannelName));
                }
            }

            // The data source record is written on the first call and afterwards only when owner,
            // location or time zone changed. Later calls reuse the earlier channel definitions, so
            // parameter positions in later lists refer to the definitions written earlier.
            if (_dataSourceChanged)
            {
                WriteDataSourceHeader(parameterList);
                _dataSourceChanged = false;
            }

            // Monitor settings and then the observation follow, each one starting at the
            // _nextIndex left by the one before.
            WriteMonitorSettings(parameterList);
            WriteObservation(parameterList, last);
        }

        /// <summary>
        /// Builds a monitor settings record with seven attributes: effective, install and removal
        /// times, two embedded boolean flags written as 0, a fixed default frequency of 50, and a
        /// channel settings collection. That collection has one entry per parameter, each holding
        /// only the parameter's position as an embedded index, so entry 0 refers to the first
        /// channel definition.
        /// </summary>
        private void WriteMonitorSettings(DataParameterList parameterList)
        {
            //----РАСПОЛОЖЕНИЕ ЗАПИСИ НАСТРОЕК------
            PQDifBinaryRecord pqdifMonitorSettings = new PQDifBinaryRecord(_toCompress);
            // Positions inside the record are laid out relative to this absolute start.
            pqdifMonitorSettings.ExternalOffset = _nextIndex;
            pqdifMonitorSettings.RecordHeader = new PQDifBinaryRecordHeader("b48d858c-f5f5-11cf-9d89-0080c72e70a3");

            const int numAttr = 7;                                          //всего атрибутов - 7
            PQDifCollection pqdifCollection = new PQDifCollection(numAttr);
            pqdifMonitorSettings.RecordBody.Add(pqdifCollection);

            #region дата создания
            DateTimeScalar vCreationTime = new DateTimeScalar(Effective);
            PQDifBinaryElement pqdifElement = new PQDifBinaryElement("62f28183-f9c4-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false);
            pqdifElement.Data = vCreationTime;
            pqdifCollection.Add(pqdifElement);
            pqdifMonitorSettings.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region дата установки устройства на объект

            DateTimeScalar vInstallTime = new DateTimeScalar(TimeInstalled);
            pqdifElement = new PQDifBinaryElement("3d786f85-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false);
            pqdifElement.Data = vInstallTime;
            pqdifCollection.Add(pqdifElement);
            pqdifMonitorSettings.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region дата удаления устройства с объекта

            // An unset removal time (the DateTime default) is replaced with the current UTC time
            // at the moment of writing.
            DateTimeScalar vRemoveTime = new DateTimeScalar(TimeRemoved == default(DateTime) ? DateTime.UtcNow : TimeRemoved);
            pqdifElement = new PQDifBinaryElement("3d786f86-f76e-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false);
            pqdifElement.Data = vRemoveTime;
            pqdifCollection.Add(pqdifElement);
            pqdifMonitorSettings.RecordBody.Add(pqdifElement.Data);
            #endregion
            #region WirelessAvailable & CommunicationConnected

            NumericScalar<int> nsWirelessAvailable = new NumericScalar<int>(0);
            pqdifElement = new PQDifBinaryElement("62f28180-f9c4-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4, true);
            pqdifElement.Data = nsWirelessAvailable;
            pqdifCollection.Add(pqdifElement);

            NumericScalar<int> nsCommunicationConnected = new NumericScalar<int>(0);
            pqdifElement = new PQDifBinaryElement("62f28181-f9c4-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4, true);
            pqdifElement.Data = nsCommunicationConnected;
            pqdifCollection.Add(pqdifElement);
            #endregion
            #region Default frequency

            NumericScalar<double> nsDefaultFrequency = new NumericScalar<double>(50);
            pqdifElement = new PQDifBinaryElement("0fa118c3-cb4a-11d2-b30b-fe25cb9a1760", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
            pqdifElement.Data = nsDefaultFrequency;
            pqdifCollection.Add(pqdifElement);
            #endregion
            #region коллекции каналов и устройств

            pqdifElement = new PQDifBinaryElement("62f28182-f9c4-11cf-9d89-0080c72e70a3",
                RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            PQDifCollection vChannelDefinitions = new PQDifCollection(parameterList.Count);
            pqdifElement.Data = vChannelDefinitions;
            // The channel settings collection is placed right after the end of the seven-entry top
            // collection.
            AddElement(pqdifMonitorSettings, pqdifElement, pqdifCollection);
            vChannelDefinitions.Offset = pqdifCollection.EndOfCollectionOffset;

            #region для каждой коллекции осциллограмм, заполнить описания каналов
            // i follows each parameter's position in parameterList, matching the order of
            // definitions in the data source record.
            uint i = 0;
            foreach (DataParameter dt in parameterList)
            {
                pqdifElement = new PQDifBinaryElement("3d786f9a-f76e-11cf-9d89-0080c72e70a3",
                    RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
                PQDifCollection vrAssociatedChannels = new PQDifCollection(1);
                pqdifElement.Data = vrAssociatedChannels;
                // Added as an embedded collection. Its offset is read from the element's Link only
                // after it has been added.
                AddElement(pqdifMonitorSettings, pqdifElement, vChannelDefinitions, true);
                vrAssociatedChannels.Offset = pqdifElement.Link;
                PQDifBinaryElement embedded = new PQDifBinaryElement("b48d858f-f5f5-11cf-9d89-0080c72e70a3",
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                embedded.Data = new NumericScalar<uint>(i);
                AddElement(pqdifMonitorSettings, embedded, vrAssociatedChannels);
                ++i;    //счетчик порядковый позиции каналов в коллекции описаний
            }
            #endregion
            #endregion

            pqdifMonitorSettings.SetOffsets();
            pqdifMonitorSettings.WriteToBinary(this);
            // Advances past the monitor settings record so the observation starts right after it.
            _nextIndex = pqdifMonitorSettings.RecordHeader.DataSize + HEADER_RECORD_BYTE_SIZE + _nextIndex;
        }

        /// <summary>
        /// Builds the observation record: name, creation time, start time, trigger method,
        /// triggered time, disturbance category GUID, the trigger channel indexes when there are
        /// any, and the channel instances. The last flag is passed to the record and also clears
        /// the link, ending the chain.
        /// </summary>
        private void WriteObservation(DataParameterList parameterList, bool last)
        {
            PQDifBinaryRecord pqdifObservationRecord = new PQDifBinaryRecord(_toCompress, last);
            pqdifObservationRecord.ExternalOffset = _nextIndex;
            //----HEADER FOR OBSERVATION----
            pqdifObservationRecord.RecordHeader = new PQDifBinaryRecordHeader("8973861a-f1c3-11cf-9d89-0080c72e70a3");
            #region
            const int tmpAttrNumber = 7;                    //всего атрибутов - 7
            bool channelTriggerIdxExists = false;
            int attrNumber = tmpAttrNumber;
            // Trigger indexes are written only when the list has at least one, which raises the
            // attribute count from 7 to 8.
            if (parameterList.ChannelTriggerIdx != null && (parameterList.ChannelTriggerIdx.Count > 0))
            {
                ++attrNumber;
                channelTriggerIdxExists = true;
            }

            PQDifCollection collection = new PQDifCollection(attrNumber);
            pqdifObservationRecord.RecordBody.Add(collection);
            // The top collection sits at the very start of the record body.
            collection.Offset = 0;

            PQDifBinaryElement newElement = new PQDifBinaryElement("3d786f8a-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);      //наименование файла осциллограммы
            newElement.Data = new StringVector(parameterList.ObservationName, true);
            AddElement(pqdifObservationRecord, newElement, collection);
            newElement = new PQDifBinaryElement("3d786f8b-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false);      //дата создания данных
            newElement.Data = new DateTimeScalar(parameterList.CreateTime);
            AddElement(pqdifObservationRecord, newElement, collection);

            newElement = new PQDifBinaryElement("3d786f8c-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false);
            newElement.Data = new DateTimeScalar(parameterList.StartTime);                   //время записи данных
            AddElement(pqdifObservationRecord, newElement, collection);

            newElement = new PQDifBinaryElement("3d786f8d-f76e-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);      //метод запуска регистрации
            newElement.Data = new NumericScalar<int>((int)parameterList.TriggerMethod);
            AddElement(pqdifObservationRecord, newElement, collection);

            newElement = new PQDifBinaryElement("3d786f8e-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false); //точное время запуска регистрации
            newElement.Data = new DateTimeScalar(parameterList.TriggeredTime);
            AddElement(pqdifObservationRecord, newElement, collection);

            newElement = new PQDifBinaryElement("b48d8597-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID, false);             //категория наблюдаемого явления 
            // PQDifUtils converts the disturbance category to a GUID string before it is wrapped.
            newElement.Data = new GUIDScalar(PQDifUtils.DistarbanceCategoryToString(parameterList.DisturbanceCategory));
            AddElement(pqdifObservationRecord, newElement, collection);

            if (channelTriggerIdxExists)
            {
                newElement = new PQDifBinaryElement("3d786f8f-f76e-11cf-9d89-0080c72e70a3",
                    RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, false);
                newElement.Data = new UIntVector(parameterList.ChannelTriggerIdx);
                AddElement(pqdifObservationRecord, newElement, collection);
            }

            #region вектор экземпляров данных
            PQDifBinaryElement vChannelInstances = new PQDifBinaryElement("3d786f91-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            // Sized by CalculateTotalChannelInstances, so it has one slot for each plain parameter
            // and one for each group entry.
            PQDifCollection vChannelInstancesVector = new PQDifCollection(CalculateTotalChannelInstances(parameterList), true);
            vChannelInstances.Data = vChannelInstancesVector;
            AddElement(pqdifObservationRecord, vChannelInstances, collection);
            vChannelInstancesVector.Offset = collection.EndOfCollectionOffset;
            #region для каждого из каналов,добавить его данные после того как записали его описания

            // idx counts parameters, not instances: all entries of a group share their parameter's
            // index and so point to the same channel definition. For example, plain A and group B
            // with three entries give instances indexed 0, 1, 1, 1.
            int idx = 0;
            foreach (DataParameter dataParameter in parameterList)
            {
                if (dataParameter.GroupParameter)
                {
                    // Each group key becomes that instance's group code; its value list supplies
                    // the series data.
                    foreach (var pair in dataParameter.GroupParameterData)
                    {
                        InsertChannelInstanse(
                            pqdifObservationRecord, vChannelInstancesVector, idx,
                            pair.Value, pair.Key);
                    }
                }
                else
                {
                    InsertChannelInstanse(pqdifObservationRecord, vChannelInstancesVector, idx, dataParameter.DataSeriesList); 
                }
                ++idx;
            }
            #endregion
            #endregion
            #endregion
            // Lays out every nested collection and vector now that all instances are in place.
            pqdifObservationRecord.SetOffsets();
            if (last)
            {
                // Cleared after SetOffsets, so the final observation ends the chain with a zero
                // link.
                pqdifObservationRecord.RecordHeader.LinkToNexRecord = 0;
            }
            pqdifObservationRecord.WriteToBinary(this);
            // Advances past the observation, so the next WriteData starts right after it.
            _nextIndex = pqdifObservationRecord.RecordHeader.DataSize + HEADER_RECORD_BYTE_SIZE + _nextIndex;

            // In an appended file the old last record still ends the chain, so it is relinked once
            // the final new record has been written.
            if (last)
            {
                if (_isDataAppended)
                {
                    UpdateLastRecord();
                }
            }
        }

        /// <summary>
        /// Counts one instance per plain parameter plus one per group entry. For example, three
        /// plain parameters and a group with four entries give 3 + 4 = 7.
        /// </summary>
        private static int CalculateTotalChannelInstances(DataParameterList parameterList)
        {
            int addedAtOnce = 0;
            foreach (DataParameter dataParameter in parameterList)
            {
                if (dataParameter.GroupParameter)
                {
                    addedAtOnce += dataParameter.GroupParameterData.Count;
                }
                else
                {
                    ++addedAtOnce;
                }
            }
            return addedAtOnce;
        }

        #region InsertChannelInstance
        /// <summary>
        /// Inserts the channel instance.
        /// </summary>
        /// <param name="pqdifObservationRecord">The PQDIF observation record.</param>
        /// <param name="channelInstancesCollection">The channel instances collection.</param>
        /// <param name="defIndex">Index of the def.</param>
        /// <param name="seriesList">The series list.</param>
        /// <param name="groupCode">The group code.</param>
        private void InsertChannelInstanse(PQDifBinaryRecord pqdifObservationRecord, 
            PQDifCollection channelInstancesCollection, 
            int defIndex, IList<DataSeries> seriesList, int? groupCode = null)
        {
            //вектор с одним экземпляром данных канала
            PQDifBinaryElement vChannelInstance = new PQDifBinaryElement("3d786f92-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            //коллекция данных канала, размерностью, соответствующей количеству атрибутов
            int attrNumber = groupCode.HasValue ? 3 : 2;
            // With a group code the instance has three attributes (group code, definition index,
            // series); without one it has two.
            PQDifCollection vOneChannelInstance = new PQDifCollection(attrNumber);
            vChannelInstance.Data = vOneChannelInstance;
            AddElement(pqdifObservationRecord, vChannelInstance, channelInstancesCollection, true);
            // Embedded collection; its offset comes from the element's Link after it has been
            // added to the instances collection.
            vOneChannelInstance.Offset = vChannelInstance.Link;

            // The group code is tagged as a 2-byte integer type, though its value is held as an
            // int scalar.
            if (groupCode.HasValue)
            {
                var pqdifElement = new PQDifBinaryElement("f90de218-e67b-4cf1-a295-b021a2d46767",
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_INTEGER2, true);
                pqdifElement.Data = new NumericScalar<int>(groupCode.Value);
                AddElement(pqdifObservationRecord, pqdifElement, vOneChannelInstance);
            }
            #region индекс описания параметра в DataSource
            PQDifBinaryElement newElement = new PQDifBinaryElement("b48d858f-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
            // defIndex ties the instance to the channel definition at that position in the data
            // source and monitor settings records.
            newElement.Data = new NumericScalar<uint>((uint)defIndex);
            AddElement(pqdifObservationRecord, newElement, vOneChannelInstance);
            #endregion
            #region коллекция векторов
            PQDifBinaryElement vChannelInstanceWithSerie = new PQDifBinaryElement("3d786f93-f76e-11cf-9d89-0080c72e70a3",
                RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            //размерность коллекции кучи векторов с данными = количество серий данных
            PQDifCollection vChannelInstanceWithSerieVector = new PQDifCollection(seriesList.Count, true);
            vChannelInstanceWithSerie.Data = vChannelInstanceWithSerieVector;
            AddElement(pqdifObservationRecord, vChannelInstanceWithSerie, vOneChannelInstance);
            // The series collection is placed right after the end of this instance's attribute
            // collection.
            vChannelInstanceWithSerieVector.Offset = vOneChannelInstance.EndOfCollectionOffset;

            //заполнить коллекцию векторов данными
            foreach (DataSeries serie in seriesList)
            {
                //вектор с определенной серии данных
                PQDifBinaryElement oneChannelInstanceWithSerie = new PQDifBinaryElement("3d786f94-f76e-11cf-9d89-0080c72e70a3",
                    RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
                // Each series is wrapped in its own one-entry collection holding a REAL8 vector of
                // serie.Values, in the same order as the series definitions.
                PQDifCollection oneChannelInstanceWithSerieVector = new PQDifCollection(1);
                oneChannelInstanceWithSerie.Data = oneChannelInstanceWithSerieVector;
                AddElement(pqdifObservationRecord, oneChannelInstanceWithSerie, vChannelInstanceWithSerieVector, true);
                oneChannelInstanceWithSerieVector.Offset = oneChannelInstanceWithSerie.Link;

                PQDifBinaryElement vDataWithOutSerie = new PQDifBinaryElement("3d786f99-f76e-11cf-9d89-0080c72e70a3",
                    RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_REAL8, false);
                IList<double> data = serie.Values;
                DoubleVector plainData = new DoubleVector(data);
                vDataWithOutSerie.Data = plainData;
                AddElement(pqdifObservationRecord, vDataWithOutSerie, oneChannelInstanceWithSerieVector);
            }
            #endregion
        }
        #endregion
        #region обновления записи при добавлении данных
        /// <summary>
        /// Rewrites the link of the record that ended the chain before appending, so that it points
        /// to the first appended record. For example, an old last record at 0x300 of size 0x180
        /// gets 0x480 written at 0x328, as a 4-byte little-endian int. The writer's position is
        /// left just after those 4 bytes.
        /// </summary>
        private void UpdateLastRecord()
        {
            //----RECORE To END OF THE OBSERVATION
            if (_lastRecordOffset > 0 && _lastRecordSize > 0)
            {
                Seek(_lastRecordOffset + NEXT_RECORD_OFFSET, SeekOrigin.Begin);
                Write(_lastRecordOffset + _lastRecordSize);
            }
        }
        #endregion
        #region Запись нового Описания Источника Данных
        /// <summary>
        /// Builds the data source record with eleven attributes: type GUID, two fixed GUIDs,
        /// effective time, serial number, a fixed version string, name, owner, location, time zone
        /// and channel definitions. Each parameter gets a five-attribute definition, whose last
        /// entry lists one series definition per series of the parameter. For a group parameter,
        /// the series come from its first non-null group list.
        /// </summary>
        private void WriteDataSourceHeader(DataParameterList parameterList)
        {
            // Adds up the data sizes placed before the channel definitions, so their offset can be
            // set by hand below.
            int recordSize = 0;
            PQDifBinaryRecord pqdifDataSourceRecord = new PQDifBinaryRecord(_toCompress);
            pqdifDataSourceRecord.ExternalOffset = _nextIndex;
            pqdifDataSourceRecord.RecordHeader = new PQDifBinaryRecordHeader("89738619-f1c3-11cf-9d89-0080c72e70a3");
            #region коллекция атрибутов DataSource

            const int attrNumber = 11;      //всего 11 аттрибутов
            PQDifCollection vDataSourceCollection = new PQDifCollection(attrNumber);
            pqdifDataSourceRecord.RecordBody.Add(vDataSourceCollection);
            vDataSourceCollection.Offset = 0;

            PQDifBinaryElement pqdifElement = new PQDifBinaryElement("b48d8581-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID, false);
            pqdifElement.Data = new GUIDScalar(PQDifUtils.DataSourceTypeToString(_dataSourceTypeID));
            vDataSourceCollection.Add(pqdifElement);                    //вставить в коллекцию описания DataSource
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            pqdifElement = new PQDifBinaryElement("b48d8582-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID, false);
            pqdifElement.Data = new GUIDScalar("e6b51701-f747-11cf-9d89-0080c72e70a3");
            vDataSourceCollection.Add(pqdifElement);                    //вставить в коллекцию описания DataSource
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            DateTimeScalar vEffective = new DateTimeScalar(Effective);
            pqdifElement = new PQDifBinaryElement("62f28183-f9c4-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF, false);
            pqdifElement.Data = vEffective;
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            pqdifElement = new PQDifBinaryElement("b48d8583-f5f5-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID, false);
            pqdifElement.Data = new GUIDScalar("e6b5172c-f747-11cf-9d89-0080c72e70a3");     //BACKWARD COMPATIBILITY READER ID
            AddElement(pqdifDataSourceRecord, pqdifElement, vDataSourceCollection);
            recordSize += pqdifElement.Data.DataSize; 

            pqdifElement = new PQDifBinaryElement("b48d8585-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = new StringVector(DataSourceSerialNumber, true);
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            pqdifElement = new PQDifBinaryElement("b48d8586-f5f5-11cf-9d89-0080c72e70a3", RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = new StringVector("3.3.0.0", true);
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            pqdifElement = new PQDifBinaryElement("b48d8587-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = new StringVector(DataSourceName, true);
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            pqdifElement = new PQDifBinaryElement("b48d8588-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = new StringVector(DataSourceOwner, true);
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            pqdifElement = new PQDifBinaryElement("b48d8589-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = new StringVector(DataSourceLocation, true);
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;

            pqdifElement = new PQDifBinaryElement("b48d858a-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            pqdifElement.Data = new StringVector(DataSourceTimeZone, true);     //Timezone
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(pqdifElement.Data);
            recordSize += pqdifElement.Data.DataSize;
            #endregion
            #region Коллекция описаний каналов

            pqdifElement = new PQDifBinaryElement("b48d858d-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
            PQDifCollection vChannelDefinitions = new PQDifCollection(parameterList.Count);

            // recordSize ends up as the attribute data plus the definitions collection plus the
            // top collection, and this sum becomes the offset of the definitions.
            recordSize += vChannelDefinitions.DataSize;
            pqdifElement.Data = vChannelDefinitions;
            vDataSourceCollection.Add(pqdifElement);
            pqdifDataSourceRecord.RecordBody.Add(vChannelDefinitions);

            recordSize += vDataSourceCollection.DataSize;
            vChannelDefinitions.Offset = recordSize;

            #region Для каждого из каналов записать его описание
            foreach (DataParameter parameter in parameterList)
            {
                pqdifElement = new PQDifBinaryElement("b48d858e-f5f5-11cf-9d89-0080c72e70a3",
                    RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
                // Added as embedded; the definition's offset is taken from the element's Link
                // right afterwards.
                vChannelDefinitions.Add(pqdifElement, true);

                // Five attributes: quantity measured, channel name, phase and quantity type, all
                // from FillChannelAttributes, then series definitions.
                PQDifCollection vOneChannelsDefinition = new PQDifCollection(5);
                vOneChannelsDefinition.Offset = pqdifElement.Link;
                pqdifDataSourceRecord.RecordBody.Add(vOneChannelsDefinition);
                pqdifElement.Data = vOneChannelsDefinition;

                #region канил файла BINARY
                FillChannelAttributes(pqdifDataSourceRecord, parameter, vOneChannelsDefinition);
                #endregion

                #region сериализация серий основного и группированного значения канала

                PQDifBinaryElement pqdifElementSeries = new PQDifBinaryElement("b48d8598-f5f5-11cf-9d89-0080c72e70a3",
                    RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
                vOneChannelsDefinition.Add(pqdifElementSeries);

                // Must match the number of series that GetSeriesDefinitions yields, since both
                // choose the same list.
                int len = SetDefSeriesLength(parameter);

                PQDifCollection vSeriesDefinitions = new PQDifCollection(len, true);
                pqdifElementSeries.Data = vSeriesDefinitions;
                vSeriesDefinitions.Offset = vOneChannelsDefinition.EndOfCollectionOffset;
                pqdifDataSourceRecord.RecordBody.Add(vSeriesDefinitions);

                int itemp = vOneChannelsDefinition.EndOfCollectionOffset;

                foreach (DataSeries series in GetSeriesDefinitions(parameter))
                {
                    PQDifBinaryElement pqdifElSeries = new PQDifBinaryElement("b48d859a-f5f5-11cf-9d89-0080c72e70a3",
                        RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);
                    //добавились 4 обязательных атрибута
                    int seriesAttrNumber = 4;
                    // Nominal quantity is optional: NaN means absent, and any other value adds a
                    // fifth, embedded REAL8 attribute.
                    if (!float.IsNaN(parameter.NominalQuantity))
                    {
                        seriesAttrNumber += 1;
                    }
                    PQDifCollection vOneSeriesDefinition = new PQDifCollection(seriesAttrNumber);
                    pqdifElSeries.Data = vOneSeriesDefinition;
                    vSeriesDefinitions.Add(pqdifElSeries, true);
                    vOneSeriesDefinition.Offset = pqdifElSeries.Link;
                    pqdifDataSourceRecord.RecordBody.Add(vOneSeriesDefinition);

                    PQDifBinaryElement newElement = new PQDifBinaryElement("b48d859b-f5f5-11cf-9d89-0080c72e70a3",
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                    newElement.Data = new NumericScalar<int>((int)series.QuantityUnitsID);
                    // The units ID is embedded, so its data is not added to the record body.
                    vOneSeriesDefinition.Add(newElement);

                    PQDifBinaryElement pqdifElVt = new PQDifBinaryElement("b48d859c-f5f5-11cf-9d89-0080c72e70a3",
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID, false);
                    pqdifElVt.Data = new GUIDScalar(PQDifUtils.SeriesValueTypeToString(series.ValueTypeID));
                    vOneSeriesDefinition.Add(pqdifElVt);
                    pqdifDataSourceRecord.RecordBody.Add(pqdifElVt.Data);

                    PQDifBinaryElement pqdifElQC = new PQDifBinaryElement("3d786f9e-f76e-11cf-9d89-0080c72e70a3",
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID, false);
                    pqdifElQC.Data = new GUIDScalar(PQDifUtils.QuantityCharacteristicsToString(series.QuantityCharacteristics));
                    vOneSeriesDefinition.Add(pqdifElQC);
                    pqdifDataSourceRecord.RecordBody.Add(pqdifElQC.Data);

                    PQDifBinaryElement pqdifElSM = new PQDifBinaryElement("b48d85a1-f5f5-11cf-9d89-0080c72e70a3",
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                    // The storage method comes from the parameter, so every series of a channel
                    // carries the same value.
                    pqdifElSM.Data = new NumericScalar<int>((int)parameter.StorageMethodID);
                    vOneSeriesDefinition.Add(pqdifElSM);

                    if (!float.IsNaN(parameter.NominalQuantity))
                    {
                        PQDifBinaryElement pqdifElNQ = new PQDifBinaryElement(DataSourceTagConstants.TAG_SERIES_NOMINAL_QUANTITY,
                            RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                        pqdifElNQ.Data = new NumericScalar<double>(parameter.NominalQuantity);
                        vOneSeriesDefinition.Add(pqdifElNQ);
                    }
                }
                #endregion
            }
            #endregion

            #endregion

            pqdifDataSourceRecord.SetOffsets();
            pqdifDataSourceRecord.WriteToBinary(this);

            _nextIndex = pqdifDataSourceRecord.RecordHeader.DataSize + HEADER_RECORD_BYTE_SIZE + _nextIndex;
        }

        /// <summary>
        /// For a group parameter, returns the first non-null list in the enumeration order of the
        /// group values; otherwise returns DataSeriesList. Returns null when every group list is
        /// null.
        /// </summary>
        private IEnumerable<DataSeries> GetSeriesDefinitions(DataParameter dt)
        {
            if (dt.GroupParameter)
            {
                foreach (IList<DataSeries> list in dt.GroupParameterData.Values)
                {
                    if (list!=null)
                    {
                        return list;
                    }
                }
            }
            else
            {
                return dt.DataSeriesList;
            }
            return null;
        }

        /// <summary>
        /// Counts the same list that GetSeriesDefinitions chooses, and gives 0 when a group has no
        /// non-null list.
        /// </summary>
        private int SetDefSeriesLength(DataParameter dt)
        {
            if (dt.GroupParameter)
            {
                foreach (IList<DataSeries> list in dt.GroupParameterData.Values)
                {
                    if (list != null)
                    {
                        return list.Count;
                    }
                }
            }
            else
            {
                return dt.DataSeriesList.Count;
            }
            return 0;
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Освободить неуправляемые ресурсы – в данном случае переоприделяется,
        /// для того чтобы закрыть поток Writer'а, затем - поток, в кторый Writer писал
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // BinaryWriter.Dispose(true) flushes and closes the underlying stream, because the
            // constructor did not ask to leave it open.
            base.Dispose(disposing);
        }
        #endregion

        #region UTILS
        /// <summary>
        /// Froms the tag to byte array.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns></returns>
        public static byte[] FromTagToByteArray(string tag)
        {
            // Guid.ToByteArray stores the first three groups little-endian, so the bytes differ
            // from the order of the text.
            Guid g = new Guid(tag);
            return g.ToByteArray();
        }

        private static PQDifBinaryElement CreateVersion(Version ver, string tag)
        {
            Vector vVersion = new Vector();
            IList<IData> elements = new List<IData>();
            elements.Add(new NumericScalar<int>(ver.Major));
            elements.Add(new NumericScalar<int>(ver.Minor));
            elements.Add(new NumericScalar<int>(ver.Build));
            elements.Add(new NumericScalar<int>(ver.Revision));
            vVersion.Elements = elements;

            PQDifBinaryElement pqdifVersion = new PQDifBinaryElement(tag, RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, false);
            pqdifVersion.Data = vVersion;
            return pqdifVersion;
        }

        //добавляет атрибут в объект коллекцию типа PQDIFcontainer
        private void AddElement(PQDifBinaryRecord record, PQDifBinaryElement element, PQDifCollection pqdifCol, bool isCollectionEmbedded)
        {
            // Embedded elements keep their value in the collection entry, so only non-embedded
            // data is also queued in the record body.
            pqdifCol.Add(element, isCollectionEmbedded);
            if (!element.IsEmbedded)
            {
                record.RecordBody.Add(element.Data); //добавляется элемент в общую структуру над-коллекцию
            }
        }

        //добавляет атрибут в объект коллекцию типа PQDIFcontainer
        private void AddElement(PQDifBinaryRecord record, PQDifBinaryElement element, PQDifCollection pqdifCol)
        {
            // Default form: adds the element as a non-embedded entry of pqdifCol.
            AddElement(record, element, pqdifCol, false);
        }

        /// <summary>
        /// Adds the first four channel attributes in fixed order: quantity measured, channel name,
        /// phase and quantity type GUID. Quantity measured and phase are embedded integers; the
        /// name and GUID data are placed in the record body. WriteDataSourceHeader appends the
        /// series definitions as the fifth attribute.
        /// </summary>
        private static void FillChannelAttributes(PQDifBinaryRecord dataSourceRecord, DataParameter dp, PQDifCollection oneChannelsDefCollection)
        {
            PQDifBinaryElement pqdifElement = new PQDifBinaryElement("c690e872-f755-11cf-9d89-0080c72e70a3",
                 RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
            pqdifElement.Data = new NumericScalar<int>((int)dp.QuantityMeasuredID);
            oneChannelsDefCollection.Add(pqdifElement);

            pqdifElement = new PQDifBinaryElement("b48d8590-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1, false);        //Channel name
            pqdifElement.Data = new StringVector(dp.ChannelName, true);
            oneChannelsDefCollection.Add(pqdifElement);
            dataSourceRecord.RecordBody.Add(pqdifElement.Data);
            #region Phase attribute

            pqdifElement = new PQDifBinaryElement("b48d8591-f5f5-11cf-9d89-0080c72e70a3", RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
            pqdifElement.Data = new NumericScalar<int>((int)dp.PhaseID);
            oneChannelsDefCollection.Add(pqdifElement);
            #endregion
            #region Type of QuantityTypeId

            pqdifElement = new PQDifBinaryElement("b48d8592-f5f5-11cf-9d89-0080c72e70a3",
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID, false);
            pqdifElement.Data = new GUIDScalar(PQDifUtils.QuantityTypeIDToString(dp.QuantityTypeID));
            oneChannelsDefCollection.Add(pqdifElement);
            dataSourceRecord.RecordBody.Add(pqdifElement.Data);
            #endregion
        }
        #endregion

    }
}
