/*
 * Turns XML into event filters and reads several PQZ XML response shapes through a forward-only
 * XmlReader. CreateEventsFilter takes a filter type and the raw value strings and builds one
 * filter object, where most types accept single values or "min<separator>max" ranges whose max may
 * not be below min. The Read* methods walk the reader in a fixed element order: each starts on its
 * own opening tag, consumes its elements and calls MoveToContent after each step to skip
 * whitespace and comments. ReadResponseXML loops over Record elements and hands each to
 * ReadRecord, and the ReadXMLTo* methods parse the Data body of one record kind.
 */
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using FENROBEX.Data.Common;
using System.Globalization;
using FENROBEX.Data.Common.Statuses;
using TelroLor;
using FENROBEX.Data.Measurements;
using FENROBEX.PQZxml;

namespace FENROBEX.PQZxml
{
    public static partial class PQZxmlReader
    {
        #region read event filter xml
        /// <summary>
        /// Builds one filter of the given type from every string in valuesArray, adding each as a
        /// single value or, when it contains RANGE_SEPARATION_CHAR, as a range; one bad entry
        /// throws and no partial filter is returned. An empty array yields an empty filter of that
        /// type (for PHASES, a PhasesFilter over an empty set), while a null array throws from the
        /// foreach of whichever case is chosen.
        /// </summary>
        private static FENROBEX.Data.Events.FilterBase CreateEventsFilter(FilterTypeEnum filterType, string[] valuesArray)
        {
            // Every case assigns this or throws, and the default case throws, so the method never
            // returns null.
            FilterBase filterToReturn = null;
            switch (filterType)
            {
                case FilterTypeEnum.OBJECT_ID:
                    // Object IDs take only single GUIDs: there is no range branch, so every entry
                    // must parse whole as a GUID.
                    ObjectIDFilter objectIDFilter = new ObjectIDFilter();
                    foreach (var value in valuesArray)
                    {
                        Guid convertedValue;
                        try
                        {
                            // The Guid constructor throws on text it cannot read; the bare catch
                            // replaces that with InvalidXmlFormatException so bad filter XML
                            // surfaces as one exception type.
                            convertedValue = new Guid(value);
                        }
                        catch
                        {
                            throw new InvalidXmlFormatException("Value is not a valid guid");
                        }
                        objectIDFilter.AddSingleValue(convertedValue);
                    }
                    filterToReturn = objectIDFilter;
                    break;
                case FilterTypeEnum.CONFIG_ID:
                    ConfigIDFilter configIDFilter = new ConfigIDFilter();
                    foreach (var value in valuesArray)
                    {
                        // A value holding the separator is treated as a range; only the first two
                        // pieces of the split are used, the text before the separator as min and
                        // the text after it as max. A value ending in the separator leaves an
                        // empty max that fails parsing and throws.
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            int min;
                            // Int32.TryParse without a culture argument uses the current culture
                            // and integer style, so "7" parses while "7.5" or a number beyond the
                            // int range fails and throws.
                            if (!Int32.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to int type : " + minMaxValues[0]);
                            }
                            int max;
                            if (!Int32.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to int type:" + minMaxValues[1]);
                            }
                            // Only a strictly smaller max is rejected, so equal ends such as 5 and
                            // 5 become the range 5..5.
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            configIDFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            int deviation;
                            if (!Int32.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to int type : " + value);
                            }
                            // A plain integer without the separator is added as one exact value.
                            configIDFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = configIDFilter;
                    break;
                // Device indexes follow the same single-or-range rules as config IDs but parse as
                // long, so values up to 9,223,372,036,854,775,807 are accepted.
                case FilterTypeEnum.DEVICE_INDEX:
                    DeviceIndexFilter deviceIndexFilter = new DeviceIndexFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            long min;
                            if (!Int64.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type : " + minMaxValues[0]);
                            }
                            long max;
                            if (!Int64.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type:" + minMaxValues[1]);
                            }
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            deviceIndexFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            long deviation;
                            if (!Int64.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type : " + value);
                            }
                            deviceIndexFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = deviceIndexFilter;
                    break;
                case FilterTypeEnum.DURATION:
                    DurationFilter durationFilter = new DurationFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            // Both ends are converted by ConfigurationParametersUtils with no
                            // try/catch here, so whatever that helper throws on bad text reaches
                            // the caller unwrapped; the two spans are then compared with the
                            // PQZTimeSpan < operator.
                            TelroLor.PQZTimeSpan minPQZTimeSpan = ConfigurationParametersUtils.ConvertStringInSecToPQZTimeSpan(minMaxValues[0]);
                            TelroLor.PQZTimeSpan longPQZTimeSpan = ConfigurationParametersUtils.ConvertStringInSecToPQZTimeSpan(minMaxValues[1]);
                            if (longPQZTimeSpan < minPQZTimeSpan)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            durationFilter.AddMinMaxValues(minPQZTimeSpan, longPQZTimeSpan);
                        }
                        else
                        {
                            // A single duration is converted the same way and added as one exact
                            // value.
                            TelroLor.PQZTimeSpan deviation = ConfigurationParametersUtils.ConvertStringInSecToPQZTimeSpan(value);
                            durationFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = durationFilter;
                    break;
                case FilterTypeEnum.CLASS:
                    ClassFilter classFilter = new ClassFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            ushort min;
                            ushort max;
                            // The first end decides how both are read: if it parses as a ushort
                            // the second must parse as a ushort too, otherwise both go through
                            // Enum.TryParse as EventClass values. Enum.TryParse is case-sensitive
                            // and also accepts numeric text, so a name followed by a number can
                            // pass, but a number followed by a name fails in the UInt16.TryParse
                            // branch and throws.
                            if (!UInt16.TryParse(minMaxValues[0], out min))
                            {
                                EventClass eventClass;
                                if (!Enum.TryParse(minMaxValues[0], out eventClass))
                                {
                                    throw new InvalidXmlFormatException("cont convert class filter value to EventClass type : " + minMaxValues[0]);
                                }
                                if (!Enum.TryParse(minMaxValues[1], out EventClass eventClass2))
                                {
                                    throw new InvalidXmlFormatException("cont convert class filter value to EventClass type : " + minMaxValues[1]);
                                }
                                // Casting the enum to ushort keeps its numeric value, so
                                // name-based and number-based ranges are compared on the same
                                // scale by the max < min check.
                                min = (ushort)eventClass;
                                max = (ushort)eventClass2;
                            }
                            else if (!UInt16.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to ushort type:" + minMaxValues[1]);
                            }

                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            classFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            // A single class value tries ushort first and falls back to an
                            // EventClass name, so "3" and a defined class name are both accepted
                            // and stored as a number.
                            ushort deviation;
                            if (!UInt16.TryParse(value, out deviation))
                            {
                                EventClass eventClass;
                                if (!Enum.TryParse(value, out eventClass))
                                {
                                    throw new InvalidXmlFormatException("cont convert class filter value to EventClass type : " + value);
                                }
                                deviation = (ushort)eventClass;
                            }
                            classFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = classFilter;
                    break;
                case FilterTypeEnum.USER_TAG:
                    UserTagFilter userTagFilter = new UserTagFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            // User tags are bytes, so each end must lie in 0..255; "256" or "-1"
                            // fails parsing and throws.
                            byte min;
                            if (!Byte.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type : " + minMaxValues[0]);
                            }
                            byte max;
                            if (!Byte.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type:" + minMaxValues[1]);
                            }
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            userTagFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            byte deviation;
                            if (!Byte.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type : " + value);
                            }
                            userTagFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = userTagFilter;
                    break;
                case FilterTypeEnum.SEVERITY:
                    SeverityFilter severityFilter = new SeverityFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            // Severity values follow the same byte rules as user tags, 0..255 for
                            // single values and for both range ends.
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            byte min;
                            if (!Byte.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type : " + minMaxValues[0]);
                            }
                            byte max;
                            if (!Byte.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type:" + minMaxValues[1]);
                            }
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            severityFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            byte deviation;
                            if (!Byte.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type : " + value);
                            }
                            severityFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = severityFilter;
                    break;
                case FilterTypeEnum.DEVIATION:
                    DeviationFilter deviationFilter = new DeviationFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            float min;
                            // Deviation values are floats read with NumberStyles.Any and the
                            // invariant culture, so "0.5" means one half whatever the machine
                            // locale, and exponent forms such as "1.5e2" give 150.
                            if (!Single.TryParse(minMaxValues[0], NumberStyles.Any, CultureInfo.InvariantCulture, out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to float type : " + minMaxValues[0]);
                            }
                            float max;
                            if (!Single.TryParse(minMaxValues[1], NumberStyles.Any, CultureInfo.InvariantCulture, out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to float type:" + minMaxValues[1]);
                            }
                            // Equal float ends pass; only a max strictly below min throws.
                            if (max < min) throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            deviationFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            float deviation;
                            if (!Single.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to float type : " + value);
                            }
                            deviationFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = deviationFilter;
                    break;
                case FilterTypeEnum.CHANNELS:
                    // Channels accept only single integers; there is no range branch, so every
                    // entry goes through Int32.TryParse whole and each number is passed to
                    // AddChannel.
                    ChannelsFilter channelsFilter = new ChannelsFilter();
                    foreach (var value in valuesArray)
                    {
                        int channel;
                        if (!Int32.TryParse(value, out channel))
                        {
                            throw new InvalidXmlFormatException("cont convert channel to int type");
                        }
                        channelsFilter.AddChannel(channel);
                    }
                    filterToReturn = channelsFilter;
                    break;
                case FilterTypeEnum.PHASES:
                    // Phases are gathered in a HashSet first, so a phase listed twice is kept once
                    // before the set is wrapped in EventPhases and PhasesFilter. Each entry must
                    // be an EventsPhasesEnum name, matched case-sensitively, or numeric text that
                    // Enum.TryParse accepts.
                    HashSet<EventsPhasesEnum> phases = new HashSet<EventsPhasesEnum>();
                    foreach (var value in valuesArray)
                    {
                        EventsPhasesEnum phase;
                        if (!Enum.TryParse(value, out phase))
                        {
                            throw new InvalidXmlFormatException("cont convert phase to EventsPhasesEnum type");
                        }
                        phases.Add(phase);
                    }
                    filterToReturn = new PhasesFilter(new EventPhases(phases));
                    break;
                case FilterTypeEnum.SYSTEM_INDEX:
                    // System indexes use the same long-based single-or-range rules as device
                    // indexes.
                    SystemIndexFilter systemIndexFilter = new SystemIndexFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            long min;
                            if (!Int64.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type : " + minMaxValues[0]);
                            }
                            long max;
                            if (!Int64.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type:" + minMaxValues[1]);
                            }
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            systemIndexFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            long deviation;
                            if (!Int64.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type : " + value);
                            }
                            systemIndexFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = systemIndexFilter;
                    break;
                case FilterTypeEnum.NETWORKS:
                    // Networks parse as uint (0..4,294,967,295); ranges go to AddMinMaxValues
                    // while single values go to AddNetwork.
                    NetworkFilter networkFilter = new NetworkFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            uint min;
                            if (!UInt32.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to uint type : " + minMaxValues[0]);
                            }
                            uint max;
                            if (!UInt32.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to uint type:" + minMaxValues[1]);
                            }
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            networkFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            uint deviation;
                            if (!UInt32.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type : " + value);
                            }
                            networkFilter.AddNetwork(deviation);
                        }
                    }
                    filterToReturn = networkFilter;
                    break;
                case FilterTypeEnum.FEEDERS:
                    // Feeders mirror networks: uint parsing, ranges through AddMinMaxValues and
                    // single values through AddFeeder.
                    FeederFilter feederFilter = new FeederFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            uint min;
                            if (!UInt32.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to uint type : " + minMaxValues[0]);
                            }
                            uint max;
                            if (!UInt32.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to uint type:" + minMaxValues[1]);
                            }
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            feederFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            uint deviation;
                            if (!UInt32.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type : " + value);
                            }
                            feederFilter.AddFeeder(deviation);
                        }
                    }
                    filterToReturn = feederFilter;
                    break;
                case FilterTypeEnum.EVENT_STATUS:
                    // Event status values are bytes with the same single-or-range rules as
                    // severity.
                    EventStatusFilter eventStatusFilter = new EventStatusFilter();
                    foreach (var value in valuesArray)
                    {
                        if (value.Contains(RANGE_SEPARATION_CHAR))
                        {
                            string[] minMaxValues = value.Split(RANGE_SEPARATION_CHAR);
                            byte min;
                            if (!Byte.TryParse(minMaxValues[0], out min))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type : " + minMaxValues[0]);
                            }
                            byte max;
                            if (!Byte.TryParse(minMaxValues[1], out max))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to byte type:" + minMaxValues[1]);
                            }
                            if (max < min)
                            {
                                throw new InvalidXmlFormatException("min value is bigger then the max value. min = " + minMaxValues[0] + ", max value = " + minMaxValues[1]);
                            }
                            eventStatusFilter.AddMinMaxValues(min, max);
                        }
                        else
                        {
                            byte deviation;
                            if (!Byte.TryParse(value, out deviation))
                            {
                                throw new InvalidXmlFormatException("cont convert deviation value to long type : " + value);
                            }
                            eventStatusFilter.AddSingleValue(deviation);
                        }
                    }
                    filterToReturn = eventStatusFilter;
                    break;
                case FilterTypeEnum.GENERATED_BY:
                    // Generated-by values are kept as raw strings with no parsing, range handling
                    // or validation, so even text containing the separator is added whole.
                    GeneratedByFilter generatedByFilter = new GeneratedByFilter();
                    foreach (var value in valuesArray)
                    {

                        generatedByFilter.AddSingleValue(value);


                    }
                    filterToReturn = generatedByFilter;
                    break;
                // Reached for any FilterTypeEnum value without a case above, including an integer
                // cast to the enum that names no member.
                default:
                    throw new InvalidXmlFormatException("filter type not exists in FilterTypeEnum");
            }
            return filterToReturn;
        }


        #endregion


        #region Private Methods

        #region ReadIdentifyResponseXML

        /// <summary>
        /// Maps a product type string to a unit type by exact, case-sensitive match; several
        /// spellings lead to each Pure variant, e.g. "Pure 1ph" and "Pure single phase current"
        /// both give Pure_Single_Phase. Any other text, null included, falls to the default and
        /// gives ComponentUnitTypeEnum.NULL.
        /// </summary>
        private static ComponentUnitTypeEnum GetUnitType(string productType)
        {
            switch (productType)
            {
                case "G5": return ComponentUnitTypeEnum.G5;;
                case "G4N": return ComponentUnitTypeEnum.G4N;
                case "Pure 3ph":
                case "Pure 3phase": return ComponentUnitTypeEnum.Pure_3_Phase;
                case "Pure 1ph":
                case "Pure single phase":
                case "Pure single phase current": return ComponentUnitTypeEnum.Pure_Single_Phase;
                default: return ComponentUnitTypeEnum.NULL;
            }
        }

        /// <summary>
        /// Reads an identify response in a fixed order: the Resp start tag, then ID,
        /// ProductVersion, ServerGuid and Status elements, each required and non-empty.
        /// ReadElementString throws XmlException when the current element has another name, so a
        /// reordered or missing element fails before the emptiness checks. The reader is left after
        /// Status; the closing Resp tag is not consumed here.
        /// </summary>
        private static IdentifyResponse ReadIdentifyResponseXML(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("the reader is null");
            }
            Guid requestID = Guid.Empty;
            Guid serverGUID = Guid.Empty;
            Version productVersion = null;
            string responseIDAsString = null;
            string productVersionAsString = null;
            string serverGuidAsString = null;
            
            // ToString on a PQZXMLAttributes member gives the member's name, which serves as the
            // expected element name throughout this file.
            reader.ReadStartElement(PQZXMLAttributes.Resp.ToString());
            reader.MoveToContent();
            responseIDAsString = reader.ReadElementString(PQZXMLAttributes.ID.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(responseIDAsString))
            {
                throw new InvalidXmlFormatException("Request ID is missing");
            }
            try
            {
                // The ID must be GUID text; the constructor's exception on malformed text is
                // replaced by InvalidXmlFormatException.
                requestID = new Guid(responseIDAsString);
            }
            catch
            {
                throw new InvalidXmlFormatException("cant parse the string of the response id to guid format");
            }
            productVersionAsString = reader.ReadElementString(PQZXMLAttributes.ProductVersion.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(productVersionAsString))
            {
                throw new InvalidXmlFormatException("product version is missing");
            }
            try
            {
                productVersion = new Version(productVersionAsString);
            }
            catch
            {
                throw new InvalidXmlFormatException("cant parse the string of the product version to version format");
            }
            serverGuidAsString = reader.ReadElementString(PQZXMLAttributes.ServerGuid.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(serverGuidAsString))
            {
                throw new InvalidXmlFormatException("serverGuid is missing");
            }
            try
            {
                // The server GUID follows the same rule as the ID: non-empty GUID text, with parse
                // errors rewrapped.
                serverGUID = new Guid(serverGuidAsString);
            }
            catch
            {
                throw new InvalidXmlFormatException("cant parse the string of the server guid to guid format");
            }
            string statusAsString = reader.ReadElementString(PQZXMLAttributes.Status.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(statusAsString))
            {
                throw new InvalidXmlFormatException("STatus is missing");
            }
            RunningStatus status;
            try
            {
                // Enum.TryParse is case-sensitive and also takes numeric text, so "1" is accepted
                // even without a named member. A failed parse throws inside the try, and the bare
                // catch turns that into another InvalidXmlFormatException, so that type escapes
                // either way.
                if (!Enum.TryParse(statusAsString, out status))
                {
                    throw new InvalidXmlFormatException("STatus is missing");
                }
            }
            catch
            {
                throw new InvalidXmlFormatException("cant parse the string of the response id to guid format");
            }
            // The response is built only after all four values have parsed, so no partly filled
            // IdentifyResponse is ever returned.
            return new IdentifyResponse(requestID, productVersion, serverGUID, status);
        }
        #endregion

        #region ReadResponseXML
        /// <summary>
        /// Reads a generic response: the Resp start tag, an optional ID, zero or more Record
        /// elements parsed by ReadRecord and added in document order, then the closing Resp tag.
        /// With no Record elements the response is returned with no records added. protocolMapping
        /// is passed unchanged to ReadRecord.
        /// </summary>
        private static FENROBEXResponse ReadResponseXML(XmlReader reader, ProtocolMapping protocolMapping = null)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("the reader is null");
            }
            FENROBEXResponse response = new FENROBEXResponse();
            reader.ReadStartElement(PQZXMLAttributes.Resp.ToString());
            reader.MoveToContent();
            // The ID element is optional. Without it, response.ID keeps whatever the
            // FENROBEXResponse constructor sets, and reading goes straight to the records.
            if (reader.Name == PQZXMLAttributes.ID.ToString())
            {
                string responseIdAsStirng = reader.ReadElementString(PQZXMLAttributes.ID.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(responseIdAsStirng))
                {
                    throw new InvalidXmlFormatException("Response ID value is missing");
                }
                // Malformed ID text is not caught here, so the Guid constructor's own exception
                // reaches the caller rather than an InvalidXmlFormatException.
                response.ID = new Guid(responseIdAsStirng);
            }
            // IsStartElement moves to content and checks the name, so the loop stops at the first
            // node that is not a Record start tag.
            while (reader.IsStartElement(PQZXMLAttributes.Record.ToString()))
            {
                // The Record start tag is consumed before ReadRecord runs, so ReadRecord begins on
                // the record's first child.
                reader.ReadStartElement(PQZXMLAttributes.Record.ToString());
                reader.MoveToContent();
                FENROBEXRecordBase record = ReadRecord(reader, protocolMapping, false);
                response.AddRecord(record);
                // ReadEndElement needs the current node to be an end tag, so ReadRecord must leave
                // the reader on this record's closing tag or an XmlException is thrown.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Any node other than the closing Resp tag here, such as an element that is not a
            // Record, makes this call throw.
            reader.ReadEndElement();
            reader.MoveToContent();
            return response;
        }
        #endregion

        #region new xml reader for data record
        /// <summary>
        /// Parses the Data body of an error record: the Data start tag, one required ErrorStatus
        /// element and the Data end tag. The status text must name a PQZStatus member or be numeric
        /// text Enum.TryParse accepts; objectID is passed through as given, null included.
        /// </summary>
        private static FENROBEX.Data.RecordsContainer.Records.ErrorRecord ReadXMLToErrorRecordResponse(XmlReader reader,Guid? objectID)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("the reader is null");
            }
            reader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            reader.MoveToContent();
            string errorStatusAsString = reader.ReadElementString(PQZXMLAttributes.ErrorStatus.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(errorStatusAsString))
            {
                throw new InvalidXmlFormatException("Error status value is missing");
            }
            PQZStatus errorStatus;
            if (!Enum.TryParse(errorStatusAsString, out errorStatus))
            {
                // This failure throws a plain Exception rather than InvalidXmlFormatException.
                throw new Exception("cant convert " + errorStatusAsString + " to PQZStatus");
            }
            // Any element after ErrorStatus inside Data makes this ReadEndElement throw, so
            // ErrorStatus must be the only child.
            reader.ReadEndElement();
            reader.MoveToContent();
            return new ErrorRecord(objectID, errorStatus);
        }

        /// <summary>
        /// Reads the Data body of an instant data record, where the Parameters block is optional;
        /// when it is absent an empty container is used, so the record never holds a null
        /// container.
        /// </summary>
        private static FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase ReadXMLToInstantDataResponse(XmlReader dataReader,Guid? objectID, ProtocolMapping protocolMapping = null)
        {
            // A null reader throws a plain Exception whose message refers to a missing Data tag;
            // the configuration readers below do the same.
            if(dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }
            MeasurementParameterAndValueContainer measurementParameterAndValueContainer = null;
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();
            if(dataReader.Name == PQZXMLAttributes.Parameters.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                dataReader.MoveToContent();
                // ReadMeasurementParameterContainerForInstantData starts after the Parameters
                // start tag and must leave the reader on the closing Parameters tag for the
                // ReadEndElement that follows.
                measurementParameterAndValueContainer = ReadMeasurementParameterContainerForInstantData(dataReader, protocolMapping);
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            } else
            {
                measurementParameterAndValueContainer = new MeasurementParameterAndValueContainer();
            }
            // The closing Data tag is consumed only if the reader now sits on a node named Data;
            // any other node is left in place.
            if(dataReader.Name == PQZXMLAttributes.Data.ToString())
            {
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }
            return new InstantDataRecord(objectID, measurementParameterAndValueContainer);
        }

        /// <summary>
        /// Reads a base configuration record: Data, StartTime, EndTime, then a ConfigsByTime block
        /// holding NumOfConfigsByTime followed by any number of ConfigByTime entries, each a
        /// Timestamp plus a Parameters block. The elements are required in that order, and the
        /// result maps each entry's timestamp to its configuration container.
        /// </summary>
        private static FENROBEX.Data.RecordsContainer.Records.BaseConfigurationRecord ReadXMLToBaseConfigurationResponse(XmlReader dataReader, Guid? objectID, ProtocolMapping protocolMapping = null)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();
            string startTimeAsString= dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(startTimeAsString))
            {
                throw new InvalidXmlFormatException("StartTime element is missing");
            }
            // Times are converted by ConfigurationParametersUtils; conversion errors are not
            // caught here and reach the caller as thrown.
            PQZDateTime startTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(startTimeAsString);
            string endTimeAsString = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(endTimeAsString))
            {
                throw new InvalidXmlFormatException("EndTime element is missing");
            }
            PQZDateTime endTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(endTimeAsString);
            // Timestamps are the keys, so two entries whose timestamps compare equal make
            // Dictionary.Add throw ArgumentException.
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> configByTime = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            dataReader.ReadStartElement(PQZXMLAttributes.ConfigsByTime.ToString());
            dataReader.MoveToContent();
            // NumOfConfigsByTime must come right after the ConfigsByTime start tag, since
            // ReadElementString checks that name; the loop below then runs until the first node
            // that is not a ConfigByTime start tag.
            string configsByTimeCount = dataReader.ReadElementString(PQZXMLAttributes.NumOfConfigsByTime.ToString());
            dataReader.MoveToContent();
            while (dataReader.IsStartElement(PQZXMLAttributes.ConfigByTime.ToString()))
            {
                dataReader.ReadStartElement(PQZXMLAttributes.ConfigByTime.ToString());
                dataReader.MoveToContent();
                string timeStampAsString = dataReader.ReadElementString(PQZXMLAttributes.Timestamp.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(timeStampAsString))
                {
                    throw new InvalidXmlFormatException("Timestamp element is missing");
                }
                PQZDateTime timestamp = ConfigurationParametersUtils.ConvertStringToPQZDateTime(timeStampAsString);
                ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = null;
                dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                dataReader.MoveToContent();
                // ReadConfigurationAndValueContainer must leave the reader on the closing
                // Parameters tag for the following ReadEndElement.
                configurationParameterAndValueContainer = ReadConfigurationAndValueContainer(dataReader, protocolMapping, false);
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
                configByTime.Add(timestamp, configurationParameterAndValueContainer);
                // Closes the current ConfigByTime, so a ConfigByTime holding anything after
                // Parameters throws here.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }
            // The two end-tag reads close ConfigsByTime and then Data, matching their nesting.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            return new BaseConfigurationRecord(objectID, startTime, endTime, configByTime);
        }

        /// <summary>
        /// Reads an instant configuration record: the Data start tag, a required Parameters block
        /// parsed by ReadConfigurationAndValueContainer, then the Parameters and Data end tags.
        /// Unlike the instant data reader, Parameters is mandatory, so its absence makes
        /// ReadStartElement throw XmlException.
        /// </summary>
        private static FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord ReadXMLToInstantConfigurationResponse(XmlReader dataReader, Guid? objectID, ProtocolMapping protocolMapping = null)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }
            ConfigurationParameterAndValueContainer configurationAndValueContainer = null;
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();
            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            dataReader.MoveToContent();
            configurationAndValueContainer = ReadConfigurationAndValueContainer(dataReader, protocolMapping, false);
            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            return new InstantConfigurationRecord(objectID, configurationAndValueContainer);
        }

        #endregion


        #endregion
    }
}
