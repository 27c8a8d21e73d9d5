/*
 * Reads the unit's LCD screen, sends keypad presses and param-changed writes, scans the bus for
 * units, silences and wakes them, and polls real-time measurements. Screen capture walks a chain
 * of read frames, where each reply names the next address. Background bytes are run-length
 * decoded, text bytes are mapped to character codes, and both are drawn into a 160×128 bitmap. A
 * scan syncs the baud rate, queries with an empty box code until timeout, silences each unit it
 * finds and wakes them all at the end. Real-time polling uses requests that
 * CreateRequestForRealTimeParameters stores under LockerRequestResponse; _realTimeMode chooses
 * which polling loop keeps running, and decoded replies go to the summary builders.
 */
#region Using Directives

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Data.Device.G3;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Telbetec.Gateway.DataStructures;
using FENROBEX.Telbetec.Gateway.Enums;
using FENROBEX.Telbetec.Gateway.Models;
using FENROBEX.Telbetec.Geteway.Utilities;
using Polly;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

#endregion

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        /// <summary>
        /// Writes the value 1 to the TimeManagerAdjust address of the box and waits for a 6-byte
        /// reply. A reply that fails CRC throws, so the caller never gets a silent failure.
        /// </summary>
        public void SendParamChanged(TelbetecBox box)
        {
            CreateWriteByteRequest(box.Code, (ushort)RequestResponseStandardAddresses.TimeManagerAdjust, 1, out var request);
            byte[] parmChangedResponse = SendAndWaitResponse(box.Serial, request, true, 6); //Expecting Byte
            if (!ValidateCRC(parmChangedResponse))
                throw new Exception("Unable to write params changed.");
        }

        /// <summary>
        /// Two independent frame chains are read: the background from address 0 and the text from
        /// LcdAddressForText. A CRC failure while reading throws out of here. Only the bitmap step
        /// returns null on error.
        /// </summary>
        private byte[] TryGetLCDGraphicData(TelbetecBox boxCodeAndSerialProduct)
        {
            var responseBufferBackground = GetLCDData(boxCodeAndSerialProduct, 0);
            var responseBufferText = GetLCDData(boxCodeAndSerialProduct, (ushort)RequestResponseStandardAddresses5.LcdAddressForText); //After the first section

            var resultBackground = ParseBackgroundResponses(responseBufferBackground);
            var resltText = ParseTextRsponses(responseBufferText);

            // Returns PNG-style image bytes from Converters.ImageToByte2, or null if drawing or
            // conversion threw.
            var result = CopyDataToBitmapAndCreateFile(resultBackground, resltText);

            return result;
        }

        /// <summary>
        /// Turns the button number into a one-bit mask, wraps it as the KeyOfTelbetecUnit
        /// configuration value and writes it to the keyboard address. A CRC failure throws.
        /// Otherwise the result of GetWritingStatus on the 6-byte reply is returned.
        /// </summary>
        private bool TrySendKeybordCommand(TelbetecBox boxCodeAndSerialProduct, byte button)
        {
            FENROBEXValue<byte> value = new FENROBEXValue<byte>(InitValToWriteForKeybordButton(button));
            ConfigurationParameterAndValue config = new ConfigurationParameterAndValue(StandardConfigurationEnum.KeyOfTelbetecUnit, value);

            CreateWriteButtonRequestFromConfiguration(boxCodeAndSerialProduct.Code, (ushort)RequestResponseStandardAddresses4.TelbetecKeyboardAddress, config, out var request);
            //Expecting Byte
            var keybordCommandResponse = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, request, true, 6);
            if (!ValidateCRC(keybordCommandResponse))
                throw new Exception("Fail to validate CRC");

            return GetWritingStatus(keybordCommandResponse);
        }

        private byte InitValToWriteForKeybordButton(byte button)
        {
            // Button n sets bit n-1: button 1 gives 0x01, button 3 gives 0x04 and button 8 gives
            // 0x80. Button 0 or any button above 8 yields 0 after the byte cast, because the
            // shifted bit falls outside the low byte.
            return (byte)(1 << (button - 1));
        }

        private void CreateWriteButtonRequestFromConfiguration(byte[] boxCode, ushort addressToWrite, ConfigurationParameterAndValue configAndVal, out byte[] dspFloatRequest)
        {
            List<byte> fullPacketToSend = new List<byte>();
            // The configuration value must be a FENROBEXValue<byte>. Any other type makes the
            // as-cast null, and reading Value then throws NullReferenceException.
            var val = (configAndVal.ConfigurationValue as FENROBEXValue<byte>).Value;
            // Four-byte payload in which only the second byte carries the button mask. The other
            // three are sent as zero.
            byte[] parameters = {
                0x00 //Button To Read
                ,val // Button to Write
                ,0x00 // Button Count
                ,0x00 // Parameter Type - u8 B
            };

            fullPacketToSend.AddRange(parameters);

            CreateWriteRequest(boxCode, addressToWrite, fullPacketToSend, out dspFloatRequest, 0);
        }

        /// <summary>
        /// Each frame's byte 2 gives the number of two-byte data words, and the data starts at byte
        /// 6. A frame with length 3 therefore contributes bytes 6 to 11. A frame shorter than 6 +
        /// 2×length throws IndexOutOfRangeException. Decoded output from all frames is concatenated
        /// in order, so a run at the start of one frame repeats the last value of the previous
        /// frame.
        /// </summary>
        private List<byte> ParseBackgroundResponses(List<byte[]> responseBufferBackground)
        {
            var responseLCDResult = new List<byte>();

            for (var i = 0; i < responseBufferBackground.Count; i++)
            {
                var response = responseBufferBackground[i];
                var dataLengthInBytes = Convert.ToUInt16(response[2]);
                var indexOfFirstDataParam = 6;
                for (var j = 0; j < dataLengthInBytes; j++)
                {
                    UnpackByte2Background(response[indexOfFirstDataParam], ref responseLCDResult);
                    UnpackByte2Background(response[indexOfFirstDataParam + 1], ref responseLCDResult);

                    indexOfFirstDataParam += 2;

                }
            }

            return responseLCDResult;
        }

        /// <summary>
        /// A byte with the top bit set is a run: its low 7 bits say how many more copies of the
        /// last decoded value to append. Any other byte is appended as is. For example, 0x15
        /// followed by 0x83 gives 0x15, 0x15, 0x15, 0x15. A run byte that arrives before any value
        /// throws InvalidOperationException from Last(). A run of 0x80 appends nothing.
        /// </summary>
        private void UnpackByte2Background(byte valFromResponse, ref List<byte> ans)
        {
            if ((valFromResponse & 0x80) != 0)
            {
                var valToRepeat = ans.Last();
                var repeateBits = (valFromResponse & 0x7f);
                for (var i = 0; i < repeateBits; i++)
                {
                    ans.Add(valToRepeat);
                }
            }
            else
            {
                ans.Add(valFromResponse);
            }
        }

        /// <summary>
        /// Uses the same frame layout as the background: byte 2 is the word count, the data starts
        /// at byte 6, and every byte maps to one character cell with no run-length step.
        /// </summary>
        private List<byte> ParseTextRsponses(List<byte[]> responseBufferText)
        {
            var responseLCDResult = new List<byte>();

            for (var i = 0; i < responseBufferText.Count; i++)
            {
                var response = responseBufferText[i];
                var dataLengthInBytes = Convert.ToUInt16(response[2]);
                var indexOfFirstDataParam = 6;
                for (var j = 0; j < dataLengthInBytes; j++)
                {
                    var value = UnpackByte2Chars(response[indexOfFirstDataParam]);
                    responseLCDResult.Add(value);

                    value = UnpackByte2Chars(response[indexOfFirstDataParam + 1]);
                    responseLCDResult.Add(value);

                    indexOfFirstDataParam += 2;
                }
            }

            return responseLCDResult;
        }

        /// <summary>
        /// Adds 0x20 to the raw byte, so 0x21 becomes 0x41. The raw value 95 is first set to 0,
        /// which gives 0x20, a code the bitmap step draws no glyph for. Byte arithmetic wraps, so
        /// raw values of 0xE0 and above land below 0x20.
        /// </summary>
        private byte UnpackByte2Chars(byte valFromResponse)
        {
            var value = valFromResponse;
            if (value == 95) value = 0;
            value += 0x20;
            return value;
        }

        /// <summary>
        /// Follows the address chain from the given start address. Each reply carries the address
        /// of the next frame in bytes 4 and 5. Reading stops after the frame whose next address is
        /// 3456 or more, or after 15 frames. A CRC failure throws and discards the frames already
        /// collected.
        /// </summary>
        private List<byte[]> GetLCDData(TelbetecBox boxCodeAndSerialProduct, ushort addressUshort)
        {
            var responseBuffer = new List<byte[]>();
            var maxFamesCount = 15;
            var maxAddress = 3456;
            var framesCount = 0;
            do
            {
                var addresShortArr = BitConverter.GetBytes(addressUshort);
                // Swaps the BitConverter bytes so that, on a little-endian host, the high byte of
                // the address goes first in the request.
                byte[] addresArray = { addresShortArr[1], addresShortArr[0] };
                var request = CreateReadRequestForLCDGraphicData(boxCodeAndSerialProduct.Code, addresArray);

                var response = SendAndWaitResponseForLCD(boxCodeAndSerialProduct.Serial, request);

                if (!ValidateCRC(response))
                    throw new Exception("Fail to validate CRC");

                responseBuffer.Add(response);
                ushort newAddress;
                if (!GetNewAddress(response, out newAddress))
                    return responseBuffer;

                addressUshort = newAddress;
                framesCount++;
            } while (addressUshort < maxAddress && framesCount < maxFamesCount);
            return responseBuffer;
        }

        /// <summary>
        /// Draws a 160×128 picture from two layers. The background packs 6 pixels per byte in bits
        /// 5 to 0, with 27 bytes per pixel row. Text holds one character per 6×8 cell, with 27
        /// cells per text row. Each pixel starts as the background colour and is flipped wherever
        /// the character glyph has a set bit.
        /// </summary>
        private byte[] CopyDataToBitmapAndCreateFile(List<byte> backgroundData, List<byte> TextData)
        {
            byte[] retVal = null;
            try
            {
                var widthInPixels = 160; //LCD width in pixels
                var heightInPixels = 8 * 16; //LCD height in pixels

                // Index 0 is white and index 1 is black. The lightBlue and black ints below are
                // indexes into this array.
                Color[] colors = { Color.White, Color.Black };
                int color;
                int lightBlue = 0;
                int black = 1;

                //PROCCESSING THE GRAPHIC DATA
                var bitmapPic = new Bitmap(widthInPixels, heightInPixels);
                try
                {
                    for (var widthIterator = 0; widthIterator < widthInPixels; widthIterator++)
                    {
                        for (var heightIterator = 0; heightIterator < heightInPixels; heightIterator++)
                        {
                            try
                            {
                                byte mask = 0x20;
                                // Works out which bit of the packed byte holds this pixel. For
                                // x=13, y=2 it picks byte 13/6 + 2×27 = 56 and mask 0x20>>1 =
                                // 0x10.
                                mask = (byte)(mask >> (widthIterator % 6));
                                if ((backgroundData[widthIterator / 6 + heightIterator * 27] & mask) != 0)
                                    color = black;
                                else
                                    color = lightBlue;

                                // Glyphs cover only rows 0 to 6 of each 8-row cell. Row 7 keeps
                                // the plain background colour.
                                if (heightIterator % 8 < 7)
                                {
                                    byte charNum = TextData[widthIterator / 6 + (heightIterator / 8) * 27];
                                    if (charNum >= 0x21 && charNum <= 0x9f)
                                    {
                                        if (CharsMapLCD.Instance.CharsMap[charNum][heightIterator % 8][widthIterator % 6] == 1)
                                            color = black + lightBlue - color;
                                    }
                                    else if (charNum >= 0xa0 && charNum <= 0xb1)
                                    {
                                        var secondInt = heightIterator % 2;
                                        var firstInt = (heightIterator % 8) / 2;
                                        byte mask2 = 0x20;
                                        mask2 = (byte)(mask2 >> (widthIterator % 6));
                                        if ((CharsMapLCD.Instance.CharsSpecialMap[charNum][firstInt][secondInt] & mask2) != 0)
                                            color = black + lightBlue - color;
                                    }
                                }
                                // The per-pixel catch means an index past the end of either layer
                                // skips only that pixel, which then keeps the bitmap's initial
                                // value.
                                bitmapPic.SetPixel(widthIterator, heightIterator, colors[color]);
                            }
                            catch { }
                        }
                    }
                    // Must run before the finally block disposes the bitmap. If this conversion
                    // throws, the outer catch makes the method return null.
                    retVal = Converters.ImageToByte2(bitmapPic);
                }
                finally
                {
                    if (bitmapPic != null)
                        ((IDisposable)bitmapPic).Dispose();
                }

            }
            catch { }

            return retVal;
        }

        /// <summary>
        /// Reads the next frame address from bytes 4 and 5, high byte first. It goes through a
        /// signed Int16, so an address of 0x8000 or more is negative and Convert.ToUInt16 throws
        /// OverflowException.
        /// </summary>
        private bool GetNewAddress(byte[] response, out ushort newAddress)
        {
            var newAddressByteArr = new byte[] { response[5], response[4] };
            var addressShort = BitConverter.ToInt16(newAddressByteArr, 0);
            newAddress = Convert.ToUInt16(addressShort);
            return true;
        }

        /// <summary>
        /// Reads the next address the same way as GetNewAddress, throws when status byte 3 is
        /// nonzero, then decodes response[2] two-byte words from byte 6 with UpdatePattern. The
        /// results are appended to the caller's list.
        /// </summary>
        private void GetDataFromLCDResponse(byte[] response, ref List<byte> responseBuffer, out ushort newAddress)
        {
            var newAddressByteArr = new byte[] { response[5], response[4] };
            var addressShort = BitConverter.ToInt16(newAddressByteArr, 0);
            newAddress = Convert.ToUInt16(addressShort);

            var dataLength = Convert.ToUInt16(response[2]);

            if (response[3] != 0)
                throw new Exception("There is an error in returning values in the response");


            var indexOfFirstDataParam = 6;
            for (var iter = 0; iter < dataLength; iter++)
            {
                UpdatePattern(responseBuffer, response[indexOfFirstDataParam]);

                UpdatePattern(responseBuffer, response[indexOfFirstDataParam + 1]);

                indexOfFirstDataParam += 2;
            }
        }

        /// <summary>
        /// Values 0 to 63 are literal pixel bytes. A larger value is a run of 255 minus the value
        /// copies of the last stored byte. The bytes {pattern, 0xFF} read little-endian as a
        /// negative short, and ~ of that short equals 255 - pattern. For example, 0xFE gives -2,
        /// whose complement is 1, so one copy is added; 0x40 gives 191 copies. A run with nothing
        /// stored yet throws from Last().
        /// </summary>
        private static void UpdatePattern(List<byte> responseBuffer, byte pattern)
        {
            if (pattern >= 0 && pattern <= 63)
                responseBuffer.Add(pattern);
            else
            {
                int numOfRepetitions;
                if (pattern > 63)
                {
                    byte[] twoWordsArr = { pattern, 0xff };
                    numOfRepetitions = ~BitConverter.ToInt16(twoWordsArr, 0);

                }
                else
                {
                    numOfRepetitions = ~pattern;
                }

                var valToBePattern = responseBuffer.Last();

                for (var i = 0; i < numOfRepetitions; i++)
                {
                    responseBuffer.Add(valToBePattern);
                }
            }
        }

        #region Scan

        /// <summary>
        /// The baud sync is attempted first and its errors are ignored. Each query uses a zero box
        /// code and an empty serial. A found unit is added and silenced before the next query. A
        /// TimeoutException ends the scan, and other exceptions only retry. The 10-second limit is
        /// checked at the top of each pass, so a slow query can run past it. Afterwards every found
        /// unit is woken, and wake failures are ignored.
        /// </summary>
        private HashSet<G3DeviceInfo> ScanDevices()
        {
            var deviceInfoSet = new HashSet<G3DeviceInfo>();
            var stopScan = false;
            var stopwatch = new Stopwatch();

            try
            {
                SendSyncBaudRateMessage();
            }
            catch { }

            stopwatch.Start();

            while (!stopScan)
            {
                if (stopwatch.ElapsedMilliseconds >= 10000)//10 Seconds
                    break;

                try
                {
                    var deviceInfo = BuildG3DeviceInfo(new TelbetecBox { Code = new byte[2], Serial = string.Empty });
                    if (!(deviceInfo is null))
                    {
                        deviceInfoSet.Add(deviceInfo);
                        SilenceUnit(deviceInfo.BoxCode);
                    }
                }
                catch (TimeoutException)
                {
                    stopScan = true;
                }
                catch (Exception)
                {
                }
            }

            stopwatch.Stop();
            foreach (var itemG3DeviceInfo in deviceInfoSet)
            {
                try
                {
                    WakeUpUnit(itemG3DeviceInfo.BoxCode);
                }
                catch { }
            }

            return deviceInfoSet;
        }

        private G3DeviceInfo BuildG3DeviceInfo(TelbetecBox telbetecBox)
        {
            var boxCode = RequestDeviceInfo(telbetecBox, out var serialNumber, out var modelCode, out var version, out var hwVersion, out var productCode);

            // A box code of 0 in the reply means no unit is reported, so null is returned and the
            // scan adds nothing.
            if (boxCode == 0)
                return null;

            var deviceInfo = new G3DeviceInfo
            {
                Com = _serialPort.PortName,
                Baudrate = _serialPort.BaudRate,

                BoxCode = boxCode,
                SerialNumber = serialNumber,
                ModelCode = modelCode,
                Version = version,
                HwVersion = hwVersion,
                Product = (G3ProductTypeEnum)productCode,
            };

            return deviceInfo;
        }

        /// <summary>
        /// Reads six device-info registers in one request and slices the 18-byte reply. Bytes 0 and
        /// 1 are the box code, which is returned. Bytes 4 to 7 hold the serial, bytes 8 to 11 the
        /// model code, from which the HW version is also derived, and bytes 12 to 15 the firmware
        /// version. A CRC failure throws.
        /// </summary>
        public ushort RequestDeviceInfo(TelbetecBox boxCodeAndSerialProduct, out string serialNumber, out string modelCode, out string version, out string hwVersion, out int productCode)
        {
            var request = CreateReadRequest(boxCodeAndSerialProduct, new List<ushort>{
                (ushort)G3DeviceInfoConstants.SerialNumberHeadAddress,
                (ushort)G3DeviceInfoConstants.SerialNumberTailAddress,
                (ushort)G3DeviceInfoConstants.ModelCodeAddress,
                (ushort)G3DeviceInfoConstants.HWVersionAddress,
                (ushort)G3DeviceInfoConstants.ProductCodeAddress,
                (ushort)G3DeviceInfoConstants.FirmwareVersion
            });

            var numberBytesToRead = 18; // 18: 4 serial code, 4 HW version 2 Product code 4 version 2 Answer code 2 size
            var bytes = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, request, false, numberBytesToRead);
            if (!ValidateCRC(bytes)) throw new Exception("Fail to validate CRC");

            var serialNumb = Converters.ConvertByteArrToUInt(bytes.SubArray(4, 4));
            serialNumber = Converters.ConvertSerialNumber(serialNumb);

            var modelCodeValue = Converters.ConvertByteArrToUInt(bytes.SubArray(8, 4));
            modelCode = Converters.ConvertModelCode(modelCodeValue);
            hwVersion = Converters.ConvertHwVersion(modelCodeValue);

            // The product code is the high nibble of byte 8, so 0x3A gives 3.
            productCode = bytes[8] >> 4;

            version = Converters.ConvertFwVersion(bytes.SubArray(12, 4));
            var newBoxCode = Converters.ConvertByteArrToUShort(bytes.SubArray(0, 2));

            return newBoxCode;
        }
        #endregion

        #region Handle if Response falls down

        /// <summary>
        /// Probes the unit with a device-info read. Any failure, including a serial missing from
        /// _serialToBoxCode, marks that serial as unsynced. It clears IsExistsSyncDevice when no
        /// serial is left in sync, starts the baud sync operation for the serial and returns true.
        /// </summary>
        private bool IsDeviceNotResponsive(string serial)
        {
            try
            {
                var boxCode = _serialToBoxCode[serial];

                RequestDeviceInfo(new TelbetecBox { Code = boxCode, Serial = serial }, out _, out _, out _, out _, out _);
                return false;
            }
            catch
            {
                _serialToIsConnectionSync[serial] = false;

                if (!_serialToIsConnectionSync.Values.Contains(true))
                {
                    IsExistsSyncDevice = false;
                }

                _syncBaudrateOperation.Start(serial);
                return true;
            }
        }

        #endregion

        #region Silence

        /// <summary>
        /// Writes SILNCE_TIME_IN_SECONDS to the LcdFileDataForbidden address and then marks the box
        /// as silent. The polling loops skip reads for any box marked silent. If the CRC check
        /// fails it throws before the mark, so _silentUnits is left unchanged.
        /// </summary>
        public void SilenceUnit(ushort boxCode)
        {
            CreateWriteByteRequest(Converters.ConvertUint16ToByteArray(boxCode), (ushort)RequestResponseStandardAddresses5.LcdFileDataForbidden, SILNCE_TIME_IN_SECONDS, out var request, 0);
            var silenceCommandResponse = SendAndWaitResponse(string.Empty, request, false, 6);
            if (!ValidateCRC(silenceCommandResponse))
                throw new Exception("Fail to validate CRC");

            _silentUnits.AddOrUpdate(boxCode, true, (b, v) => { return v = true; });
        }

        /// <summary>
        /// Writes 0 to the same address and marks the box as not silent, so the polling loops read
        /// it again. A CRC failure throws and leaves the mark unchanged.
        /// </summary>
        public void WakeUpUnit(ushort boxCode)
        {
            CreateWriteByteRequest(Converters.ConvertUint16ToByteArray(boxCode), (ushort)RequestResponseStandardAddresses5.LcdFileDataForbidden, 0, out var request, 0);
            var silenceCommandResponse = SendAndWaitResponse(string.Empty, request, false, 6);
            if (!ValidateCRC(silenceCommandResponse))
                throw new Exception("Fail to validate CRC");

            _silentUnits.AddOrUpdate(boxCode, false, (b, v) => { return v = false; });
        }

        #endregion

        /// <summary>
        /// Opens the port and writes a repeated three-byte pattern: 0x00 followed by 0xAA55 in
        /// BitConverter byte order. The list grows 3 bytes at a time until it holds at least 500,
        /// so 167 repetitions and 501 bytes are sent. A 200 ms pause follows the write.
        /// </summary>
        public void SendSyncBaudRateMessage()
        {
            OpenConnection(string.Empty, false);

            var syncMsg = new List<byte>(500);
            while (syncMsg.Count < 500)
            {
                syncMsg.Add(0x00);
                syncMsg.AddRange(BitConverter.GetBytes((ushort)0xaa55));
            }

            _serialPort.Write(syncMsg.ToArray(), 0, syncMsg.Count);
            Thread.Sleep(200);
        }

        #region Real-Time Parameters

        /// <summary>
        /// Chooses the polling mode from which sets are non-empty. For every parameter the summary
        /// builder returns, it builds a read request and an expected reply length. Each parameter
        /// is cloned and its SyncInterval is reset from its calculation base. With both sets empty,
        /// the cycle branch runs and First() throws InvalidOperationException.
        /// </summary>
        private void CreateRequestForRealTimeParameters(byte[] boxCode
                                                , HashSet<MeasurementParameterBase> parameters1Sec
                                                , HashSet<MeasurementParameterBase> parametersCycle)
        {
            RealTimeModeG3Enum mode;
            byte[] readCycleAnd1SecRequest = null;
            int numValuesExpectedCycleAnd1Sec = 0;
            byte[] readCycleRequest = null;
            int numValuesExpectedCycle = 0;
            byte[] read1SecRequest = null;
            int numValuesExpected1Sec = 0;

            List<MeasurementParameterBase> paramToRequestRealTimeCycleAnd1Sec = new List<MeasurementParameterBase>();
            List<MeasurementParameterBase> paramToRequestRealTimeCycle = new List<MeasurementParameterBase>();
            List<MeasurementParameterBase> paramToRequestRealTime1Sec = new List<MeasurementParameterBase>();

            if (parameters1Sec.Count > 0 && parametersCycle.Count > 0)
            {
                mode = RealTimeModeG3Enum.CycleAnd1sec;
                // The union of both sets feeds the single combined builder. Two requests are then
                // built: one with every parameter and one with only the cycle-based ones, and the
                // combined poll loop alternates between them.
                var commonParameters = new HashSet<MeasurementParameterBase>(parametersCycle);

                foreach (var itemParam in parameters1Sec)
                    commonParameters.Add(itemParam);

                _realTimeDataSummaryBuilder1SecAndCycleParam.Init(commonParameters, true, true);
                var first = commonParameters.First();
                var generalParameters = _realTimeDataSummaryBuilder1SecAndCycleParam.GetGeneralParameters(first.SyncInterval);

                for (int indexGenParams = 0; indexGenParams < generalParameters.Count; indexGenParams++)
                {
                    var param = generalParameters[indexGenParams].Clone() as MeasurementParameterBase;
                    param.SyncInterval = GetEqualSyncAndCalcBase.GetSync(param.CalcultionBase);

                    paramToRequestRealTimeCycleAnd1Sec.Add(param);

                    // Parameters calculated by cycle go in the cycle list and the rest go in the
                    // 1-second list. InsertToBufferResponseRealTime1SecAndCycle relies on these
                    // lists to split the values.
                    if (param.CalcultionBase == CalculationBase.Cycle)
                    {
                        paramToRequestRealTimeCycle.Add(param);
                    }
                    else
                    {
                        paramToRequestRealTime1Sec.Add(param);
                    }
                }

                readCycleAnd1SecRequest = CreateReadRequestFromParameters(boxCode, paramToRequestRealTimeCycleAnd1Sec);
                // The expected reply size is two bytes per register with two registers per
                // parameter, plus 3 framing words. For example, 5 parameters give (5×2+3)×2 = 26
                // bytes.
                numValuesExpectedCycleAnd1Sec = (paramToRequestRealTimeCycleAnd1Sec.Count * 2 + 3) * 2;

                readCycleRequest = CreateReadRequestFromParameters(boxCode, paramToRequestRealTimeCycle);
                numValuesExpectedCycle = (paramToRequestRealTimeCycle.Count * 2 + 3) * 2;
            }
            else if (parameters1Sec.Count > 0)
            {
                mode = RealTimeModeG3Enum.OneSecOnly;
                _realTimeDataSummaryBuilder1SecParam.Init(parameters1Sec, true, true);
                var generalParameters = _realTimeDataSummaryBuilder1SecParam.GetGeneralParameters(parameters1Sec.First().SyncInterval);

                for (int indexGenParams = 0; indexGenParams < parameters1Sec.Count; indexGenParams++)
                {
                    var param = generalParameters[indexGenParams].Clone() as MeasurementParameterBase;
                    param.SyncInterval = GetEqualSyncAndCalcBase.GetSync(param.CalcultionBase);

                    paramToRequestRealTime1Sec.Add(param);
                }

                read1SecRequest = CreateReadRequestFromParameters(boxCode, paramToRequestRealTime1Sec);
                numValuesExpected1Sec = (paramToRequestRealTime1Sec.Count * 2 + 3) * 2;
            }
            else
            {
                mode = RealTimeModeG3Enum.CycleOnly;
                _realTimeDataSummaryBuilderCycleParam.Init(parametersCycle, true, true);
                var generalParameters = _realTimeDataSummaryBuilderCycleParam.GetGeneralParameters(parametersCycle.First().SyncInterval);

                for (int indexGenParams = 0; indexGenParams < generalParameters.Count; indexGenParams++)
                {
                    var param = generalParameters[indexGenParams].Clone() as MeasurementParameterBase;
                    param.SyncInterval = GetEqualSyncAndCalcBase.GetSync(param.CalcultionBase);

                    paramToRequestRealTimeCycle.Add(param);
                }

                readCycleRequest = CreateReadRequestFromParameters(boxCode, paramToRequestRealTimeCycle);
                numValuesExpectedCycle = (paramToRequestRealTimeCycle.Count * 2 + 3) * 2;
            }

            // All request, length and parameter-list fields are swapped under the same lock that
            // SendAndGetRealTimeParameters holds, so no read can pair one mode's request with
            // another mode's length. Fields for modes that are not chosen become null or 0, and a
            // null request makes the send return without writing.
            lock (LockerRequestResponse)
            {
                _realTimeRequestCycleAnd1Sec = readCycleAnd1SecRequest;
                _realTimeNumOfValuesExpectedCycleAnd1Sec = numValuesExpectedCycleAnd1Sec;
                _paramToRequestRealTimeCycleAnd1Sec = paramToRequestRealTimeCycleAnd1Sec;

                _realTimeRequestCycle = readCycleRequest;
                _realTimeNumOfValuesExpectedCycle = numValuesExpectedCycle;
                _paramToRequestRealTimeCycle = paramToRequestRealTimeCycle;

                _realTimeRequest1Sec = read1SecRequest;
                _realTimeNumOfValuesExpected1Sec = numValuesExpected1Sec;
                _paramToRequestRealTime1Sec = paramToRequestRealTime1Sec;

                _realTimeMode = mode;
            }
        }

        /// <summary>
        /// Starts with a combined read. After each combined read it switches to cycle-only reads
        /// and restarts the timer, and the timer's Elapsed handler switches back. The result is one
        /// combined read per timer interval, with cycle-only reads in between. The loop ends once
        /// _realTimeMode changes.
        /// </summary>
        private async Task GetRealTimeDataCycleAnd1SecMode(string serial, ushort boxCode, ITargetBlock<Tuple<long, byte[], RealTimeModeG3Enum>> buffer)
        {
            _currRealTimeMode = RealTimeModeG3Enum.CycleAnd1sec;
            _timerToRequest1SecParameters.Start();
            while (_realTimeMode == RealTimeModeG3Enum.CycleAnd1sec)
            {
                _silentUnits.TryGetValue(boxCode, out var isUnitInSilenceTime);
                // Skips the read while the box is silenced or the connection is marked lost, and
                // checks again on the next pass.
                if (isUnitInSilenceTime || _isConnectionLost) 
                    continue;

                await GetTimeoutPolicyAsync().ExecuteAsync(async () =>
                {
                    if (_currRealTimeMode == RealTimeModeG3Enum.CycleOnly)
                    {
                        var readResponseBytes = new byte[_realTimeNumOfValuesExpectedCycle];
                        await SendAndGetRealTimeParameters(serial, buffer, _realTimeRequestCycle, _realTimeNumOfValuesExpectedCycle, readResponseBytes, _currRealTimeMode);
                    }
                    else
                    {
                        var readResponseBytes = new byte[_realTimeNumOfValuesExpectedCycleAnd1Sec];
                        await SendAndGetRealTimeParameters(serial, buffer, _realTimeRequestCycleAnd1Sec, _realTimeNumOfValuesExpectedCycleAnd1Sec, readResponseBytes, _currRealTimeMode);
                        _currRealTimeMode = RealTimeModeG3Enum.CycleOnly;
                        _timerToRequest1SecParameters.Start();
                    }
                    // Reached only after a read finishes inside the timeout policy, so a
                    // successful read clears the lost-connection flag.
                    _isConnectionLost = false;
                });
            }
        }

        private async Task GetRealTimeData1SecMode(string serial, ushort boxCode, ITargetBlock<Tuple<long, byte[], RealTimeModeG3Enum>> buffer)
        {
            // The reply array is sized once from the length stored when the loop starts. If the
            // request fields are later rebuilt with a different length, the length check makes
            // each send return without reading.
            var readResponseBytes = new byte[_realTimeNumOfValuesExpected1Sec];

            // GET REALTIME DATA OF PARAMETERS //
            while (_realTimeMode == RealTimeModeG3Enum.OneSecOnly)
            {
                _silentUnits.TryGetValue(boxCode, out var isUnitInSilenceTime);

                if (isUnitInSilenceTime || _isConnectionLost)
                    continue;

                await GetTimeoutPolicyAsync().ExecuteAsync(async () =>
                {
                    await SendAndGetRealTimeParameters(serial, buffer, _realTimeRequest1Sec, _realTimeNumOfValuesExpected1Sec, readResponseBytes, _realTimeMode);
                });

                // Paces the 1-second reads to about one every 200 ms plus the read time.
                await Task.Delay(200);
            }
        }

        private async Task GetRealTimeDataCycleMode(string serial, ushort boxCode, ITargetBlock<Tuple<long, byte[], RealTimeModeG3Enum>> buffer)
        {
            var readResponseBytes = new byte[_realTimeNumOfValuesExpectedCycle];

            // GET REALTIME DATA OF PARAMETERS //
            while (_realTimeMode == RealTimeModeG3Enum.CycleOnly)
            {
                _silentUnits.TryGetValue(boxCode, out var isUnitInSilenceTime);

                if (isUnitInSilenceTime || _isConnectionLost)
                    continue;

                await GetTimeoutPolicyAsync().ExecuteAsync(async () =>
                {
                    await SendAndGetRealTimeParameters(serial, buffer, _realTimeRequestCycle, _realTimeNumOfValuesExpectedCycle, readResponseBytes, _realTimeMode);
                    _isConnectionLost = false;
                });

                // Paces the cycle reads to about one every 500 ms plus the read time.
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// Stops the timer so it fires once per restart, and asks the combined loop to make its
        /// next read a combined one.
        /// </summary>
        private void Set1secParametersFlag(Object obj, System.Timers.ElapsedEventArgs Args)
        {
            _timerToRequest1SecParameters.Stop();
            _currRealTimeMode = RealTimeModeG3Enum.CycleAnd1sec;
        }

        /// <summary>
        /// Returns without doing anything when the buffer length differs from the expected count or
        /// the request is empty. Under the lock it opens the port and discards stale bytes so an
        /// old reply cannot shift this one. It then writes the request and reads exactly the
        /// expected number of bytes one at a time. A read timeout from the serial port propagates
        /// to the caller's timeout policy. The timestamp is taken after the lock is released, just
        /// before the tuple is posted.
        /// </summary>
        private async Task SendAndGetRealTimeParameters(string serial, ITargetBlock<Tuple<long, byte[], RealTimeModeG3Enum>> buffer, byte[] request, int numOfValuesExpected, byte[] readResponseBytes, RealTimeModeG3Enum mode)
        {
            if (readResponseBytes.Length != numOfValuesExpected
                || request == null
                || request.Length == 0)
                return;

            lock (LockerRequestResponse)
            {
                OpenConnection(serial, false);

                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                _serialPort.Write(request, 0, request.Length);
                for (int i = 0; i < numOfValuesExpected; i++)
                {
                    readResponseBytes[i] = (byte)_serialPort.ReadByte();
                }
            }
            await buffer.SendAsync(new Tuple<long, byte[], RealTimeModeG3Enum>(PQZDateTime.UtcNowTelroLor.TicksTelroLor, readResponseBytes, mode));
        }

        /// <summary>
        /// Pre-fills every known parameter with NaN so that any parameter the decoder does not fill
        /// stays NaN. The reply is decoded against the combined parameter list. When 1-second
        /// values are present, CheckIfNewValueFor1SecParameters compares them with prevValues1Sec
        /// and updates counter. The caller keeps that state across calls through the ref
        /// parameters.
        /// </summary>
        private void InsertToBufferResponseRealTime1SecAndCycle(Tuple<long, byte[], RealTimeModeG3Enum> resp, ref int counter, ref Dictionary<MeasurementParameterBase, float> prevValues1Sec)
        {
            bool isSecond = false;
            var values = new Dictionary<MeasurementParameterBase, float>();
            var valuesCycle = new Dictionary<MeasurementParameterBase, float>();
            var values1Sec = new Dictionary<MeasurementParameterBase, float>();

            foreach (var itemParam in _paramToRequestRealTime1Sec)
            {
                values1Sec[itemParam] = float.NaN;
                values[itemParam] = float.NaN;
            }

            foreach (var itemParam in _paramToRequestRealTimeCycle)
            {
                valuesCycle[itemParam] = float.NaN;
                values[itemParam] = float.NaN;
            }

            var readParams = _paramToRequestRealTimeCycleAnd1Sec;

            GetParamValuesForRealTimeData(resp.Item2, readParams, ref valuesCycle, ref values1Sec, ref values);

            var newValue = false;
            if (values1Sec.Count > 0)
            {
                CheckIfNewValueFor1SecParameters(ref counter, ref isSecond, ref prevValues1Sec, values1Sec, out newValue);
            }

            Dictionary<MeasurementParameterBase, float> realTimeParamCollect;
            // The full set, with cycle and 1-second values, is sampled only when the 1-second
            // values are new. Otherwise only the cycle values go to the builder.
            if (newValue)
            {
                realTimeParamCollect = values;
            }
            else
            {
                realTimeParamCollect = valuesCycle;
            }

            // AddSample and FlashData run under _realTimeLock, so a summary is flushed from the
            // same state the sample was added to.
            lock (_realTimeLock)
            {
                _realTimeDataSummaryBuilder1SecAndCycleParam.AddSample(realTimeParamCollect, resp.Item1, out var instantData, out var recordSummaryTime);
                if (instantData.Count > 0)
                {
                    FlashData(instantData, recordSummaryTime);
                }
            }
        }

        /// <summary>
        /// Decodes the reply against the cycle parameter list and feeds only the cycle values to
        /// the cycle builder. Data is flushed whenever the builder hands back instant values.
        /// </summary>
        private void InsertToBufferResponseRealTimeCycleOnly(Tuple<long, byte[], RealTimeModeG3Enum> resp)
        {
            var valuesCycle = new Dictionary<MeasurementParameterBase, float>();
            var values1Sec = new Dictionary<MeasurementParameterBase, float>();
            var values2 = new Dictionary<MeasurementParameterBase, float>();

            foreach (var itemParam in _paramToRequestRealTimeCycle)
            {
                valuesCycle[itemParam] = float.NaN;
                values2[itemParam] = float.NaN;
            }

            var readParams = _paramToRequestRealTimeCycle;

            GetParamValuesForRealTimeData(resp.Item2, readParams, ref valuesCycle, ref values1Sec, ref values2);

            if (valuesCycle.Count > 0)
            {
                _realTimeDataSummaryBuilderCycleParam.AddSample(valuesCycle, resp.Item1, out var instantData, out var recordSummaryTime);
                if (instantData.Count > 0)
                {
                    FlashData(instantData, recordSummaryTime);
                }
            }
        }
        #endregion
    }
}
