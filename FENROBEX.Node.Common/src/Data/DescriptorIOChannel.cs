/*
 * Holds the settings of one I/O channel descriptor as fields behind get/set properties, adding
 * them to the parameter inherited from Descriptor. Nothing is validated or converted: every value
 * is stored exactly as it is given.
 */
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data
{
    /// <summary>
    /// This class encapsulates DescriptorIOChannelAdditionalDataStructure.
    /// 
    /// The extra data is:
    ///  TypeAndPolarity,
    ///  Display Preference, 
    ///  Debounce Duration,
    ///  Scaling In-Case-Of-Counting 
    ///  Units
    ///  ChannelLabel
    /// </summary>
    public class DescriptorIOChannel : Descriptor
    {
        /// <summary>
        /// Kept as a single raw byte; type and polarity are not split apart here.
        /// </summary>
        private byte _TypeAndPolarity;
        private byte _DisplayPreference;
        /// <summary>
        /// Held as a ushort, so the debounce value ranges from 0 through 65535.
        /// </summary>
        private ushort _DebounceDeurationInMS;
        private float _IncaseOfCounting;
        // NULL TERMINATED STRING
        private string _Units;
        // NULL TERMINATED STRING
        private string _Label;
        /// <summary>
        /// Leaves the numeric values at zero and both strings null.
        /// </summary>
        public DescriptorIOChannel()
        { }

        /// <summary>
        /// Assigns every value through its property without checking any argument, so null strings
        /// stay null.
        /// </summary>
        public DescriptorIOChannel(byte TypeAndPolarity, byte DisplayPreference,
            ushort DebounceDurationInMS, float IncaseOfCounting, string Units, string Label)
        {
            this.TypeAndPolarity = TypeAndPolarity;
            this.DisplayPreference = DisplayPreference;
            this.DebounceDeurationInMS = DebounceDurationInMS;
            this.IncaseOfCounting = IncaseOfCounting;
            this.Units = Units;
            this.Label = Label;
        }

        public byte TypeAndPolarity
        {
            get
            {
                return _TypeAndPolarity;
            }
            set
            {
                _TypeAndPolarity = value;
            }
        }

        public byte DisplayPreference
        {
            get
            {
                return _DisplayPreference;
            }
            set
            {
                _DisplayPreference = value;
            }
        }

        /// <summary>
        /// Plain pass-through property; no unit conversion happens on get or set.
        /// </summary>
        public ushort DebounceDeurationInMS
        {
            get
            {
                return _DebounceDeurationInMS;
            }
            set
            {
                _DebounceDeurationInMS = value;
            }
        }

        public float IncaseOfCounting
        {
            get
            {
                return _IncaseOfCounting;
            }
            set
            {
                _IncaseOfCounting = value;
            }
        }

        /// <summary>
        /// The string is stored as given; no terminator is added or removed here.
        /// </summary>
        public string Units
        {
            get
            {
                return _Units;
            }
            set
            {
                _Units = value;
            }
        }

        /// <summary>
        /// Like Units, stored and returned unchanged, null included.
        /// </summary>
        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                _Label = value;
            }
        }
            
    }
}
