/*
 * Turns the XML payloads of push-event, statistics, base-data and identify messages into FENROBEX
 * record objects, reading each message through one forward-only XmlReader. Each top-level reader
 * consumes the opening Data element (Req for identification), reads the children in a fixed order,
 * and then consumes the closing tag with a MoveToContent so the reader rests on the next content
 * node for the caller. Values are read with ReadElementString or with helpers such as ReadUint,
 * ReadFloat and ReadPQZDateTime. Optional elements are found by comparing dataReader.Name with the
 * expected tag, so they are recognised only at their fixed position in the sequence. Statistics
 * requests and responses share ReadStatisticsFlags, and responses choose a regular or wave-cycle
 * reader for each value.
 */
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using TelroLor;
using FENROBEX.Data.Measurements;
using System.Xml;
using FENROBEX.Data.Events;
using System.Globalization;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;

namespace FENROBEX.PQZxml
{
    /// <summary>
    /// static class for reading from xml 
    /// </summary>
    public static partial class PQZxmlReader
    {
        /// <summary>
        /// xml to request get push events
        /// </summary>
        /// <param name="dataReader">xml reader</param>
        /// <param name="protocolMapping">protocol mapping</param>
        /// <returns></returns>
        private static GetPushEventsRecord ReadXMLToPushEventsRequest(System.Xml.XmlReader dataReader,
            Guid? objectID, ProtocolMapping protocolMapping)
        {
            // A null reader is rejected before any element is consumed.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();
            // Command must be the first child of Data. ReadElementString throws an XmlException if
            // the current element has another name, and returns an empty string for an empty
            // element, which the check below turns into InvalidXmlFormatException.
            string commandStr = dataReader.ReadElementString(PQZXMLAttributes.Command.ToString());
            dataReader.MoveToContent();

            if (string.IsNullOrEmpty(commandStr))
            {
                throw new InvalidXmlFormatException("Command element is missing");
            }
            GetPushEventsRecord record;
            PushEventCommand command = ConvertToCommand(commandStr);

            // SessionID must directly follow Command; the same empty check and name rule apply.
            string sessionIDStr = dataReader.ReadElementString(PQZXMLAttributes.SessionID.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(sessionIDStr))
            {
                throw new InvalidXmlFormatException("Session ID element is missing");
            }
            // uint.TryParse with the default culture accepts only non-negative whole numbers
            // within the uint range, so "42" gives 42 while "-1" or "4294967296" raise
            // InvalidXmlFormatException.
            if (!uint.TryParse(sessionIDStr, out uint sessionID))
            {
                throw new InvalidXmlFormatException("sesstion id  is not valid uint");
            }
            // Only a session request carries an event query. ReadXMLToGetInnerEventsRequest reads
            // the remaining elements inside Data, and its times, request type, limits, separation
            // and filters are copied into the push record together with the session ID and
            // command.
            if (command == PushEventCommand.Session_Request)
            {
                GetEventsRecord eventReaquest = ReadXMLToGetInnerEventsRequest(dataReader, objectID, protocolMapping);
                record = new GetPushEventsRecord(objectID, eventReaquest.StartTime,
                    eventReaquest.EndTime, eventReaquest.EventRequestType,
                    eventReaquest.MaxAllowedEvents, eventReaquest.LimitType,
                    eventReaquest.SeparationType, eventReaquest.Filters,
                    sessionID, command);
            }
            else
            {
                // Any other command carries only the command and session ID, so the record gets
                // zero start and end times. Any further element inside Data would make the
                // following ReadEndElement throw, because it expects the Data end tag here.
                record = new GetPushEventsRecord(objectID, 0, 0,
                    sessionID, command);
            }
            //read the end element
            dataReader.ReadEndElement();
            // The reader is left on the next content node after Data, which is where the caller
            // continues.
            dataReader.MoveToContent();

            return record;
        }
        /// <summary>
        /// xml to request get statistics
        /// </summary>
        /// <param name="dataReader">xml reader</param>
        /// <param name="protocolMapping">protocol mapping</param>
        /// <returns>request</returns>
        private static FENROBEXRecordBase ReadXMLToGetStatisticsRequest(XmlReader dataReader, Guid? objectID, ProtocolMapping protocolMapping)
        {
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            PQZDateTime startTime = PQZDateTime.MinValue;
            PQZDateTime endTime = PQZDateTime.MaxValue;
            List<StatisticsMeasurementParameter> parameters = new List<StatisticsMeasurementParameter>();
            uint numOfRanges = 0;

            // The request layout is fixed: StartTime, EndTime, the flag block, NumOfRanges,
            // PercentageLow, PercentageHigh and then Parameters. Changing the order of these calls
            // would break parsing of existing messages.
            startTime = ReadPQZDateTime(dataReader, PQZXMLAttributes.StartTime);
            endTime = ReadPQZDateTime(dataReader, PQZXMLAttributes.EndTime);
            // The flag block has the same layout as in the statistics response, so both readers
            // share ReadStatisticsFlags.
            var flags = ReadStatisticsFlags(dataReader);
            numOfRanges = ReadUint(dataReader, PQZXMLAttributes.NumOfRanges);
            var percentageLow = ReadFloat(dataReader, PQZXMLAttributes.PercentageLow);
            var percentageHigh = ReadFloat(dataReader, PQZXMLAttributes.PercentageHigh);

            // Parameters is required here; if the element is absent, ReadStartElement throws an
            // XmlException.
            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            dataReader.MoveToContent();
            //read the parameter count
            var countParamters = ReadUint(dataReader, PQZXMLAttributes.NumOfParameters);
            // The loop runs while the current node is named Parameter. The number of entries
            // therefore comes from the elements present, and it stops at the first node with
            // another name, normally the Parameters end tag.
            while (dataReader.Name == PQZXMLAttributes.Parameter.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Parameter.ToString());
                dataReader.MoveToContent();

                // Inside each Parameter the order is the parameter ID, then LowRange, then
                // HighRange. These three values build one StatisticsMeasurementParameter.
                var parameter = ReadMeasurementParameterIDWithoutSplit(dataReader, protocolMapping);
                float lowRange = ReadFloat(dataReader, PQZXMLAttributes.LowRange);
                float highRange = ReadFloat(dataReader, PQZXMLAttributes.HighRange);

                StatisticsMeasurementParameter statisticsParameter = new StatisticsMeasurementParameter(parameter, lowRange, highRange);
                parameters.Add(statisticsParameter);

                //read the parameter end element.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            // Closes Parameters. This call fails if anything other than Parameter elements sits
            // inside Parameters.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            // The flag fields are unpacked from the StatisticsFlags that ReadStatisticsFlags
            // returned. The record is built before the Data end tag is consumed, but it depends
            // only on values already read.
            GetStatisticsRecord record = new GetStatisticsRecord(objectID, startTime, endTime, parameters, numOfRanges, percentageLow, percentageHigh,
                         flags.CalculationType, flags.StatisticMode, flags.AutoDetectRange, flags.AutoRoundRange, flags.IncludeFlaggedData);

            // Closes Data and moves to the next content node for the caller.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return record;
        }

        /// <summary>
        /// Reads the flag block shared by statistics requests and responses. CalculationType and
        /// Mode are required and must come first; AutoRange, AutoRound and IncludeFlaggedData are
        /// optional but must appear in that order, and each is false when absent. Enum.TryParse
        /// without the ignore-case flag is case-sensitive and also accepts numeric text, so "3"
        /// parses even when no enum member has that value.
        /// </summary>
        private static StatisticsFlags ReadStatisticsFlags(XmlReader dataReader)
        {
            CalculationTypeEnum calculationType = default(CalculationTypeEnum);
            GetStatisticModeEnum statisticMode = default(GetStatisticModeEnum);
            bool autoRange = false;
            bool autoRound = false;
            bool includeFlaggedData = false;

            //read the calculationType.
            string calculationTypeStr = dataReader.ReadElementString(PQZXMLAttributes.CalculationType.ToString());
            dataReader.MoveToContent();
            // An empty CalculationType element is reported separately from text that does not
            // match an enum member.
            if (string.IsNullOrEmpty(calculationTypeStr))
                throw new InvalidXmlFormatException("calculation type element is missing");
            if (!Enum.TryParse(calculationTypeStr, out calculationType))
                throw new InvalidXmlFormatException("Con't calculation type to enum type :" + calculationTypeStr);

            //read the statisticMode.
            string modeStr = dataReader.ReadElementString(PQZXMLAttributes.Mode.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(modeStr))
                throw new InvalidXmlFormatException("mode type element is missing");
            if (!Enum.TryParse(modeStr, out statisticMode))
                throw new InvalidXmlFormatException("Con't convert mode string to enum type :" + modeStr);

            // Each optional flag is tested by name at the current position only. A flag placed out
            // of order is skipped here and left unread for the caller.
            if (dataReader.Name == PQZXMLAttributes.AutoRange.ToString())
            {
                autoRange = ReadBoolean(dataReader, PQZXMLAttributes.AutoRange);
            }

            if (dataReader.Name == PQZXMLAttributes.AutoRound.ToString())
            {
                autoRound = ReadBoolean(dataReader, PQZXMLAttributes.AutoRound);
            }

            if (dataReader.Name == PQZXMLAttributes.IncludeFlaggedData.ToString())
            {
                includeFlaggedData = ReadBoolean(dataReader, PQZXMLAttributes.IncludeFlaggedData);
            }

            // Bundling the five values lets both callers pass them on to their record
            // constructors.
            return new StatisticsFlags()
            {
                CalculationType = calculationType,
                StatisticMode = statisticMode,
                AutoDetectRange = autoRange,
                AutoRoundRange = autoRound,
                IncludeFlaggedData = includeFlaggedData
            };
        }

        /// <summary>
        /// xml to response get statistics
        /// </summary>
        private static FENROBEXRecordBase ReadXMLToStatisticsResponse(XmlReader dataReader, Guid? objectID, ProtocolMapping protocolMapping)
        {
            if (dataReader == null)
                throw new Exception("There is no 'Data' tag in the record");
            // The response opens with the same StartTime, EndTime, flag block and NumOfRanges
            // sequence as the request, but it has no percentage elements.
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            PQZDateTime startTime = PQZDateTime.MinValue;
            PQZDateTime endTime = PQZDateTime.MaxValue;
            List<StatisticsParameterValue> parametersValue = new List<StatisticsParameterValue>();
            uint numOfRanges = 0;

            startTime = ReadPQZDateTime(dataReader, PQZXMLAttributes.StartTime);
            endTime = ReadPQZDateTime(dataReader, PQZXMLAttributes.EndTime);
            var flags = ReadStatisticsFlags(dataReader);
            numOfRanges = ReadUint(dataReader, PQZXMLAttributes.NumOfRanges);

            // Values is required and holds one Value element per statistics parameter.
            dataReader.ReadStartElement(PQZXMLAttributes.Values.ToString());
            dataReader.MoveToContent();

            // The NumOfValues element is read only to move past it. The loop below counts the
            // Value elements it actually finds.
            ReadUint(dataReader, PQZXMLAttributes.NumOfValues);

            // Each Value starts with Status, the parameter ID and StatisticsDataFormat in that
            // order. The payload follows only when the status is OK.
            while (dataReader.Name == PQZXMLAttributes.Value.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Value.ToString());
                dataReader.MoveToContent();

                StatisticsParameterValue statisticsParameterValue = null;

                var status = ReadPQZStatus(dataReader, PQZXMLAttributes.Status);
                //reading the parameter wtout spliting just ID
                var parameter = ReadMeasurementParameterIDWithoutSplit(dataReader, protocolMapping);
                //read the statistic data format
                string statisticsDataFormatStr = dataReader.ReadElementString(PQZXMLAttributes.StatisticsDataFormat.ToString());
                dataReader.MoveToContent();
                // An empty format element is rejected first; text that is not an enum member is
                // rejected next, with its value included in the message.
                if (string.IsNullOrEmpty(statisticsDataFormatStr))
                {
                    throw new InvalidXmlFormatException("StatisticsDataFormat element is missing");
                }
                if (!Enum.TryParse(statisticsDataFormatStr, out StatisticsDataFormat statisticsDataFormat))
                {
                    throw new InvalidXmlFormatException("cant convert " + statisticsDataFormatStr + " to StatisticsDataFormat");
                }
                // For a non-OK status no payload is read, so the Value end tag must directly
                // follow StatisticsDataFormat. The value object then carries only the parameter
                // and status, of the type that matches the format.
                if (status != PQZStatus.OK)
                {
                    // Regular selects the regular type; every other format member selects the
                    // wave-cycle type.
                    if (statisticsDataFormat == StatisticsDataFormat.Regular)
                    {
                        statisticsParameterValue = new RegularStatisticParameterValue(parameter, status);
                    }
                    else
                    {
                        statisticsParameterValue = new WaveCycleStatisticParameterValue(parameter, status);
                    }
                    parametersValue.Add(statisticsParameterValue);
                    //read the end element.
                    dataReader.ReadEndElement();
                    dataReader.MoveToContent();
                    // continue skips the payload reading below, because this Value's end tag has
                    // already been consumed.
                    continue;
                }
                // As in the error branch, any format other than Regular is read as wave-cycle
                // data.
                if (statisticsDataFormat == StatisticsDataFormat.Regular)
                {
                    statisticsParameterValue = ReadRegularStatisticParameterValue(dataReader, parameter, status);
                }
                else
                {
                    statisticsParameterValue = ReadWaveCycStatisticParameterValue(dataReader, parameter, status);
                }
                parametersValue.Add(statisticsParameterValue);
                //read the end element.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            // Closes Values. The record is then built and the Data end tag is consumed.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            StatisticsRecord record = new StatisticsRecord(objectID, startTime, endTime, flags.CalculationType, flags.StatisticMode,
                flags.AutoDetectRange, flags.AutoRoundRange, flags.IncludeFlaggedData, numOfRanges, parametersValue);

            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return record;
        }

        /// <summary>
        /// Read wave cyc statistic paramter value
        /// </summary>
        private static WaveCycleStatisticParameterValue ReadWaveCycStatisticParameterValue(XmlReader dataReader, MeasurementParameterBase parameter, PQZStatus status)
        {
            //reading the wave cyc statistic info
            WaveCycleStatisticMeasurmentInfo waveCycStatisticInfo = ReadMeasurementWaveCycStatisticsInfo(dataReader);

            // The info block must come before the Data element, because it is read first and
            // passed into the constructor.
            WaveCycleStatisticParameterValue parameterValue = new WaveCycleStatisticParameterValue(parameter, status, waveCycStatisticInfo);

            // This Data element is the one nested inside Value, not the message's outer Data. It
            // holds the samples as one comma-separated string.
            string dataStr = dataReader.ReadElementString(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            if (string.IsNullOrEmpty(dataStr))
                throw new InvalidXmlFormatException("The data value is missing");

            // For example, "1.5,2,3e-1" gives the three floats 1.5, 2 and 0.3. An empty token, as
            // from a trailing comma in "1,2,", fails to parse and raises
            // InvalidXmlFormatException.
            var splitedString = dataStr.Split(',');

            List<float> datalist = new List<float>();
            //reading the data
            foreach (var str in splitedString)
            {
                float value = 0;
                // Invariant culture keeps the dot as the decimal separator whatever the machine
                // culture is. NumberStyles.Any also allows whitespace around each token, so "1, 2"
                // parses.
                if (!float.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    throw new InvalidXmlFormatException("The data can't be converted to float");

                datalist.Add(value);
            }
            // The parsed list is handed to the value object, which takes over the data.
            parameterValue.ConvertListToData(datalist);

            return parameterValue;
        }

        /// <summary>
        /// Read regular statistic parameter value
        /// </summary>
        private static StatisticsParameterValue ReadRegularStatisticParameterValue(XmlReader dataReader, MeasurementParameterBase parameter, PQZStatus status)
        {
            //reading the globalStatisticsInfo
            var globalStatisticsInfo = ReadMeasurementRegularStatisticsInfo(dataReader, PQZXMLAttributes.GlobalStatisticsInfo);
            //reading the rangeStatisticsInfo
            var rangeStatisticsInfo = ReadMeasurementRegularStatisticsInfo(dataReader, PQZXMLAttributes.RangeStatisticsInfo);
            // The layout is fixed: GlobalStatisticsInfo, RangeStatisticsInfo, LowRange, HighRange
            // and then the CountSubRanges element.
            float lowRange = ReadFloat(dataReader, PQZXMLAttributes.LowRange);
            float highRange = ReadFloat(dataReader, PQZXMLAttributes.HighRange);
            List<uint> subRanges = new List<uint>();
            //the subrann can be null , the dataReader.IsEmptyElement = true cose just <subranges /> and not <subranges>...</subranges>
            if (!dataReader.IsEmptyElement)
            {
                // A non-empty CountSubRanges holds comma-separated unsigned counts. For example,
                // "4,0,12" gives [4, 0, 12], while "-1" or an empty token raises
                // InvalidXmlFormatException.
                string countSubRangesStr = dataReader.ReadElementString(PQZXMLAttributes.CountSubRanges.ToString());
                dataReader.MoveToContent();

                if (string.IsNullOrEmpty(countSubRangesStr))
                    throw new InvalidXmlFormatException("The SubRanges value is missing");

                var subRangeListStr = countSubRangesStr.Split(',');
                //read the count sub ranges
                foreach (var str in subRangeListStr)
                {
                    uint value = 0;
                    if (!uint.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                        throw new InvalidXmlFormatException("The SubRange can't be converted to uint");
                    subRanges.Add(value);
                }
            }
            else
            {
                // The empty-element case needs its own branch because ReadElementString would
                // return an empty string and trip the check above. The parameterless
                // ReadStartElement consumes the empty element whatever its name.
                dataReader.ReadStartElement();
                dataReader.MoveToContent();
            }
            // When the sub-range element was empty, subRanges stays an empty list and is never
            // null.
            RegularStatisticParameterValue parameterValue = new RegularStatisticParameterValue(parameter, status, subRanges, lowRange, highRange, globalStatisticsInfo, rangeStatisticsInfo);

            return parameterValue;
        }

        /// <summary>
        /// Read regular statistic measurment info
        /// </summary>
        private static StatisticsMeasurementInfo ReadMeasurementRegularStatisticsInfo(XmlReader dataReader, PQZXMLAttributes attribute)
        {
            // Global and range statistics use the same nine-child layout. Only the wrapper element
            // name, passed in as attribute, differs between them.
            StatisticsMeasurementInfo statisticsMeasurementInfo = new StatisticsMeasurementInfo();
            //Ex: <GlobalStatisticsInfo>
            dataReader.ReadStartElement(attribute.ToString());
            dataReader.MoveToContent();

            // The child order is fixed: Count, AvgValue, MinValue, MaxValue, StandardDeviation,
            // PercentageLowValue, PercentageHighValue, CountFlagged and CountPreviousValues.
            statisticsMeasurementInfo.Count = ReadUint(dataReader, PQZXMLAttributes.Count);
            statisticsMeasurementInfo.AvgValue = ReadFloat(dataReader, PQZXMLAttributes.AvgValue);
            statisticsMeasurementInfo.MinValue = ReadFloat(dataReader, PQZXMLAttributes.MinValue);
            statisticsMeasurementInfo.MaxValue = ReadFloat(dataReader, PQZXMLAttributes.MaxValue);
            statisticsMeasurementInfo.StdDeviation = ReadFloat(dataReader, PQZXMLAttributes.StandardDeviation);
            statisticsMeasurementInfo.PercentageLowValue = ReadFloat(dataReader, PQZXMLAttributes.PercentageLowValue);
            statisticsMeasurementInfo.PercentageHighValue = ReadFloat(dataReader, PQZXMLAttributes.PercentageHighValue);
            statisticsMeasurementInfo.CountFlagged = ReadUint(dataReader, PQZXMLAttributes.CountFlagged);
            statisticsMeasurementInfo.CountPreviousValues = ReadUint(dataReader, PQZXMLAttributes.CountPreviousValues);

            // Closes the wrapper element, so the caller continues at the next sibling.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return statisticsMeasurementInfo;
        }

        /// <summary>
        /// Read wave cyc statistic measurment info
        /// </summary>
        private static WaveCycleStatisticMeasurmentInfo ReadMeasurementWaveCycStatisticsInfo(XmlReader dataReader)
        {
            // WaveCycStatInfo holds Format, Nominal, MaxPossibleBucketIndex, MaxRange, MinRange
            // and NumOfWaveSamples, in that order. Note that MaxRange comes before MinRange.
            WaveCycleStatisticMeasurmentInfo waveCycleStatisticMeasurmentInfo = new WaveCycleStatisticMeasurmentInfo();
            //Ex: <WaveCycStatInfo>
            dataReader.ReadStartElement(PQZXMLAttributes.WaveCycStatInfo.ToString());
            dataReader.MoveToContent();

            //read the format
            string formatStr = dataReader.ReadElementString(PQZXMLAttributes.Format.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(formatStr))
            {
                throw new InvalidXmlFormatException("Format element is missing");
            }
            // Enum.TryParse is case-sensitive here and also accepts numeric text, as with the
            // other enum fields in this class.
            if (!Enum.TryParse(formatStr, out WaveCycStatFormat format))
            {
                throw new InvalidXmlFormatException("cant convert " + formatStr + " to WaveCycStatFormat");
            }
            waveCycleStatisticMeasurmentInfo.Format = format;

            //read the nominal
            waveCycleStatisticMeasurmentInfo.Nominal = ReadFloat(dataReader, PQZXMLAttributes.Nominal);
            //read the maxPossibleBucketIndex
            waveCycleStatisticMeasurmentInfo.MaxPossibleBucketIndex = ReadUint(dataReader, PQZXMLAttributes.MaxPossibleBucketIndex);
            //read the MaxRange
            waveCycleStatisticMeasurmentInfo.MaxRange = ReadFloat(dataReader, PQZXMLAttributes.MaxRange);
            //read the MinRange
            waveCycleStatisticMeasurmentInfo.MinRange = ReadFloat(dataReader, PQZXMLAttributes.MinRange);
            //read the NumOfWaveSamples
            waveCycleStatisticMeasurmentInfo.NumOfWaveSamples = ReadUint(dataReader, PQZXMLAttributes.NumOfWaveSamples);

            // Closes WaveCycStatInfo, so the reader is left on the sample Data element.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return waveCycleStatisticMeasurmentInfo;
        }


        /// <summary>
        /// xml to request get base data
        /// </summary>
        /// <param name="dataReader">xml reader</param>
        /// <param name="protocolMapping">protocol mapping</param>
        /// <returns>request for get base data </returns>
        private static GetBaseDataRecord ReadXMLToGetBaseDataRequest(System.Xml.XmlReader dataReader,
            Guid? objectID, ProtocolMapping protocolMapping)
        {
            // A null reader is rejected before any element is consumed.
            if (dataReader == null)
                throw new Exception("There is no 'Data' tag in the record");

            // These defaults apply when the optional elements are absent. utcOffset stays
            // long.MinValue, wishedNumOfPoints stays 0, isRTA stays false, flaggingApproach stays
            // PolyPhase, and isCustomized is always passed as true on this path.
            long startTime, endTime;
            int wishedNumOfPoints = 0;
            long utcOffset = long.MinValue;
            var parameters = new List<MeasurementParameterBase>();
            bool isRTA = false;
            FlaggingApproachEnum flaggingApproach = FlaggingApproachEnum.PolyPhase;
            bool isCustomized = true;

            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            string startTimeStr = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(startTimeStr))
                throw new InvalidXmlFormatException("StartTime element is missing");
            // Both times go into the record as TicksTelroLor values, not as PQZDateTime objects,
            // unlike the set-base-data request.
            PQZDateTime pqzStartTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(startTimeStr);
            startTime = pqzStartTime.TicksTelroLor;

            string endTimeStr = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(endTimeStr))
                throw new InvalidXmlFormatException("EndTime element is missing");
            PQZDateTime pqzEndTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(endTimeStr);
            endTime = pqzEndTime.TicksTelroLor;

            string calculationTypeStr = dataReader.ReadElementString(PQZXMLAttributes.CalculationType.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(calculationTypeStr))
                throw new InvalidXmlFormatException("calculation type element is missing");
            // CalculationType is required and must follow EndTime directly.
            if (!Enum.TryParse(calculationTypeStr, out CalculationTypeEnum calculationType))
                throw new InvalidXmlFormatException("Con't calculation type to enum type :" + calculationTypeStr);


            // The optional elements are recognised only in this order: IsRTA, WishedNumOfPoints,
            // UTCOffset, FlaggedInfluencingEvents, IsMaxNumOfPoints, TimeZoneID, IsMondayFirstDay
            // and FlaggingApproach. The required Parameters element comes last.
            if (dataReader.Name == PQZXMLAttributes.IsRTA.ToString())
            {
                string isRTAStr = dataReader.ReadElementString(PQZXMLAttributes.IsRTA.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(isRTAStr))
                    throw new InvalidXmlFormatException("IsRTA element is missing");
                // bool.TryParse ignores case and surrounding whitespace, so "True" and "false" are
                // accepted. Text such as "1" fails and raises InvalidXmlFormatException.
                if (!bool.TryParse(isRTAStr, out isRTA))
                    throw new InvalidXmlFormatException("Con't convert IsRTA to bool type :" + isRTAStr);
            }

            if (dataReader.Name == PQZXMLAttributes.WishedNumOfPoints.ToString())
            {
                string wishedNumOfPointsStr = dataReader.ReadElementString(PQZXMLAttributes.WishedNumOfPoints.ToString());
                dataReader.MoveToContent();

                if (string.IsNullOrEmpty(wishedNumOfPointsStr))
                    throw new InvalidXmlFormatException("WishedNumOfPoints element is missing");
                if (!int.TryParse(wishedNumOfPointsStr, out wishedNumOfPoints))
                    throw new InvalidXmlFormatException("Con't convert to int type :" + wishedNumOfPointsStr);
            }

            if (dataReader.Name == PQZXMLAttributes.UTCOffset.ToString())
            {
                string utcOffsetStr = dataReader.ReadElementString(PQZXMLAttributes.UTCOffset.ToString());
                dataReader.MoveToContent();

                if (string.IsNullOrEmpty(utcOffsetStr))
                    throw new InvalidXmlFormatException("UTCOffset element is missing");
                // UTCOffset is parsed as a long with the current culture. When the element is
                // present it replaces the long.MinValue default.
                if (!long.TryParse(utcOffsetStr, out utcOffset))
                    throw new InvalidXmlFormatException("Con't convert to long type :" + utcOffsetStr);
            }

            FiltersGroup flaggingEvents = null;
            bool groupFilter = false;

            // FlaggedInfluencingEvents has two layouts. When IsGroupEventFilter reads as true,
            // ReadFilterGroup builds the filters. Otherwise a Ranges element holds a NumOfRanges
            // count and a list of ClassRange strings.
            if (dataReader.Name == PQZXMLAttributes.FlaggedInfluencingEvents.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.FlaggedInfluencingEvents.ToString());
                dataReader.MoveToContent();
                if (dataReader.Name == PQZXMLAttributes.IsGroupEventFilter.ToString())
                {
                    // The parse result is ignored. Unparsable or absent text leaves groupFilter
                    // false, which selects the Ranges layout.
                    bool.TryParse(dataReader.ReadElementString(PQZXMLAttributes.IsGroupEventFilter.ToString()), out groupFilter);
                }

                flaggingEvents = new FiltersGroup();

                if (!groupFilter)
                {
                    dataReader.MoveToContent();
                    dataReader.ReadStartElement(PQZXMLAttributes.Ranges.ToString());
                    dataReader.MoveToContent();
                    // The NumOfRanges value is read only to move past it. The loop counts the
                    // ClassRange elements it actually finds.
                    dataReader.ReadElementString(PQZXMLAttributes.NumOfRanges.ToString());
                    dataReader.MoveToContent();

                    List<String> tmprangesList = new List<string>();
                    // Every ClassRange text is collected in document order; for example, two
                    // elements give a two-item array for the CLASS filter.
                    while (dataReader.Name == PQZXMLAttributes.ClassRange.ToString())
                    {
                        String tmpRange = dataReader.ReadElementString(PQZXMLAttributes.ClassRange.ToString());
                        dataReader.MoveToContent();

                        if (string.IsNullOrEmpty(tmpRange))
                            throw new InvalidXmlFormatException("ClassRange element is missing");

                        tmprangesList.Add(tmpRange);
                    }

                    // The CLASS filter is created and added even when no ClassRange element was
                    // found.
                    var filterToAdd = CreateEventsFilter(FilterTypeEnum.CLASS, tmprangesList.ToArray());
                    flaggingEvents.AddFilter(filterToAdd);


                    //read end of Ranges element
                    if (tmprangesList.Count > 0)
                    {
                        dataReader.ReadEndElement();
                        dataReader.MoveToContent();
                        //read end of FlaggingInfluencedEvents element
                        dataReader.ReadEndElement();
                        dataReader.MoveToContent();
                    }
                }
                else
                {
                    flaggingEvents = ReadFilterGroup(dataReader);
                }

                dataReader.ReadEndElement();
            }

            bool isNumOfPointsMaximum = false;
            if (dataReader.Name == PQZXMLAttributes.IsMaxNumOfPoints.ToString())
            {
                // Here, as for TimeZoneID and IsMondayFirstDay, the TryParse result is discarded.
                // Unparsable text gives false, or leaves timezoneID null, instead of raising an
                // error.
                bool.TryParse(dataReader.ReadElementString(PQZXMLAttributes.IsMaxNumOfPoints.ToString()), out isNumOfPointsMaximum);
            }

            uint? timezoneID = null;
            if (dataReader.Name == PQZXMLAttributes.TimeZoneID.ToString())
            {
                if (uint.TryParse(dataReader.ReadElementString(PQZXMLAttributes.TimeZoneID.ToString()), out uint timezoneIDValue))
                {
                    timezoneID = timezoneIDValue;
                }
            }

            bool isMondayFirstDay = false;
            if (dataReader.Name == PQZXMLAttributes.IsMondayFirstDay.ToString())
            {
                bool.TryParse(dataReader.ReadElementString(PQZXMLAttributes.IsMondayFirstDay.ToString()), out isMondayFirstDay);
            }

            // MoveToContent skips any whitespace or comment nodes left by the previous reads, so
            // the name test sees the next element.
            dataReader.MoveToContent();
            if (dataReader.Name == PQZXMLAttributes.FlaggingApproach.ToString())
            {
                // Enum.TryParse assigns its out parameter even on failure. Unparsable text
                // therefore leaves default(FlaggingApproachEnum), which need not be PolyPhase.
                Enum.TryParse(dataReader.ReadElementString(PQZXMLAttributes.FlaggingApproach.ToString()), out flaggingApproach);
            }

            // Parameters is required; ReadListOfMeasurementParameterID reads its contents, and the
            // next two end-tag reads close Parameters and then Data.
            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            dataReader.MoveToContent();

            parameters = ReadListOfMeasurementParameterID(dataReader, protocolMapping);


            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            //read the end element
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            // The record receives the tick-based times and every optional value, whether read or
            // left at its default.
            return new GetBaseDataRecord(objectID, startTime, endTime, parameters, calculationType,
                wishedNumOfPoints, utcOffset, flaggingEvents, isRTA, timezoneID, isNumOfPointsMaximum, isMondayFirstDay,
                flaggingApproach, isCustomized);
        }

        /// <summary>
        /// xml to request set base data
        /// </summary>
        /// <param name="dataReader">xml reader</param>
        /// <param name="protocolMapping">protocol mapping</param>
        /// <returns>request for set base data</returns>
        private static SetBaseDataRecord ReadXMLToSetBaseDataRequest(System.Xml.XmlReader dataReader , Guid? objectID , ProtocolMapping protocolMapping = null)
        {
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");

            // timestamps and parametersContainer start out empty, so the record gets empty
            // collections rather than null when the optional elements are absent.
            PQZDateTime startTime = PQZDateTime.MinValue;
            PQZDateTime endTime = PQZDateTime.MaxValue;
            List<PQZDateTime> timestamps = new List<PQZDateTime>();
            MeasurementParameterAndValuesContainer parametersContainer = new MeasurementParameterAndValuesContainer();

            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            string startTimeStr = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(startTimeStr))
                throw new InvalidXmlFormatException("StartTime element is missing");
            // Unlike the get-base-data request, the times are kept as PQZDateTime values rather
            // than converted to ticks.
            startTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(startTimeStr);

            string endTimeStr = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(endTimeStr))
                throw new InvalidXmlFormatException("EndTime element is missing");
            endTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(endTimeStr);

            // Timestamps is optional but must come before Parameters. If it appears after
            // Parameters, it is not recognised and the Data end-tag read fails.
            if (dataReader.Name == PQZXMLAttributes.Timestamps.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Timestamps.ToString());
                dataReader.MoveToContent();
                //reading the list of timestamps
                timestamps = ReadListOfTimeStamps(dataReader);

                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }
            if (dataReader.Name == PQZXMLAttributes.Parameters.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                dataReader.MoveToContent();
                //reading the parameters
                parametersContainer = ReadMeasurementParametersContainer(dataReader, protocolMapping);
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }
            //read the end element
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return new SetBaseDataRecord(objectID,startTime, endTime, timestamps, parametersContainer);
        }

        /// <summary>
        /// This function reads xml request for identification
        /// </summary>
        /// <param name="reader">the reader holding the XML request</param>
        /// <returns>A *IdentifyRequest</returns>
        private static IdentifyRequest ReadIdentifyRequestXML(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("the reader is null");
            }

            string reqIDStr = null;

            // The identify request is wrapped in Req, not Data, and its only child read is ID. No
            // end tag is consumed, so the reader is left on the node after ID.
            reader.ReadStartElement(PQZXMLAttributes.Req.ToString());
            reader.MoveToContent();

            reqIDStr = reader.ReadElementString(PQZXMLAttributes.ID.ToString());
            reader.MoveToContent();

            if (reqIDStr == null)
            {
                throw new InvalidXmlFormatException("Request ID is missing");
            }

            // The Guid constructor throws a FormatException for text that is not in a recognised
            // GUID format, including an empty ID element.
            Guid requestID = new Guid(reqIDStr);
            return new IdentifyRequest(requestID);
        }

        
    }
}
