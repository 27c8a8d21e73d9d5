/*
 * Buffers 1-second real-time readings for the host and reads stored events out of a Telbetec
 * device page by page. On the real-time path, a response is parsed into dictionaries seeded with
 * NaN. A counter then decides whether the sample goes on to the summary builder, under
 * _realTimeLock. Any intervals the builder closes are serialized by FlashData into one request,
 * with one record per component, and passed to _hostBinaryRequest. On the events path,
 * TryGetRequestEvents prepares the per-component LastEventInfo and the device's last-stored-event
 * pointer, then reads through a retry wrapper into a batch loop. That loop validates the CRC,
 * parses events, enforces the limit and saves where the next call should resume. The stored
 * pointer and _lastEventFromDevice are kept per connection, not per component.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Extensions;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.PQZBinary;
using FENROBEX.Telbetec.Gateway.Enums;
using FENROBEX.Telbetec.Gateway.Models;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        /// <summary>
        /// Runs one real-time response through parsing, change detection, interval summarizing and
        /// host output; counter and prevValues1Sec belong to the caller and carry state between
        /// calls.
        /// </summary>
        private void InsertToBufferResponseRealTime1SecOnly(
            System.Tuple<long, byte[], RealTimeModeG3Enum> resp,
            ref int counter,
            ref Dictionary<MeasurementParameterBase, float> prevValues1Sec)
        {
            // Always starts false here, so within CheckIfNewValueFor1SecParameters only a detected
            // change can set it.
            bool existsNewValue = false;

            Dictionary<MeasurementParameterBase, float> currResult = new Dictionary<MeasurementParameterBase, float>();
            Dictionary<MeasurementParameterBase, float> tempDateTimes = new Dictionary<MeasurementParameterBase, float>();
            var currResult1Sec = new Dictionary<MeasurementParameterBase, float>();
            // Every configured 1-second parameter gets a NaN entry first, so a parameter the parse
            // does not fill still has a key when values are compared.
            foreach (var rt in _paramToRequestRealTime1Sec)
            {
                currResult1Sec[rt] = float.NaN;
                currResult[rt] = float.NaN;
            }

            var paramsForThisRequest = _paramToRequestRealTime1Sec;

            // The response bytes in Item2 are parsed into the three dictionaries; only
            // currResult1Sec is used past this point.
            GetParamValuesForRealTimeData(resp.Item2, paramsForThisRequest, ref tempDateTimes, ref currResult1Sec, ref currResult);

            // Since the dictionary is seeded from _paramToRequestRealTime1Sec, it is empty only
            // when no 1-second parameters are configured, unless the parse removes entries.
            if (currResult1Sec.Count > 0)
            {
                bool isNeedToUpdateNewValues;
                CheckIfNewValueFor1SecParameters(ref counter, ref existsNewValue, ref prevValues1Sec, currResult1Sec, out isNeedToUpdateNewValues);

                if (isNeedToUpdateNewValues)
                {
                    // Adding the sample and flushing its closed intervals are done as one step
                    // under _realTimeLock, so nothing else holding the lock sees the builder
                    // between the two.
                    lock (_realTimeLock)
                    {
                        List<Dictionary<MeasurementParameterBase, BaseValue>> outputParamValClosedIntervals;
                        List<Tuple<long, long>> outputStartEndTimeClosedIntervals;
                        // Item1 is the sample time handed to the builder; the out lists hold one
                        // entry per interval this sample closed, and the two lists are matched by
                        // index.
                        _realTimeDataSummaryBuilder1SecParam.AddSample(currResult1Sec, resp.Item1, out outputParamValClosedIntervals, out outputStartEndTimeClosedIntervals);

                        if (outputParamValClosedIntervals.Count > 0)
                        {
                            FlashData(outputParamValClosedIntervals, outputStartEndTimeClosedIntervals);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the current sample is forwarded: on a change, or on every fourth call
        /// while the values stay the same. Trace with counter starting at 1: that call becomes the
        /// baseline without any compare and leaves counter at 2. Unchanged samples then move it
        /// 2→3→4→5, and at 5 it is forwarded and counter is set back to 2. A change at any point is
        /// forwarded at once and also sets counter back to 2.
        /// </summary>
        private void CheckIfNewValueFor1SecParameters(ref int counter, ref bool existsNewValue, ref Dictionary<MeasurementParameterBase, float> prevValues1Sec, Dictionary<MeasurementParameterBase, float> currResult1Sec, out bool isNeedToUpdateNewValues)
        {
            isNeedToUpdateNewValues = false;
            if (counter == 1)
            {
                // Adopts the new dictionary itself as the baseline; this works because the caller
                // builds a fresh currResult1Sec on every call.
                prevValues1Sec = currResult1Sec;
            }
            else
            {
                bool isDifferentValue = false;
                foreach (var paramRt in _paramToRequestRealTime1Sec)
                {
                    // float.Equals treats NaN as equal to NaN, so a parameter that stays unparsed
                    // does not count as a change.
                    if (!prevValues1Sec[paramRt].Equals(currResult1Sec[paramRt]))
                    {
                        isDifferentValue = true;
                        break;
                    }
                }
                if (isDifferentValue)
                {
                    prevValues1Sec = currResult1Sec;
                    existsNewValue = true;
                    counter = 1;
                }
            }

            // When either condition fires, counter is set to 1 and the increment below makes it 2,
            // so the next baseline compare is never skipped.
            if (counter == 5 | existsNewValue)
            {
                isNeedToUpdateNewValues = true;
                existsNewValue = false;
                counter = 1;
            }

            counter++;
        }
        /// <summary>
        /// Turns the closed intervals into one FENROBEXRequest and hands the serialized bytes to
        /// _hostBinaryRequest. Each interval is stamped with its start time (Item1); the end time
        /// is not used, and the record's own start and end are MinValue.
        /// </summary>
        private void FlashData(
       List<Dictionary<MeasurementParameterBase, BaseValue>> paramToValueList,
       List<Tuple<long, long>> startEndTimeList)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);

            byte[] buffer;
            // With one interval, every parameter gets a one-value list and one shared timestamp,
            // so no grouping is needed.
            if (paramToValueList.Count <= 1)
            {
                MeasurementParameterAndValuesContainer measurementParameterValues = new MeasurementParameterAndValuesContainer();
                List<PQZDateTime> timeStamps = new List<PQZDateTime>();
                for (int i = 0; i < paramToValueList.Count; i++)
                {
                    PQZDateTime timeStamp = new PQZDateTime(startEndTimeList[i].Item1);
                    timeStamps.Add(timeStamp);
                    foreach (var param in paramToValueList[i])
                    {
                        var values = new List<BaseValue>() { param.Value };
                        measurementParameterValues.Add(param.Key, values, PQZStatus.OK);
                    }
                }
                // The same container and timestamps are added once for each component in
                // ComponentsList.
                foreach (var compId in ComponentsList)
                {
                    var record = new SetBaseDataRecord(compId, PQZDateTime.MinValue, PQZDateTime.MinValue, timeStamps, measurementParameterValues);
                    request.AddRecord(record);
                }
            }
            else
            {
                // With several intervals, they are grouped by the SyncInterval of each interval's
                // first parameter. Timestamps and per-parameter value lists are appended in
                // interval order. Example: two 1-second intervals starting at 100 and 200, each
                // holding P, give timestamps [100, 200] and P → [a, b]. Values line up with
                // timestamps index for index only when every interval in a group holds the same
                // parameters.
                Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>> orderedByInterval = new Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>>();
                for (int i = 0; i < paramToValueList.Count; i++)
                {
                    Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>> tup;
                    if (!orderedByInterval.TryGetValue(paramToValueList[i].Keys.First().SyncInterval, out tup))
                    {
                        tup = new Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>(new List<PQZDateTime>(), new Dictionary<MeasurementParameterBase, List<BaseValue>>());
                        orderedByInterval.Add(paramToValueList[i].Keys.First().SyncInterval, tup);
                    }
                    PQZDateTime timeStamp = new PQZDateTime(startEndTimeList[i].Item1);
                    tup.Item1.Add(timeStamp);
                    foreach (var param in paramToValueList[i])
                    {
                        List<BaseValue> vals;
                        if (!tup.Item2.TryGetValue(param.Key, out vals))
                        {
                            vals = new List<BaseValue>();
                            tup.Item2[param.Key] = vals;
                        }
                        vals.Add(param.Value);
                    }
                }
                // One container is built per SyncInterval group, and each group adds one record
                // per component to the same request.
                foreach (var tup in orderedByInterval.Values)
                {
                    MeasurementParameterAndValuesContainer measurementParameterValues = new MeasurementParameterAndValuesContainer();
                    foreach (var param in tup.Item2)
                    {
                        measurementParameterValues.Add(param.Key, param.Value, PQZStatus.OK);
                    }
                    foreach (var compId in ComponentsList)
                    {
                        var record = new SetBaseDataRecord(compId, PQZDateTime.MinValue, PQZDateTime.MinValue, tup.Item1, measurementParameterValues);
                        request.AddRecord(record);
                    }
                }

            }

            buffer = PQZBinaryWriter.WriteMessage(request, null);
            _hostBinaryRequest(buffer);
        }

        #region Events Private Methods

        /// <summary>
        /// Returns the stored events of one component that fall between startTime and endTime, up
        /// to maxLimitOfEvents, filling eventsRange. On the first call for a component it may
        /// answer empty without walking the event pages.
        /// </summary>
        private PQZStatus TryGetRequestEvents(TelbetecBox boxCodeAndSerialProduct, long startTime, long endTime, Guid compID,
            uint maxLimitOfEvents, EventsRange eventsRange)
        {
            // The component's UTC offset is passed on to event parsing.
            long utcOffset = GetComponentUTCOffset(compID, null);
            // Becomes false when the last-stored pointer has just been read below, so the pointer
            // is not read a second time in this call.
            bool firstWithRetry = true;

            // A component seen for the first time starts reading from the first event page at
            // address 0.
            if (!_lastEventInfoCollection.TryGetValue(compID, out LastEventInfo lastEventInfo))
            {
                lastEventInfo = new LastEventInfo()
                {
                    IndexOfFirstEventPageToGet = INDEX_OF_FIRST_EVENT_PAGE,
                    IndexOfFirstEventAddressToGet = 0,
                };
                _lastEventInfoCollection[compID] = lastEventInfo;
                // _lastEventFromDevice is kept per connection, so this one-event read of the
                // newest stored event happens only while no earlier call has found an event.
                if (_lastEventFromDevice == null)
                {
                    // The pointer must be refreshed before GetLastEventFromDevice, which reads the
                    // event at exactly that page and address.
                    UpdateLastStoredEventPageAndAddress(boxCodeAndSerialProduct, out var lastStoredEventPage, out var lastStoredEventAddress);
                    _lastStoredEventInDevicePage = lastStoredEventPage;
                    _lastStoredEventInDeviceAddress = lastStoredEventAddress;
                    firstWithRetry = false;
                    GetLastEventFromDevice(boxCodeAndSerialProduct, startTime, endTime, utcOffset);
                }

                // If there is no stored event, or the newest one starts before startTime, nothing
                // can fall in the range, so an empty OK result is returned. This check runs only
                // on a component's first call.
                if (_lastEventFromDevice == null || _lastEventFromDevice.StartTime.TicksTelroLor < startTime)
                {
                    eventsRange.NumberOfEventsFilteredOut = 0;
                    eventsRange.EventsInRange = new List<EventBase>();
                    return PQZStatus.OK;
                }
            }

            if (firstWithRetry && endTime >= lastEventInfo.TimeStamp) //reading from device is only relevant in case the endTime requested later than time stamp we have in memory
            {
                UpdateLastStoredEventPageAndAddress(boxCodeAndSerialProduct, out var lastStoredEventPage, out var lastStoredEventAddress);
                _lastStoredEventInDevicePage = lastStoredEventPage;
                _lastStoredEventInDeviceAddress = lastStoredEventAddress;
            }

            // Uses the connection-wide pointer as the upper bound of the page walk, whether it was
            // refreshed in this call or kept from an earlier one.
            return GetEventsWithinTimeRangeAndLimit(
                boxCodeAndSerialProduct,
                compID,
                startTime,
                endTime,
                utcOffset,
                maxLimitOfEvents,
                _lastStoredEventInDevicePage,
                _lastStoredEventInDeviceAddress,
                lastEventInfo,
                eventsRange);
        }

        /// <summary>
        /// Reads the single event at the stored last page and address into _lastEventFromDevice,
        /// and throws on a CRC or parse failure. Time filtering is turned off, so the event is kept
        /// whatever its time.
        /// </summary>
        private void GetLastEventFromDevice(TelbetecBox boxCodeAndSerialProduct, long startTime, long endTime, long utcOffset)
        {
            double nomFreq = GetFreqNominalFromDevice(boxCodeAndSerialProduct);

            byte[] request = CreateEventsRequest(boxCodeAndSerialProduct.Code, _lastStoredEventInDevicePage, _lastStoredEventInDeviceAddress, 1);
            // The expected response is one event's bytes plus 10 more, the same sizing the batch
            // loop uses for n events.
            uint numOfResponseBytes = 1;
            numOfResponseBytes *= SIZE_OF_EVENT_IN_BYTES;
            numOfResponseBytes += 10;
            byte[] response = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, request, true, (int)numOfResponseBytes);
            if (!ValidateCRC(response))
            {
                throw new Exception("Fail to validate CRC");
            }
            if (!TryGetEventsFromResponse(response, 1, nomFreq, startTime, endTime, utcOffset, false, out var eventList, out var eventTimeReachedEndTime))
            {
                throw new Exception("Error trying read from device");
            }
            if (eventList?.Count > 0)
                _lastEventFromDevice = eventList.First();
        }

        /// <summary>
        /// Asks the device where its last stored event sits and returns that page and address; a
        /// response that fails the CRC check throws.
        /// </summary>
        private void UpdateLastStoredEventPageAndAddress(
            TelbetecBox boxCodeAndSerialProduct,
            out uint lastStoredEventPage,
            out uint lastStoredEventAddress)
        {
            // sending request to read events from device
            byte[] request = CreateReadLastStoredEventRequest(boxCodeAndSerialProduct.Code);
            int numOfResponseBytes = 10; //length of ReadLastStoredEvent 
            byte[] response = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, request, true, numOfResponseBytes);
            if (!ValidateCRC(response))
            {
                throw new Exception("Fail to validate CRC");
            }
            SetLastEventStoredPageAndAddressFromResponse(response, out lastStoredEventPage, out lastStoredEventAddress);
        }

        /// <summary>
        /// Runs the batch read under the timeout retry policy and turns any failure into a status.
        /// An exception that escapes the retries, including CRC or parse errors thrown by the read,
        /// clears EventsInRange to null and returns GeneralHostHandlingError.
        /// </summary>
        private PQZStatus GetEventsWithinTimeRangeAndLimit(
            TelbetecBox boxCodeAndSerialProduct,
            Guid compID,
            long startTime,
            long endTime,
            long utcOffset,
            uint maxLimitOfEvents,
            uint lastStoredEventPage,
            uint lastStoredEventAddress,
            LastEventInfo lastEventInfo, //we dont consider the filter yet
            EventsRange eventsRange)
        {

            // A connection already marked lost fails at once, without spending retries.
            if (_isConnectionLost)
            {
                return PQZStatus.HostRespondingFailedDeviceConnection;
            }

            try
            {
                PQZStatus status = PQZStatus.GeneralHostHandlingError;

                // Retry mechanism for "reconnect device button request" & "timeout error" occurred.
                GetTimeoutPolicyAsync().ExecuteAsync(async () =>
                {
                    status = TryGetEventsWithinTimeRangeAndLimit(
                        boxCodeAndSerialProduct,
                        compID,
                        startTime,
                        endTime,
                        utcOffset,
                        maxLimitOfEvents,
                        lastStoredEventPage,
                        lastStoredEventAddress,
                        lastEventInfo,
                        eventsRange);
                    // Reached only after an attempt returns without throwing, which marks the
                    // connection as working again.
                    _isConnectionLost = false;
                }).Wait();

                return status;
            }
            catch (Exception ex)
            {
                eventsRange.EventsInRange = null;
                eventsRange.NumberOfEventsFilteredOut = 0;

                return PQZStatus.GeneralHostHandlingError;
            }
        }

        /// <summary>
        /// Walks the stored event pages from a start position up to the last stored event. It
        /// appends events in the time range until maxLimitOfEvents is reached and saves in
        /// lastEventInfo where a later call should resume.
        /// </summary>
        private PQZStatus TryGetEventsWithinTimeRangeAndLimit(
            TelbetecBox boxCodeAndSerialProduct,
            Guid compID,
            long startTime,
            long endTime,
            long utcOffset,
            uint maxLimitOfEvents,
            uint lastStoredEventPage,
            uint lastStoredEventAddress,
            LastEventInfo lastEventInfo, //we dont consider the filter yet
            EventsRange eventsRange)
        {
            if (_isConnectionLost)
            {
                return PQZStatus.HostRespondingFailedDeviceConnection;
            }

            double nomFreq = GetFreqNominalFromDevice(boxCodeAndSerialProduct);

            eventsRange.EventsInRange = new List<EventBase>();
            eventsRange.NumberOfEventsFilteredOut = 0;

            uint currentPage;
            uint currentAddress;
            bool eventTimeReachedEndTime;
            long lastTimeStampOfReadedEvent = 0;

            // Resuming from the saved position is valid only when the request starts no earlier
            // than the time already read up to; otherwise the walk restarts at the first page.
            if (startTime >= lastEventInfo.TimeStamp)
            {
                currentPage = lastEventInfo.IndexOfFirstEventPageToGet;
                currentAddress = lastEventInfo.IndexOfFirstEventAddressToGet;
            }
            else
            {
                currentPage = INDEX_OF_FIRST_EVENT_PAGE;
                currentAddress = 0;
            }

            bool didReachedEndTime = false;
            bool areWeInIgnoreEventsAreaWithEndTime = false;
            // Positions are compared as (page, address) pairs, and the last stored address is
            // included. The walk also stops once _stopReadEvents is set for this component.
            while (areWeInIgnoreEventsAreaWithEndTime == false &&
                   (currentPage < lastStoredEventPage || (currentPage == lastStoredEventPage && currentAddress <= lastStoredEventAddress))) //during not reach last event
            {
                ushort numOfEventsInRequest = CalcNumOfEventsAllowedToRequest(currentPage, currentAddress, lastStoredEventPage, lastStoredEventAddress);

                // sending request to read events from device
                byte[] request = CreateEventsRequest(boxCodeAndSerialProduct.Code, currentPage, currentAddress, numOfEventsInRequest);
                // The response size is n events times SIZE_OF_EVENT_IN_BYTES plus 10 bytes, and it
                // must match what the device sends for SendAndWaitResponse.
                uint numOfResponseBytes = numOfEventsInRequest;
                numOfResponseBytes *= SIZE_OF_EVENT_IN_BYTES;
                numOfResponseBytes += 10;

                byte[] response = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, request, true, (int)numOfResponseBytes);
                if (!ValidateCRC(response))
                {
                    throw new Exception("Fail to validate CRC");
                }
                if (!TryGetEventsFromResponse(response, numOfEventsInRequest, nomFreq, startTime, endTime, utcOffset, true, out var eventList, out eventTimeReachedEndTime))
                {
                    throw new Exception("Error trying read from device");
                }
                if (eventList.Count > 0)
                {
                    eventsRange.NumberOfEventsFilteredOut += (uint)eventList.Count; //counting all the events in range, to know if we need to update indexes
                    // If the whole batch fits under the limit it is added at once, and the time of
                    // its last event is remembered for the resume point.
                    if (eventsRange.EventsInRange.Count + eventList.Count <= maxLimitOfEvents) // still not reached max limit
                    {
                        eventsRange.EventsInRange.AddRange(eventList);
                        lastTimeStampOfReadedEvent = eventList.Last().StartTime.TicksTelroLor;
                    }
                    else //else - not enough room for the entire list - keep only maxLimitOfEvents.
                    {
                        // Otherwise events are added one by one until the limit is hit. The first
                        // event that does not fit ends the walk as if the end time had been
                        // reached. Example: limit 3, two already kept, a batch of four: one is
                        // added, then the loop breaks.
                        for (int i = 0; i < eventList.Count; i++)
                        {
                            if (eventsRange.EventsInRange.Count < maxLimitOfEvents)
                            {
                                eventsRange.EventsInRange.Add(eventList[i]);
                                lastTimeStampOfReadedEvent = eventList[i].StartTime.TicksTelroLor;
                            }
                            else
                            {
                                eventTimeReachedEndTime = true;
                                eventsRange.NumberOfEventsFilteredOut++;
                                break;
                            }
                        }
                    }
                    if (eventTimeReachedEndTime)
                    {
                        //we reached the end of filter, next event has to be with time >= endtime
                        //we need the page and address of next event in case the next call is for paging
                        lastEventInfo.IndexOfFirstEventPageToGet = currentPage;
                        lastEventInfo.IndexOfFirstEventAddressToGet = currentAddress;
                        lastEventInfo.TimeStamp = lastTimeStampOfReadedEvent;
                        didReachedEndTime = true;
                        break;
                    }
                }

                // Updates the current address and page
                UpdateCurrentPageAndAddress(numOfEventsInRequest, ref currentPage, ref currentAddress);

                lock (_eventsComponentsLock)
                {
                    // TryGetValue leaves the flag false when the component has no entry, so the
                    // walk goes on.
                    _stopReadEvents.TryGetValue(compID, out areWeInIgnoreEventsAreaWithEndTime);
                }
            }

            // All stored events were consumed without hitting the end time or the limit. When
            // events were read, the position after the last batch is saved, so a later call continues from there.
            if (!didReachedEndTime && lastTimeStampOfReadedEvent != 0) //we reached the last event stored without reaching the end of filter - next event might be with time >= endtime.
            {

                lastEventInfo.IndexOfFirstEventPageToGet = currentPage;
                lastEventInfo.IndexOfFirstEventAddressToGet = currentAddress;
                lastEventInfo.TimeStamp = lastTimeStampOfReadedEvent;
            }

            return PQZStatus.OK;
        }
        /// <summary>
        /// Falls back to DEFAULT_FREQ_NOM when the custom measured frequency cannot be read from
        /// the configuration. The result is passed to event parsing.
        /// </summary>
        private double GetFreqNominalFromDevice(TelbetecBox boxCodeAndSerialProduct)
        {
            if (!GetConfigurationsValues(boxCodeAndSerialProduct, _frequencyConfig, Guid.Empty, out PQZStatus status).TryGetConfigurationValue(StandardConfigurationEnum.ConfigPECustomFrequencyMeasured, out double result))
            {
                result = DEFAULT_FREQ_NOM;
            }
            return result;
        }
        /// <summary>
        /// Moves the position past the batch just read. The page rolls over only when the address
        /// lands exactly on LAST_ADDRESS_IN_PAGE, which CalcNumOfEventsAllowedToRequest arranges by
        /// never asking past the end of a page that is not the last.
        /// </summary>
        private void UpdateCurrentPageAndAddress(ushort numOfEventsInRequest, ref uint currentPage, ref uint currentAddress)
        {
            //each event is 16 bytes and SIZE_OF_EVENT_IN_BYTES = 16 bytes.
            currentAddress += (uint)(numOfEventsInRequest * SIZE_OF_EVENT_IN_BYTES);

            //we cant read more events from the same page so we'll advance to the next page.
            if (currentAddress == LAST_ADDRESS_IN_PAGE)
            {
                currentPage += 1;
                currentAddress = 0;
            }
        }
        /// <summary>
        /// Returns how many events to ask for from the current position, capped at
        /// MAX_NUM_OF_EVENTS_ALLOWED.
        /// </summary>
        private ushort CalcNumOfEventsAllowedToRequest(uint currentPage, uint currentAddress, uint lastStoredEventPage, uint lastStoredEventAddress)
        {
            ushort numOfEventsInRequest;
            //if we didn't reach the last event page we can read till the end of page
            if (currentPage != lastStoredEventPage)
            {
                // On pages before the last, this counts the whole events left in the page. Integer
                // division drops any remainder.
                uint numOfEventsInThisPage = (LAST_ADDRESS_IN_PAGE - (ushort)currentAddress) / SIZE_OF_EVENT_IN_BYTES;
                return (ushort)(numOfEventsInThisPage >= MAX_NUM_OF_EVENTS_ALLOWED ? MAX_NUM_OF_EVENTS_ALLOWED : numOfEventsInThisPage);
            }
            //we are in the last page, we have to check if the address we are reading from is smaller than
            //the last address stored or if we can read MAX_NUM_OF_EVENTS_ALLOWED
            numOfEventsInRequest = (ushort)((lastStoredEventAddress + SIZE_OF_EVENT_IN_BYTES - currentAddress) / SIZE_OF_EVENT_IN_BYTES);
            // On the last page the count includes the event at lastStoredEventAddress. Example
            // with 16-byte events: current 0 and last 32 give (32+16-0)/16 = 3 events, at 0, 16
            // and 32.
            return (ushort)(numOfEventsInRequest < MAX_NUM_OF_EVENTS_ALLOWED ? numOfEventsInRequest : MAX_NUM_OF_EVENTS_ALLOWED);
        }

        /// <summary>
        /// Checks the response header and parses each requested event. It returns false, with a
        /// null list, when the header is wrong or any parse throws.
        /// </summary>
        private bool TryGetEventsFromResponse(
            byte[] response,
            uint numOfRequestedEvents,
            double nomFreq,
            long startTime,
            long endTime,
            long utcOffset,
            bool filterEventsAccordingToRequestTime,
            out List<EventBase> responseEvents,
            out bool isEventTimeAfterEndTime)
        {
            try
            {
                responseEvents = new List<EventBase>();
                isEventTimeAfterEndTime = false;
                // Byte 2 must equal n*8+2, for example 34 for four events, and byte 3 must be
                // zero, or the response is rejected.
                if (response[2] != (numOfRequestedEvents * 8) + 2)
                {
                    throw new Exception("Device error: response length error");
                }
                if (response[3] != 0)
                {
                    throw new Exception("Device error: response status error");
                }

                #region handle events that were read from device
                // Event i starts at byte offset 8 + 16*i. Events the parse rejects come back null
                // and are skipped.
                for (int i=0; i<numOfRequestedEvents; i++)
                {
                    //each event is 16 bytes and SIZE_OF_EVENT_IN_BYTES = 16 bytes.
                    var eventBase = TryGetEventFromArray(response, 8 + (i * 8 * 2), nomFreq, startTime, endTime, utcOffset, filterEventsAccordingToRequestTime, out bool eventTimeReachedEndTime);
                    if (eventBase != null)
                    {
                        responseEvents.Add(eventBase);
                    }
                    // Overwritten for each event, so the flag returned is the one from the last
                    // event in the response.
                    isEventTimeAfterEndTime = eventTimeReachedEndTime;
                }
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                responseEvents = null;
                isEventTimeAfterEndTime = false;
                return false;
            }
        }
        #endregion
    }
}
