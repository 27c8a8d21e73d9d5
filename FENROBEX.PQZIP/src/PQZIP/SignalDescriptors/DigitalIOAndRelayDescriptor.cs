/*
 * Describes a digital input and relay signal with scalar settings (channel count, type and
 * polarity, display preference, debounce duration, counting factor, units, label) and a map from
 * channel number to per-channel descriptor. The constructor creates the map empty. Callers
 * register channels with AddDescriptor and then read them through Contains, Channels and the
 * indexer.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Node.Common.Data;

namespace FENROBEX.PQZIP.SignalDescriptors
{
    class DigitalIOAndRelayDescriptor : SignalDescriptor
    {
        public const byte DIGITAL_IO_INPUT_CHANNELS_LENGTH = 1;

        /// <summary>
        /// Keyed by channel number and filled only through AddDescriptor, so keys are never
        /// negative and values are never null.
        /// </summary>
        private Dictionary<int, DescriptorIOChannel> _IODescriptors;

        private ushort _NumberOfDigitalInputChannels;
        private ushort _TypeAndPolarity;
        private ushort _DisplayPreference;
        private int _DebounceDuration;
        private float _CountingFactor;
        private string _Units;
        private string _Label;

        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }

        public string Units
        {
            get { return _Units; }
            set { _Units = value; }
        }

        public float CountingFactor
        {
            get
            {
                return _CountingFactor;
            }
            set
            {
                _CountingFactor = value;
            }
        }

        public int DebounceDuration
        {
            get
            {
                return _DebounceDuration;
            }
            set
            {
                _DebounceDuration = value;
            }
        }

        public ushort DisplayPreference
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
        /// Set separately from the channel map, so it need not match the number of added channels.
        /// </summary>
        public ushort NumberOfDigitalInputChannels
        {
            get
            {
                return _NumberOfDigitalInputChannels;
            }
            set
            {
                _NumberOfDigitalInputChannels = value;
            }
        }

        public ushort TypeAndPolarity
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

        public DigitalIOAndRelayDescriptor()
        {
            _IODescriptors = new Dictionary<int, DescriptorIOChannel>();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a channel that was never added; Contains can check
        /// first.
        /// </summary>
        public DescriptorIOChannel this[int Channel]
        {
            get
            {
                return _IODescriptors[Channel];
            }
        }

        public ICollection<int> Channels
        {
            get
            {
                // Returns the dictionary's live key view, so channels added later appear in it
                // too.
                return _IODescriptors.Keys;
            }
        }

        public void AddDescriptor(int Channel, DescriptorIOChannel Descriptor)
        {
            if (Channel < 0)
            {
                throw new ArgumentException("Channel must be possitve.");
            }

            if (Descriptor == null)
            {
                throw new ArgumentNullException("Descriptor");
            }

            // Dictionary.Add throws ArgumentException for a channel already present, so each
            // channel can be registered only once; channel 0 is accepted.
            _IODescriptors.Add(Channel, Descriptor);
        }

        public bool Contains(int Channel)
        {
            return _IODescriptors.ContainsKey(Channel);
        }


    }
}
