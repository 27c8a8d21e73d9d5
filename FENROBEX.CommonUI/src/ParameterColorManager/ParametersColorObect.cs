/*
 * Holds parameter colours as one GroupObject per Group and looks up a colour for a measurement
 * parameter. GetColorPerPhase and GetColorPerChannel flatten the groups into dictionaries keyed by
 * (group, phase or channel, QuantityType). SetColors rebuilds the groups from two such
 * dictionaries, so colours can be edited in flat form and stored back. The two ConvertQuantity
 * overloads translate between QuantityEnum, used inside the groups and the XML, and QuantityType,
 * used by the flat keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using Group = FENROBEX.Data.Measurements.Enums.Group;
namespace FENROBEX.CommonUI.ParameterColorManager
{
    public class ParametersColorObect
    {
        public ParametersColorObect()
        {
            _colors = new Dictionary<Group, GroupObject>();
        }

        /// <summary>
        /// Looks up by the parameter's group name. A name that is not a Group member, or a group
        /// with no stored object, gives null; otherwise the group's GroupObject decides.
        /// </summary>
        public Color? GetColor(MeasurementParameterBase prm)
        {
            if (!Enum.TryParse(prm.GetGroupName(), out Group group))
                return null;
            if (!_colors.TryGetValue(group, out var obj))
                return null;
            
            return obj.GetColor(prm);
        }
        /// <summary>
        /// ToList returns a snapshot list, so a caller may iterate it while SetGroup or SetColors
        /// changes the dictionary. The GroupObjects inside are the same instances.
        /// </summary>
        public IEnumerable<GroupObject> GetAllGroups()
        {
            return _colors.Values.ToList();
        }
        /// <summary>
        /// One entry per Group. SetGroup replaces a single entry; SetColors clears the dictionary
        /// and refills it.
        /// </summary>
        private Dictionary<Group, GroupObject> _colors;

        /// <summary>
        /// Stores item under its own Group, replacing any earlier object for that group rather than
        /// merging with it.
        /// </summary>
        internal void SetGroup(GroupObject item)
        {
            _colors[item.Group] = item;
        }

        /// <summary>
        /// Flattens the map to per-phase keys; Min becomes MinMax and Max becomes Max, so each
        /// keeps its own entry.
        /// </summary>
        internal Dictionary<Tuple<Group,FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityType>, Color> GetColorPerPhase()
        {
            Dictionary<Tuple<Group,FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityType>, Color> tuples =
                new Dictionary<Tuple<Group,FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityType>, Color>();
            foreach (var groups in _colors)
            {
                foreach (var phase in groups.Value.GetPhases())
                {
                    foreach (var q in phase.Value.GetAllQuantities())
                    {
                        // Indexer assignment: if two quantities convert to the same QuantityType,
                        // the later one overwrites the earlier.
                        tuples[new Tuple<FENROBEX.Data.Measurements.Enums.Group,FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityType>(groups.Key,phase.Key, ConvertQuantity(q.Key))] = q.Value;
                    }
                }
            }

            return tuples;
        }

        /// <summary>
        /// Any QuantityEnum value outside the five listed becomes Sample, so it shares a flat key
        /// with QSAMPLE and one of them is overwritten.
        /// </summary>
        private QuantityType ConvertQuantity(QuantityEnum key)
        {
            switch (key)
            {
                case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX:
                    return QuantityType.Max;
                case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN:
                    return QuantityType.MinMax;
                case FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG:
                    return QuantityType.Avg;
                case FENROBEX.Data.Measurements.Enums.QuantityEnum.QSAMPLE:
                    return QuantityType.Sample;
                case FENROBEX.Data.Measurements.Enums.QuantityEnum.QSUM:
                    return QuantityType.Sum;
                default:
                    return QuantityType.Sample;
            }
        }

        /// <summary>
        /// Channel counterpart of GetColorPerPhase, keyed by channel number, with the same
        /// overwrite rule.
        /// </summary>
        internal Dictionary<Tuple<FENROBEX.Data.Measurements.Enums.Group, uint, QuantityType>, Color> GetColorPerChannel()
        {
            Dictionary<Tuple<FENROBEX.Data.Measurements.Enums.Group, uint, QuantityType>, Color> tuples =
                new Dictionary<Tuple<FENROBEX.Data.Measurements.Enums.Group, uint, QuantityType>, Color>();
            foreach (var groups in _colors)
            {
                foreach (var channel in groups.Value.GetChannels())
                {
                    foreach (var q in channel.Value.GetAllQuantities())
                    {
                        tuples[new Tuple<FENROBEX.Data.Measurements.Enums.Group, uint, QuantityType>(groups.Key, channel.Key, ConvertQuantity(q.Key))] = q.Value;
                    }
                }
            }

            return tuples;

        }

        /// <summary>
        /// Replaces all groups with the contents of both dictionaries. Phase entries go first and
        /// create any missing GroupObject from their key. Channel entries then reuse that object,
        /// or create one with only Group set. A group absent from both dictionaries is dropped by
        /// the Clear.
        /// </summary>
        internal void SetColors(Dictionary<Tuple<Group, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityType>, Color> phaseColors,
            Dictionary<Tuple<FENROBEX.Data.Measurements.Enums.Group, uint, QuantityType>, Color> channels)
        {
            _colors.Clear();
            foreach (var item in phaseColors)
            {
                if (!_colors.TryGetValue(item.Key.Item1, out var go))
                {
                    go = new GroupObject(item.Key);
                    _colors[item.Key.Item1] = go;
                }
                go.SetPhases(item.Key.Item2, ConvertQuantity(item.Key.Item3), item.Value);
            }

            foreach (var item in channels)
            {
                if (!_colors.TryGetValue(item.Key.Item1, out var go))
                {
                    go = new GroupObject()
                    {
                        Group = item.Key.Item1
                    };
                    _colors[item.Key.Item1] = go;
                }
                go.SetChannels(item.Key.Item2, ConvertQuantity(item.Key.Item3), item.Value);
            }
        }

        /// <summary>
        /// MinMax maps back to Min and Max to Max, so a round trip through GetColorPerPhase keeps
        /// both.
        /// </summary>
        private QuantityEnum ConvertQuantity(QuantityType item3)
        {
            switch (item3)
            {
                    case QuantityType.MinMax:
                        return FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN;
                    case QuantityType.Avg:
                        return FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG;
                    case QuantityType.Sample:
                        return FENROBEX.Data.Measurements.Enums.QuantityEnum.QSAMPLE;
                    case QuantityType.Max:
                        return FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX;
                    case QuantityType.Sum:
                        return FENROBEX.Data.Measurements.Enums.QuantityEnum.QSUM;
                    // Any QuantityType value outside the five listed falls back to QMIN.
                    default:
                        return FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN;
            }
        }
    }
}
