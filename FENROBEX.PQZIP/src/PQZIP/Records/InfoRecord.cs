/*
 * Holds the descriptive metadata of a measuring device and its site, plus a list of signal
 * descriptors and the set of binary parameter types a data set carries. It is built either from an
 * InfoArgs bundle, which starts with empty descriptor lists, or from a stored DataRecord. The
 * DataRecord path copies the device strings and the parameter set and decides whether the IO
 * channel dictionary is kept. GetDeviceInfo copies the fields into a DeviceInfo and turns each IO
 * channel count found in the descriptor headers into a bitmask through GetBitMaValue. Equals
 * compares configuration fields only, not the descriptive strings.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.PQZIP.SignalDescriptors;
using System.Linq;

namespace FENROBEX.PQZIP.Records
{
    public class InfoRecord : Record
    {
        #region Nested

        /// <summary>
        /// Bundles the values that the InfoArgs constructor copies; it carries no descriptors,
        /// version or compression type.
        /// </summary>
        public class InfoArgs
        {
            public string AnalyzerDeviceSerialNumber;
            public string AnalyzerHWVersion;
            public string AnalyzerProductName;
            public string AnalyzerSWVersion;
            public string CompanyName;
            public string ConnectionPoint;
            public string SiteName;
            public int Technology ;
            public NetworkTopology Topology;
            public string UserName ;
            public int NetworkNominal;
        }

        #endregion
        
        #region Constants

        /// <summary>
        /// Record type tag; every constructor assigns it to _RecordType.
        /// </summary>
        public const byte RECORD_TYPE = 1;

        public const byte INFO_RECORD_VERSION_LENGTH = 1;
        public const byte COMPERSSION_TYPE_LENGTH = 1;
        public const ushort MAX_BLOCK_SIZE_LENGTH = 2;
        public const ushort TECHNOLOGY_LENGTH = 2;
        public const byte TOPOLOGY_LENGTH = 1;
        public const byte NETWORK_NOMINAL_LENGTH = 1;
        public const ushort OVERALL_STRINGS_LENGTH = 2;
        public const byte NUMBER_OF_DESCRIPTORS_LENGTH = 1;
        public const ushort TOTAL_DESCIPRTORS_LENGTH = 2;

        /// <summary>
        /// Width of the channel bitmask. GetBitMaValue shifts a 32-bit all-ones value right by the
        /// difference between this number and the channel count.
        /// </summary>
        const int MAX_NUMBER_OF_CHANNELS = 32;

        #endregion

        #region Private Fields

        private int _InfoRecordVersion;
        private CompressionType  _ComporessionType;
        private int _Technology;
        private NetworkTopology _Topology;
        private int _NetworkNominal;
        private string _SiteName;
        private string _ConnectionPoint;
        private string _AnalyzerProductName ;
        private string _AnalyzerHWVersion ;
        private string _AnalyzerSWVersion ;
        private string _AnalyzerDeviceSerialNumber;
        private string _UserName ;
        private string _CompanyName;
        /// <summary>
        /// The initializer gives the DataRecord constructors an empty dictionary even though they
        /// do not chain to the parameterless one. They may then replace it with null.
        /// </summary>
        private Dictionary<int, DescriptorIOChannel> _IOChannelDescriptors = new Dictionary<int, DescriptorIOChannel>();

        /// <summary>
        /// Every channel-count property scans this list. The DataRecord constructors never set it,
        /// so it must be assigned before those properties or GetDeviceInfo are read.
        /// </summary>
        private List<SignalDescriptor> _SignalDescriptorsHeaders;
        private int _SignalDesciptorsLength;
        private ICollection<BinaryParameter> _DescriptorTypes;

        #endregion

        /// <summary>
        /// Copies the scalar fields and computes the five channel properties, each of which is a
        /// bitmask rather than a count. Compression type, descriptor types and signal descriptor
        /// length are not copied.
        /// </summary>
        public DeviceInfo GetDeviceInfo()
        {
            DeviceInfo xDevice = new DeviceInfo();
            xDevice.Technology = this._Technology;
            xDevice.NetworkTopology = this._Topology;
            xDevice.SiteName = this._SiteName;
            xDevice.ConnectionPoint = this._ConnectionPoint;
            xDevice.AnalyzerProductName = this._AnalyzerProductName;
            xDevice.AnalyzerHardwareVersion = this._AnalyzerHWVersion;
            xDevice.AnalyzerSoftwareVersion = this._AnalyzerSWVersion;
            xDevice.AnalyzerDeviceSerialNumber = this._AnalyzerDeviceSerialNumber;
            xDevice.UserName = this._UserName;
            xDevice.CompanyName = this._CompanyName;
            xDevice.InfoVersion = this._InfoRecordVersion;
            xDevice.NetworkNominal = this._NetworkNominal;
            xDevice.AnalogInputChannels = this.AnalogInputChannels;
            xDevice.AnalogOutputChannels = this.AnalogOutputChannels;
            xDevice.DigitalInputChannels = this.DigitalInputChannels;
            xDevice.DigitalOutputChannels = this.DigitalOutputChannels;
            xDevice.RelayChannels = this.RelayChannels;
            return xDevice;
        }

        #region Properties
        
        /// <summary>
        /// Returns the mask for the first digital IO descriptor tagged IODigitalInput, or 0 when
        /// there is none. For example, 8 channels give 0xFF, which is 255.
        /// </summary>
        public int DigitalInputChannels
        {
            get
            {
                foreach (SignalDescriptor sd in _SignalDescriptorsHeaders)
                {
                    if (sd is DigitalIOAndRelayDescriptor && sd.Paramater == BinaryParameter.IODigitalInput)
                    {
                        ushort numOfChanbels = ((DigitalIOAndRelayDescriptor)sd).NumberOfDigitalInputChannels;
                        // Returns on the first match, so later descriptors with the same parameter
                        // are ignored.
                        return GetBitMaValue(numOfChanbels);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Same first-match search, keyed on IODigitalOutput, returning 0 when none is found.
        /// </summary>
        public int DigitalOutputChannels
        {
            get
            {
                foreach (SignalDescriptor sd in _SignalDescriptorsHeaders)
                {
                    if (sd is DigitalIOAndRelayDescriptor && sd.Paramater == BinaryParameter.IODigitalOutput)
                    {
                        ushort numOfChanbels = ((DigitalIOAndRelayDescriptor)sd).NumberOfDigitalInputChannels;
                        return GetBitMaValue(numOfChanbels);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// First-match search keyed on IORelay; returns 0 when no relay descriptor exists.
        /// </summary>
        public int RelayChannels
        {
            get
            {
                foreach (SignalDescriptor sd in _SignalDescriptorsHeaders)
                {
                    if (sd is DigitalIOAndRelayDescriptor && sd.Paramater == BinaryParameter.IORelay)
                    {
                        ushort numOfChanbels = ((DigitalIOAndRelayDescriptor)sd).NumberOfDigitalInputChannels;
                        return GetBitMaValue(numOfChanbels);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses NumberOfParameters of the first IOAnalogInput descriptor as the channel count. A
        /// count of 32 sets all bits, which the int cast turns into -1.
        /// </summary>
        public int AnalogInputChannels
        {
            get
            {
                foreach (SignalDescriptor sd in _SignalDescriptorsHeaders)
                {
                    if (sd is SimpleParameterDescriptor && sd.Paramater == BinaryParameter.IOAnalogInput)
                    {
                        ushort numOfChanbels = ((SimpleParameterDescriptor)sd).NumberOfParameters;
                        return GetBitMaValue(numOfChanbels); 
                    }
                }
                return 0;
            }
        }

       /// <summary>
       /// Analog output counterpart, keyed on IOAnalogOutput.
       /// </summary>
       public int AnalogOutputChannels
        {
            get
            {
                foreach (SignalDescriptor sd in _SignalDescriptorsHeaders)
                {
                    if (sd is SimpleParameterDescriptor && sd.Paramater == BinaryParameter.IOAnalogOutput)
                    {
                        ushort numOfChanbels = ((SimpleParameterDescriptor)sd).NumberOfParameters;
                        return GetBitMaValue(numOfChanbels); 
                    }
                }
                return 0;
            }
        }


       public int InfoRecordVersion
        {
            set { _InfoRecordVersion = value; }
            get { return _InfoRecordVersion; }
        }

       public CompressionType ComporessionType
        {
            get { return _ComporessionType; }
            set { _ComporessionType = value; }
        }

        public int Technology
        {
            set { _Technology = value; }
            get { return _Technology; }
        }

        public int NetworkNominal
        {
            get { return _NetworkNominal; }
            set { _NetworkNominal = value; }
        }

       public NetworkTopology Topology
        {
            set { _Topology = value; }
            get { return _Topology; }
        }

        public string SiteName
        {
            set { _SiteName = value; }
            get { return _SiteName; }
        }

        public string ConnectionPoint
        {
            set { _ConnectionPoint = value; }
            get { return _ConnectionPoint; }
        }

        public string AnalyzerProductName
        {
            set { _AnalyzerProductName = value; }
            get { return _AnalyzerProductName; }
        }

        public string AnalyzerHWVersion
        {
            set { _AnalyzerHWVersion = value; }
            get { return _AnalyzerHWVersion; }
        }

        public string AnalyzerSWVersion
        {
            set { _AnalyzerSWVersion = value; }
            get { return _AnalyzerSWVersion; }
        }

        public string AnalyzerDeviceSerialNumber
        {
            set { _AnalyzerDeviceSerialNumber = value; }
            get { return _AnalyzerDeviceSerialNumber; }
        }

        public string UserName
        {
            set { _UserName = value; }
            get { return _UserName; }
        }

        public string CompanyName
        {
            set { _CompanyName = value; }
            get { return _CompanyName; }
        }


        public List<SignalDescriptor> SignalDescriptorsHeaders
        {
            set { _SignalDescriptorsHeaders = value; }
            get { return _SignalDescriptorsHeaders; }
        }

        /// <summary>
        /// Has no setter, but callers can still change the dictionary's contents. It is null when a
        /// stored record had no digital input signal of the expected type.
        /// </summary>
        public Dictionary<int, DescriptorIOChannel> IOChannelDescriptors
        {
            get { return _IOChannelDescriptors; }
        }

        /// <summary>
        /// Assigning null throws NullReferenceException. The property can still read null after the
        /// parameterless constructor, which never assigns it.
        /// </summary>
        public ICollection<BinaryParameter> DescriptorTypes
        {
            get
            {
                return _DescriptorTypes;
            }
            set
            {
                if (value == null)
                    throw new NullReferenceException("DescriptorTypes cannot be null");

                _DescriptorTypes = value;
            }
        }

        public int SignalDesciptorsLength
        {
            get { return _SignalDesciptorsLength; }
            set { _SignalDesciptorsLength = value; }
        } 
       
        #endregion
       
       #region Constructors

        /// <summary>
        /// Leaves the descriptor header list and DescriptorTypes null; the InfoArgs constructor
        /// fills both with empty lists.
        /// </summary>
        public InfoRecord()
        { 
            _RecordType = RECORD_TYPE;
            _RecordLength = 0;
           // Replaces the dictionary already created by the field initializer.
           _IOChannelDescriptors = new Dictionary<int, DescriptorIOChannel>();

        }

        /// <summary>
        /// Runs the parameterless constructor first to set the record type and the dictionary;
        /// version and compression type stay at their defaults.
        /// </summary>
        public InfoRecord(InfoArgs args)
            : this()
        {
            this._AnalyzerDeviceSerialNumber = args.AnalyzerDeviceSerialNumber;
            this._AnalyzerHWVersion = args.AnalyzerHWVersion;
            this._AnalyzerProductName = args.AnalyzerProductName;
            this._AnalyzerSWVersion = args.AnalyzerSWVersion;
            this._CompanyName = args.CompanyName;
            this._ConnectionPoint = args.ConnectionPoint;
            this._SiteName = args.SiteName;
            this._Technology = args.Technology;
            this._Topology = args.Topology;
            this._UserName = args.UserName;
            this._NetworkNominal = args.NetworkNominal;
            this.DescriptorTypes = new List<BinaryParameter>();
            this._SignalDescriptorsHeaders = new List<SignalDescriptor>();
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so it sets the record type and length
        /// itself below.
        /// </summary>
        public InfoRecord(DataRecord binaryRecord, int version)
        {
            this._InfoRecordVersion = version;
           
            this._AnalyzerDeviceSerialNumber = binaryRecord.InfoRecord.AnalyzerDeviceSerialNumber;
            this._AnalyzerHWVersion = binaryRecord.InfoRecord.AnalyzerHWVersion;
            this._AnalyzerProductName = binaryRecord.InfoRecord.AnalyzerProductName;
            this._AnalyzerSWVersion = binaryRecord.InfoRecord.AnalyzerSWVersion;
            this._CompanyName = binaryRecord.InfoRecord.CompanyName;
            this._ConnectionPoint = binaryRecord.InfoRecord.ConnectionPoint;
            this._SiteName = binaryRecord.InfoRecord.SiteName;
            this._Technology = binaryRecord.InfoRecord.Technology;
            this._Topology = binaryRecord.InfoRecord.Topology;
            this._UserName = binaryRecord.InfoRecord.UserName;
            this._RecordType = InfoRecord.RECORD_TYPE;
            this._RecordLength = 0;
             this._NetworkNominal = binaryRecord.InfoRecord.NetworkNominal;

            // Goes through the property setter, so a null Parameters collection throws here.
            this.DescriptorTypes = binaryRecord.Parameters;

            var parameters = binaryRecord.BinaryData;
            // The dictionary is kept only when the data holds an IODigitalInput entry that is a
            // BinaryIODigitalSignal, which is then passed to UnCompress(false). A missing key or a
            // value of another type sets the dictionary to null.
            if (parameters.ContainsKey(BinaryParameter.IODigitalInput))
            {
                BinaryIODigitalSignal binDiginalTal = parameters[BinaryParameter.IODigitalInput] as BinaryIODigitalSignal;
                if (binDiginalTal != null)
                    binDiginalTal.UnCompress(false);
                if (binDiginalTal == null)
                {
                    _IOChannelDescriptors = null;
                }
            }
            else
                _IOChannelDescriptors = null;

            // Set unconditionally, after the decompression step above.
            _ComporessionType = CompressionType.Uncompressed;
        }

        /// <summary>
        /// Takes the version from the stored info record itself.
        /// </summary>
        public InfoRecord(DataRecord binaryRecord)
            : this(binaryRecord, binaryRecord.InfoRecord.InfoRecordVersion)
        { }
       
        #endregion


        /// <summary>
        /// Two records are equal when version, technology, topology, network nominal, compression
        /// type and the descriptor type sets all match. Site, device and user strings and the
        /// descriptor headers are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
           if (obj is InfoRecord)
           {
               InfoRecord other = obj as InfoRecord;
               if (other._InfoRecordVersion != this._InfoRecordVersion)
                   return false;
               if (other._Technology != this._Technology)
                   return false;
               if (other._Topology != this._Topology)
                   return false;
               if (this._NetworkNominal != other._NetworkNominal)
                   return false;

               // Same reference or both null skips the set check; if only one side is null, the
               // records differ.
               if (other._DescriptorTypes != this._DescriptorTypes)
               {
                   if (other._DescriptorTypes == null || this._DescriptorTypes == null)
                       return false;
                   // Compares as sets, using matching counts plus containment of each element of
                   // other, so order does not matter: {A, B} equals {B, A}.
                   if (other._DescriptorTypes.Count != this._DescriptorTypes.Count)
                       return false;
                   foreach (BinaryParameter type in other._DescriptorTypes)
                   {
                       if (!this._DescriptorTypes.Contains(type))
                           return false;
                   }
               }

               if (other._ComporessionType != this._ComporessionType)
                   return false;
               return true;
           }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Turns a channel count N into a mask with the low N bits set, by starting from 32 ones
        /// and shifting right 32 − N times. N = 3 gives 29 shifts and 7, N = 0 gives 0, and N = 32
        /// gives 0xFFFFFFFF, which the int cast makes -1.
        /// </summary>
        private int GetBitMaValue(int NumberOfChannels)
        {
            uint val = 0xffffffff;
            // A count above 32 makes loop negative, so no shift runs and the result is -1.
            int loop = (int)MAX_NUMBER_OF_CHANNELS - NumberOfChannels;
            for (int i = 0; i < loop; i++)
            {
                val = val >> 1;
            }
            int ret = (int)val;
            return ret;
        }
    }
}
