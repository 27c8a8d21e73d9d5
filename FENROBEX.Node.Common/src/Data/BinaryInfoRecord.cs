/*
 * Holds descriptive and calibration metadata for one analyzer setup. It carries three enum
 * settings, eight free-text site, device and owner strings, five channel counts, and a nominal
 * value and a multiplier for each of the nine inputs V1, V2, V3, VN, I1, I2, I3, IN and I5. Every
 * property is a plain get/set over a private field with no validation, so a caller fills the
 * record one property at a time after the empty constructor. The only behaviour is the Equals
 * override, which counts two records as equal only when all 34 properties match.
 */
using System;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data
{
    public class BinaryInfoRecord
    {
        /// <summary>
        /// Technology and Topology use the enums from the imported
        /// FENROBEX.Server.Common.Data.Enums namespace. Both start at the enum's zero value because
        /// the constructor assigns nothing.
        /// </summary>
        private Technology _Technology;
        private NetworkTopology _Topology;
        /// <summary>
        /// Named in full, so this field's type is the BaseFrequency from
        /// FENROBEX.Node.Common.Data.Enums and not a type reached through the using directive
        /// above.
        /// </summary>
        private FENROBEX.Node.Common.Data.Enums.BaseFrequency _FrequencyNominal;
        /// <summary>
        /// The eight text fields stay null until set. Because Equals compares them with !=, a null
        /// field and an empty-string field count as different.
        /// </summary>
        private string _SiteName;
        private string _ConnectionPoint;
        private string _AnalyzerProductName;
        private string _AnalyzerHardwareVersion;
        private string _AnalyzerSoftwareVersion;
        private string _AnalyzerDeviceSerialNumber;
        private string _UserName;
        private string _CompanyName;
        /// <summary>
        /// Channel counts are unsigned, so a negative count cannot be stored; each starts at 0
        /// until its setter runs.
        /// </summary>
        private uint _DigitalInputChannels;
        private uint _DigitalOutputChannels;
        private uint _AnalogInputChannels;
        private uint _AnalogOutputChannels;
        private uint _RelayChannels;
        /// <summary>
        /// Nominal values for the nine inputs. All start at 0.0, and nothing checks their sign or
        /// range.
        /// </summary>
        private double _NominalV1;
        private double _NominalV2;
        private double _NominalV3;
        private double _NominalVN;
        private double _NominalI1;
        private double _NominalI2;
        private double _NominalI3;
        private double _NominalIN;
        private double _NominalI5;
        /// <summary>
        /// Multipliers for the same nine inputs, in the same order as the nominal fields. Like
        /// them, they start at 0.0 rather than 1.0, so a record built only with the empty
        /// constructor holds zero for every multiplier.
        /// </summary>
        private double _MultiplierV1;
        private double _MultiplierV2;
        private double _MultiplierV3;
        private double _MultiplierVN;
        private double _MultiplierI1;
        private double _MultiplierI2;
        private double _MultiplierI3;
        private double _MultiplierIN;
        private double _MultiplierI5;

        /// <summary>
        /// Leaves every field at its type default, so the record gets its content entirely through
        /// the property setters.
        /// </summary>
        public BinaryInfoRecord()
        {
        }

        public Technology Technology
        {
            get { return _Technology; }
            set { _Technology = value; }
        }

        public NetworkTopology Topology
        {
            get { return _Topology; }
            set { _Topology = value; }
        }

        /// <summary>
        /// The enum setters accept any value of their enum type, including numbers cast to it that
        /// name no member, because nothing validates them.
        /// </summary>
        public FENROBEX.Node.Common.Data.Enums.BaseFrequency FrequencyNominal
        {
            get { return _FrequencyNominal; }
            set { _FrequencyNominal = value; }
        }

        public string SiteName
        {
            get { return _SiteName; }
            set { _SiteName = value; }
        }

        public string ConnectionPoint
        {
            get { return _ConnectionPoint; }
            set { _ConnectionPoint = value; }
        }

        public string AnalyzerProductName
        {
            get { return _AnalyzerProductName; }
            set { _AnalyzerProductName = value; }
        }

        public string AnalyzerHardwareVersion
        {
            get { return _AnalyzerHardwareVersion; }
            set { _AnalyzerHardwareVersion = value; }
        }

        public string AnalyzerSoftwareVersion
        {
            get { return _AnalyzerSoftwareVersion; }
            set { _AnalyzerSoftwareVersion = value; }
        }

        public string AnalyzerDeviceSerialNumber
        {
            get { return _AnalyzerDeviceSerialNumber; }
            set { _AnalyzerDeviceSerialNumber = value; }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        public uint DigitalInputChannels
        {
            get { return _DigitalInputChannels; }
            set { _DigitalInputChannels = value; }
        }

        public uint DigitalOutputChannels
        {
            get { return _DigitalOutputChannels; }
            set { _DigitalOutputChannels = value; }
        }

        public uint AnalogInputChannels
        {
            get { return _AnalogInputChannels; }
            set { _AnalogInputChannels = value; }
        }

        public uint AnalogOutputChannels
        {
            get { return _AnalogOutputChannels; }
            set { _AnalogOutputChannels = value; }
        }

        public uint RelayChannels
        {
            get { return _RelayChannels; }
            set { _RelayChannels = value; }
        }

        public double NominalV1
        {
            get { return _NominalV1; }
            set { _NominalV1 = value; }
        }

        public double NominalV2
        {
            get { return _NominalV2; }
            set { _NominalV2 = value; }
        }

        public double NominalV3
        {
            get { return _NominalV3; }
            set { _NominalV3 = value; }
        }

        public double NominalVN
        {
            get { return _NominalVN; }
            set { _NominalVN = value; }
        }

        public double NominalI1
        {
            get { return _NominalI1; }
            set { _NominalI1 = value; }
        }

        public double NominalI2
        {
            get { return _NominalI2; }
            set { _NominalI2 = value; }
        }

        public double NominalI3
        {
            get { return _NominalI3; }
            set { _NominalI3 = value; }
        }

        public double NominalIN
        {
            get { return _NominalIN; }
            set { _NominalIN = value; }
        }

        public double NominalI5
        {
            get { return _NominalI5; }
            set { _NominalI5 = value; }
        }

        public double MultiplierV1
        {
            get { return _MultiplierV1; }
            set { _MultiplierV1 = value; }
        }

        public double MultiplierV2
        {
            get { return _MultiplierV2; }
            set { _MultiplierV2 = value; }
        }

        public double MultiplierV3
        {
            get { return _MultiplierV3; }
            set { _MultiplierV3 = value; }
        }

        public double MultiplierVN
        {
            get { return _MultiplierVN; }
            set { _MultiplierVN = value; }
        }

        public double MultiplierI1
        {
            get { return _MultiplierI1; }
            set { _MultiplierI1 = value; }
        }

        public double MultiplierI2
        {
            get { return _MultiplierI2; }
            set { _MultiplierI2 = value; }
        }

        public double MultiplierI3
        {
            get { return _MultiplierI3; }
            set { _MultiplierI3 = value; }
        }

        public double MultiplierIN
        {
            get { return _MultiplierIN; }
            set { _MultiplierIN = value; }
        }

        public double MultiplierI5
        {
            get { return _MultiplierI5; }
            set { _MultiplierI5 = value; }
        }

        #region Object Overrides

        /// <summary>
        /// Compares the 34 properties one by one and returns false at the first mismatch, so the
        /// cost depends on how early two records differ. It returns true only when every check
        /// passes.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null argument fails the is test and returns false here. An instance of a type
            // derived from BinaryInfoRecord passes and is then compared on these properties alone.
            if (!(obj is BinaryInfoRecord))
            {
                return false;
            }

            // The as cast cannot yield null here, because the is check above has already succeeded
            // for the same object.
            BinaryInfoRecord rec = obj as BinaryInfoRecord;
            if (Technology != rec.Technology)
            {
                return false;
            }

            if (Topology != rec.Topology)
            {
                return false;
            }

            if (FrequencyNominal != rec.FrequencyNominal)
            {
                return false;
            }

            // String != compares contents ordinally and case-sensitively. So "Site" and "site"
            // differ, two nulls match, and null does not match an empty string.
            if (SiteName != rec.SiteName)
            {
                return false;
            }

            if (ConnectionPoint != rec.ConnectionPoint)
            {
                return false;
            }

            if (AnalyzerProductName != rec.AnalyzerProductName)
            {
                return false;
            }

            if (AnalyzerHardwareVersion != rec.AnalyzerHardwareVersion)
            {
                return false;
            }

            if (AnalyzerSoftwareVersion != rec.AnalyzerSoftwareVersion)
            {
                return false;
            }

            if (AnalyzerDeviceSerialNumber != rec.AnalyzerDeviceSerialNumber)
            {
                return false;
            }

            if (UserName != rec.UserName)
            {
                return false;
            }

            if (CompanyName != rec.CompanyName)
            {
                return false;
            }

            // Channel counts must match as exact unsigned integers.
            if (DigitalInputChannels != rec.DigitalInputChannels)
            {
                return false;
            }

            if (DigitalOutputChannels != rec.DigitalOutputChannels)
            {
                return false;
            }

            if (AnalogInputChannels != rec.AnalogInputChannels)
            {
                return false;
            }

            if (AnalogOutputChannels != rec.AnalogOutputChannels)
            {
                return false;
            }

            if (RelayChannels != rec.RelayChannels)
            {
                return false;
            }

            // Doubles are compared exactly, with no tolerance. So 230.0 and 230.0000001 differ,
            // 0.0 and -0.0 match, and a NaN matches no value, not even itself, which makes a
            // record holding NaN unequal to itself.
            if (NominalV1 != rec.NominalV1)
            {
                return false;
            }

            if (NominalV2 != rec.NominalV2)
            {
                return false;
            }

            if (NominalV3 != rec.NominalV3)
            {
                return false;
            }

            if (NominalVN != rec.NominalVN)
            {
                return false;
            }

            if (NominalI1 != rec.NominalI1)
            {
                return false;
            }

            if (NominalI2 != rec.NominalI2)
            {
                return false;
            }

            if (NominalI3 != rec.NominalI3)
            {
                return false;
            }

            if (NominalIN != rec.NominalIN)
            {
                return false;
            }

            if (NominalI5 != rec.NominalI5)
            {
                return false;
            }

            if (MultiplierV1 != rec.MultiplierV1)
            {
                return false;
            }

            if (MultiplierV2 != rec.MultiplierV2)
            {
                return false;
            }

            if (MultiplierV3 != rec.MultiplierV3)
            {
                return false;
            }

            if (MultiplierVN != rec.MultiplierVN)
            {
                return false;
            }

            if (MultiplierI1 != rec.MultiplierI1)
            {
                return false;
            }

            if (MultiplierI2 != rec.MultiplierI2)
            {
                return false;
            }

            if (MultiplierI3 != rec.MultiplierI3)
            {
                return false;
            }

            if (MultiplierIN != rec.MultiplierIN)
            {
                return false;
            }

            if (MultiplierI5 != rec.MultiplierI5)
            {
                return false;
            }

            // Reached only after all 34 comparisons have matched.
            return true;
        }

        #endregion
    }
}
