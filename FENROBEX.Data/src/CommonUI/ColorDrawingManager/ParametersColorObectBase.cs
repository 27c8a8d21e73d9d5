/*
 * Keeps custom colours as a map from Group to one GroupObject, which holds that group's phase and
 * channel entries. GetSystemColor answers a single parameter by parsing its group name and asking
 * the matching GroupObject. GetColorPerPhase and GetColorPerChannel flatten the nested maps into
 * dictionaries keyed by group, phase or channel, and UI quantity. SetColors goes the other way: it
 * clears the map and rebuilds it from such dictionaries. The two ConvertQuantity overloads
 * translate between QuantityEnum and the UI QuantityType in both directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.CommonUI.ColorDrawingManager
{
    /// <summary>
    /// Custom colours keyed by group. Inside each group, colours are stored per phase or per
    /// channel number, and then per quantity.
    /// </summary>
    public class ParametersColorObectBase
    {
        #region members
        /// <summary>
        /// Holds at most one GroupObject per Group, so a group's phase colours and channel colours
        /// always live in the same object.
        /// </summary>
        protected Dictionary<Group, GroupObject> _colors;
        #endregion members


        #region ctor
        public ParametersColorObectBase()
        {
            _colors = new Dictionary<Group, GroupObject>();
        }
        #endregion ctor



        #region methods
        internal Color? GetSystemColor(MeasurementParameterBase prm)
        {
            // A group name that does not parse to a Group value means no custom colour, so
            // GetColor falls back to the phase colour.
            if (!Enum.TryParse<Group>(prm.GetGroupName(), out Group group))
            {
                return null;
            }

            // A parsed group that has no stored GroupObject also gives null, which sends GetColor
            // to the phase colour.
            if (!_colors.TryGetValue(group, out GroupObject gr))
            {
                return null;
            }

            // Which entry inside the group fits this parameter is decided by GroupObject.GetColor.
            return gr.GetColor(prm);
        }

        /// <summary>
        /// Builds a new dictionary on every call, so callers may edit the result without touching
        /// _colors.
        /// </summary>
        public Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> GetColorPerPhase()
        {
            Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> dr = new Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color>();

            foreach(KeyValuePair<Group, GroupObject> kv in _colors)
            {
                // Each level is walked in turn: group, then phase, then each stored quantity of
                // that phase.
                foreach(KeyValuePair<PhaseMeasurementEnum, QuantityMap> qm in kv.Value.GetPhases())
                {
                    foreach(KeyValuePair<QuantityEnum, Color> qk in qm.Value.GetAllQuantities())
                    {
                        // QMIN converts to MinMax and QMAX converts to Max, so each keeps its own
                        // entry in the result.
                        dr[new Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>(kv.Key, qm.Key, ConvertQuantity(qk.Key))] = qk.Value;
                    }
                }
            }

            return dr;
        }

        /// <summary>
        /// Channel counterpart of GetColorPerPhase, keyed by channel number in place of phase.
        /// </summary>
        internal Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> GetColorPerChannel()
        {
            Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> dr = new Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color>();

            foreach (KeyValuePair<Group, GroupObject> kv in _colors)
            {
                foreach (KeyValuePair<uint, QuantityMap> qm in kv.Value.GetChannels())
                {
                    foreach (KeyValuePair<QuantityEnum, Color> qk in qm.Value.GetAllQuantities())
                    {
                        // Quantities that convert to the same UI type collapse into one key, and
                        // the last one enumerated wins; for example, any unlisted QuantityEnum and
                        // QSAMPLE both become Sample.
                        dr[new Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>(kv.Key, qm.Key, ConvertQuantity(qk.Key))] = qk.Value;
                    }
                }
            }

            return dr;
        }

        internal void SetColors(Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> phaseColors, Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> channels)
        {
            // The map is rebuilt from the arguments, not merged with the existing colours.
            _colors.Clear();

            // Phase entries are handled before channel entries, so a group that has both kinds is
            // created from its phase key.
            foreach(KeyValuePair<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> ph in phaseColors)
            {
                if (!_colors.TryGetValue(ph.Key.Item1, out GroupObject gr))
                {
                    // This GroupObject constructor receives the whole key tuple; channel groups
                    // below are built by setting only Group.
                    gr = new GroupObject(ph.Key);
                    _colors[ph.Key.Item1] = gr;
                }

                // The UI quantity is converted back before storing; for example, Max is stored as
                // QMAX and MinMax as QMIN.
                gr.SetPhases(ph.Key.Item2, ConvertQuantity(ph.Key.Item3), ph.Value);
            }

            foreach (KeyValuePair<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> ch in channels)
            {
                // Reuses the GroupObject created for this group's phase colours, if there is one,
                // so both kinds of entry end up in one object.
                if (!_colors.TryGetValue(ch.Key.Item1, out GroupObject gr))
                {
                    gr = new GroupObject(){ Group = ch.Key.Item1 };
                    _colors[ch.Key.Item1] = gr;
                }

                gr.SetChannels(ch.Key.Item2, ConvertQuantity(ch.Key.Item3), ch.Value);
            }
        }

        /// <summary>
        /// Returns a new list of the values, so adding to or removing from it does not change the
        /// map.
        /// </summary>
        public IEnumerable<GroupObject> GetAllGroups()
        {
            return _colors.Values.ToList();
        }

        /// <summary>
        /// The key comes only from item.Group, and an existing group with that key is replaced as a
        /// whole rather than merged.
        /// </summary>
        public void SetGroup(GroupObject item)
        {
            _colors[item.Group] = item;
        }

        /// <summary>
        /// Produces the same output as GetColorPerPhase; being virtual, a subclass can override it.
        /// </summary>
        public virtual Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> GetSystemColorPerPhase()
        {
            Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> dr = new Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color>();

            foreach (KeyValuePair<Group, GroupObject> kv in _colors)
            {
                foreach (KeyValuePair<PhaseMeasurementEnum, QuantityMap> qm in kv.Value.GetPhases())
                {
                    foreach (KeyValuePair<QuantityEnum, Color> qk in qm.Value.GetAllQuantities())
                    {
                        dr[new Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>(kv.Key, qm.Key, ConvertQuantity(qk.Key))] = qk.Value;
                    }
                }
            }

            return dr;
        }

        /// <summary>
        /// Conversion to the UI quantity type. Unlisted values fall back to Sample.
        /// </summary>
        protected FENROBEX.CommonUI.Enums.QuantityType ConvertQuantity(QuantityEnum key)
        {
            switch (key)
            {
                // QMIN becomes MinMax, and the reverse overload turns MinMax back into QMIN, so
                // the five listed values survive a round trip.
                case QuantityEnum.QMIN: 
                    return FENROBEX.CommonUI.Enums.QuantityType.MinMax;
                case QuantityEnum.QMAX:
                    return FENROBEX.CommonUI.Enums.QuantityType.Max;
                case QuantityEnum.QAVG:
                    return FENROBEX.CommonUI.Enums.QuantityType.Avg;
                case QuantityEnum.QSAMPLE:
                    return FENROBEX.CommonUI.Enums.QuantityType.Sample;
                case QuantityEnum.QSUM:
                    return FENROBEX.CommonUI.Enums.QuantityType.Sum;
                // For example, a QuantityEnum value outside the five listed becomes Sample here
                // and is later stored back as QSAMPLE, not as its original value.
                default:
                    return FENROBEX.CommonUI.Enums.QuantityType.Sample;
            }
        }

        /// <summary>
        /// Protected, overridable counterpart of GetColorPerChannel with the same flattening.
        /// </summary>
        protected virtual Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> GetSystemColorPerChannel()
        {
            Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> dr = new Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color>();

            foreach (KeyValuePair<Group, GroupObject> kv in _colors)
            {
                foreach (KeyValuePair<uint, QuantityMap> qm in kv.Value.GetChannels())
                {
                    foreach (KeyValuePair<QuantityEnum, Color> qk in qm.Value.GetAllQuantities())
                    {
                        dr[new Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>(kv.Key, qm.Key, ConvertQuantity(qk.Key))] = qk.Value;
                    }
                }
            }

            return dr;
        }

        /// <summary>
        /// Mirrors SetColors step by step, including the Clear, so it also drops any group missing
        /// from both arguments.
        /// </summary>
        protected virtual void SetSystemColors(Dictionary<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> phaseColors, Dictionary<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> channels)
        {
            _colors.Clear();

            foreach (KeyValuePair<Tuple<Group, PhaseMeasurementEnum, FENROBEX.CommonUI.Enums.QuantityType>, Color> ph in phaseColors)
            {
                if (!_colors.TryGetValue(ph.Key.Item1, out GroupObject gr))
                {
                    gr = new GroupObject(ph.Key);
                    _colors[ph.Key.Item1] = gr;
                }

                gr.SetPhases(ph.Key.Item2, ConvertQuantity(ph.Key.Item3), ph.Value);
            }

            foreach (KeyValuePair<Tuple<Group, uint, FENROBEX.CommonUI.Enums.QuantityType>, Color> ch in channels)
            {
                if (!_colors.TryGetValue(ch.Key.Item1, out GroupObject gr))
                {
                    gr = new GroupObject(){ Group = ch.Key.Item1 };
                    _colors[ch.Key.Item1] = gr;
                }

                gr.SetChannels(ch.Key.Item2, ConvertQuantity(ch.Key.Item3), ch.Value);
            }
        }

        /// <summary>
        /// Reverse conversion. MinMax is stored as QMIN and Max as QMAX. Unknown values also
        /// become QMIN.
        /// </summary>
        protected QuantityEnum ConvertQuantity(FENROBEX.CommonUI.Enums.QuantityType item3)
        {
            switch (item3)
            {
                case FENROBEX.CommonUI.Enums.QuantityType.MinMax:
                    return QuantityEnum.QMIN;
                case FENROBEX.CommonUI.Enums.QuantityType.Avg:
                    return QuantityEnum.QAVG;
                case FENROBEX.CommonUI.Enums.QuantityType.Sample:
                    return QuantityEnum.QSAMPLE;
                case FENROBEX.CommonUI.Enums.QuantityType.Max:
                    return QuantityEnum.QMAX;
                case FENROBEX.CommonUI.Enums.QuantityType.Sum:
                    return QuantityEnum.QSUM;
                // A UI type outside the five listed is stored as QMIN and is later read back as
                // MinMax.
                default:
                    return QuantityEnum.QMIN;
            }
        }
        #endregion methods
    }
}
