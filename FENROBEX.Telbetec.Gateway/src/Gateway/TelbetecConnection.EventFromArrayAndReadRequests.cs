/*
 * Decodes 16-byte event records returned by a device into SystemEvent objects, builds framed
 * event-request and read-request byte arrays, and reads parameter values back under a timeout
 * policy. Every outgoing frame is laid out as box code, size byte, command byte, payload, then a
 * CRC computed over the frame with its CRC field zeroed, and ValidateCRC checks replies by that
 * same rule. Event parsing runs ValidateChecksum before decoding any field. Through an out flag it
 * also reports whether a record fell after the requested window. The read paths skip the device
 * while _isConnectionLost is set and clear that flag once a read completes inside the timeout
 * policy.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Telbetec.Geteway.Utilities;
using FENROBEX.Telbetec.Gateway.Enums;
using FENROBEX.Telbetec.Gateway.Models;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        #region Private Methods

        /// <summary>
        /// Decodes the record that starts at startIndex. It returns null instead of throwing when
        /// the checksum fails, when the event lies outside the stratTime–endTime window, or when
        /// any step throws. The words after the first are big-endian and sit at these offsets:
        /// hour/minute at +2, second/fraction at +4, device index at +6, read/write flag and event
        /// class at +8, and class-specific payload at +10 to +13.
        /// </summary>
        private EventBase TryGetEventFromArray(byte[] eventsInResponse, int startIndex, double nomFreq, long stratTime, long endTime, long utcOffset, bool filterEventsAccordingToRequestTime, out bool isEventAfterEndTime)
        {
            try
            {
                isEventAfterEndTime = false;                
                // The expected checksum is the byte at offset +3, masked with
                // MAX_NUM_OF_EVENTS_ALLOWED. That byte is the low byte of the hour/minute word,
                // whose low five bits the time decode ignores. It is checked before any field is
                // decoded.
                int numOfEventsInArray = eventsInResponse[startIndex + 3] & MAX_NUM_OF_EVENTS_ALLOWED;

                if (!ValidateChecksum(eventsInResponse, startIndex, numOfEventsInArray))
                    return null;

                int index = startIndex;

                ushort year = Converters.ConvertByteArrToUShort(new byte[] { eventsInResponse[index++], eventsInResponse[index] });
                // The date word packs a 7-bit year in bits 15–9, a 4-bit month in bits 8–5 and a
                // 5-bit day in bits 4–0.
                int eVYear = year & 0xFE00; // 1111 1110 0000 0000
                eVYear = eVYear >> 9; //&1111 1110 0000 0000) >> 9)
                // The 7-bit year field is an offset from 2000, as in ConvertDateTimeArrayToValue.
                eVYear += 2000;

                int eVMonth = year & 0x1E0; // 0001 1110 0000  
                eVMonth = eVMonth >> 5; //&0001 1110 0000) >> 5)

                int eVdayInMonth = year & 0x1F; // 0001 1111

                index++;
                // Each later word is built by hand as high byte then low byte. The index is left
                // on the low byte, so the next field starts with index++.
                byte temp = eventsInResponse[index];
                index++;
                ushort EVhourMinOfDay = (ushort)(temp << 8);
                EVhourMinOfDay += eventsInResponse[index];
                // Hour is bits 15–11 and minute is bits 10–5. For 0x5AA0 the hour is 0x5800 >> 11
                // = 11 and the minute is 0x2A0 >> 5 = 21. Bits 4–0 are not part of the time.
                int eVhourInday = EVhourMinOfDay & 0xF800; // 1111 1000 0000 0000
                eVhourInday = eVhourInday >> 11; //&1111 1000 0000 0000) >> 11

                int eVminute = EVhourMinOfDay & 0x7E0; // 0000 0111 1110 0000
                eVminute = eVminute >> 5; //&0000 0111 1110 0000) >> 5

                index++;
                byte temp2 = eventsInResponse[index];
                index++;
                ushort EVsecondMillisecond = (ushort)(temp2 << 8);
                EVsecondMillisecond += eventsInResponse[index];
                // The high byte is seconds. The low byte is a count that is later scaled by
                // 1/nomFreq into the fraction passed to PQZDateTime.
                int eVSecond = EVsecondMillisecond & 0xFF00; // 1111 1111 0000 0000
                eVSecond = eVSecond >> 8; //&1111 1111 0000 0000) >> 8

                int eVMillisecond = EVsecondMillisecond & 0xFF; // 0000 0000 1111 1111

                index++;
                // The device index is big-endian and ends up in SystemEvent.DeviceIndex.
                ushort eVDeviceIndex = eventsInResponse[index];
                index++;
                eVDeviceIndex <<= 8;
                eVDeviceIndex += eventsInResponse[index];

                index++;
                byte temp3 = eventsInResponse[index];
                index++;
                ushort eV_RW_and_evetClass = (ushort)(temp3 << 8);
                eV_RW_and_evetClass += eventsInResponse[index];

                // Bit 15 of this word is a read/write flag; bits 14–0 select the event class
                // mapped in the switch below.
                ushort eV_writeOrRead = (ushort)(eV_RW_and_evetClass & 0x8000);
                EventIDTypeEnum eV_readEventClass = (EventIDTypeEnum)(eV_RW_and_evetClass & 0x7FFF);

                byte byteGenerateBy = 100;

                // Holds the class-specific message values. Most classes leave it empty; the
                // payload cases below read extra words from offset +10 onward.
                List<string> EV_00001176_EventMessagsList = new List<string>();
                FENROBEX.Data.Events.Enums.EventClass eventClass;
                // Maps the device event ID to the shared EventClass. An ID not listed throws
                // NotSupportedException, which the outer catch turns into a null result.
                switch (eV_readEventClass)
                {
                    case EventIDTypeEnum.PowerOn:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Device_Operations_Power_On;

                        break;
                    case EventIDTypeEnum.ModifiedParameterRewritten:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Device_Operations_Modified_parameter_rewritten;

                        break;
                    case EventIDTypeEnum.EventHistoryCleared:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Device_Operations_Event_history_cleared;

                        break;
                    case EventIDTypeEnum.EnergyHistoryCleared:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Device_Operations_Energy_history_cleared;

                        break;
                    case EventIDTypeEnum.E7OverTempErrorActivated:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Environment_Over_Temperature_Error_Triggered;

                        break;
                    case EventIDTypeEnum.E7OverTempErrorDeactivated:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Environment_Over_Temperature_Error_Cleared;
                        break;
                    case EventIDTypeEnum.CapacitorGroupPerformedErrFound:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Capacitors_Set_Test_Results_Error_Found;
                        // The word at +10 is a bit mask of capacitor steps with an error. Only
                        // bits 0–14 are examined, and bit i means step i + 1, so 0x0005 yields
                        // steps 1 and 3.
                        index++;
                        ushort eVcapStepWithError = eventsInResponse[index];
                        index++;
                        eVcapStepWithError <<= 8;
                        eVcapStepWithError += eventsInResponse[index];

                        List<int> eventVcapacitorStepNumbersList = new List<int>();
                        for (ushort i = 0; i < 15; i++)
                        {
                            ushort bitNumber = (ushort)(1 << i);
                            if ((eVcapStepWithError & bitNumber) == bitNumber)
                            {
                                eventVcapacitorStepNumbersList.Add(i + 1);
                            }
                        }


                        // The word at +12 is an error bit mask. Each set bit index among 0–14 is
                        // cast to ErrorsEnam and written by its enum name, or as the number when
                        // that value is not defined in the enum.
                        index++;
                        byte temp4 = eventsInResponse[index];
                        index++;
                        ushort ev_capErrCode = (ushort)(temp4 << 8);
                        ev_capErrCode += eventsInResponse[index];

                        List<int> EventErrorsList = new List<int>();
                        for (ushort i = 0; i < 15; i++)
                        {
                            ushort bitNumber = (ushort)(1 << i);
                            if ((ev_capErrCode & bitNumber) == bitNumber)
                            {
                                EventErrorsList.Add(i);
                            }
                        }

                        // Joins the step numbers with a comma and space, e.g. 1, 3. An empty mask
                        // leaves an empty string, and the same holds for the error text below.
                        StringBuilder vCupsSB = new StringBuilder();
                        if (eventVcapacitorStepNumbersList.Count > 0)
                            vCupsSB.Append(eventVcapacitorStepNumbersList[0]);

                        if (eventVcapacitorStepNumbersList.Count > 1)
                        {
                            for (int i = 1; i < eventVcapacitorStepNumbersList.Count; i++)
                            {
                                vCupsSB.Append(", ");
                                vCupsSB.Append(eventVcapacitorStepNumbersList[i]);
                            }

                        }

                        StringBuilder errSB = new StringBuilder();
                        if (EventErrorsList.Count > 0)
                            errSB.Append((FENROBEX.Data.Device.G3.ErrorsEnam)EventErrorsList[0]);

                        if (EventErrorsList.Count > 1)
                        {
                            for (int i = 1; i < EventErrorsList.Count; i++)
                            {
                                errSB.Append(", ");
                                errSB.Append((FENROBEX.Data.Device.G3.ErrorsEnam)EventErrorsList[i]);
                            }
                        }

                        // Message order is the step list first, then the error names.
                        EV_00001176_EventMessagsList.Add(vCupsSB.ToString());
                        EV_00001176_EventMessagsList.Add(errSB.ToString());

                        break;
                    case EventIDTypeEnum.CapacitorGroupPerformedNoErrFound:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Capacitors_Set_Test_Results_No_Error_Found;

                        break;
                    case EventIDTypeEnum.CCTPolarityWasChangedAutomatically:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_CT_Operation_Event_CCT_Polarity_Was_Changed_Automatically;

                        break;
                    case EventIDTypeEnum.E6SynchronizationErrMeasurementDisabled:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_Synchronization_Event_Synchronization_Error;

                        break;
                    case EventIDTypeEnum.E6SynchronizationErrCleared:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_Synchronization_Event_Synchronization_Error_Disabled;

                        break;
                    case EventIDTypeEnum.TimeSettingsWasChanged:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_SYSTEM_OPERATIONS_Time_Setting_Was_Changed;

                        break;
                    case EventIDTypeEnum.DateSettingsWasChanged:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_SYSTEM_OPERATIONS_Date_Setting_Was_Changed;

                        break;
                    case EventIDTypeEnum.SystemFailedToRecoverCRCErrFactoryDefaultActivated:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.SYSTEM_ERRORS_SYSTEM_FAILED_TO_RECOV_Event_SYSTEM_FACTORY_TEST_MODE_WAS_ENABLED;

                        break;
                    case EventIDTypeEnum.AutomaticOperationModeHasBeenSet:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_Capacitor_Mode_Automatic_Operation_Mode_Has_Been_Set;

                        break;
                    case EventIDTypeEnum.ManualOperationModeHasBeenSet:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_Capacitor_Mode_Manual_Operation_Mode_Has_Been_Set;

                        break;
                    case EventIDTypeEnum.SystemShutDownALARMSignalON:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.SYSTEM_SHUT_DOWN_ALARM_SIGNAL_ON;

                        break;
                    case EventIDTypeEnum.ParallelResonanceHasBeenDetected:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_Capacitor_Control_Parallel_Resonance_Has_Been_Detected;

                        // Harmonic frequency is read from +10 and magnification from +12, but they
                        // are stored in the message list with magnification first.
                        index++;
                        ushort eV_HarmFreq = eventsInResponse[index];
                        index++;
                        eV_HarmFreq <<= 8;
                        eV_HarmFreq += eventsInResponse[index];

                        index++;
                        ushort eV_magnification = eventsInResponse[index];
                        index++;
                        eV_magnification <<= 8;
                        eV_magnification += eventsInResponse[index];

                        EV_00001176_EventMessagsList.Add(eV_magnification.ToString());
                        EV_00001176_EventMessagsList.Add(eV_HarmFreq.ToString());

                        break;
                    case EventIDTypeEnum.ALARMSignalWasSetON:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_ALARM_signal_was_set_ON;

                        break;
                    case EventIDTypeEnum.ALARMSignalWasCleared:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Event_ALARM_signal_was_cleared;

                        break;
                    case EventIDTypeEnum.PFControlHasBeenActivated:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Power_Factor_Control_Has_Been_Activated;

                        break;
                    case EventIDTypeEnum.ReactiveEnergyControlActivated:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.REACTIVE_ENERGY_CONTROL_ACTIVATED;

                        break;
                    case EventIDTypeEnum.TargetPFSetPointChanged:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Power_Factor_Control_TargetSetPoint_Changed;

                        // The set point is a 16-bit mantissa at +10 scaled by 2^-15, times 2 to
                        // the unsigned exponent at +12. For example, 29491 with exponent 0 gives
                        // 29491 / 32768 ≈ 0.89999, formatted with two decimals as 0.90 using the
                        // current culture.
                        index++;
                        byte temp5 = eventsInResponse[index];
                        index++;
                        ushort eV_targetPFSetPointVal = (ushort)(temp5 << 8);
                        eV_targetPFSetPointVal += eventsInResponse[index];

                        index++;
                        ushort eV_targetPFSetPointVal_Exponents = eventsInResponse[index];
                        index++;
                        eV_targetPFSetPointVal_Exponents <<= 8;
                        eV_targetPFSetPointVal_Exponents += eventsInResponse[index];

                        double targetPFSetPoint = eV_targetPFSetPointVal / (Math.Pow(2, 15)) * Math.Pow(2, eV_targetPFSetPointVal_Exponents);
                        EV_00001176_EventMessagsList.Add(targetPFSetPoint.ToString("F2"));


                        break;
                    case EventIDTypeEnum.TargetkVArSetPointChanged:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Power_Factor_Control_kVArSetPoint_Changed;

                        // Uses the same mantissa and exponent decode as the PF set point: 20480
                        // with exponent 8 gives 0.625 × 256, formatted as 160.00.
                        index++;
                        byte temp6 = eventsInResponse[index];
                        index++;
                        ushort eV_targetkVArSetPointVal = (ushort)(temp6 << 8);
                        eV_targetkVArSetPointVal += eventsInResponse[index];

                        index++;
                        ushort eV_targetkVArSetPointVal_Exponents = eventsInResponse[index];
                        index++;
                        eV_targetkVArSetPointVal_Exponents <<= 8;
                        eV_targetkVArSetPointVal_Exponents += eventsInResponse[index];

                        double targetkVArSetPoint = eV_targetkVArSetPointVal / (Math.Pow(2, 15)) * Math.Pow(2, eV_targetkVArSetPointVal_Exponents);
                        EV_00001176_EventMessagsList.Add(targetkVArSetPoint.ToString("F2"));

                        break;
                    case EventIDTypeEnum.DeepVoltageDropControlFunctionENABLED:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Deep_Voltage_Drop_Control_Function_ENABLED;
                        break;
                    case EventIDTypeEnum.DeepVoltageDropControlFunctionDISABLED:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Deep_Voltage_Drop_Control_Function_DISABLED;
                        break;
                    case EventIDTypeEnum.DeepVoltageDropDetectedAllCapacitorConnected:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Deep_Voltage_Drop_Detected__all_capacitor_Connected;
                        break;
                    case EventIDTypeEnum.DeepVoltageDropDeactivated:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Deep_Voltage_Drop_Deactivated;
                        break;
                    case EventIDTypeEnum.FirmwareVersionWasUpgraded:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.FIRMWARE_VERSION_WAS_UPGRADED;
                        break;
                    case EventIDTypeEnum.TargetVoltageControlSetPointWasChanged:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Target_Voltage_Control_Set_Point_Was_Changed;
                        break;
                    case EventIDTypeEnum.TargetVoltageControlHasBeenActivated:
                        eventClass = FENROBEX.Data.Events.Enums.EventClass.Target_Voltage_Control_Has_Been_Activated;
                        break;
                    default:
                        throw new NotSupportedException("Event class not supported");
                }

                // The fraction is the low-byte count divided by nomFreq, truncated to an int. With
                // nomFreq 50 and a count of 100 it is 2, and any count below nomFreq gives 0.
                int fraction = (int)(1.0 / nomFreq * eVMillisecond);
                PQZDateTime eventDate;
                try
                {
                    // A decoded year equal to a sentinel's year maps straight to that sentinel and
                    // skips the offset shift. Any exception while building or shifting the date
                    // falls back to MinValue.
                    if (eVYear == PQZDateTime.MaxValue.Year)
                        eventDate = PQZDateTime.MaxValue;
                    else if (eVYear == PQZDateTime.MinValue.Year)
                        eventDate = PQZDateTime.MinValue;
                    else
                    {
                        eventDate = new PQZDateTime(eVYear, eVMonth, eVdayInMonth, eVhourInday, eVminute, eVSecond, fraction);
                        // Convert time from UTC to local using utcOffset
                        eventDate = eventDate.AddPQZDateTimeTicks(-utcOffset);
                    }
                }
                catch
                {
                    eventDate = PQZDateTime.MinValue;
                }

                // Events before stratTime are dropped with the flag left false. MinValue-dated
                // records are exempt from this check and are still returned.
                if (filterEventsAccordingToRequestTime && eventDate.TicksTelroLor < stratTime && eventDate.TicksTelroLor != PQZDateTime.MinValue.TicksTelroLor)
                {
                    isEventAfterEndTime = false;
                    return null;
                }

                // Events after endTime set isEventAfterEndTime, but only when they are not later
                // than the current time, so future-dated events are returned.
                if (filterEventsAccordingToRequestTime && eventDate.TicksTelroLor > endTime && eventDate.TicksTelroLor <= PQZDateTime.NowTelroLor.TicksTelroLor)
                {
                    isEventAfterEndTime = true;
                    return null;
                }

                // The event is created closed, with an empty Guid, the fixed generated-by byte of
                // 100 and the UTE source name.
                SystemEvent returnData = new SystemEvent(Guid.Empty, eventClass, eventDate, EV_00001176_EventMessagsList, byteGenerateBy, GeneratedByEnum.UTE.ToString(), "", "", "", EventStatusEnum.Closed)
                {
                    DeviceIndex = eVDeviceIndex
                };

                return returnData;
            }
            catch (Exception)
            {
                // Any exception, including an unsupported event class or an index past the array
                // end, gives null with the flag cleared.
                isEventAfterEndTime = false;
                return null;
            }
        }

        /// <summary>
        /// Reads the 16 bytes from startIndex as eight 16-bit words and compares checkSum with a
        /// value computed from them.
        /// </summary>
        private bool ValidateChecksum(byte[] data, int startIndex, int checkSum)
        {
            ushort[] dataAsUshort = new ushort[8];
            const int NUM_OF_BYTES_TO_PROCESS = 16;
            for (int index = 0; index < NUM_OF_BYTES_TO_PROCESS; index += 2)
            {
                dataAsUshort[index / 2] = Converters.ConvertByteArrToUShort(Utils.SubArray(data, startIndex + index, 2));
            }

            // Because + binds tighter than &, MAX_NUM_OF_EVENTS_ALLOWED masks the whole sum: all
            // eight words plus seven, with the low five bits of the second word cleared first. For
            // example, words summing to 1000 give (1000 + 7) & MAX_NUM_OF_EVENTS_ALLOWED.
            int CHECKSUM = MAX_NUM_OF_EVENTS_ALLOWED & dataAsUshort[0] + 1 + (dataAsUshort[1] & 0xFFE0) + 1 + dataAsUshort[2] + 1 + dataAsUshort[3] + 1 + dataAsUshort[4] + 1 + dataAsUshort[5] + 1 + dataAsUshort[6] + 1 + dataAsUshort[7];
            return checkSum == CHECKSUM;
        }

        /// <summary>
        /// Builds an event-read frame made of box code, size byte, command 0x20, the 16-bit
        /// address, the 16-bit page and the CRC. Address and page are truncated to 16 bits, and the
        /// address precedes the page.
        /// </summary>
        private byte[] CreateEventsRequest(byte[] boxCode, uint currentPage, uint currentAddress, uint numOfEventsInRequest)
        {
            // The size is eight per event minus one, matching the eight words per record that
            // ValidateChecksum reads. For example, 4 events give 31; the byte cast wraps counts
            // above 32.
            byte byteSize = (byte)(numOfEventsInRequest * 8 - 1);
            byte requestEventsCommand = 0x20; // Request-EVENT
            byte[] twoBytesOfZeros = new byte[2];
            List<byte> request = new List<byte>();
            request.AddRange(boxCode);
            request.Add(byteSize);
            request.Add(requestEventsCommand);

            byte[] currentAddressBytes = Converters.ConvertUint16ToByteArray((ushort)currentAddress);
            request.AddRange(currentAddressBytes);

            byte[] currentPageBytes = Converters.ConvertUint16ToByteArray((ushort)currentPage);
            request.AddRange(currentPageBytes);

            // The CRC is computed over the frame with two zero bytes in the CRC position, the same
            // form ValidateCRC rebuilds on replies, and is then appended after the payload.
            List<byte> tempList = new List<byte>(request);
            tempList.AddRange(twoBytesOfZeros);
            ushort calculatedCRC = CalculateCRC(tempList);
            request.AddRange(Converters.ConvertUint16ToByteArray(calculatedCRC));
            return request.ToArray();
        }

        /// <summary>
        /// The reply holds the request number (bytes 0–1), command (2), status (3), last stored
        /// page (4–5) and last stored address (6–7). A failed status, a short reply or any other
        /// exception yields page 0 and address 0 instead of throwing.
        /// </summary>
        private void SetLastEventStoredPageAndAddressFromResponse(byte[] response, out uint lastStoredEventPage, out uint lastStoredEventAddress)
        {
            try
            {
                ushort requestNumber = Converters.ConvertByteArrToUShort(response.SubArray(0, 2));
                byte requestCommand = response[2];
                byte ReadStatus = response[3];

                if (!ValidateReadStatus(ReadStatus))
                    throw new Exception("Reading from device was not successful");

                lastStoredEventPage = Converters.ConvertByteArrToUShort(response.SubArray(4, 2));
                lastStoredEventAddress = Converters.ConvertByteArrToUShort(response.SubArray(6, 2));
            }
            catch (Exception)
            {
                lastStoredEventPage = 0;
                lastStoredEventAddress = 0;
            }
        }

        private bool ValidateReadStatus(byte status)
        {
            // Shifting a byte left by four and storing it back drops the high nibble, so only the
            // low four bits count: 0x30 passes and 0x01 fails.
            status <<= 4;
            return status == 0;
        }

        private bool ValidateCRC(byte[] data)
        {
            // Works on a copy, so the caller's reply keeps its CRC bytes. The last two bytes are
            // zeroed to match how the request builders compute CRCs, and the result is compared
            // with the reply's trailing two bytes. A reply shorter than two bytes throws.
            byte[] dataCopy = new byte[data.Length];
            Array.Copy(data, dataCopy, data.Length);
            dataCopy[data.Length - 2] = 0;
            dataCopy[data.Length - 1] = 0;
            ushort calculatedCRC = CalculateCRC(new List<byte>(dataCopy));
            ushort deviceCRC = Converters.ConvertByteArrToUShort(new byte[] { data[data.Length - 2], data[data.Length - 1] });
            return calculatedCRC == deviceCRC;
        }

        private bool GetDataFromDevice(TelbetecBox boxCodeAndSerialProduct, Dictionary<MeasurementParameterBase, BaseValue> input)
        {
            // A lost connection returns false at once without contacting the device.
            if (_isConnectionLost)
                return false;

            try
            {
                bool result = false;
                // The delegate has no real await, so the read runs inside the timeout policy and
                // Wait blocks the calling thread until it ends. A completed read clears
                // _isConnectionLost.
                GetTimeoutPolicyAsync().ExecuteAsync(async () =>
                {
                    result = TryGetDataFromDevice(boxCodeAndSerialProduct, input);
                    _isConnectionLost = false;

                    await Task.FromResult(0);
                }).Wait();

                return result;
            }
            catch (TimeoutException e)
            {
                // A TimeoutException reaching here is rethrown to the caller. Every other
                // exception, including a CRC failure from TryGetDataFromDevice, is reported as
                // false.
                throw e;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true after filling input's values, or throws on a CRC mismatch; it catches
        /// nothing itself.
        /// </summary>
        private bool TryGetDataFromDevice(TelbetecBox boxCodeAndSerialProduct, Dictionary<MeasurementParameterBase, BaseValue> input)
        {
            byte[] paramsAsReadRequest = CreateReadRequestFromParameters(boxCodeAndSerialProduct.Code, input.Keys);

            // The expected reply size is the 16-bit value count times two plus six header bytes,
            // so 3 values give 12 bytes.
            int numOfExpectedBytes = CalcNumOfExpectedValuesParams(input.Keys);
            numOfExpectedBytes *= 2; // From 16 bits to Bytes.
            numOfExpectedBytes += 6; // BunchSize(1), code(1) , timestamp(4)

            byte[] response = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, paramsAsReadRequest, true, numOfExpectedBytes);

            bool isValidResponse = ValidateCRC(response);
            if (!isValidResponse)
                throw new Exception("Fail to validate CRC");

            // GetParamValues fills input's values from the reply, so the dictionary passed in
            // carries the results back.
            GetParamValues(response, ref input);
            return true;
        }

        /// <summary>
        /// Works like GetDataFromDevice, with the same lost-connection check and timeout policy,
        /// except that every exception, timeouts included, returns false.
        /// </summary>
        private bool GetDataFromDeviceArrayMode(TelbetecBox boxCodeAndSerialProduct, Dictionary<MeasurementParameterBase, BaseValue> input)
        {
            if (_isConnectionLost)
                return false;

            try
            {
                bool result = false;
                GetTimeoutPolicyAsync().ExecuteAsync(async () =>
                {
                    result = TryGetDataFromDeviceArrayMode(boxCodeAndSerialProduct, input);
                    _isConnectionLost = false;

                    await Task.FromResult(0);
                }).Wait();

                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same steps as TryGetDataFromDevice, but it uses the array-mode request and expects a
        /// fixed two words per parameter.
        /// </summary>
        private bool TryGetDataFromDeviceArrayMode(TelbetecBox boxCodeAndSerialProduct, Dictionary<MeasurementParameterBase, BaseValue> input)
        {
            byte[] paramsAsReadRequest = CreateReadRequestFromParametersInArrayMode(boxCodeAndSerialProduct.Code, input.Keys);

            // Array mode always expects two 16-bit words per key, so 3 keys give 3 × 2 × 2 + 6 =
            // 18 bytes.
            int numOfExpectedBytes = 2 * input.Keys.Count;
            numOfExpectedBytes *= 2; // From 16 bits to Bytes.
            numOfExpectedBytes += 6; // BunchSize(1), code(1) , timestamp(4)

            byte[] response = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, paramsAsReadRequest, true, numOfExpectedBytes);

            bool isValidResponse = ValidateCRC(response);
            if (!isValidResponse)
                throw new Exception("Fail to validate CRC");

            GetParamValues(response, ref input);
            return true;
        }

        /// <summary>
        /// Builds one read-parameters frame for every configuration found in _deviceMapping. Codes
        /// not found are skipped, and duplicate addresses are kept.
        /// </summary>
        private byte[] CreateReadRequestFromConfigurations(TelbetecBox telbetecBox, IEnumerable<ConfigurationParameterBase> validatedConfigurations)
        {
            List<ushort> addressesAsUshort = new List<ushort>();
            foreach (ConfigurationParameterBase confParam in validatedConfigurations)
            {
                // Codes starting with G3_Inverse_I drop their last character before lookup, so
                // variants that differ only in that character share one mapping entry.
                string confParamCodeToSearchInDeviceMapping = confParam.ParameterCode.StartsWith("G3_Inverse_I") ? confParam.ParameterCode.Substring(0, confParam.ParameterCode.Length - 1) : confParam.ParameterCode;
                if (_deviceMapping.TryGetValue(confParamCodeToSearchInDeviceMapping, out TelbetecParameter telbetecParam))
                {
                    // An unsupported parameter type throws NotSupportedException out of this
                    // method.
                    IEnumerable<ushort> addressesPerParameterType = CreateReadRequestAddressesByParamType(telbetecParam.Address, telbetecParam.ParameterValueType);
                    addressesAsUshort.AddRange(addressesPerParameterType);
                }
            }

            byte[] requestAsBytes = CreateReadRequest(telbetecBox, addressesAsUshort);
            return requestAsBytes;
        }

        /// <summary>
        /// The frame is laid out as box code, size byte, command 0x10, one two-byte word per
        /// address, then the CRC.
        /// </summary>
        private byte[] CreateReadRequest(TelbetecBox box, List<ushort> requestedAddresses)
        {
            // The size byte is the address count minus one, so 10 addresses give 9. An empty list
            // gives 255, and counts above 256 wrap.
            byte byteSize = (byte)(requestedAddresses.Count - 1);
            byte readRequestCommand = 0x10; // Read-Parameters
            byte[] twoBytesOfZeros = new byte[2];
            List<byte> request = new List<byte>();
            request.AddRange(box.Code);
            request.Add(byteSize);
            request.Add(readRequestCommand);

            foreach (ushort address in requestedAddresses)
            {
                byte[] addressInBytes = Converters.ConvertUint16ToByteArray(address);
                request.AddRange(addressInBytes);
            }

            // The CRC covers the frame with its two CRC bytes set to zero, which is the form
            // ValidateCRC expects.
            List<byte> tempList = new List<byte>(request);
            tempList.AddRange(twoBytesOfZeros);
            ushort calculatedCRC = CalculateCRC(tempList);
            request.AddRange(Converters.ConvertUint16ToByteArray(calculatedCRC));
            return request.ToArray();
        }

        /// <summary>
        /// Expands one mapped address into the consecutive 16-bit addresses its value type spans.
        /// DSP_FLOAT, G3_VERSION and G3_MODEL take two, G3_SERIAL and G3_DATE_TIME take four, and
        /// WORD and G3_ALARM take one. Addresses past 65535 wrap to 0 through the ushort cast.
        /// </summary>
        private IEnumerable<ushort> CreateReadRequestAddressesByParamType(ushort address, TelbetecParameterTypeEnum paramType)
        {
            List<ushort> addresses = new List<ushort>();

            switch (paramType)
            {
                case TelbetecParameterTypeEnum.DSP_FLOAT:
                    addresses.Add(address);
                    addresses.Add((ushort)(address + 1));
                    break;
                case TelbetecParameterTypeEnum.G3_VERSION:
                    addresses.Add(address);
                    addresses.Add((ushort)(address + 1));
                    break;
                case TelbetecParameterTypeEnum.G3_SERIAL:
                    for (int i = 0; i < 4; i++)
                    {
                        addresses.Add((ushort)(address + i));
                    }
                    break;
                case TelbetecParameterTypeEnum.G3_MODEL:
                    addresses.Add(address);
                    addresses.Add((ushort)(address + 1));
                    break;
                case TelbetecParameterTypeEnum.G3_DATE_TIME:
                    for (int i = 0; i < 4; i++)
                    {
                        addresses.Add((ushort)(address + i));
                    }
                    break;
                case TelbetecParameterTypeEnum.WORD:
                    addresses.Add(address);
                    break;
                case TelbetecParameterTypeEnum.G3_ALARM:
                    addresses.Add(address);
                    break;
                default:
                    throw new NotSupportedException();
            }

            return addresses;
        }

        #endregion
    }
}
