/*
 * Reads and writes parameter colour templates as XML, and derives brighter colours for the
 * line-to-line phases. There are two formats. The flat one is a list of KeyAndColour elements
 * keyed by BasePhaseTypeEnum, handled by WriteParametersToTemplate and ParseParameterColors. The
 * nested one is a GroupSection > Phase/Channel > QuantitySection > KeyAndColour tree, handled by
 * WriteCustomParametersToTemplate and ParseCustomParameterColors. The nested parser walks a
 * forward-only XmlReader and hands each QuantitySection to ReadPhaseQuantity or
 * ReadChannelQuantity, which turn each KeyAndColour into a colour through ReadQuantityColor.
 * Entries that fail to parse are dropped without any report, so the readers return whatever part
 * of the file could be read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace FENROBEX.CommonUI.ParameterColorManager
{

    internal static class ParameterColorXmlUtils
    {
        internal const byte RGB_OFFSET = 60;
        /// <summary>
        /// Multiplier on the HSV value in ApplyOffsetToColor. The result is clamped to 1, so every
        /// colour whose brightest channel is above 204 (204 × 1.25 = 255) ends at full brightness.
        /// </summary>
        private const double BRIGHTNESS_FACTOR = 1.25;
        /// <summary>
        /// Member names are used verbatim, through ToString(), as the element and attribute names
        /// of both formats. Renaming a member changes the XML and makes files already written
        /// unreadable. The R, B, G order here has no effect, because attributes are always looked
        /// up by name.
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
        /// Six-sector HSV to RGB conversion. The hue in degrees picks the sector hi (0–5), and f is
        /// the position inside that sector. saturation and value must lie in 0..1, because value ×
        /// 255 goes through Convert.ToByte, which throws above 255. p, q and t are the low, falling
        /// and rising channel levels, and each branch places them into R, G, B for its sector.
        /// </summary>
        private static Color ColorFromHSV(double hue, double saturation, double value)
        {
            // The % 6 folds a hue of exactly 360 back into sector 0.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = (hue / 60) - Math.Floor(hue / 60);

            value = value * 255;
            Byte v = Convert.ToByte(value);
            Byte p = Convert.ToByte(value * (1 - saturation));
            Byte q = Convert.ToByte(value * (1 - f * saturation));
            Byte t = Convert.ToByte(value * (1 - (1 - f) * saturation));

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

        /// <summary>
        /// HSV value (0..1) of a System.Drawing.Color: its largest channel divided by 255, e.g.
        /// (51, 102, 204) gives 0.8.
        /// </summary>
        private static double GetValue(System.Drawing.Color color)
        {
            return (double)(Math.Max(color.R, Math.Max(color.G, color.B))) / 255.0;
        }


        /// <summary>
        /// Brightens a colour by BRIGHTNESS_FACTOR while keeping its hue and saturation, by
        /// converting to HSV and back. ReadColor uses it to derive the L12, L23 and L31 colours.
        /// Example: (200, 100, 0) has hue 30, saturation 1 and value 200/255. Times 1.25 the value
        /// becomes 250/255, and ColorFromHSV (sector 0, f = 0.5) returns (250, 125, 0). The input
        /// alpha is not carried over, so the result is opaque.
        /// </summary>
        internal static Color ApplyOffsetToColor(Color color)
        {
            // The System.Drawing copy is made only for its GetHue; saturation and value are
            // computed by hand below.
            System.Drawing.Color origincolor = System.Drawing.Color.FromArgb(color.R, color.G, color.B);
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));
            var hue = origincolor.GetHue();
            // For black (max 0) the formula would divide by zero, so saturation is set to 0
            // instead.
            double saturation = (max == 0) ? 0 : 1 - (1.0 * min / max);
            double value = (double)max / 255 * BRIGHTNESS_FACTOR;

            // The clamp keeps value × 255 within byte range for ColorFromHSV; e.g. a max of 240
            // gives 1.176, clamped to 1, so the brightest channel becomes 255.
            if (value > 1.0) value = 1;

            return ColorFromHSV(hue, saturation, value);
        }

        /// <summary>
        /// Writes the flat format: a ParameterColorTemplate root with one KeyAndColour element per
        /// dictionary entry, carrying Key, R, B and G attributes. L12, L23 and L31 are not written,
        /// because ReadColor recreates them from L1N, L2N and L3N on reading. The method starts and
        /// ends the document but does not flush or close the writer.
        /// </summary>
        internal static void WriteParametersToTemplate(Dictionary<BasePhaseTypeEnum, Color> _colorByPhaseDictionary,
            System.Xml.XmlWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement(ParameterColorsXMLAttributes.ParameterColorTemplate.ToString());
            foreach (var item in _colorByPhaseDictionary)
                if (item.Key != BasePhaseTypeEnum.L12 && item.Key != BasePhaseTypeEnum.L23 &&
                    item.Key != BasePhaseTypeEnum.L31)
                {
                    writer.WriteStartElement(ParameterColorsXMLAttributes.KeyAndColour.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.Key.ToString(), item.Key.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.R.ToString(), item.Value.R.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.B.ToString(), item.Value.B.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.G.ToString(), item.Value.G.ToString());
                    writer.WriteEndElement();
                }

            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        /// <summary>
        /// Collects every KeyAndColour element in the document, at any depth, through ReadColor. An
        /// entry that throws is skipped and scanning continues with the next node. The list is not
        /// deduplicated: a key that appears twice, or an L12 in the file next to an L1N, yields two
        /// tuples for one phase.
        /// </summary>
        internal static List<Tuple<BasePhaseTypeEnum, Color>> ParseParameterColors(System.Xml.XmlReader reader)
        {
            var result = new List<Tuple<BasePhaseTypeEnum, Color>>();
            while (reader.Read())
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    if (reader.Name == ParameterColorsXMLAttributes.KeyAndColour.ToString())
                        try
                        {
                            ReadColor(reader, result);
                        }
                        catch (Exception)
                        {
                        }

            return result;
        }

        /// <summary>
        /// Reads the nested format written by WriteCustomParametersToTemplate and returns one
        /// GroupObject per GroupSection whose GroupName parses as a Group. Inside a section it
        /// finds Phase and Channel elements by name, ignores the PhasesSection and ChannelsSection
        /// wrappers, and stops at the GroupSection end tag. An exception while reading a section
        /// drops that whole group, and scanning resumes from wherever the reader stopped.
        /// </summary>
        internal static IEnumerable<GroupObject> ParseCustomParameterColors(System.Xml.XmlReader reader)
        {
            List<GroupObject> groups = new List<GroupObject>();
            while (reader.Read())
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    if (reader.Name == ParameterColorsXMLAttributes.GroupSection.ToString())
                        try
                        {
                            GroupObject go = null;
                            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.GroupName.ToString()) &&
                                Enum.TryParse(reader.Value, out FENROBEX.Data.Measurements.Enums.Group group))
                            {
                                // phase and channel live for the whole group. A Phase or Channel
                                // element without its attribute therefore reuses the value left by
                                // the element before it: the cast 255 or 0 if it is the first.
                                FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum phase =
                                    (FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum)255;
                                List<KeyValuePair<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityMap>>
                                    phases =
                                        new List<KeyValuePair<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum,
                                            QuantityMap>>();
                                List<KeyValuePair<uint, QuantityMap>> channels =
                                    new List<KeyValuePair<uint, QuantityMap>>();
                                uint channel = 0;
                                
                                // The reader is still on the GroupName attribute; moving back to
                                // the element makes the next Read step into the section's
                                // children.
                                if (reader.MoveToElement())
                                {
                                    while (reader.Read())
                                    {
                                        if (reader.Name == ParameterColorsXMLAttributes.Phase.ToString())
                                        {
                                            // The element is entered when its Phase attribute is
                                            // missing or parses. With an unparsable value it is
                                            // skipped, and its QuantitySection children are passed
                                            // over by the surrounding loop, which only reacts to
                                            // Phase and Channel names.
                                            if (!reader.MoveToAttribute(ParameterColorsXMLAttributes.Phase.ToString()) ||
                                                Enum.TryParse(reader.Value, out phase))
                                            {
                                                // Consumes the Phase element's content up to its own
                                                // end tag, turning each QuantitySection into one
                                                // phase entry. The group loop then resumes after
                                                // that end tag.
                                                while (reader.Read())
                                                {
                                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                                    {
                                                        if (reader.Name ==
                                                            ParameterColorsXMLAttributes.QuantitySection.ToString())
                                                        {
                                                            ReadPhaseQuantity(reader, phase, ref phases);
                                                        }
                                                    }

                                                    if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                                                    {
                                                        if (reader.Name ==
                                                            ParameterColorsXMLAttributes.Phase.ToString())
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (reader.Name == ParameterColorsXMLAttributes.Channel.ToString())
                                        {
                                            // Same rule as for Phase. UInt32.TryParse rejects
                                            // negative numbers and values above uint.MaxValue, so
                                            // such a Channel element is skipped.
                                            if (!reader.MoveToAttribute(ParameterColorsXMLAttributes.Channel.ToString()) ||
                                                UInt32.TryParse(reader.Value, out channel))
                                            {
                                                // Consumes the Channel element up to its end tag,
                                                // adding one channel entry per QuantitySection
                                                // inside it.
                                                while (reader.Read())
                                                {
                                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                                    {
                                                        if (reader.Name ==
                                                            ParameterColorsXMLAttributes.QuantitySection.ToString())
                                                        {
                                                            ReadChannelQuantity(reader, channel, ref channels);
                                                        }
                                                    }

                                                    if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                                                    {
                                                        if (reader.Name ==
                                                            ParameterColorsXMLAttributes.Channel.ToString())
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Leaving at the GroupSection end tag returns control to
                                        // the outer while loop, which looks for the next group.
                                        if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                                        {
                                            if (reader.Name == ParameterColorsXMLAttributes.GroupSection.ToString())
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                // The group is added even when no Phase or Channel entries were
                                // found.
                                go = new GroupObject(group, phases, channels);
                                groups.Add(go);
                            }
                        }
                        catch (Exception)
                        {
                        }

            return groups;
        }

        /// <summary>
        /// Reads one QuantitySection into a QuantityMap for the given channel and appends the pair
        /// to list. Entries that ReadQuantityColor rejects are left out, so the map may be empty.
        /// Even so, one pair is added whenever nothing throws.
        /// </summary>
        private static void ReadChannelQuantity(System.Xml.XmlReader reader, uint channel,
            ref List<KeyValuePair<uint, QuantityMap>> list)
        {
            var pr = new List<Tuple<Color, FENROBEX.Data.Measurements.Enums.QuantityEnum>>();
            QuantityMap map = null;
            // A self-closing <QuantitySection/> has no end tag, so IsEmptyElement must be taken
            // before reading. Without it the loop would run on into later nodes until some other
            // QuantitySection ended.
            bool empty = reader.IsEmptyElement;
            while (!empty && reader.Read())
            {
                // ReadQuantityColor leaves the reader on an attribute; the next Read moves on past
                // the rest of that element.
                if (reader.Name == ParameterColorsXMLAttributes.KeyAndColour.ToString())
                {
                    var qColor = ReadQuantityColor(reader);
                    if (qColor != null)
                        pr.Add(qColor);
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    if (reader.Name == ParameterColorsXMLAttributes.QuantitySection.ToString())
                    {
                        break;
                    }
                }
            }

            map = new QuantityMap(pr);
            list.Add(new KeyValuePair<uint, QuantityMap>(channel, map));
        }

        /// <summary>
        /// Counterpart of ReadChannelQuantity keyed by phase. It collects the section's valid
        /// KeyAndColour entries into a QuantityMap and appends it under phase, also when the
        /// section is empty.
        /// </summary>
        private static void ReadPhaseQuantity(System.Xml.XmlReader reader,
            FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum phase,
            ref List<KeyValuePair<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityMap>> list)
        {
            bool pp = true;
            var pr = new List<Tuple<Color, FENROBEX.Data.Measurements.Enums.QuantityEnum>>();
            QuantityMap map = null;
            bool empty = reader.IsEmptyElement;
            while (!empty && reader.Read())
            {
                if (reader.Name == ParameterColorsXMLAttributes.KeyAndColour.ToString())
                {
                    if (!pp)
                    {
                        ReadPhaseColor(reader);
                    }
                    else
                    {
                        var qColor = ReadQuantityColor(reader);
                        if (qColor != null)
                            pr.Add(qColor);
                    }
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    if (reader.Name == ParameterColorsXMLAttributes.QuantitySection.ToString())
                    {
                        break;
                    }
                }
            }

            map = new QuantityMap(pr);
            list.Add(new KeyValuePair<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, QuantityMap>(phase, map));
        }

        /// <summary>
        /// Returns the colour of a KeyAndColour element whose Key parses as a BasePhaseTypeEnum and
        /// whose R, G and B are each whole numbers 0..255. Otherwise, or when the reader throws, it
        /// returns null. The key only gates the result; the parsed phase itself is not returned.
        /// </summary>
        private static Color? ReadPhaseColor(System.Xml.XmlReader reader)
        {
            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.Key.ToString()))
            {
                try
                {
                    // ReadAttributeValue steps into the attribute's text node, so Value returns
                    // that text.
                    reader.ReadAttributeValue();
                    string key = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.R.ToString());
                    reader.ReadAttributeValue();
                    string r = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.B.ToString());
                    reader.ReadAttributeValue();
                    string b = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.G.ToString());
                    reader.ReadAttributeValue();
                    string g = reader.Value;
                    byte R, B, G;
                    BasePhaseTypeEnum phase;
                    if (byte.TryParse(r, out R) && byte.TryParse(b, out B) && byte.TryParse(g, out G) &&
                        Enum.TryParse(key, out phase))
                    {
                        var color = Color.FromRgb(R, G, B);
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
        /// Reads one KeyAndColour as a (colour, QuantityEnum) pair. It returns null when Key is
        /// absent, when any channel is not a whole number 0..255 (e.g. "256" or "1.5"), or when Key
        /// is not a QuantityEnum name. Attributes are found by name and FromRgb takes red, green,
        /// blue, so each value lands in its own channel whatever the file order.
        /// </summary>
        private static Tuple<Color, FENROBEX.Data.Measurements.Enums.QuantityEnum> ReadQuantityColor(
            System.Xml.XmlReader reader)
        {
            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.Key.ToString()))
            {
                try
                {
                    reader.ReadAttributeValue();
                    string key = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.R.ToString());
                    reader.ReadAttributeValue();
                    string r = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.B.ToString());
                    reader.ReadAttributeValue();
                    string b = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.G.ToString());
                    reader.ReadAttributeValue();
                    string g = reader.Value;
                    byte R, B, G;
                    if (byte.TryParse(r, out R) && byte.TryParse(b, out B) && byte.TryParse(g, out G))
                    {
                        var color = Color.FromRgb(R, G, B);
                        if (Enum.TryParse(key, out FENROBEX.Data.Measurements.Enums.QuantityEnum quantity))
                        {
                            var t = new Tuple<Color, FENROBEX.Data.Measurements.Enums.QuantityEnum>(color, quantity);
                            return t;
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
        /// Parses one flat-format KeyAndColour into colors. For L1N, L2N or L3N it also appends a
        /// derived entry for L12, L23 or L31, brightened by ApplyOffsetToColor; e.g. L1N (200, 100,
        /// 0) also adds L12 (250, 125, 0). Other keys add only themselves, and an invalid entry
        /// adds nothing.
        /// </summary>
        private static void ReadColor(System.Xml.XmlReader reader, List<Tuple<BasePhaseTypeEnum, Color>> colors)
        {
            if (reader.MoveToAttribute(ParameterColorsXMLAttributes.Key.ToString()))
                try
                {
                    reader.ReadAttributeValue();
                    string key = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.R.ToString());
                    reader.ReadAttributeValue();
                    string r = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.B.ToString());
                    reader.ReadAttributeValue();
                    string b = reader.Value;
                    reader.MoveToAttribute(ParameterColorsXMLAttributes.G.ToString());
                    reader.ReadAttributeValue();
                    string g = reader.Value;
                    byte R, B, G;
                    BasePhaseTypeEnum phase;
                    if (byte.TryParse(r, out R) && byte.TryParse(b, out B) && byte.TryParse(g, out G) &&
                        Enum.TryParse(key, out phase))
                    {
                        var color = Color.FromRgb(R, G, B);
                        colors.Add(new Tuple<BasePhaseTypeEnum, Color>(phase, color));
                        // WriteParametersToTemplate never writes the line-to-line keys, so they
                        // come back only through this switch.
                        switch (phase)
                        {
                            case BasePhaseTypeEnum.L1N:
                                colors.Add(new Tuple<BasePhaseTypeEnum, Color>(
                                    BasePhaseTypeEnum.L12, ApplyOffsetToColor(color)));
                                break;
                            case BasePhaseTypeEnum.L2N:
                                colors.Add(new Tuple<BasePhaseTypeEnum, Color>(
                                    BasePhaseTypeEnum.L23, ApplyOffsetToColor(color)));
                                break;
                            case BasePhaseTypeEnum.L3N:
                                colors.Add(new Tuple<BasePhaseTypeEnum, Color>(
                                    BasePhaseTypeEnum.L31, ApplyOffsetToColor(color)));
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
        }

        /// <summary>
        /// Writes the nested format read by ParseCustomParameterColors. Each group becomes a
        /// GroupSection with a GroupName, holding a PhasesSection of Phase elements and then a
        /// ChannelsSection of Channel elements. Each Phase or Channel carries an attribute of the
        /// same name and exactly one QuantitySection, with a KeyAndColour (Key, R, B, G) per
        /// quantity. The Start and End calls must stay paired, because the reader stops on these
        /// end tags.
        /// </summary>
        internal static void WriteCustomParametersToTemplate(ParametersColorObect _colorByParamMap,
            System.Xml.XmlTextWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement(ParameterColorsXMLAttributes.ParameterColorTemplate.ToString());
            foreach (var group in _colorByParamMap.GetAllGroups())
            {
                writer.WriteStartElement(ParameterColorsXMLAttributes.GroupSection.ToString());
                // The Group enum name is written here, and the reader parses it back with
                // Enum.TryParse.
                writer.WriteAttributeString(ParameterColorsXMLAttributes.GroupName.ToString(), group.Group.ToString());
                writer.WriteStartElement(ParameterColorsXMLAttributes.PhasesSection.ToString());
                foreach (var phase in group.GetPhases())
                {
                    writer.WriteStartElement(ParameterColorsXMLAttributes.Phase.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.Phase.ToString(), phase.Key.ToString());
                    writer.WriteStartElement(ParameterColorsXMLAttributes.QuantitySection.ToString());
                    foreach (var q in phase.Value.GetAllQuantities())
                    {
                        writer.WriteStartElement(ParameterColorsXMLAttributes.KeyAndColour.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.Key.ToString(), q.Key.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.R.ToString(), q.Value.R.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.B.ToString(), q.Value.B.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.G.ToString(), q.Value.G.ToString());
                        writer.WriteEndElement();
                    }

                    // Closes QuantitySection, then Phase.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                // Closes PhasesSection before ChannelsSection opens as its sibling.
                writer.WriteEndElement();

                writer.WriteStartElement(ParameterColorsXMLAttributes.ChannelsSection.ToString());
                foreach (var channel in group.GetChannels())
                {
                    writer.WriteStartElement(ParameterColorsXMLAttributes.Channel.ToString());
                    writer.WriteAttributeString(ParameterColorsXMLAttributes.Channel.ToString(), channel.Key.ToString());
                    writer.WriteStartElement(ParameterColorsXMLAttributes.QuantitySection.ToString());
                    foreach (var q in channel.Value.GetAllQuantities())
                    {
                        writer.WriteStartElement(ParameterColorsXMLAttributes.KeyAndColour.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.Key.ToString(), q.Key.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.R.ToString(), q.Value.R.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.B.ToString(), q.Value.B.ToString());
                        writer.WriteAttributeString(ParameterColorsXMLAttributes.G.ToString(), q.Value.G.ToString());
                        writer.WriteEndElement();
                    }

                    // Closes QuantitySection, then Channel.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                // Closes ChannelsSection; the next call closes GroupSection.
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            // Closes the ParameterColorTemplate root; the writer stays open for the caller.
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
    }

}
