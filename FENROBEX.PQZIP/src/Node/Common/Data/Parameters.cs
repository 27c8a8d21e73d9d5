using System;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common;

namespace FENROBEX.Node.Common.Data
{
    /// <summary>
    /// A descriptor defines by Paramater id 
    /// </summary>
    public class Descriptor : Object
    {
        /// <summary>
        /// The paramater id the descriptor applies for 
        /// </summary>
        public BinaryParameter Paramater;
    }

    /// <summary>
    /// Digital / Analog IO channel descriptor
    /// </summary>

    public class DescriptorIOChannel : Descriptor
    {
        /// <summary>
        /// A bit field of the channel type and polarity, as listed. It is stored raw, with no bits
        /// validated.
        /// </summary>
        byte _TypeAndPolarity;//* bit 0: 0 = Digital input, 1 = Digital Output, 2 = Relay, 7 = Digital Polarity
        byte _DisplayPreference;//Normal, ToU, AToU, Peak
        ushort _DebounceDeurationInMS;// Debounce time in mS
        /// <summary>
        /// The counting threshold. It applies only when the channel counts and DisplayPreference is
        /// 3.
        /// </summary>
        float _IncaseOfCounting;//if the channel is counting and DisplayPreference=3 then this the counting threshold 

        //else if Analog only 
        string _Units;//string sent as is 
        /// <summary>
        /// Units and Label apply only to analog channels and are kept as received.
        /// </summary>
        string _Label; // string sent as is 

        public DescriptorIOChannel()
        {
        }

        public DescriptorIOChannel(byte TypeAndPolarity, byte DisplayPreference, ushort DebounceDurationInMS, float IncaseOfCounting, string Units, string Label)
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
            get { return _TypeAndPolarity; }
            set { _TypeAndPolarity = value; }
        }

        public byte DisplayPreference
        {
            get { return _DisplayPreference; }
            set { _DisplayPreference = value; }
        }

        public ushort DebounceDeurationInMS
        {
            get { return _DebounceDeurationInMS; }
            set { _DebounceDeurationInMS = value; }
        }

        public float IncaseOfCounting
        {
            get { return _IncaseOfCounting; }
            set { _IncaseOfCounting = value; }
        }

        public string Units
        {
            get { return _Units; }
            set { _Units = value; }
        }

        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }

    }

}
