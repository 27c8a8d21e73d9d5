/*
 * Keeps the colours chosen for one Group, filed first by phase or by channel number and then by
 * quantity, with one QuantityMap per phase or channel. GetColor uses the phase map for a network
 * feeder parameter and the channel map for a channel parameter, then asks that map for the
 * parameter's quantity. SetPhases and SetChannels create a map the first time they see a key.
 * GetPhases and GetChannels return list copies of the entries, which the XML writer walks to save
 * the group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Data.CommonUI.ColorDrawingManager
{
    public class GroupObject
    {
        private Tuple<Group, PhaseMeasurementEnum, QuantityType> key;
        public Group Group { get; set; }
        /// <summary>
        /// Maps a channel number to its quantity colours and is filled by SetChannels or by the
        /// list constructor; Phases below does the same per phase.
        /// </summary>
        private Dictionary<uint, QuantityMap> Channels { get; }
        private Dictionary<PhaseMeasurementEnum, QuantityMap> Phases { get; }

        public GroupObject()
        {
            Channels = new Dictionary<uint, QuantityMap>();
            Phases = new Dictionary<PhaseMeasurementEnum, QuantityMap>();
        }

        public GroupObject(Group grv, List<KeyValuePair<PhaseMeasurementEnum, QuantityMap>> list, List<KeyValuePair<uint, QuantityMap>> channels) : this()
        {
            Group = grv;
            foreach (var obj in list)
            {
                // The indexer is used instead of Add, so a phase that appears twice in the list
                // keeps its last map rather than throwing; the channel loop works the same way.
                Phases[obj.Key] = obj.Value;
            }

            foreach (var obj in channels)
            {
                Channels[obj.Key] = obj.Value;
            }
        }

        /// <summary>
        /// Only Item1 is used, so both maps start empty.
        /// </summary>
        public GroupObject(Tuple<Group, PhaseMeasurementEnum, QuantityType> key) : this()
        {
            Group = key.Item1;
        }

        /// <summary>
        /// Returns null when prm is neither parameter kind, or when there is no map for its phase
        /// or channel. Otherwise it returns whatever that map gives for prm.Quantity.
        /// </summary>
        public Color? GetColor(MeasurementParameterBase prm)
        {
            if (prm is NetworkFeederMeasurementParameter)
            {
                PhaseMeasurementEnum phase = (prm as NetworkFeederMeasurementParameter).Phase;
                QuantityMap phaseMap;
                if (Phases.TryGetValue(phase, out phaseMap))
                {
                    return phaseMap.GetColor(prm.Quantity);
                }
                else
                {
                    return null;
                }
            }

            else if (prm is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channel = (prm as ChannelMeasurementParameter);
                QuantityMap phaseMap;
                if (Channels.TryGetValue(channel.ChannelNumber, out phaseMap))
                {
                    return phaseMap.GetColor(prm.Quantity);
                }
                else
                {
                    return null;
                }
            }

            return null;
        }

        public IEnumerable<KeyValuePair<PhaseMeasurementEnum, QuantityMap>> GetPhases()
        {
            // ToList gives the caller a separate list of the entries, so later changes to the
            // dictionary do not affect a list the caller is enumerating.
            return Phases.ToList();
        }

        public IEnumerable<KeyValuePair<uint, QuantityMap>> GetChannels()
        {
            return Channels.ToList();
        }
        /// <summary>
        /// On the first call for a phase, an empty QuantityMap is created and stored. Later calls
        /// for the same phase add to that map.
        /// </summary>
        public void SetPhases(PhaseMeasurementEnum phase, QuantityEnum quantity, Color color)
        {
            QuantityMap groupMap;
            if (!Phases.TryGetValue(phase, out groupMap))
            {
                groupMap = new QuantityMap();
                Phases[phase] = groupMap;
            }
            groupMap.SetQuantity(quantity, color);
        }

        /// <summary>
        /// Same create-on-first-use pattern as SetPhases, keyed by channel number.
        /// </summary>
        public void SetChannels(uint channel, QuantityEnum quantity, Color color)
        {
            QuantityMap groupMap;
            if (!Channels.TryGetValue(channel, out groupMap))
            {
                groupMap = new QuantityMap();
                Channels[channel] = groupMap;
            }
            groupMap.SetQuantity(quantity, color);
        }
    }
}
