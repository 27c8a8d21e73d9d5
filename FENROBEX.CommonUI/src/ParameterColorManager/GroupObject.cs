/*
 * Holds, for one Group, colour tables keyed by phase or by channel number, each pointing to a
 * QuantityMap that resolves a quantity to a colour. GetColor picks the phase table for network
 * feeder parameters and the channel table for channel parameters. The Set methods fill those
 * tables, creating a map on first use, and the Get methods hand out snapshots of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Windows.Media;

namespace FENROBEX.CommonUI.ParameterColorManager
{
    public class GroupObject
    {
        private Dictionary<PhaseMeasurementEnum, QuantityMap> Phases { get; }
        private Dictionary<uint, QuantityMap> Channels { get; }
        private Tuple<Group, PhaseMeasurementEnum, QuantityType> key;

        public Group Group { get; set; }

        public GroupObject()
        {
            Channels = new Dictionary<uint, QuantityMap>();
            Phases = new Dictionary<PhaseMeasurementEnum, QuantityMap>();
        }

        /// <summary>
        /// Entries are assigned by indexer, so a later pair with a key already seen overwrites the
        /// earlier one; both lists must be non-null for the loops to run.
        /// </summary>
        public GroupObject(Group grv, List<KeyValuePair<PhaseMeasurementEnum, QuantityMap>> list, List<KeyValuePair<uint, QuantityMap>> channels) : this()
        {
            Group = grv;
            foreach (var valuePair in list)
            {
                Phases[valuePair.Key] = valuePair.Value;
            }

            foreach (var valuePair in channels)
            {
                Channels[valuePair.Key] = valuePair.Value;
            }
        }

        /// <summary>
        /// Only the Group part of the tuple is kept; the phase and quantity parts are ignored, so
        /// both tables start empty.
        /// </summary>
        public GroupObject(Tuple<Group, PhaseMeasurementEnum, QuantityType> key) : this()
        {
            Group = key.Item1;
        }

        /// <summary>
        /// Returns null when the parameter is neither kind, or when its phase or channel has no
        /// map; e.g. a channel parameter on channel 3 with no entry for 3 yields null without
        /// looking at its quantity.
        /// </summary>
        internal Color? GetColor(MeasurementParameterBase prm)
        {
            if (prm is NetworkFeederMeasurementParameter)
            {
                PhaseMeasurementEnum phase = (prm as NetworkFeederMeasurementParameter).Phase;
                QuantityMap list;
                if (Phases.TryGetValue(phase, out list))
                {
                    return list.GetColor(prm.Quantity);
                }
                else
                {
                    return null;
                }
            }
            else if (prm is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter cmp = prm as ChannelMeasurementParameter;
                QuantityMap list;

                if (Channels.TryGetValue(cmp.ChannelNumber, out list))
                {
                    return list.GetColor(prm.Quantity);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        internal IEnumerable<KeyValuePair<PhaseMeasurementEnum, QuantityMap>> GetPhases()
        {
            // ToList copies the pairs, so callers can enumerate while the table changes, though
            // the QuantityMap objects themselves are shared.
            return Phases.ToList();
        }

        internal IEnumerable<KeyValuePair<uint, QuantityMap>> GetChannels()
        {
            return Channels.ToList();
        }

        internal void SetPhases(PhaseMeasurementEnum phase, QuantityEnum quantity, Color color)
        {
            QuantityMap list;
            // A missing phase gets a new empty map stored before the colour is set, so the first
            // call for a phase both creates and fills its entry; SetChannels does the same per
            // channel.
            if (!Phases.TryGetValue(phase, out list))
            {
                list = new QuantityMap();
                Phases[phase] = list;
            }
            list.SetQuantity(quantity, color);
        }

        internal void SetChannels(uint channel, QuantityEnum quantity, Color color)
        {
            QuantityMap list;
            if (!Channels.TryGetValue(channel, out list))
            {
                list = new QuantityMap();
                Channels[channel] = list;
            }
            list.SetQuantity(quantity, color);
        }
    }
}
