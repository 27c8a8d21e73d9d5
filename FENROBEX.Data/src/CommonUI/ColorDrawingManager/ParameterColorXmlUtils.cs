/*
 * Saves and loads parameter colour templates as XML, and makes brighter shades of colours. It
 * handles two layouts: a flat list of KeyAndColour elements that map base phase names to RGB, and
 * a nested layout of groups, phases, channels and quantities built from GroupObject instances.
 * Writers and parsers use the same element and attribute names, taken from
 * ParameterColorsXMLAttributes, so renaming a member of that enum stops files with the old name
 * from being read. Parsers read forward only, drop entries that fail to parse, and swallow
 * exceptions per entry or per group. In the flat layout, line-to-line colours are not stored in
 * the file; they are computed on load from the phase-to-neutral colours.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;


namespace FENROBEX.Data.CommonUI.ColorDrawingManager
{
    public static class ParameterColorXmlUtils
    {
        internal const byte RGB_OFFSET = 60;
        /// <summary>
        /// Multiplier that ApplyOffsetToColor applies to the HSV value; results above 1 are capped
        /// at 1.
        /// </summary>
        private const double BRIGHTNESS_FACTOR = 1.25;
        /// <summary>
        /// Each member name is written as-is with ToString() to form element and attribute names.
        /// R, B and G are looked up by name when reading, so their order in the file does not
        /// matter.
        /// </summary>
        private enum ParameterColorsXMLAttributes
        {
            KeyAndColour,
            Key,
            R,
            B,
            G,
            ParameterColorTemplate,
            GroupSection,
            GroupName,
            ChannelsSection,
            PhasesSection,
            QuantitySection,
            Phase,
            HasQuantity,
            Channel
        }

        /// <summary>
        /// Converts HSV to an opaque Color. The hue in degrees picks one of six 60-degree sectors
        /// (hi), f is the position within that sector, and p, q and t are the falling and rising
        /// channels. Saturation and value must stay within 0 to 1, because Convert.ToByte throws
        /// above 255. Example: hue 0, saturation 1, value 1 gives hi 0, f 0, v 255, p 0 and t 0,
        /// which is red (255, 0, 0).
        /// </summary>
        private static Color ColorFromHSV(double hue, double saturation, double value)
        {
            // The % 6 folds a hue of exactly 360 back into sector 0.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = (hue / 60) - Math.Floor(hue / 60);

            value = value * 255;
            // Convert.ToByte rounds to the nearest whole number, with midpoints going to even,
            // rather than truncating.
            byte v = Convert.ToByte(value);
            byte p = Convert.ToByte(value * (1 - saturation));
            byte q = Convert.ToByte(value * (1 - (f * saturation)));
            byte t = Convert.ToByte(value * (1 - ((1 - f) * saturation)));

            if (hi == 0)
                return Color.FromArgb(255, v, t, p);
            else if (hi == 1)
                return Color.FromArgb(255, q, v, p);
            else if (hi == 2)
                return Color.FromArgb(255, p, v, t);
            else if (hi == 3)
                return Color.FromArgb(255, p, q, v);
            else if (hi == 4)
                return Color.FromArgb(255, t, p, v);
            else
                return Color.FromArgb(255, v, p, q);
        }

        private static double GetValue(Color color)
        {
            double max = Math.Max(color.R, Math.Max(color.G, color.B));
            max = max / 255.0;
            return max;
        }

        /// <summary>
        /// Keeps the hue and HSV saturation, multiplies the HSV value by BRIGHTNESS_FACTOR with a
        /// cap of 1, and drops alpha; ColorFromHSV always returns full opacity. Example: (200, 100,
        /// 100) has max 200, min 100, saturation 0.5 and hue 0, and its value becomes 200/255*1.25,
        /// about 0.98. That yields v 250 with p and t 125, so the result is (250, 125, 125). Any
        /// colour whose largest channel is 204 or more reaches 255 in that channel.
        /// </summary>
        public static Color ApplyOffsetToColor(Color color)
        {
            var originalColor = Color.FromArgb(color.R, color.G, color.B);
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));

            double hue = originalColor.GetHue();
            // This is HSV saturation (1 - min/max), not Color.GetSaturation, which uses HSL. A
            // black colour (max 0) gets saturation 0 so that nothing is divided by zero.
            double saturation = (max == 0) ? 0 : 1d - (1d * min / max);
            double brightness = max / 255d * BRIGHTNESS_FACTOR;
            if (brightness > 1)
            {
                brightness = 1;
            }

            return ColorFromHSV(hue, saturation, brightness);
        }

        /// <summary>
        /// Writes a complete document: a ParameterColorTemplate root with one KeyAndColour element
        /// per phase, each carrying Key (the enum name) and R, B and G as decimal byte text.
        /// Elements come out in the dictionary's enumeration order. Flushing and closing the writer
        /// are left to the caller.
        /// </summary>
        public static void WriteParametersToTemplate(Dictionary<BasePhaseTypeEnum, Color> _colorByPhaseDictionary, XmlWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement(ParameterColorsXMLAttributes.ParameterColorTemplate.ToString());
            foreach (var pair in _colorByPhaseDictionary)
            {
                BasePhaseTypeEnum phase = pair.Key;
                // L12, L23 and L31 are skipped because ReadColor rebuilds them from L1N, L2N and
                // L3N on load. Writing them too would give the loader two entries for each of
                // them.
                if (phase == BasePhaseTypeEnum.L12 || phase == BasePhaseTypeEnum.L23 || phase == BasePhaseTypeEnum.L31)
                {
                    continue;
                }

                writer.WriteStartElement(ParameterColorsXMLAttributes.KeyAndColour.ToString());
                writer.WriteAttributeString(ParameterColorsXMLAttributes.Key.ToString(), pair.Key.ToString());
                writer.WriteAttributeString(ParameterColorsXMLAttributes.R.ToString(), pair.Value.R.ToString());
                writer.WriteAttributeString(ParameterColorsXMLAttributes.B.ToString(), pair.Value.B.ToString());
                writer.WriteAttributeString(ParameterColorsXMLAttributes.G.ToString(), pair.Value.G.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        /// <summary>
        /// Scans every element in the document, at any depth, and passes each KeyAndColour to
        /// ReadColor. An entry that throws is skipped and reading continues. The result can hold
        /// more entries than the file, because each L1N, L2N or L3N entry also adds its derived
        /// line-to-line entry. Keys repeated in the file stay repeated, and a document with no
        /// valid entries yields an empty list.
        /// </summary>
        public static List<Tuple<BasePhaseTypeEnum, Color>> ParseParameterColors(XmlReader reader)
        {
            var presetsColors = new List<Tuple<BasePhaseTypeEnum, Color>>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == ParameterColorsXMLAttributes.KeyAndColour.ToString())
                    {
                        try
                        {
                            ReadColor(reader, presetsColors);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return presetsColors;
        }

        /// <summary>
        /// Reads the nested layout written by WriteCustomParametersToTemplate into one GroupObject
        /// per GroupSection. Inside a group it reads forward until the GroupSection end tag. Each
        /// Phase element is read up to its own end tag, and every QuantitySection inside it becomes
        /// a phase entry through ReadPhaseQuantity; Channel elements are handled the same way
        /// through ReadChannelQuantity. The PhasesSection and ChannelsSection wrappers match
        /// neither name, so they are passed over. A group whose GroupName is missing or is not a
        /// Group value is skipped. An exception inside a group drops that group, and the outer loop
        /// carries on from wherever the reader stopped.
        /// </summary>
        public static IEnumerable<GroupObject> ParseCustomParameterColors(XmlReader reader)
        {
            var presetsColors = new List<GroupObject>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == ParameterColorsXMLAttributes.GroupSection.ToString())
                    {
                        try
                        {
                            GroupObject groupObject = null;
                            Group group;
                            // MoveToAttribute leaves the reader on the attribute. Enum.TryParse is
                            // case-sensitive and also accepts numeric text.
                            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.GroupName.ToString()) && Enum.TryParse(reader.Value, out group))
                            {
                                PhaseMeasurementEnum phase = PhaseMeasurementEnum.None;
                                uint channel = 0;
                                // These are lists, so a phase or channel that appears twice is
                                // kept twice here; the GroupObject constructor then keeps the last
                                // map for each key.
                                List<KeyValuePair<PhaseMeasurementEnum, QuantityMap>> phases = new List<KeyValuePair<PhaseMeasurementEnum, QuantityMap>>();
                                List<KeyValuePair<uint, QuantityMap>> channels = new List<KeyValuePair<uint, QuantityMap>>();

                                // Moves back from the GroupName attribute to the GroupSection
                                // element, so the next Read steps into the group's children.
                                if (reader.MoveToElement())
                                {
                                    while (reader.Read())
                                    {
                                        if (reader.Name == ParameterColorsXMLAttributes.Phase.ToString())
                                        {
                                            if (!reader.MoveToAttribute(ParameterColorsXMLAttributes.Phase.ToString()) || Enum.TryParse(reader.Value, out phase))
                                            {
                                                // Reads up to this Phase's end tag so the outer loop
                                                // resumes after it. Every QuantitySection met on the
                                                // way adds one entry for the current phase.
                                                while (reader.Read())
                                                {
                                                    if (reader.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (reader.Name == ParameterColorsXMLAttributes.QuantitySection.ToString())
                                                        {
                                                            ReadPhaseQuantity(reader, phase, ref phases);
                                                        }
                                                    }

                                                    if (reader.NodeType == XmlNodeType.EndElement)
                                                    {
                                                        if (reader.Name == ParameterColorsXMLAttributes.Phase.ToString())
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (reader.Name == ParameterColorsXMLAttributes.Channel.ToString())
                                        {
                                            if (!reader.MoveToAttribute(ParameterColorsXMLAttributes.Channel.ToString()) || uint.TryParse(reader.Value, out channel))
                                            {
                                                while (reader.Read())
                                                {
                                                    if (reader.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (reader.Name == ParameterColorsXMLAttributes.QuantitySection.ToString())
                                                        {
                                                            ReadChannelQuantity(reader, channel, ref channels);
                                                        }
                                                    }

                                                    if (reader.NodeType == XmlNodeType.EndElement)
                                                    {
                                                        if (reader.Name == ParameterColorsXMLAttributes.Channel.ToString())
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Reaching the GroupSection end tag ends this group;
                                        // without this check the loop would read on into the next
                                        // group.
                                        if (reader.NodeType == XmlNodeType.EndElement)
                                        {
                                            if (reader.Name == ParameterColorsXMLAttributes.GroupSection.ToString())
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }


                                // A group that had no phases or channels is still added, with
                                // empty maps.
                                groupObject = new GroupObject(group, phases, channels);

                                presetsColors.Add(groupObject);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return presetsColors;
        }

        /// <summary>
        /// Collects the KeyAndColour entries of the current QuantitySection up to its end tag, then
        /// adds one channel entry whose QuantityMap is built from them. A self-closing
        /// QuantitySection has no end tag, so it is not read into, since reading would run on past
        /// it; it yields an empty map. Entries that ReadQuantityColor rejects are dropped, so a
        /// section containing only bad entries also gives an empty map.
        /// </summary>
        private static void ReadChannelQuantity(XmlReader reader, uint channel, ref List<KeyValuePair<uint, QuantityMap>> list)
        {
            List<Tuple<Color, QuantityEnum>> quantity = new List<Tuple<Color, QuantityEnum>>();
            bool empty = reader.IsEmptyElement;

            while (!empty && reader.Read())
            {
                // The name is matched for any node type. ReadQuantityColor leaves the reader on an
                // attribute, and the next Read moves past that element.
                if (reader.Name == ParameterColorsXMLAttributes.KeyAndColour.ToString())
                {
                    var obj = ReadQuantityColor(reader);
                    if (obj != null)
                    {
                        quantity.Add(obj);
                    }
                }
                else
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        if (reader.Name == ParameterColorsXMLAttributes.QuantitySection.ToString())
                        {
                            break;
                        }
                    }
                }
            }
            QuantityMap dict = null;

            dict = new QuantityMap(quantity);
            list.Add(new KeyValuePair<uint, QuantityMap>(channel, dict));
        }

        /// <summary>
        /// Works the same way as ReadChannelQuantity and stores the resulting map under the given
        /// phase.
        /// </summary>
        private static void ReadPhaseQuantity(XmlReader reader, PhaseMeasurementEnum phase, ref List<KeyValuePair<PhaseMeasurementEnum, QuantityMap>> list)
        {
            bool isRead = true;
            List<Tuple<Color, QuantityEnum>> quantity = new List<Tuple<Color, QuantityEnum>>();
            bool empty = reader.IsEmptyElement;

            while (!empty && reader.Read())
            {
                if (reader.Name == ParameterColorsXMLAttributes.KeyAndColour.ToString())
                {
                    if (!isRead)
                    {
                        ReadPhaseColor(reader);
                    }
                    else
                    {
                        var obj = ReadQuantityColor(reader);
                        if (obj != null)
                        {
                            quantity.Add(obj);
                        }
                    }
                }
                else
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        if (reader.Name == ParameterColorsXMLAttributes.QuantitySection.ToString())
                        {
                            break;
                        }
                    }
                }
            }
            QuantityMap dict = null;

            dict = new QuantityMap(quantity);
            list.Add(new KeyValuePair<PhaseMeasurementEnum, QuantityMap>(phase, dict));
        }

        /// <summary>
        /// Reads Key, R, B and G in the same way as ReadQuantityColor. It returns the opaque colour
        /// only when Key names a BasePhaseTypeEnum, and null otherwise.
        /// </summary>
        private static Color? ReadPhaseColor(XmlReader reader)
        {
            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.Key.ToString()))
            {
                try
                {
                    reader.ReadAttributeValue();
                    var key = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.R.ToString());
                    reader.ReadAttributeValue();
                    var r = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.B.ToString());
                    reader.ReadAttributeValue();
                    var b = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.G.ToString());
                    reader.ReadAttributeValue();
                    var g = reader.Value;
                    byte redV, blueV, greenV;
                    BasePhaseTypeEnum phasType;
                    if (byte.TryParse(r, out redV) && byte.TryParse(b, out blueV) && byte.TryParse(g, out greenV)
                        && Enum.TryParse(key, out phasType))
                    {
                        var color = Color.FromArgb(redV, greenV, blueV);
                        return color;
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the Key, R, B and G attributes of the current KeyAndColour element and returns the
        /// colour paired with its QuantityEnum. It returns null if Key is absent, if any component
        /// is not a byte (for example "256" or "-1"), or if Key is not a QuantityEnum name. The
        /// reader is left on an attribute.
        /// </summary>
        private static Tuple<Color, QuantityEnum> ReadQuantityColor(XmlReader reader)
        {
            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.Key.ToString()))
            {
                try
                {
                    // ReadAttributeValue moves onto the attribute's text node, whose Value is the
                    // attribute text.
                    reader.ReadAttributeValue();
                    var key = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.R.ToString());
                    reader.ReadAttributeValue();
                    var r = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.B.ToString());
                    reader.ReadAttributeValue();
                    var b = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.G.ToString());
                    reader.ReadAttributeValue();
                    var g = reader.Value;
                    byte redV, blueV, greenV;
                    if (byte.TryParse(r, out redV) && byte.TryParse(b, out blueV) && byte.TryParse(g, out greenV))
                    {
                        // FromArgb(r, g, b) takes green before blue, unlike the R, B, G order of
                        // the attributes; alpha is set to 255.
                        var color = Color.FromArgb(redV, greenV, blueV);
                        QuantityEnum quantity;
                        if (Enum.TryParse(key, out quantity))
                        {
                            return new Tuple<Color, QuantityEnum>(color, quantity);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Turns one flat-layout KeyAndColour into a base phase colour and appends it to colors.
        /// For L1N, L2N and L3N it also appends L12, L23 and L31 with the colour brightened by
        /// ApplyOffsetToColor. Example: L1N stored as (200, 100, 100) adds (L1N, (200, 100, 100))
        /// and (L12, (250, 125, 125)). Nothing is added when Key is missing or any value fails to
        /// parse.
        /// </summary>
        private static void ReadColor(XmlReader reader, List<Tuple<BasePhaseTypeEnum, Color>> colors)
        {
            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.Key.ToString()))
            {
                try
                {
                    reader.ReadAttributeValue();
                    var key = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.R.ToString());
                    reader.ReadAttributeValue();
                    var r = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.B.ToString());
                    reader.ReadAttributeValue();
                    var b = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.G.ToString());
                    reader.ReadAttributeValue();
                    var g = reader.Value;
                    byte redV, blueV, greenV;
                    BasePhaseTypeEnum basePhase;
                    if (byte.TryParse(r, out redV) && byte.TryParse(b, out blueV) && byte.TryParse(g, out greenV)
                        && Enum.TryParse(key, out basePhase))
                    {
                        var color = Color.FromArgb(redV, greenV, blueV);
                        colors.Add(new Tuple<BasePhaseTypeEnum, Color>(basePhase, color));
                        switch (basePhase)
                        {
                            case BasePhaseTypeEnum.L1N:
                                colors.Add(new Tuple<BasePhaseTypeEnum, Color>(BasePhaseTypeEnum.L12, ApplyOffsetToColor(color)));
                                break;
                            case BasePhaseTypeEnum.L2N:
                                colors.Add(new Tuple<BasePhaseTypeEnum, Color>(BasePhaseTypeEnum.L23, ApplyOffsetToColor(color)));
                                break;
                            case BasePhaseTypeEnum.L3N:
                                colors.Add(new Tuple<BasePhaseTypeEnum, Color>(BasePhaseTypeEnum.L31, ApplyOffsetToColor(color)));
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Writes each group returned by GetAllGroups in this order: ParameterColorTemplate,
        /// GroupSection with GroupName, PhasesSection, Phase with a Phase attribute,
        /// QuantitySection, then KeyAndColour with Key, R, B and G. A ChannelsSection follows with
        /// Channel elements of the same shape. This is the layout ParseCustomParameterColors
        /// expects. A phase or channel element shares its name with its own attribute, and empty
        /// sections are still written.
        /// </summary>
        public static void WriteCustomParametersToTemplate(ParametersColorObectBase _colorByParamMap, XmlTextWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement(ParameterColorsXMLAttributes.ParameterColorTemplate.ToString());
            foreach (var group in _colorByParamMap.GetAllGroups())
            {
                writer.WriteStartElement(ParameterColorsXMLAttributes.GroupSection.ToString());
                writer.WriteAttributeString(ParameterColorsXMLAttributes.GroupName.ToString(), group.Group.ToString());
                writer.WriteStartElement(ParameterColorsXMLAttributes.PhasesSection.ToString());

                foreach (var phase in group.GetPhases())
                {
                    writer.WriteStartElement(ParameterColorsXMLAttributes.Phase.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.Phase.ToString(), phase.Key.ToString());

                    writer.WriteStartElement(ParameterColorsXMLAttributes.QuantitySection.ToString());

                    foreach (var quantity in phase.Value.GetAllQuantities())
                    {
                        writer.WriteStartElement(ParameterColorsXMLAttributes.KeyAndColour.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.Key.ToString(), quantity.Key.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.R.ToString(), quantity.Value.R.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.B.ToString(), quantity.Value.B.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.G.ToString(), quantity.Value.G.ToString());
                        writer.WriteEndElement();
                    }

                    // Closes QuantitySection, then the Phase element.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                // Closes PhasesSection before ChannelsSection opens, so the two are siblings
                // inside GroupSection.
                writer.WriteEndElement();

                writer.WriteStartElement(ParameterColorsXMLAttributes.ChannelsSection.ToString());

                foreach (var channel in group.GetChannels())
                {
                    writer.WriteStartElement(ParameterColorsXMLAttributes.Channel.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.Channel.ToString(), channel.Key.ToString());

                    writer.WriteStartElement(ParameterColorsXMLAttributes.QuantitySection.ToString());

                    foreach (var quantity in channel.Value.GetAllQuantities())
                    {
                        writer.WriteStartElement(ParameterColorsXMLAttributes.KeyAndColour.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.Key.ToString(), quantity.Key.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.R.ToString(), quantity.Value.R.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.B.ToString(), quantity.Value.B.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.G.ToString(), quantity.Value.G.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                // Closes GroupSection; the root element is closed after the loop.
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
    }
}
