namespace FENROBEX.Site.Common.TOU_Data {
    /// <summary>
    /// Reads the TOU Binary file.
    /// Version 1 Binary files.
    /// </summary>
    public class TOUBinaryReader {
        /// <summary>
        /// File descriptor length: 4 Bytes.
        /// </summary>
        private const int FILE_DESCRIPTOR_LENGTH = 4;
        /// <summary>
        /// Software version size: 4 Bytes.
        /// </summary>
        private const int VERSION_SIZE = 4;
        /// <summary>
        /// Authenticate Bytes field length: 50 Bytes.
        /// </summary>
        private const int AUTHOR_BYTES_NUMBER = 50;
        /// <summary>
        /// Description Bytes field length: 256 Bytes.
        /// </summary>
        private const int DECRIPTION_BYTES_NUMBER = 256;

        /// <summary>
        /// TOU Binary Version
        /// </summary>
        private System.Version _Version;
        /// <summary>
        /// Authentication type is Default CRC32.
        /// </summary>
        private int _AuthenticationType;
        /// <summary>
        /// Authentication type is Default CRC32 size in Bytes.
        /// </summary>
        private int _AuthenticationSize;
        /// <summary>
        /// TOU records.
        /// </summary>
        private TariffRecordCollection _TariffRecordsCollection;
        /// <summary>
        /// TOU Billing Dates.
        /// </summary>
        private System.Collections.Generic.List<BillingDate> _BillingDatesCollection;
        /// <summary>
        /// Dictionary of TOU dictionary.
        /// Integer indicates the hash code.
        /// Integer used to reconize the OUtags by its new code.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, Tariff> _TariffsCollection;
        /// <summary>
        /// Software Version
        /// </summary>
        private string _ReaderTOUVersion;
        /// <summary>
        /// Binary creation date
        /// </summary>
        private long _ConstructionDate;
        /// <summary>
        /// Autor of the binary file
        /// </summary>
        private string _AuthorName;
        /// <summary>
        /// Description
        /// </summary>
        private string _Description;
        /// <param name="ReaderTOUVersion">
        /// Software Version.
        /// </param>
        public TOUBinaryReader(string ReaderTOUVersion) {
            _ReaderTOUVersion = ReaderTOUVersion;
            // TariffDictionary stays null until a version 1 file has been read.
            _TariffRecordsCollection = new TariffRecordCollection();
            _BillingDatesCollection = new System.Collections.Generic.List<BillingDate>();
        }
        /// <summary>
        /// Sets the Software Version to a default Value.
        /// </summary>
        public TOUBinaryReader() {
            _ReaderTOUVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            _TariffRecordsCollection = new TariffRecordCollection();
            _BillingDatesCollection = new System.Collections.Generic.List<BillingDate>();
        }
        /// <param name="stream">
        /// The File to read data from.
        /// Must contain a valid TOU Binary map.
        /// </param>
        public void ReadBinary(System.IO.Stream stream) {
            // The stream must be seekable; parsing always starts from byte 0 whatever the caller's
            // position.
            stream.Position = 0;
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
            ReadHeader(reader);
            // The CRC scan rewinds to 0 and runs up to the trailer, so the position just after the
            // 9-byte header (4 descriptor, 4 version, 1 authentication type) is saved and restored
            // before the data is parsed.
            long pos = reader.BaseStream.Position;
            // Authentication comes before parsing, so a file that fails the check loads no data.
            if (false == IsFileAuthenticate(reader)) {
                throw new System.FormatException("Binary file not valid!! Authentication failed.");
            }
            reader.BaseStream.Position = pos;

            // Only the version 1.0 and 1.1 layouts are read; any other version is rejected.
            if (_Version.Major == 1 && _Version.Minor < 2) {
                ReadFileDataV1(reader);
            } else {
                throw new System.FormatException("Binary file not valid!! Unsupported version.");
            }
        }
        /// <summary>
        /// This is a Placeholder.
        /// Allways return True.
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentFileAuthentic() {
            return true;
        }

        /// <summary>
        /// Software version used to write the binary 
        /// </summary>
        public System.Version BinaryVersion { get { return _Version; } }
        /// <summary>
        /// While file creation date
        /// </summary>
        public long ConstructionDate { get { return _ConstructionDate; } }

        //data
        /// <summary>
        /// TariffRecord class includes records.
        /// </summary>
        public TariffRecordCollection TariffRecordsCollection {
            get { return _TariffRecordsCollection; }
            set { _TariffRecordsCollection = value; }
        }
        /// <summary>
        /// TOU Billing Dates.
        /// </summary>
        public System.Collections.Generic.List<BillingDate> BillingDatesCollection {
            get { return _BillingDatesCollection; }
            set { _BillingDatesCollection = value; }
        }
        //info
        /// <summary>
        /// Author of the binary
        /// </summary>
        public string AuthorName { get { return _AuthorName; } }
        /// <summary>
        /// Description inserted by the author.
        /// </summary>
        public string Description { get { return _Description; } }
        /// <summary>
        /// Dictionary of the TOU tags.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, Tariff> TariffDictionary { get { return _TariffsCollection; } }

        /// <summary>
        /// Major.Minor = 1.0
        /// </summary>
        /// <param name="reader"></param>
        private void ReadFileDataV1(System.IO.BinaryReader reader) {
            // Field order in the file after the header: info, billing dates, tariff dictionary,
            // tariff records, then the authentication code at the end.
            ReadInfo(reader);
            ReadBillingDates(reader);
            ReadTariffs(reader);
        }
        /// <summary>
        /// Read Tariffs
        /// </summary>
        /// <param name="reader"></param>
        private void ReadTariffs(System.IO.BinaryReader reader) {
            // The dictionary must be read first because each tariff record refers to an entry by
            // its key.
            ReadTariffsDictionary(reader);
            ReadTariffsRecords(reader);
        }
        /// <summary>
        /// Read TariffRecords
        /// </summary>
        /// <param name="reader"></param>
        private void ReadTariffsRecords(System.IO.BinaryReader reader) {
            // Each record is 12 bytes: Int64 ticks of the switch time and Int32 tariff key.
            // Records are appended, so reading a second file with the same instance adds to the
            // earlier ones.
            int size = reader.ReadInt32();
            for (int i = 0; i < size; i++) {
                long timeTicks = reader.ReadInt64();
                int strKey = reader.ReadInt32();
                // A key missing from the dictionary throws KeyNotFoundException.
                _TariffRecordsCollection.Add(new TariffRecord(timeTicks, System.DateTime.MinValue.Ticks, _TariffsCollection[strKey]));
            }
        }
        /// <summary>
        /// Read Dictionary of the Tariffs.
        /// </summary>
        /// <param name="reader"></param>
        private void ReadTariffsDictionary(System.IO.BinaryReader reader) {
            //read the dictionary of Tariffs keys -> hashs
            _TariffsCollection = new System.Collections.Generic.Dictionary<int, Tariff>();
            // Decoding throws on invalid UTF-8 bytes instead of substituting characters.
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true, true);
            // Layout: Int32 count, then per entry Int32 key, Int32 byte length and that many UTF-8
            // bytes. A repeated key makes Add throw ArgumentException.
            int size = reader.ReadInt32();
            for (int i = 0; i < size; i++) {
                int key = reader.ReadInt32();
                int keyStrSize = reader.ReadInt32();
                byte[] buffer = reader.ReadBytes(keyStrSize);
                string str = encoding.GetString(buffer);
                _TariffsCollection.Add(key, new Tariff(key, str));
            }
        }
        /// <summary>
        /// Read BillingDates.
        /// </summary>
        /// <param name="reader"></param>
        private void ReadBillingDates(System.IO.BinaryReader reader) {
            int size = reader.ReadInt32();
            // Billing dates are replaced on each read, not appended.
            _BillingDatesCollection = new System.Collections.Generic.List<BillingDate>();
            byte[] buffer;
            int STRUCT_SIZE = 16;
            for (int i = 0; i < size; i++) {

                // Near the end of the stream ReadBytes returns fewer than 16 bytes and
                // FromByteArray throws FormatException. ID is not part of the record and keeps -1.
                buffer = reader.ReadBytes(STRUCT_SIZE);
                BillingDate date = new BillingDate();
                date.FromByteArray(buffer);
                _BillingDatesCollection.Add(date);
            }
        }
        /// <summary>
        /// Length of the authentication CODE can vary.
        /// <para>
        /// 0 -> NO Code.
        /// </para>
        /// <para>
        /// 1 -> 2 Bytes Code.
        /// </para>
        /// <para>
        /// 2 -> 4 Bytes Code.
        /// </para>
        /// </summary>
        /// <param name="authenticationType"></param>
        private void SetAuthenticationSize(int authenticationType) {
            // Other values leave _AuthenticationSize unchanged; IsFileAuthenticate rejects them
            // with FormatException.
            switch (authenticationType) {
                case (int)(0):
                    _AuthenticationSize = 0;
                    break;
                case (int)(1):
                    _AuthenticationSize = 2;
                    break;
                case (int)(2):
                    _AuthenticationSize = 4;
                    break;
            }
        }
        /// <summary>
        /// Reads Creation information.
        /// </summary>
        /// <param name="reader"></param>
        private void ReadInfo(System.IO.BinaryReader reader) {
            //create encoding
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true, true);
            //read date.
            byte[] dateBuffer = reader.ReadBytes(sizeof(long));
            // The 8 bytes are reinterpreted bit for bit, so values above long.MaxValue come out
            // negative.
            _ConstructionDate = (long)System.BitConverter.ToUInt64(dateBuffer, 0);

            //read autorName
            _AuthorName = string.Empty;
            // Each string is an Int32 byte length followed by UTF-8 bytes; a negative length makes
            // ReadBytes throw ArgumentOutOfRangeException.
            int autorNameSize = reader.ReadInt32();
            byte[] AuthorNameBuffer = reader.ReadBytes(autorNameSize);
            _AuthorName = encoding.GetString(AuthorNameBuffer);
            _Description = string.Empty;

            _Description = string.Empty;
            int decriptionSize = reader.ReadInt32();
            byte[] descriptionBuffer = reader.ReadBytes(decriptionSize);
            _Description = encoding.GetString(descriptionBuffer);
        }
        /// <summary>
        /// Reads the File header.
        /// Verifyies the file header.
        /// Finds out the authentication size.
        /// </summary>
        /// <param name="reader"></param>
        private void ReadHeader(System.IO.BinaryReader reader) {
            //'T','O','U','E'
            byte[] descrBuffer = reader.ReadBytes(FILE_DESCRIPTOR_LENGTH);
            // On a stream shorter than 4 bytes ReadBytes returns a shorter array and this indexing
            // throws IndexOutOfRangeException.
            if (descrBuffer[0] != 'T' ||
                descrBuffer[1] != 'O' ||
                descrBuffer[2] != 'U' ||
                descrBuffer[3] != 'E') {
                throw new System.Exception("Binary file not valid!! Wrong file name");
            }

            byte[] versionBuffer = reader.ReadBytes(VERSION_SIZE);
            // Each byte is one component, so every part ranges from 0 to 255.
            _Version = new System.Version(versionBuffer[0], versionBuffer[1], versionBuffer[2], versionBuffer[3]);

            byte authTypeByte = reader.ReadByte();
            //Find the size needed to read.
            _AuthenticationType = authTypeByte;
            SetAuthenticationSize(_AuthenticationType);
        }
        /// <summary>
        /// Reads the file and calculates the CRC32 with the input data.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>The CRC32 calculated value for the current input data.</returns>
        private byte[] ScanBinaryFileAndCalcCrc32(System.IO.BinaryReader reader) {
            FENROBEX.Site.Common.TOU_Data.Security.Crc32 crc32 = new FENROBEX.Site.Common.TOU_Data.Security.Crc32();
            long i = 0;
            reader.BaseStream.Position = 0;
            // Every byte except the trailing code is covered, header included. For a 1000-byte
            // file with type 2, bytes 0 to 995 are summed and 996 to 999 hold the code. The loop
            // leaves the position at the start of that code.
            while (i < (reader.BaseStream.Length - _AuthenticationSize)) {
                byte inputByteRead = reader.ReadByte();
                crc32.AccumulateCheckSum(inputByteRead);
                ++i;
            }
            // BitConverter uses the machine's byte order, and the stored code is compared in that
            // same order.
            return System.BitConverter.GetBytes(crc32.Crc);
        }
        /// <summary>
        /// Selects on which Authentication type to proceeed with.
        /// <para>
        /// 0 -> No Code.
        /// </para>
        /// <para>
        /// 1 -> 2 Bytes Code.
        /// </para>
        /// <para>
        /// 2 -> 4 Bytes Code.
        /// </para>
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private bool IsFileAuthenticate(System.IO.BinaryReader reader) {
            byte[] authentication;
            switch (_AuthenticationType) {
                case (int)(0):
                    throw new System.NotImplementedException("Authentication Type 0");
                case (int)(1):
                    throw new System.NotImplementedException("Authentication Type 1");
                case (int)(2):
                    authentication = ScanBinaryFileAndCalcCrc32(reader);
                    break;
                default:
                    throw new System.FormatException("Binary file not valid!! Unknowen authentication type");
            }
            // ReadBytes returns a shorter array if the file ends early, which fails the length
            // check.
            byte[] tmpBuffer = reader.ReadBytes(_AuthenticationSize);
            if (tmpBuffer.Length != authentication.Length)
                return false;
            for (int i = 0; i < tmpBuffer.Length; i++) {
                if (tmpBuffer[i] != authentication[i])
                    return false;
            }
            return true;
        }
    }
}
