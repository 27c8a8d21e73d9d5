using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.Configurations.Utilities
{
    /// <summary>
    /// Holds no fields; each call builds its own writer or reader and works only on the arguments
    /// passed in, so calls do not affect one another.
    /// </summary>
    public static class XMLSystemElectricalMappingUtils
    {
        /// <summary>
        /// Writes one Feeder element per entry of feedersNames, with its ID, name and network ID,
        /// under a FeedersNames root. ReadFeedersNamesAndNetworks reads this layout back into
        /// feeder ID → (name, network ID) pairs. Feeders that appear only in feederToNetwork are
        /// not written at all, because the loop is driven by feedersNames.
        /// </summary>
        public static string WriteToXMLString(Dictionary<uint, uint> feederToNetwork, Dictionary<uint, string> feedersNames, bool isUTF8)
        {
            MemoryStream mStreamWriter = new MemoryStream();
            Encoding encoding;
            // UTF8Encoding() writes no byte order mark, while UnicodeEncoding() writes a
            // little-endian UTF-16 one; WriteStartDocument names the chosen encoding in the XML
            // declaration. In both cases the StreamReader at the end decodes the bytes back to the
            // same element text, so the flag mainly changes the declared encoding in the returned
            // string.
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            // The bytes must be taken only after this using block ends, because disposing the
            // writer flushes its buffered output into mStreamWriter; reading earlier could return
            // a truncated document.
            using (XmlTextWriter writer = new XmlTextWriter(mStreamWriter, encoding))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(ElectricalXMLAttributes.FeedersNames.ToString());
                foreach (var item in feedersNames)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.Feeder.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.FeederID.ToString(), item.Key.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), item.Value.ToString());
                    // The indexer throws KeyNotFoundException when feederToNetwork has no entry
                    // for this feeder, so every key of feedersNames needs a network entry.
                    writer.WriteElementString(ElectricalXMLAttributes.NetworkID.ToString(), feederToNetwork[item.Key].ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            // Disposing the writer also closes mStreamWriter, but MemoryStream.ToArray still
            // returns the bytes of a closed stream, so they are copied into a fresh stream for the
            // StreamReader. StreamReader detects the UTF-16 byte order mark and otherwise decodes
            // as UTF-8, which matches both encodings chosen above.
            var tempStreamReader = new StreamReader(new MemoryStream(mStreamWriter.ToArray()));
            return tempStreamReader.ReadToEnd();
        }

        /// <summary>
        /// Writes the whole time-versioned mapping under a SystemMapping root as five sections in a
        /// fixed order: channel names, channel phases, channel types, virtual-to-physical channel
        /// mappings, and the network section holding network maps followed by feeders without a
        /// network. ReadElectricalMappingMessage consumes these sections in exactly this order,
        /// enforcing each container name, so a section added, removed or moved here must change
        /// there too. Each per-channel or per-network entry is written by a matching private helper
        /// that its reader counterpart mirrors field by field.
        /// </summary>
        public static string WriteToXMLString(SystemElectricalMappingByTime mapping, bool isUTF8)
        {
            MemoryStream mStreamWriter = new MemoryStream();
            Encoding encoding;
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (XmlTextWriter writer = new XmlTextWriter(mStreamWriter, encoding))
            {
                writer.WriteStartDocument();
                // A section with no entries still gets its container element; with nothing inside,
                // XmlTextWriter writes it self-closing, and the reader checks IsEmptyElement on
                // each container before consuming it.
                writer.WriteStartElement(ElectricalXMLAttributes.SystemMapping.ToString());
                writer.WriteStartElement(ElectricalXMLAttributes.ChannelsNamesMapping.ToString());
                // פונק לעבור על מפתחי KEY דיקשנרי
                foreach (var item in mapping.ChannelToName)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.ChannelNameMap.ToString());
                    WriteChannelNameMapping(writer, item.Key, item.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();   //ChannelsNamesMapping

                writer.WriteStartElement(ElectricalXMLAttributes.ChannelsPhasesMapping.ToString());
                // פונק לעבור על מפתחי KEY דיקשנרי
                foreach (var item in mapping.ChannelToPhaseMapping)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.ChannelPhasesMap.ToString());
                    WriteChannelPhasesMapping(writer, item.Key, item.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();   //ChannelsPhasesMapping

                writer.WriteStartElement(ElectricalXMLAttributes.ChannelsTypesMapping.ToString());
                // פונק לעבור על מפתחי KEY דיקשנרי
                foreach (var item in mapping.ChannelTypeMapping)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.ChannelTypesMap.ToString());
                    WriteChannelTypesMapping(writer, item.Key, item.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();   //ChannelsTypesMapping

                writer.WriteStartElement(ElectricalXMLAttributes.VirtualToPhysicalsMapping.ToString());
                // פונק לעבור על מפתחי KEY דיקשנרי
                foreach (var item in mapping.VirtualToPhysicals)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.VirtualChannelsToPhysicalsChannels.ToString());
                    WriteVirtualChannelToPhysicals(writer, item.Key, item.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();   //VirtualToPhysicalsMapping

                // Network entries and the feeders-without-network group share this container. The
                // FeedersWithoutNetworkMapping element is always written, even when there are no
                // such feeders, because ReadElectricalMappingMessage always calls ReadStartElement
                // for it after the last NetworkMapping.
                writer.WriteStartElement(ElectricalXMLAttributes.ElecricalMapping.ToString());
                // פונק לעבור על מפתחי KEY דיקשנרי
                foreach (var item in mapping.NetworkMapping.Keys)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.NetworkMapping.ToString());
                    WriteNetworkMapping(writer, item, mapping.NetworkMapping[item]);
                    writer.WriteEndElement();
                }
                writer.WriteStartElement(ElectricalXMLAttributes.FeedersWithoutNetworkMapping.ToString());

                // WriteFeederMapping adds its own FeederMappingList wrapper, the same layout
                // WriteNetworkMapping uses for feeders that belong to a network, so both are read
                // by ReadFeederMapping.
                WriteFeederMapping(writer, mapping.FeedersWithoutNetworksByTime);

                writer.WriteEndElement();       //FeedersWithoutNetworkMapping

                writer.WriteEndElement();       //ElecricalMapping

                writer.WriteEndElement();       //SystemMapping
                writer.WriteEndDocument();
            }
            var tempStreamReader = new StreamReader(new MemoryStream(mStreamWriter.ToArray()));
            return tempStreamReader.ReadToEnd();
        }

        /// <summary>
        /// Writes the flat configuration read back by ReadNetworksWithFeedersMap: a Map root
        /// holding channel names, channels grouped by type with optional units, channel tags,
        /// networks with their feeders, feeders without a network, and the comma-separated set of
        /// all existing channels. Both grouped views are built before the writer opens. Networks
        /// come only from the values of feederToNetwork, so a network with no feeder is not
        /// written, while each written network needs an entry in networksName or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static string WriteToXMLString(Dictionary<uint, string> channelToNameMap, 
            Dictionary<uint, FENROBEX.Data.Configurations.Enums.ChannelTypeEnum> channelToType,
            Dictionary<uint, TopologyEnum> feedersTopology, Dictionary<uint, uint> feederToNetwork,
            List<uint> feedersWithoutNetworks,
            Dictionary<uint, TagConfigEnum> channelToTagMap, Dictionary<uint, string> networksName, Dictionary<uint, string> feedersName, Dictionary<uint, string> channelToUnits,
            HashSet<uint> allExistingChannels, bool isUTF8)
        {
            MemoryStream mStreamWriter = new MemoryStream();
            Encoding encoding;
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            // Inverts feederToNetwork so feeders can be written nested under their network. For
            // example {10→1, 11→1, 12→2} becomes {1→[10, 11], 2→[12]}, with feeders in each list
            // in the dictionary's enumeration order.
            Dictionary<uint, List<uint>> networkToFeeder = new Dictionary<uint, List<uint>>();
            foreach (var item in feederToNetwork)
            {
                if (!networkToFeeder.TryGetValue(item.Value, out var listFeeders))
                {
                    listFeeders = new List<uint>();
                    networkToFeeder.Add(item.Value, listFeeders);
                }
                listFeeders.Add(item.Key);
            }

            // Groups channels by type into comma-terminated text. typesWithUnits records each type
            // where at least one channel has a unit, because only those types get a Units element
            // below.
            var typeToChannels = new Dictionary<ChannelTypeEnum, ChannelsAndUnits>();
            var typesWithUnits = new HashSet<ChannelTypeEnum>();
            foreach (var item in channelToType)
            {
                if (!typeToChannels.ContainsKey(item.Value))
                {
                    typeToChannels.Add(item.Value, new ChannelsAndUnits { Channels = string.Empty, Units = string.Empty });
                }
                // A channel and its unit text are appended in the same iteration, so Channels and
                // Units keep one entry per channel in the same order. For channels 5 and 7 of one
                // type where only 5 has unit text U, the strings become "5,7," and "U,Default,".
                typeToChannels[item.Value].Channels += item.Key.ToString() + ",";
                if (channelToUnits.TryGetValue(item.Key, out var unit))
                {
                    typeToChannels[item.Value].Units += unit + ",";
                    typesWithUnits.Add(item.Value);
                }
                else
                {
                    // UnitsEnum.Default.ToString() writes the member name "Default", which the
                    // reader's Enum.TryParse turns back into StandartUnits(UnitsEnum.Default), so
                    // channels without a unit keep their position in the list.
                    typeToChannels[item.Value].Units += UnitsEnum.Default.ToString() + ",";
                }
            }


            // Sections are written in the order ChannelNameMap, ChannelsTypes, ChannelTagMap,
            // NetworksAndFeeder, FeedersWithoutNetworkMapping, AllExistingChannels. The reader
            // takes ChannelNameMap, ChannelTagMap and AllExistingChannels only when present, but
            // requires ChannelsTypes, NetworksAndFeeder and FeedersWithoutNetworkMapping in
            // exactly these positions.
            using (XmlTextWriter writer = new XmlTextWriter(mStreamWriter, encoding))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(ElectricalXMLAttributes.Map.ToString());

                writer.WriteStartElement(ElectricalXMLAttributes.ChannelNameMap.ToString());
                foreach (var item in channelToNameMap)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.ChannelAndName.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.ChannelID.ToString(), item.Key.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), item.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement(ElectricalXMLAttributes.ChannelsTypes.ToString());
                foreach (var item in typeToChannels)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.ChannelTypeMap.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.Type.ToString(), item.Key.ToString());
                    // Drops the trailing comma, turning "5,7," into "5,7". Every type entry was
                    // created while adding at least one channel, so the string is never empty at
                    // this point and Remove always has a character to drop.
                    var text = item.Value.Channels.Remove(item.Value.Channels.Length - 1);
                    writer.WriteElementString(ElectricalXMLAttributes.Channels.ToString(), text);
                    // When no channel of the type has a unit, the Units element is left out and
                    // the reader records no unit for any channel of that type.
                    if (typesWithUnits.Contains(item.Key))
                    {
                        // Channels without an entry in channelToUnits get the default unit name,
                        // so this list has one unit per channel. The reader pairs units with
                        // channels by position.
                        var units = item.Value.Units.Remove(item.Value.Units.Length - 1);
                        writer.WriteElementString(ElectricalXMLAttributes.Units.ToString(), units);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement(ElectricalXMLAttributes.ChannelTagMap.ToString());
                foreach (var item in channelToTagMap)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.ChannelAndTag.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.ChannelID.ToString(), item.Key.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.Tag.ToString(), item.Value.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement(ElectricalXMLAttributes.NetworksAndFeeder.ToString());
                foreach (var item in networkToFeeder)
                {
                    writer.WriteStartElement(ElectricalXMLAttributes.Network.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.NetworkID.ToString(), item.Key.ToString());
                    // The indexer throws KeyNotFoundException when the network has no name entry.
                    // An empty name is written as a self-closing Name element, and the reader then
                    // stores no name for this network.
                    writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), networksName[item.Key]);
                    foreach (var feeder in item.Value)
                    {
                        // Feeders without an entry in feedersTopology are skipped, so the reader
                        // will not list them under this network. A written feeder needs an entry
                        // in feedersName, or the indexer throws KeyNotFoundException.
                        if (feedersTopology.TryGetValue(feeder, out var topology))
                        {
                            writer.WriteStartElement(ElectricalXMLAttributes.Feeder.ToString());
                            writer.WriteElementString(ElectricalXMLAttributes.FeederID.ToString(), feeder.ToString());
                            writer.WriteElementString(ElectricalXMLAttributes.Topology.ToString(), topology.ToString());
                            writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), feedersName[feeder]);
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();       //NetworksAndFeeder

                // Written even when feedersWithoutNetworks is empty, since the reader always calls
                // ReadStartElement for this element; feeders are again filtered by having a
                // topology.
                writer.WriteStartElement(ElectricalXMLAttributes.FeedersWithoutNetworkMapping.ToString());
                foreach (var feeder in feedersWithoutNetworks)
                {
                    if (feedersTopology.TryGetValue(feeder, out var topology))
                    {
                        writer.WriteStartElement(ElectricalXMLAttributes.Feeder.ToString());
                        writer.WriteElementString(ElectricalXMLAttributes.FeederID.ToString(), feeder.ToString());
                        writer.WriteElementString(ElectricalXMLAttributes.Topology.ToString(), topology.ToString());
                        writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), feedersName[feeder]);
                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();       //FeedersWithoutNetworkMapping

                // Joins the set with commas and no trailing comma: {3, 9} becomes "3,9", a single
                // channel 3 becomes "3", and an empty set becomes "", which XmlTextWriter writes
                // as a self-closing element that the reader handles in its own branch. The order
                // is the set's enumeration order, not sorted.
                string channels = "";
                var lst = allExistingChannels.ToList();
                for (int i = 0; i < lst.Count-1; i++)
                {
                    channels += lst[i].ToString() + ",";
                }
                if(lst.Count>0)
                {
                    channels += lst[lst.Count - 1].ToString();
                }
                writer.WriteElementString(ElectricalXMLAttributes.AllExistingChannels.ToString(), channels);

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            var tempStreamReader = new StreamReader(new MemoryStream(mStreamWriter.ToArray()));
            return tempStreamReader.ReadToEnd();
        }

        /// <summary>
        /// Writes one channel's time-ranged names: the ChannelID, then a NameList with a
        /// NameAndTime per entry of SortedList in list order, each holding StartTime, EndTime and
        /// Name. ReadChannelNameMap reads the fields in this same order. An empty list becomes a
        /// self-closing NameList, which that reader checks for with IsEmptyElement.
        /// </summary>
        private static void WriteChannelNameMapping(XmlTextWriter writer, uint channelID, NameSortedByTime nameSortedByTime)
        {
            writer.WriteElementString(ElectricalXMLAttributes.ChannelID.ToString(), channelID.ToString());
            writer.WriteStartElement(ElectricalXMLAttributes.NameList.ToString());
            var sortedList = nameSortedByTime.SortedList;
            for (int i = 0; i < sortedList.Count; i++)
            {
                var item = sortedList[i];
                writer.WriteStartElement(ElectricalXMLAttributes.NameAndTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.StartTime.ToString(), item.StartTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.EndTime.ToString(), item.EndTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), item.Name);
                writer.WriteEndElement();   //NameAndTime
            }
            writer.WriteEndElement();   //NameList
        }

        /// <summary>
        /// Same layout as WriteChannelNameMapping, with Phase as the value field.
        /// ReadChannelPhasesMap parses the Phase text back as PhaseMeasurementEnum and the times as
        /// long.
        /// </summary>
        private static void WriteChannelPhasesMapping(XmlTextWriter writer, uint channelID, PhaseSortedByTimes phaseSortedByTimes)
        {
            writer.WriteElementString(ElectricalXMLAttributes.ChannelID.ToString(), channelID.ToString());
            writer.WriteStartElement(ElectricalXMLAttributes.PhasesList.ToString());
            var sortedList = phaseSortedByTimes.SortedList;
            for (int i = 0; i < sortedList.Count; i++)
            {
                var item = sortedList[i];
                writer.WriteStartElement(ElectricalXMLAttributes.PhaseAndTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.StartTime.ToString(), item.StartTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.EndTime.ToString(), item.EndTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.Phase.ToString(), item.Phase.ToString());
                writer.WriteEndElement();   //PhaseAndTime
            }
            writer.WriteEndElement();   //PhasesList
        }

        /// <summary>
        /// Same layout as the name and phase helpers, with Type as the value field;
        /// ReadChannelTypesMap parses the Type text back as ChannelTypeEnum.
        /// </summary>
        private static void WriteChannelTypesMapping(XmlTextWriter writer, uint channelID, ChannelTypesSortedByTime channelTypesSortedByTime)
        {
            writer.WriteElementString(ElectricalXMLAttributes.ChannelID.ToString(), channelID.ToString());
            writer.WriteStartElement(ElectricalXMLAttributes.ChannelTypesList.ToString());
            var sortedList = channelTypesSortedByTime.SortedList;
            for (int i = 0; i < sortedList.Count; i++)
            {
                var item = sortedList[i];
                writer.WriteStartElement(ElectricalXMLAttributes.ChannelTypeAndTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.StartTime.ToString(), item.StartTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.EndTime.ToString(), item.EndTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.Type.ToString(), item.Type.ToString());
                writer.WriteEndElement();   //ChannelTypeAndTime
            }
            writer.WriteEndElement();   //ChannelTypesList
        }

        /// <summary>
        /// Writes one virtual channel's mapping intervals. Each interval has StartTime and EndTime,
        /// then up to four groups A, B, C and D, each written only when its IsExists flag is set,
        /// as physical channel ID, factor and, when not Guid.Empty, a component GUID.
        /// ReadVirtualChannelToPhysicals detects each group and each GUID by the current element
        /// name, checking A, B, C and D once each in turn, so the group order and the field order
        /// inside a group must stay as written here.
        /// </summary>
        private static void WriteVirtualChannelToPhysicals(XmlTextWriter writer, uint channelID, ChannelMappingSortedByTime channelTypesSortedByTime)
        {
            writer.WriteElementString(ElectricalXMLAttributes.ChannelID.ToString(), channelID.ToString());

            writer.WriteStartElement(ElectricalXMLAttributes.VirtualToPhysicalsByTimes.ToString());
            var sortedList = channelTypesSortedByTime.ChannelsAndFactorsByTimeList;
            for (int i = 0; i < sortedList.Count; i++)
            {
                var item = sortedList[i];
                writer.WriteStartElement(ElectricalXMLAttributes.VirtualToPhysicals.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.StartTime.ToString(), item.StartTime.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.EndTime.ToString(), item.EndTime.ToString());

                //1.
                if (item.IsExistsChannelMappingA)
                {
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalID_A.ToString(), item.ChannelMappingDataA.PhysicalChannel.ToString());
                    // InvariantCulture always uses '.' as the decimal separator, so a factor of
                    // 0.5 is written as "0.5" on every machine, and the reader's float.Parse with
                    // InvariantCulture reads it with the same separator.
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalFactor_A.ToString(), item.ChannelMappingDataA.Factor.ToString(CultureInfo.InvariantCulture));
                    // A Guid.Empty component GUID is left out instead of written, so the reader
                    // finds the GUID element only for a non-empty GUID and otherwise never calls
                    // the matching UpdateCompGuid method.
                    if (!item.ChannelMappingDataA.CompGuid.Equals(Guid.Empty))
                    {
                        writer.WriteElementString(ElectricalXMLAttributes.PhysicalCompGuid_A.ToString(), item.ChannelMappingDataA.CompGuid.ToString());
                    }
                    
                }

                //2.
                if (item.IsExistsChannelMappingB)
                {
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalID_B.ToString(), item.ChannelMappingDataB.PhysicalChannel.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalFactor_B.ToString(), item.ChannelMappingDataB.Factor.ToString(CultureInfo.InvariantCulture));
                    if (!item.ChannelMappingDataB.CompGuid.Equals(Guid.Empty))
                    {
                        writer.WriteElementString(ElectricalXMLAttributes.PhysicalCompGuid_B.ToString(), item.ChannelMappingDataB.CompGuid.ToString());
                    }
                }

                //3.
                if (item.IsExistsChannelMappingC)
                {
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalID_C.ToString(), item.ChannelMappingDataC.PhysicalChannel.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalFactor_C.ToString(), item.ChannelMappingDataC.Factor.ToString(CultureInfo.InvariantCulture));
                    if (!item.ChannelMappingDataC.CompGuid.Equals(Guid.Empty))
                    {
                        writer.WriteElementString(ElectricalXMLAttributes.PhysicalCompGuid_C.ToString(), item.ChannelMappingDataC.CompGuid.ToString());
                    }
                }

                //11.
                if (item.IsExistsChannelMappingD)
                {
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalID_D.ToString(), item.ChannelMappingDataD.PhysicalChannel.ToString());
                    writer.WriteElementString(ElectricalXMLAttributes.PhysicalFactor_D.ToString(), item.ChannelMappingDataD.Factor.ToString(CultureInfo.InvariantCulture));
                    if (!item.ChannelMappingDataD.CompGuid.Equals(Guid.Empty))
                    {
                        writer.WriteElementString(ElectricalXMLAttributes.PhysicalCompGuid_D.ToString(), item.ChannelMappingDataD.CompGuid.ToString());
                    }
                }
                
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one network: its ID, a MapList of its time-ranged network maps in
        /// SortedNetworkMapList order, then its feeders through WriteFeederMapping.
        /// ReadNetworkMapping reads the same three parts in this order, so the feeder list must
        /// stay after MapList.
        /// </summary>
        private static void WriteNetworkMapping(XmlTextWriter writer, uint netID, NetworkMappingSortedByTime networkMappingSortedByTime)
        {
            writer.WriteElementString(ElectricalXMLAttributes.NetworkID.ToString(), netID.ToString());
            writer.WriteStartElement(ElectricalXMLAttributes.MapList.ToString());
            for (int i = 0; i < networkMappingSortedByTime.SortedNetworkMapList.Count; i++)
            {
                WriteNetworkMap(writer, networkMappingSortedByTime.SortedNetworkMapList[i]);
            }
            writer.WriteEndElement();   //MapList
            
            WriteFeederMapping(writer, networkMappingSortedByTime.FeederCollection);
        }

        /// <summary>
        /// Writes a FeederMappingList with one FeederMapping per feeder ID, each holding a MapList
        /// of that feeder's time-ranged maps in SortedFeederMapList order. The list element is
        /// written even for an empty dictionary, where it comes out self-closing; ReadFeederMapping
        /// checks for that case with IsEmptyElement.
        /// </summary>
        private static void WriteFeederMapping(XmlTextWriter writer, Dictionary<uint, FeederMappingSortedByTime> feedersDic)
        {
            writer.WriteStartElement(ElectricalXMLAttributes.FeederMappingList.ToString());
            foreach (var feederID in feedersDic.Keys)
            {
                writer.WriteStartElement(ElectricalXMLAttributes.FeederMapping.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.FeederID.ToString(), feederID.ToString());
                writer.WriteStartElement(ElectricalXMLAttributes.MapList.ToString());
                var lst = feedersDic[feederID].SortedFeederMapList;
                for (int i = 0; i < lst.Count; i++)
                {
                    WriteFeederMap(writer, lst[i]);
                }
                writer.WriteEndElement();   //MapList
                writer.WriteEndElement();   //FeederMapping
            }
            writer.WriteEndElement();   //FeederMappingList
        }

        private static void WriteFeederMap(XmlTextWriter writer, MappingWithTimes mappingWithTimes)
        {
            writer.WriteStartElement(ElectricalXMLAttributes.FeederMap.ToString());
            writer.WriteElementString(ElectricalXMLAttributes.StartTime.ToString(), mappingWithTimes.StartTime.ToString());
            writer.WriteElementString(ElectricalXMLAttributes.EndTime.ToString(), mappingWithTimes.EndTime.ToString());
            // The as cast yields null when Mapping is not a FeederMap, and the next line then
            // throws NullReferenceException, so every entry of a feeder's map list must hold a
            // FeederMap. The fields follow in the order StartTime, EndTime, Topology, Name,
            // TagAndChannelsList, which ReadFeederkMap mirrors.
            var mapping = mappingWithTimes.Mapping as FeederMap;
            writer.WriteElementString(ElectricalXMLAttributes.Topology.ToString(), mapping.FeederTopology.ToString());
            writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), mappingWithTimes.Name.ToString()); 
            // VoltageFactors not relevant to feeders
            WriteTagAndChannels(writer, mapping.CurrentTagList);
            writer.WriteEndElement();   
        }

        /// <summary>
        /// Writes a network map with the field order StartTime, EndTime, Name, TagAndChannelsList
        /// and no Topology, which ReadNetworkMap mirrors. Mapping must be a NetworkMap, since a
        /// failed as cast leaves null and the tag lookup below would throw.
        /// </summary>
        private static void WriteNetworkMap(XmlTextWriter writer, MappingWithTimes mappingWithTimes)
        {
            writer.WriteStartElement(ElectricalXMLAttributes.NetworkMap.ToString());
            writer.WriteElementString(ElectricalXMLAttributes.StartTime.ToString(), mappingWithTimes.StartTime.ToString());
            writer.WriteElementString(ElectricalXMLAttributes.EndTime.ToString(), mappingWithTimes.EndTime.ToString());
            writer.WriteElementString(ElectricalXMLAttributes.Name.ToString(), mappingWithTimes.Name.ToString());
            var mapping = mappingWithTimes.Mapping as NetworkMap;
            WriteTagAndChannels(writer, mapping.VoltageTags);
            // Current Tags not relevant to networks
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each tag with its channels as comma-separated text, for example a tag with [4, 8]
        /// as "4,8". An empty channel list gives an empty Channels element, which
        /// ReadTagsAndChannels turns back into an empty list.
        /// </summary>
        private static void WriteTagAndChannels(XmlTextWriter writer, Dictionary<TagConfigEnum, List<uint>> tagAndChannelslist)
        {
            writer.WriteStartElement(ElectricalXMLAttributes.TagAndChannelsList.ToString());
            foreach (var item in tagAndChannelslist)
            {
                writer.WriteStartElement(ElectricalXMLAttributes.TagAndChannels.ToString());
                writer.WriteElementString(ElectricalXMLAttributes.Tag.ToString(), item.Key.ToString());
                // Each channel is appended with a trailing comma: [4, 8] builds "4,8," and the
                // last comma is dropped below.
                string channelsString = "";
                for (int i = 0; i < item.Value.Count; i++)
                {
                    channelsString += item.Value[i].ToString() + ",";
                }
                // The check keeps Remove from being called on an empty string when the tag has no
                // channels, where index -1 would throw.
                if (!string.IsNullOrEmpty(channelsString))
                {
                    channelsString = channelsString.Remove(channelsString.Length - 1);
                }
                writer.WriteElementString(ElectricalXMLAttributes.Channels.ToString(), channelsString);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the layout written by the feeder-names overload of WriteToXMLString into feeder ID
        /// → (name, network ID). IDs and network IDs that fail uint.TryParse become 0. A repeated
        /// feeder ID keeps its last entry because the indexer overwrites instead of adding.
        /// </summary>
        public static void ReadFeedersNamesAndNetworks(string message, out Dictionary<uint, Tuple<string, uint>> feedersName)
        {
            feedersName = new Dictionary<uint, Tuple<string, uint>>();

            using (XmlReader reader = XmlReader.Create(new StringReader(message)))
            {
                // Read lands on the XML declaration, and MoveToContent skips it, leaving the
                // reader on the root element.
                reader.Read();
                reader.MoveToContent();
                // A root with no feeders is written self-closing. ReadStartElement then consumes
                // the whole element and there is no end tag left, so this flag decides whether
                // ReadEndElement runs at the end.
                bool isRootStartElement = true;
                if (reader.IsEmptyElement)
                {
                    isRootStartElement = false;
                }
                reader.ReadStartElement(ElectricalXMLAttributes.FeedersNames.ToString());
                // The loop tests reader.Name, which reports whatever node is current, so each pass
                // ends with MoveToContent to land on the next element or end tag before the test
                // runs again.
                while (reader.Name == ElectricalXMLAttributes.Feeder.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.Feeder.ToString());
                    reader.MoveToContent();
                    string feederIDStr = reader.ReadElementString(ElectricalXMLAttributes.FeederID.ToString());
                    reader.MoveToContent();
                    uint.TryParse(feederIDStr, out var ffID);

                    string feederName = reader.ReadElementString(ElectricalXMLAttributes.Name.ToString());
                    reader.MoveToContent();

                    string networkStr = reader.ReadElementString(ElectricalXMLAttributes.NetworkID.ToString());
                    reader.MoveToContent();
                    uint.TryParse(networkStr, out var netID);

                    reader.ReadEndElement(); //end feeder ele
                    reader.MoveToContent();

                    feedersName[ffID] = new Tuple<string, uint>(feederName, netID);
                }
                if (isRootStartElement)
                {
                    reader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// Reads the layout of the flat WriteToXMLString overload back into separate collections.
        /// All out collections are created empty first, so a section that is missing or empty
        /// leaves its collection empty rather than null. ChannelNameMap, ChannelTagMap and
        /// AllExistingChannels are read only when the current element has that name. ChannelsTypes,
        /// NetworksAndFeeder and FeedersWithoutNetworkMapping must be present at their positions,
        /// or ReadStartElement throws XmlException.
        /// </summary>
        public static void ReadNetworksWithFeedersMap(string message,out Dictionary<uint, TopologyEnum> feederToTopology,out Dictionary<uint, List<uint>> networkToFeeders, out List<uint> feedersWithoutNetwork,
            out Dictionary<ChannelTypeEnum, List<uint>> typeToChannels, out Dictionary<uint, TagConfigEnum> channelToTagMap,out Dictionary<uint, string> channelToNameMap,
            out Dictionary<uint, string> networksName, out Dictionary<uint, string> feedersName, out Dictionary<uint, UnitBase> channelToUnits,
            out HashSet<uint> allExsistingChannels)
        {
            feederToTopology = new Dictionary<uint, TopologyEnum>();
            networkToFeeders = new Dictionary<uint, List<uint>>();
            feedersWithoutNetwork = new List<uint>();

            typeToChannels = new Dictionary<ChannelTypeEnum, List<uint>>();
            networksName = new Dictionary<uint, string>();
            feedersName = new Dictionary<uint, string>();
            channelToTagMap = new Dictionary<uint, TagConfigEnum>();
            channelToNameMap = new Dictionary<uint, string>();
            channelToUnits = new Dictionary<uint, UnitBase>();
            allExsistingChannels = new HashSet<uint>();

            using (XmlReader reader = XmlReader.Create(new StringReader(message)))
            {
                reader.Read();
                reader.MoveToContent();
                bool isRootStartElement = true;
                if (reader.IsEmptyElement)
                {
                    isRootStartElement = false;
                }
                reader.ReadStartElement(ElectricalXMLAttributes.Map.ToString());

                #region ChannelToNameDeserialize
                // Each section records whether its container is self-closing before
                // ReadStartElement consumes it, because only a container with content has an end
                // tag to read afterwards.
                bool isChannelNameStartElement = true;
                if (reader.IsEmptyElement)
                {
                    isChannelNameStartElement = false;
                }

                // ChannelNameMap is optional; when the current element has another name, the
                // section is skipped and channelToNameMap stays empty.
                if (reader.Name == ElectricalXMLAttributes.ChannelNameMap.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.ChannelNameMap.ToString());
                    reader.MoveToContent();
                    while (reader.Name == ElectricalXMLAttributes.ChannelAndName.ToString())
                    {
                        reader.ReadStartElement(ElectricalXMLAttributes.ChannelAndName.ToString());
                        reader.MoveToContent();
                        string channelStr = reader.ReadElementString(ElectricalXMLAttributes.ChannelID.ToString());
                        reader.MoveToContent();
                        uint.TryParse(channelStr, out var channelID);

                        string name = reader.ReadElementString(ElectricalXMLAttributes.Name.ToString());
                        reader.MoveToContent();

                        reader.ReadEndElement(); //end ChannelAndName ele
                        reader.MoveToContent();

                        channelToNameMap[channelID] = name;
                    }
                    if (isChannelNameStartElement)
                    {
                        reader.ReadEndElement(); //end ChannelNameMap ele
                        reader.MoveToContent();
                    }
                }

                #endregion

                #region ChannelTypeDeserialize
                bool isChannelTypeStartElement = true;
                if (reader.IsEmptyElement)
                {
                    isChannelTypeStartElement = false;
                }

                // Required section; ReadStartElement throws XmlException if the current element is
                // not ChannelsTypes.
                reader.ReadStartElement(ElectricalXMLAttributes.ChannelsTypes.ToString());
                reader.MoveToContent();
                while (reader.Name == ElectricalXMLAttributes.ChannelTypeMap.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.ChannelTypeMap.ToString());
                    reader.MoveToContent();
                    String typeStr = reader.ReadElementString(ElectricalXMLAttributes.Type.ToString());
                    reader.MoveToContent();
                    Enum.TryParse(typeStr, out ChannelTypeEnum type);

                    String channelsStr = reader.ReadElementString(ElectricalXMLAttributes.Channels.ToString());
                    reader.MoveToContent();

                    List<uint> channelsList = new List<uint>();
                    // The channel IDs are split without dropping empty entries. The writer never
                    // leaves this list empty, because each type is written only after adding at
                    // least one channel.
                    var splitStrings = channelsStr.Split(',');
                    // With a Units element each channel gets a unit by position: text that parses
                    // as a UnitsEnum member becomes StandartUnits, any other text a CustomUnit,
                    // and channels past the end of the unit list get
                    // StandartUnits(UnitsEnum.Default). For "5,7" with units "U,Default", channel
                    // 7 gets StandartUnits(Default) and channel 5 gets StandartUnits or CustomUnit
                    // depending on whether U names a UnitsEnum member.
                    if (reader.Name == ElectricalXMLAttributes.Units.ToString())
                    {
                        var unitStr = reader.ReadElementString(ElectricalXMLAttributes.Units.ToString());
                        reader.MoveToContent();
                        var splitStringsUnits = unitStr.Split(',');
                        for (int i = 0; i < splitStrings.Length; i++)
                        {
                            // uint.TryParse leaves 0 when the text does not parse, and that 0 is
                            // still added as a channel.
                            uint.TryParse(splitStrings[i], out uint ch);
                            channelsList.Add(ch);
                            var temp = string.Empty;
                            if (i < splitStringsUnits.Length)
                            {
                                temp = splitStringsUnits[i];
                                if (Enum.TryParse<UnitsEnum>(temp, out var un))
                                {
                                    // Dictionary.Add throws ArgumentException if the same channel
                                    // ID is listed under two types, since units are keyed by
                                    // channel alone.
                                    channelToUnits.Add(ch, new StandartUnits(un));
                                }
                                else
                                {
                                    channelToUnits.Add(ch, new CustomUnit(temp));
                                }
                            }
                            else
                            {
                                channelToUnits.Add(ch, new StandartUnits(UnitsEnum.Default));
                            }
                        }
                    }
                    else
                    {
                        // Without a Units element the channels of this type get no entry in
                        // channelToUnits at all, rather than a default unit.
                        for (int i = 0; i < splitStrings.Length; i++)
                        {
                            uint.TryParse(splitStrings[i], out var ch);
                            channelsList.Add(ch);
                        }
                    }

                    // Add throws ArgumentException if the same type appears twice. A type text
                    // that fails Enum.TryParse becomes the enum's zero value.
                    typeToChannels.Add(type, channelsList);

                    reader.ReadEndElement();    //end elecricalMap Type ele
                    reader.MoveToContent();
                }
                if (isChannelTypeStartElement)
                {
                    reader.ReadEndElement(); //end ChannelsTypes ele
                    reader.MoveToContent();
                }
                #endregion

                #region ChannelTagDeserialize
                bool isChannelTagStartElement = true;
                if (reader.IsEmptyElement)
                {
                    isChannelTagStartElement = false;
                }

                // ChannelTagMap is optional like ChannelNameMap. A tag text that fails
                // Enum.TryParse becomes TagConfigEnum's zero value, and a repeated channel ID
                // keeps its last tag.
                if (reader.Name == ElectricalXMLAttributes.ChannelTagMap.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.ChannelTagMap.ToString());
                    reader.MoveToContent();
                    while (reader.Name == ElectricalXMLAttributes.ChannelAndTag.ToString())
                    {
                        reader.ReadStartElement(ElectricalXMLAttributes.ChannelAndTag.ToString());
                        reader.MoveToContent();
                        string channelStr = reader.ReadElementString(ElectricalXMLAttributes.ChannelID.ToString());
                        reader.MoveToContent();
                        uint.TryParse(channelStr, out var channelID);

                        string tagStr = reader.ReadElementString(ElectricalXMLAttributes.Tag.ToString());
                        reader.MoveToContent();
                        Enum.TryParse(tagStr, out TagConfigEnum tag);

                        reader.ReadEndElement(); //end ChannelAndTag ele
                        reader.MoveToContent();

                        channelToTagMap[channelID] = tag;
                    }
                    if (isChannelTagStartElement)
                    {
                        reader.ReadEndElement(); //end ChannelTagMap ele
                        reader.MoveToContent();
                    }
                }

                #endregion


                bool isNetworksAndFeederStartElement = true;
                if (reader.IsEmptyElement)
                {
                    isNetworksAndFeederStartElement = false;
                }
                // Required section; networks are read until the current element is no longer a
                // Network.
                reader.ReadStartElement(ElectricalXMLAttributes.NetworksAndFeeder.ToString());
                while (reader.Name == ElectricalXMLAttributes.Network.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.Network.ToString());

                    #region NetworkEntity Hendler
                    reader.MoveToContent();
                    string networkIDStr = reader.ReadElementString(ElectricalXMLAttributes.NetworkID.ToString());
                    reader.MoveToContent();
                    uint.TryParse(networkIDStr, out var networkID);

                    List<uint> lst = new List<uint>();
                    // An empty network name is written self-closing; this branch steps over it
                    // without adding anything, so such a network has no entry in networksName
                    // after reading.
                    if (reader.IsEmptyElement)
                    {
                        reader.ReadStartElement();
                        reader.MoveToContent();
                    }
                    else
                    {
                        var nameStr = reader.ReadElementString(ElectricalXMLAttributes.Name.ToString());
                        networksName[networkID] = nameStr;
                    }

                    #endregion

                    while (reader.Name == ElectricalXMLAttributes.Feeder.ToString())
                    {
                        reader.ReadStartElement(ElectricalXMLAttributes.Feeder.ToString());

                        #region FeederMap Handler
                        reader.MoveToContent();
                        string feederStr = reader.ReadElementString(ElectricalXMLAttributes.FeederID.ToString());
                        reader.MoveToContent();
                        uint.TryParse(feederStr, out var feederID);
                        lst.Add(feederID);

                        string topologyStr = reader.ReadElementString(ElectricalXMLAttributes.Topology.ToString());
                        reader.MoveToContent();
                        // The WYE initial value is overwritten by Enum.TryParse, which sets the
                        // zero value on failure. Only a successful parse adds an entry, so a
                        // feeder with unreadable topology is still listed under its network but
                        // has no topology. Add throws ArgumentException if the same feeder ID
                        // appears twice across the networks and the no-network list.
                        TopologyEnum topologyEnum = TopologyEnum.WYE;
                        if (Enum.TryParse(topologyStr, out topologyEnum))
                        {
                            feederToTopology.Add(feederID, topologyEnum);
                        }

                        // An empty feeder name is self-closing and is stepped over without adding
                        // an entry to feedersName.
                        if (reader.IsEmptyElement)
                        {
                            reader.ReadStartElement();
                            reader.MoveToContent();
                        }
                        else
                        {
                            var nameStr = reader.ReadElementString(ElectricalXMLAttributes.Name.ToString());
                            feedersName[feederID] = nameStr;
                        }

                        #endregion

                        reader.ReadEndElement(); //end feederMap ele
                        reader.MoveToContent();
                    }
                    // Add throws ArgumentException for a repeated network ID; the writer emits
                    // each network once, since it groups feeders by network first.
                    networkToFeeders.Add(networkID, lst);
                    reader.ReadEndElement(); //end network ele
                    reader.MoveToContent();

                }
                if (isNetworksAndFeederStartElement)
                {
                    reader.ReadEndElement(); //end NetworksAndFeeder ele
                }

                // FeedersWithoutNetworkMapping must come next. When it is self-closing, the else
                // branch only consumes it and feedersWithoutNetwork stays empty.
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.FeedersWithoutNetworkMapping.ToString());
                    reader.MoveToContent();
                    while (reader.Name == ElectricalXMLAttributes.Feeder.ToString())
                    {
                        reader.ReadStartElement(ElectricalXMLAttributes.Feeder.ToString());

                        reader.MoveToContent();
                        string feederIDStr = reader.ReadElementString(ElectricalXMLAttributes.FeederID.ToString());
                        reader.MoveToContent();
                        uint.TryParse(feederIDStr, out var feederID);
                        feedersWithoutNetwork.Add(feederID);

                        string topologyStr = reader.ReadElementString(ElectricalXMLAttributes.Topology.ToString());
                        reader.MoveToContent();
                        TopologyEnum topologyEnum = TopologyEnum.WYE;
                        if (Enum.TryParse(topologyStr, out topologyEnum))
                        {
                            feederToTopology.Add(feederID, topologyEnum);
                        }

                        if (reader.IsEmptyElement)
                        {
                            reader.ReadStartElement();
                            reader.MoveToContent();
                        }
                        else
                        {
                            var nameStr = reader.ReadElementString(ElectricalXMLAttributes.Name.ToString());
                            feedersName[feederID] = nameStr;
                        }

                        reader.ReadEndElement();    //end feeder ele
                        reader.MoveToContent();
                    }
                    reader.ReadEndElement();    //end FeedersWithoutNetworkMapping ele
                    reader.MoveToContent();
                }
                else
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.FeedersWithoutNetworkMapping.ToString());
                    reader.MoveToContent();
                }

                // Optional: without AllExistingChannels the set stays empty, and a self-closing
                // element is just consumed. Entries that fail uint.TryParse are skipped here,
                // unlike in the channel type lists, where they become 0.
                if (reader.Name == ElectricalXMLAttributes.AllExistingChannels.ToString())
                {
                    if (!reader.IsEmptyElement)
                    {
                        string chStr = reader.ReadElementString(ElectricalXMLAttributes.AllExistingChannels.ToString());
                        reader.MoveToContent();
                        string[] channelsStr = chStr.Split(',');
                        foreach (var item in channelsStr)
                        {
                            if (uint.TryParse(item,out var ch))
                            {
                                allExsistingChannels.Add(ch);
                            }
                        }
                    }
                    else 
                    {
                        reader.ReadStartElement(ElectricalXMLAttributes.AllExistingChannels.ToString());
                        reader.MoveToContent();
                    }
                }

                // The root end tag exists only when the root had content, as recorded before its
                // start was consumed.
                if (isRootStartElement)
                {
                    reader.ReadEndElement(); //end massage ele
                }
            }
        }

        /// <summary>
        /// Rebuilds a SystemElectricalMappingByTime from the layout written by the matching
        /// WriteToXMLString overload. The five sections are read strictly in writer order, with
        /// each container name enforced by ReadStartElement. Each entry is handed to a private
        /// helper that reads its body and adds the data to result. The SystemMapping root itself is
        /// read as a start and end pair without an empty check.
        /// </summary>
        public static SystemElectricalMappingByTime ReadElectricalMappingMessage(string message)
        {
            SystemElectricalMappingByTime result = new SystemElectricalMappingByTime();
            using (XmlReader reader = XmlReader.Create(new StringReader(message)))
            {
                reader.Read();
                reader.MoveToContent();
                reader.ReadStartElement(ElectricalXMLAttributes.SystemMapping.ToString());

                // True when the container is self-closing, the opposite sense of the flags in
                // ReadNetworksWithFeedersMap. In that case ReadStartElement consumes the whole
                // element, no entries are read, and the end-tag read below is skipped.
                bool isMainWidthElement = false;
                if (reader.IsEmptyElement)
                    isMainWidthElement = true;

                reader.ReadStartElement(ElectricalXMLAttributes.ChannelsNamesMapping.ToString());

                reader.MoveToContent();
                while (reader.Name == ElectricalXMLAttributes.ChannelNameMap.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.ChannelNameMap.ToString());
                    reader.MoveToContent();
                    ReadChannelNameMap(reader, ref result);
                    reader.ReadEndElement();  // end of ChannelNameMap
                    reader.MoveToContent();
                }
                if (!isMainWidthElement)
                {
                    reader.ReadEndElement();  // end of ChannelsNamesMapping
                    reader.MoveToContent();
                }

                bool isPhasesMainWidthElement = false;
                if (reader.IsEmptyElement)
                    isPhasesMainWidthElement = true;

                reader.ReadStartElement(ElectricalXMLAttributes.ChannelsPhasesMapping.ToString());

                reader.MoveToContent();
                while (reader.Name == ElectricalXMLAttributes.ChannelPhasesMap.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.ChannelPhasesMap.ToString());
                    reader.MoveToContent();
                    ReadChannelPhasesMap(reader, ref result);
                    reader.ReadEndElement();  // end of ChannelPhasesMap
                    reader.MoveToContent();
                }
                if (!isPhasesMainWidthElement)
                {
                    reader.ReadEndElement();  // end of ChannelsPhasesMapping
                    reader.MoveToContent();
                }

                bool isTypesMainWidthElement = false;
                if (reader.IsEmptyElement)
                    isTypesMainWidthElement = true;

                reader.ReadStartElement(ElectricalXMLAttributes.ChannelsTypesMapping.ToString());

                reader.MoveToContent();
                while (reader.Name == ElectricalXMLAttributes.ChannelTypesMap.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.ChannelTypesMap.ToString());
                    reader.MoveToContent();
                    ReadChannelTypesMap(reader, ref result);
                    reader.ReadEndElement();  // end of ChannelTypesMap
                    reader.MoveToContent();
                }
                if (!isTypesMainWidthElement)
                {
                    reader.ReadEndElement();  // end of ChannelsTypesMapping
                    reader.MoveToContent();
                }

                bool isVirtualToPhysicalMainWidthElement = false;
                if (reader.IsEmptyElement)
                    isVirtualToPhysicalMainWidthElement = true;

                reader.ReadStartElement(ElectricalXMLAttributes.VirtualToPhysicalsMapping.ToString());

                reader.MoveToContent();
                while (reader.Name == ElectricalXMLAttributes.VirtualChannelsToPhysicalsChannels.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.VirtualChannelsToPhysicalsChannels.ToString());
                    reader.MoveToContent();
                    ReadVirtualChannelToPhysicals(reader, ref result);
                    reader.ReadEndElement();  // end of VirtualChannelsToPhysicalsChannels
                    reader.MoveToContent();
                }
                if (!isVirtualToPhysicalMainWidthElement)
                {
                    reader.ReadEndElement();  // end of VirtualToPhysicalsMapping
                    reader.MoveToContent();
                }

                bool isElecricalMappingMainWidthElement = false;
                if (reader.IsEmptyElement)
                    isElecricalMappingMainWidthElement = true;

                // After the NetworkMapping entries, the same container holds
                // FeedersWithoutNetworkMapping, whose FeederMappingList is passed to
                // ReadAndInitFeedersWithoutNetwork.
                reader.ReadStartElement(ElectricalXMLAttributes.ElecricalMapping.ToString());

                reader.MoveToContent();
                while (reader.Name == ElectricalXMLAttributes.NetworkMapping.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.NetworkMapping.ToString());
                    reader.MoveToContent();
                    ReadNetworkMapping(reader, ref result);
                    reader.ReadEndElement();  // end of NetworkMapping
                    reader.MoveToContent();
                }

                // A self-closing FeedersWithoutNetworkMapping has no list and no end tag, so the
                // else branch only consumes the element.
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.FeedersWithoutNetworkMapping.ToString());

                    reader.MoveToContent();
                    ReadAndInitFeedersWithoutNetwork(reader, ref result);
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
                else
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.FeedersWithoutNetworkMapping.ToString());
                    reader.MoveToContent();
                }

                if (!isElecricalMappingMainWidthElement)
                {
                    reader.ReadEndElement();  // end of ElecricalMapping
                    reader.MoveToContent();
                }
                reader.ReadEndElement();  // end of SystemMapping
                reader.MoveToContent();
            }
            return result;
        }

        /// <summary>
        /// Reads one ChannelNameMap body: the channel ID, then a NameList of NameAndTime entries,
        /// each added to a NameSortedByTime that is stored in result under the channel ID. An ID or
        /// time that fails to parse becomes 0.
        /// </summary>
        private static void ReadChannelNameMap(XmlReader reader, ref SystemElectricalMappingByTime result)
        {
            string idStr = reader.ReadElementString(ElectricalXMLAttributes.ChannelID.ToString());
            reader.MoveToContent();
            uint.TryParse(idStr, out var id);

            var nameSortedByTime = new NameSortedByTime();

            bool isMainWidthElement = false;
            if (reader.IsEmptyElement)
                isMainWidthElement = true;

            reader.ReadStartElement(ElectricalXMLAttributes.NameList.ToString());
            reader.MoveToContent();
            while (reader.Name == ElectricalXMLAttributes.NameAndTime.ToString())
            {
                reader.ReadStartElement(ElectricalXMLAttributes.NameAndTime.ToString());
                reader.MoveToContent();
                string startStr = reader.ReadElementString(ElectricalXMLAttributes.StartTime.ToString());
                reader.MoveToContent();
                long.TryParse(startStr, out var start);
                
                string endStr = reader.ReadElementString(ElectricalXMLAttributes.EndTime.ToString());
                reader.MoveToContent();
                long.TryParse(endStr, out var end);

                // The name is read inside the constructor call, after StartTime and EndTime, which
                // matches the field order of WriteChannelNameMapping.
                NameAndTimes nameAndTimes = new NameAndTimes(
                    reader.ReadElementString(ElectricalXMLAttributes.Name.ToString()),
                    start, end);

                nameSortedByTime.Add(nameAndTimes);

                reader.ReadEndElement();  // end of NameAndTime
                reader.MoveToContent();
            }
            if (!isMainWidthElement)
            {
                reader.ReadEndElement();  // end of NameList
                reader.MoveToContent();
            }

            result.AddChannelNameData(id, nameSortedByTime);
        }

        /// <summary>
        /// Reads one ChannelPhasesMap body the same way as ReadChannelNameMap, with a Phase value
        /// per entry, and stores the PhaseSortedByTimes under the channel ID.
        /// </summary>
        private static void ReadChannelPhasesMap(XmlReader reader, ref SystemElectricalMappingByTime result)
        {
            string idStr = reader.ReadElementString(ElectricalXMLAttributes.ChannelID.ToString());
            reader.MoveToContent();
            uint.TryParse(idStr, out var id);

            var phaseSortedByTimes = new PhaseSortedByTimes();

            bool isMainWidthElement = false;
            if (reader.IsEmptyElement)
                isMainWidthElement = true;

            reader.ReadStartElement(ElectricalXMLAttributes.PhasesList.ToString());
            reader.MoveToContent();
            while (reader.Name == ElectricalXMLAttributes.PhaseAndTime.ToString())
            {
                reader.ReadStartElement(ElectricalXMLAttributes.PhaseAndTime.ToString());
                reader.MoveToContent();
                string startStr = reader.ReadElementString(ElectricalXMLAttributes.StartTime.ToString());
                reader.MoveToContent();
                long.TryParse(startStr, out var start);

                string endStr = reader.ReadElementString(ElectricalXMLAttributes.EndTime.ToString());
                reader.MoveToContent();
                long.TryParse(endStr, out var end);

                // A phase text that fails Enum.TryParse gives PhaseMeasurementEnum's zero value,
                // and the entry is still added.
                Enum.TryParse(reader.ReadElementString(ElectricalXMLAttributes.Phase.ToString()), out PhaseMeasurementEnum phase);

                PhaseAndTimes phaseAndTimes = new PhaseAndTimes(phase, start, end);

                phaseSortedByTimes.Add(phaseAndTimes);

                reader.ReadEndElement();  // end of PhaseAndTime
                reader.MoveToContent();
            }
            if (!isMainWidthElement)
            {
                reader.ReadEndElement();  // end of PhasesList
                reader.MoveToContent();
            }

            result.AddChannelPhaseData(id, phaseSortedByTimes);
        }

        /// <summary>
        /// Reads one ChannelTypesMap body: the channel ID, then ChannelTypeAndTime entries with
        /// start, end and type. A type text that fails to parse becomes ChannelTypeEnum's zero
        /// value. The list is read with a plain start and end tag pair, with no empty-element
        /// check.
        /// </summary>
        private static void ReadChannelTypesMap(XmlReader reader, ref SystemElectricalMappingByTime result)
        {
            string idStr = reader.ReadElementString(ElectricalXMLAttributes.ChannelID.ToString());
            reader.MoveToContent();
            uint.TryParse(idStr, out var id);

            var channelTypesSortedByTime = new ChannelTypesSortedByTime();

            reader.ReadStartElement(ElectricalXMLAttributes.ChannelTypesList.ToString());
            reader.MoveToContent();
            while (reader.Name == ElectricalXMLAttributes.ChannelTypeAndTime.ToString())
            {
                reader.ReadStartElement(ElectricalXMLAttributes.ChannelTypeAndTime.ToString());
                reader.MoveToContent();
                string startStr = reader.ReadElementString(ElectricalXMLAttributes.StartTime.ToString());
                reader.MoveToContent();
                long.TryParse(startStr, out var start);

                string endStr = reader.ReadElementString(ElectricalXMLAttributes.EndTime.ToString());
                reader.MoveToContent();
                long.TryParse(endStr, out var end);

                Enum.TryParse(reader.ReadElementString(ElectricalXMLAttributes.Type.ToString()), out FENROBEX.Data.Configurations.Enums.ChannelTypeEnum type);

                ChannelTypeAndTimes phaseAndTimes = new ChannelTypeAndTimes(type, start, end);

                channelTypesSortedByTime.Add(phaseAndTimes);

                reader.ReadEndElement();  // end of ChannelTypeAndTime
                reader.MoveToContent();
            }

            reader.ReadEndElement();  // end of ChannelTypesList
            reader.MoveToContent();

            result.AddChannelType(id, channelTypesSortedByTime);
        }

        /// <summary>
        /// Reads one virtual channel's intervals. For each VirtualToPhysicals entry it reads the
        /// times into a ChannelMappingStartEndTime, then checks the current element name for the
        /// groups A, B, C and D in turn, so a group is picked up only in that order. Physical IDs,
        /// factors and GUIDs use Parse, which throws FormatException on bad text, unlike the
        /// TryParse used for IDs and times. Each finished interval goes through AddAndRemove before
        /// the whole set is stored in result.
        /// </summary>
        private static void ReadVirtualChannelToPhysicals(XmlReader reader, ref SystemElectricalMappingByTime result)
        {
            string idStr = reader.ReadElementString(ElectricalXMLAttributes.ChannelID.ToString());
            reader.MoveToContent();
            uint.TryParse(idStr, out var id);

            var channelTypesSortedByTime = new ChannelMappingSortedByTime();

            reader.ReadStartElement(ElectricalXMLAttributes.VirtualToPhysicalsByTimes.ToString());
            reader.MoveToContent();
            while (reader.Name == ElectricalXMLAttributes.VirtualToPhysicals.ToString())
            {
                reader.ReadStartElement(ElectricalXMLAttributes.VirtualToPhysicals.ToString());
                reader.MoveToContent();
                string startStr = reader.ReadElementString(ElectricalXMLAttributes.StartTime.ToString());
                reader.MoveToContent();
                long.TryParse(startStr, out var start);

                string endStr = reader.ReadElementString(ElectricalXMLAttributes.EndTime.ToString());
                reader.MoveToContent();
                long.TryParse(endStr, out var end);

                // Start and end are fixed by the constructor; the physical groups are filled in
                // afterwards through the Update methods, and only for groups present in the XML.
                ChannelMappingStartEndTime channelMapping = new ChannelMappingStartEndTime(start, end);

                //1.
                if (reader.Name == ElectricalXMLAttributes.PhysicalID_A.ToString())
                {
                    uint cha_A = uint.Parse(reader.ReadElementString(ElectricalXMLAttributes.PhysicalID_A.ToString()));
                    reader.MoveToContent();

                    string chFactor_A_Str = reader.ReadElementString(ElectricalXMLAttributes.PhysicalFactor_A.ToString());
                    // InvariantCulture matches the writer, so "0.5" parses as one half whatever
                    // the machine's culture.
                    float chFactor_A = float.Parse(chFactor_A_Str, CultureInfo.InvariantCulture);
                    reader.MoveToContent();

                    // The GUID element is optional; when absent, the interval keeps whatever
                    // component GUID ChannelMappingStartEndTime starts with.
                    if (reader.Name == ElectricalXMLAttributes.PhysicalCompGuid_A.ToString())
                    {
                        string compGuidStr = reader.ReadElementString(ElectricalXMLAttributes.PhysicalCompGuid_A.ToString());
                        Guid compGuid = Guid.Parse(compGuidStr);
                        reader.MoveToContent();
                        channelMapping.UpdateCompGuidA(compGuid);
                    }

                    channelMapping.UpdateChannelA(cha_A);
                    channelMapping.UpdateFactorA(chFactor_A);
                }

                //2.
                if (reader.Name == ElectricalXMLAttributes.PhysicalID_B.ToString())
                {
                    uint cha_B = uint.Parse(reader.ReadElementString(ElectricalXMLAttributes.PhysicalID_B.ToString()));
                    reader.MoveToContent();

                    string chFactor_B_Str = reader.ReadElementString(ElectricalXMLAttributes.PhysicalFactor_B.ToString());
                    float chFactor_B = float.Parse(chFactor_B_Str, CultureInfo.InvariantCulture);
                    reader.MoveToContent();

                    if (reader.Name == ElectricalXMLAttributes.PhysicalCompGuid_B.ToString())
                    {
                        string compGuidStr = reader.ReadElementString(ElectricalXMLAttributes.PhysicalCompGuid_B.ToString());
                        Guid compGuid = Guid.Parse(compGuidStr);
                        reader.MoveToContent();
                        channelMapping.UpdateCompGuidB(compGuid);
                    }

                    channelMapping.UpdateChannelB(cha_B);
                    channelMapping.UpdateFactorB(chFactor_B);
                }

                //3.
                if (reader.Name == ElectricalXMLAttributes.PhysicalID_C.ToString())
                {
                    uint cha_C = uint.Parse(reader.ReadElementString(ElectricalXMLAttributes.PhysicalID_C.ToString()));
                    reader.MoveToContent();

                    string chFactor_C_Str = reader.ReadElementString(ElectricalXMLAttributes.PhysicalFactor_C.ToString());
                    float chFactor_C = float.Parse(chFactor_C_Str, CultureInfo.InvariantCulture);
                    reader.MoveToContent();

                    if (reader.Name == ElectricalXMLAttributes.PhysicalCompGuid_C.ToString())
                    {
                        string compGuidStr = reader.ReadElementString(ElectricalXMLAttributes.PhysicalCompGuid_C.ToString());
                        Guid compGuid = Guid.Parse(compGuidStr);
                        reader.MoveToContent();
                        channelMapping.UpdateCompGuidC(compGuid);
                    }

                    channelMapping.UpdateChannelC(cha_C);
                    channelMapping.UpdateFactorC(chFactor_C);
                }

                //11.
                if (reader.Name == ElectricalXMLAttributes.PhysicalID_D.ToString())
                {
                    uint cha_D = uint.Parse(reader.ReadElementString(ElectricalXMLAttributes.PhysicalID_D.ToString()));
                    reader.MoveToContent();

                    string chFactor_D_Str = reader.ReadElementString(ElectricalXMLAttributes.PhysicalFactor_D.ToString());
                    float chFactor_D = float.Parse(chFactor_D_Str, CultureInfo.InvariantCulture);
                    reader.MoveToContent();

                    if (reader.Name == ElectricalXMLAttributes.PhysicalCompGuid_D.ToString())
                    {
                        string compGuidStr = reader.ReadElementString(ElectricalXMLAttributes.PhysicalCompGuid_D.ToString());
                        Guid compGuid = Guid.Parse(compGuidStr);
                        reader.MoveToContent();
                        channelMapping.UpdateCompGuidD(compGuid);
                    }

                    channelMapping.UpdateChannelD(cha_D);
                    channelMapping.UpdateFactorD(chFactor_D);
                }


                reader.ReadEndElement();  // end of VirtualToPhysicals
                reader.MoveToContent();

                // The interval is fully read, including its end tag, before it is handed over.
                channelTypesSortedByTime.AddAndRemove(channelMapping);
            }

            reader.ReadEndElement();  // end of VirtualToPhysicalsByTimes
            reader.MoveToContent();

            result.AddVirtualToPhysical(id, channelTypesSortedByTime);
        }

        /// <summary>
        /// Reads one NetworkMapping body: the network ID, a MapList whose NetworkMap entries are
        /// added to result one at a time, then the network's FeederMappingList, matching the order
        /// of WriteNetworkMapping.
        /// </summary>
        private static void ReadNetworkMapping(XmlReader reader, ref SystemElectricalMappingByTime result)
        {
            string netIdStr = reader.ReadElementString(ElectricalXMLAttributes.NetworkID.ToString());
            reader.MoveToContent();
            uint.TryParse(netIdStr, out var netID);

            reader.ReadStartElement(ElectricalXMLAttributes.MapList.ToString());
            reader.MoveToContent();
            while (reader.Name == ElectricalXMLAttributes.NetworkMap.ToString())
            {
                // ReadNetworkMap consumes the whole NetworkMap element, end tag included, so the
                // loop condition sees the next sibling or the MapList end tag.
                var mappingWithTimes = ReadNetworkMap(reader, netID);
                result.AddNetworkMap(netID, mappingWithTimes);
            }
            reader.ReadEndElement();
            reader.MoveToContent();

            // The FeederMappingList follows MapList directly, as WriteNetworkMapping writes it.
            ReadAndInitFeedersWithNetwork(reader, netID, ref result);
        }

        /// <summary>
        /// Attaches every feeder map read from the list to the network netID.
        /// </summary>
        private static void ReadAndInitFeedersWithNetwork(XmlReader reader, uint netID, ref SystemElectricalMappingByTime result)
        {
            var feedersMapList = ReadFeederMapping(reader);
            foreach (var feederMap in feedersMapList)
            {
                result.AddFeederMapToNetwork(netID, feederMap);
            }
        }

        /// <summary>
        /// Feeder maps without a network are stored under their mapping's ID instead of a network
        /// ID.
        /// </summary>
        private static void ReadAndInitFeedersWithoutNetwork(XmlReader reader, ref SystemElectricalMappingByTime result)
        {
            var feedersMapList = ReadFeederMapping(reader);
            foreach (var feederMap in feedersMapList)
            {
                result.AddFeederMapWithoutNetwork(feederMap.Mapping.ID, feederMap);
            }
        }

        /// <summary>
        /// Reads a FeederMappingList into one flat list of MappingWithTimes across all feeders.
        /// Each entry carries the feeder ID of its enclosing FeederMapping through the FeederMap
        /// built in ReadFeederkMap. A self-closing list, as written for an empty dictionary, yields
        /// an empty list.
        /// </summary>
        private static List<MappingWithTimes> ReadFeederMapping(XmlReader reader)
        {
            List<MappingWithTimes> result = new List<MappingWithTimes>();
            // A self-closing FeederMappingList has no children and no end tag, so the else branch
            // consumes it with ReadStartElement alone.
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement(ElectricalXMLAttributes.FeederMappingList.ToString());
                reader.MoveToContent();
                while (reader.Name == ElectricalXMLAttributes.FeederMapping.ToString())
                {
                    reader.ReadStartElement(ElectricalXMLAttributes.FeederMapping.ToString());
                    reader.MoveToContent();
                    string feederIDStr = (reader.ReadElementString(ElectricalXMLAttributes.FeederID.ToString()));
                    reader.MoveToContent();
                    uint.TryParse(feederIDStr, out var feederID);

                    reader.ReadStartElement(ElectricalXMLAttributes.MapList.ToString());
                    reader.MoveToContent();
                    while (reader.Name == ElectricalXMLAttributes.FeederMap.ToString())
                    {
                        // ReadFeederkMap consumes each FeederMap completely, so the loop condition
                        // sees the next FeederMap or the MapList end tag.
                        MappingWithTimes feeder = ReadFeederkMap(reader, feederID);
                        result.Add(feeder);
                    }
                    reader.ReadEndElement();
                    reader.MoveToContent();

                    reader.ReadEndElement();    //end FeederMapping
                    reader.MoveToContent();
                }
                reader.ReadEndElement();    //end FeederMappingList
                reader.MoveToContent();
            }
            else
            {
                reader.ReadStartElement(ElectricalXMLAttributes.FeederMappingList.ToString());
                reader.MoveToContent();
            }

            return result;
        }

        /// <summary>
        /// Reads one FeederMap element completely, end tag included, in the writer's field order
        /// StartTime, EndTime, Topology, Name, TagAndChannelsList, and wraps the values in a
        /// FeederMap for feederID. Times that fail to parse become 0, and a topology that fails to
        /// parse becomes TopologyEnum's zero value.
        /// </summary>
        private static MappingWithTimes ReadFeederkMap(XmlReader reader, uint feederID)
        {
            reader.ReadStartElement(ElectricalXMLAttributes.FeederMap.ToString());
            reader.MoveToContent();

            string startStr = (reader.ReadElementString(ElectricalXMLAttributes.StartTime.ToString()));
            reader.MoveToContent();
            long.TryParse(startStr, out var start);

            string endStr = (reader.ReadElementString(ElectricalXMLAttributes.EndTime.ToString()));
            reader.MoveToContent();
            long.TryParse(endStr, out var end);

            string topologyStr = (reader.ReadElementString(ElectricalXMLAttributes.Topology.ToString()));
            reader.MoveToContent();
            Enum.TryParse(topologyStr, out TopologyEnum topology);

            string nameStr = (reader.ReadElementString(ElectricalXMLAttributes.Name.ToString()));
            reader.MoveToContent();

            var tagAndChannelslist = ReadTagsAndChannels(reader);
            
            reader.ReadEndElement();    //end feederMap
            reader.MoveToContent();

            var feeder = new FeederMap(feederID);
            feeder.FeederTopology = topology;
            feeder.CurrentTagList = tagAndChannelslist;
            return new MappingWithTimes(start,end, feeder, nameStr);
        }

        /// <summary>
        /// Reads one NetworkMap element completely, in the order StartTime, EndTime, Name,
        /// TagAndChannelsList, storing the tags as the VoltageTags of a NetworkMap for netID.
        /// </summary>
        private static MappingWithTimes ReadNetworkMap(XmlReader reader, uint netID)
        {
            reader.ReadStartElement(ElectricalXMLAttributes.NetworkMap.ToString());
            reader.MoveToContent();

            string startStr = (reader.ReadElementString(ElectricalXMLAttributes.StartTime.ToString()));
            reader.MoveToContent();
            long.TryParse(startStr, out var start);

            string endStr = (reader.ReadElementString(ElectricalXMLAttributes.EndTime.ToString()));
            reader.MoveToContent();
            long.TryParse(endStr, out var end);

            // No MoveToContent follows the name here; ReadTagsAndChannels starts with one.
            string nameStr = (reader.ReadElementString(ElectricalXMLAttributes.Name.ToString()));

            var tagAndChannelslist = ReadTagsAndChannels(reader);

            reader.ReadEndElement();    //end networkMap
            reader.MoveToContent();

            var network = new NetworkMap(netID);
            network.VoltageTags = tagAndChannelslist;
            return new MappingWithTimes(start, end, network, nameStr);
        }

        /// <summary>
        /// Reads a TagAndChannelsList into tag → channel IDs. The list is self-closing when the
        /// written dictionary was empty, and then there is no end tag to read. Add throws
        /// ArgumentException if a tag appears twice, and a tag text that fails to parse becomes
        /// TagConfigEnum's zero value.
        /// </summary>
        private static Dictionary<TagConfigEnum, List<uint>> ReadTagsAndChannels(XmlReader reader)
        {
            // Callers such as ReadNetworkMap arrive without repositioning after their last field,
            // so this call moves onto the list element before its empty state is tested.
            reader.MoveToContent();
            bool isListStartElement = !reader.IsEmptyElement;
            reader.ReadStartElement(ElectricalXMLAttributes.TagAndChannelsList.ToString());
            reader.MoveToContent();

            Dictionary<TagConfigEnum, List<uint>> result = new Dictionary<TagConfigEnum, List<uint>>();
            while (reader.Name == ElectricalXMLAttributes.TagAndChannels.ToString())
            {
                reader.ReadStartElement(ElectricalXMLAttributes.TagAndChannels.ToString());
                reader.MoveToContent();

                Enum.TryParse(reader.ReadElementString(ElectricalXMLAttributes.Tag.ToString()), out TagConfigEnum tag);
                string channelsStr = reader.ReadElementString(ElectricalXMLAttributes.Channels.ToString());
                var channels = new List<uint>();
                // An empty Channels text splits into no entries, so no channel is added.
                var splitStrings = channelsStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in splitStrings)
                {
                    // An entry that fails uint.TryParse is still added, as channel 0.
                    uint.TryParse(item, out uint chl);
                    channels.Add(chl);
                }

                result.Add(tag, channels);

                reader.ReadEndElement();    //end TagsAndChannels
                reader.MoveToContent();
            }
            if (isListStartElement)
            {
                reader.ReadEndElement();    //end list
                reader.MoveToContent();
            }

            return result;
        }
    }
}
