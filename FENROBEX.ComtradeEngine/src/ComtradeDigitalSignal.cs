/*
 * Describes one COMTRADE digital (status) channel and converts its packed sample bits into a PQZ
 * ChannelDigital. BuildChannelDigital cuts the bit stream in Data into cycles, re-packs each
 * cycle's bits, and passes every cycle through SetLengthOfArrayToDigitalDataLength. That method
 * makes each cycle exactly 128 bits (16 bytes), either by cutting it or by repeating each sample
 * bit. The cycles and a payload of 1 per cycle are then formatted into the channel's raw data.
 */
using System.Collections.Generic;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using System;
using FENROBEX.ComtradeEngine.Emuns;

namespace FENROBEX.ComtradeEngine
{
    // This code is used to Convert from COMTRADE AND PQZ chunk
    internal class ComtradeDigitalSignal
    {
        /// <summary>
        /// Every cycle block sent to ChannelDigitalFormatedData is 128 bits, which is
        /// NUM_OF_BYTES_DIGITAL_DATA times 8. The same value is also used as the 0x80 mask in
        /// BuildChannelDigital.
        /// </summary>
        private const int NUM_OF_BITS_DIGITAL_DATA = 128;
        private const int NUM_OF_BYTES_DIGITAL_DATA = 16;
        private const int NUM_OF_BITS_IN_BYTE = 8;

        //The index (n) in the analog channel array in the configuration file; 
        //this number should be from 1 to Total; 
        //this number is not necessarily numerically sequential, 
        //for example, a second analog channel could have number 7. 
        public int ChannelIndex { get; set; }

        //ch_id
        public string ChannelIdentifier { set; get; }

        //ph
        //The a " must be used for currents flowing towards the equipment 
        //(as is typically done for transformers), so when dealing with transformers, an "A" sign would be at the H1 end 
        //and a "B" at the H3 side A B 
        //INPUT: N, OTPUT: R, Y, B - next value is blank
        public string PhaseIdentifier { set; get; }
        public string ComponentMonitored { set; get; }
        public StateStatus StateStatus { get; set; }
        public List<byte> OriginalData { get; set; }

        public List<byte> Data { get; set; }

        public List<bool> DataInBool { get; set; }
         
        public int NumberOfCycles { get; set; }

        public uint RequestedChannelNumber { get; set; }

        public ComtradeDigitalSignal()
        {
            this.Data = new List<byte>();
            OriginalData = new List<byte>();
            DataInBool = new List<bool>();
        }

        /// <summary>
        /// Runs once for every numOfSamplesPerCycle samples, so the last cycle may be partial. Bits
        /// past the end of Data are read as 0. In each output byte, every new sample is shifted in
        /// from the top, so after 8 samples sample 0 ends in bit 0. A partial final byte keeps its
        /// samples in the high bits: with 12 samples per cycle, samples 8 to 11 land in bits 4 to 7
        /// of byte 1.
        /// </summary>
        public ChannelDigital BuildChannelDigital(int numOfSamplesPerCycle, int offset, int numOfSamplesInData)
        {
            var numOfDataCharsInCycle = Math.Ceiling((float)numOfSamplesInData / NUM_OF_BITS_IN_BYTE);

            var dataPayload = new List<ushort>();
            var digitalData = new List<byte[]>();

            var numOfChars = (int)Math.Ceiling((float)numOfSamplesPerCycle / NUM_OF_BITS_IN_BYTE);
            for (var s1 = 0; s1 < numOfSamplesInData; s1 += numOfSamplesPerCycle)
            {
                // Adds one payload entry for each cycle block, so dataPayload and digitalData stay
                // the same length.
                dataPayload.Add(1);

                var b_onOff = new byte[numOfChars];
                for (var i = 0; i < numOfSamplesPerCycle; i++)
                {
                    // Input bits are read MSB first, and offset moves both the byte index and the
                    // bit-within-byte index k.
                    var j = (s1 + i + offset) / NUM_OF_BITS_IN_BYTE;
                    var k = (s1 + i + offset) % NUM_OF_BITS_IN_BYTE;
                    byte data = 0;
                    if (j < Data.Count)
                    {
                        data = Data[j];
                    }

                    // Selects bit k counting from the most significant bit. For example, offset 3
                    // with s1 = 0 and i = 0 gives j = 0, k = 3 and mask 16.
                    var bmask = (byte)Math.Pow(2, (NUM_OF_BITS_IN_BYTE - 1) - k);
                    var d = (byte)(data & bmask);

                    var j1 = i / NUM_OF_BITS_IN_BYTE;
                    b_onOff[j1] = (byte)(b_onOff[j1] >> 1);
                    if (d > 0)
                    {
                        b_onOff[j1] = (byte)(b_onOff[j1] | NUM_OF_BITS_DIGITAL_DATA);
                    }
                }

                var currentDigitalData = SetLengthOfArrayToDigitalDataLength(b_onOff, numOfSamplesPerCycle);
                digitalData.Add(currentDigitalData);
            }

            var formatedData = new ChannelDigitalFormatedData(dataPayload, digitalData);
            var channelSimpleAnalogue = new ChannelDigital(false, default, default, default, default, default);
            channelSimpleAnalogue.Data = formatedData.GetRawData();
            
            return channelSimpleAnalogue;
        }

        /// <summary>
        /// Brings one cycle to 128 bits. Longer cycles keep only their first 16 bytes. Exactly 128
        /// samples are returned unchanged. Shorter cycles repeat each sample bit floor(128 / n)
        /// times and write them most-significant-bit first, then pad the remaining bits with a
        /// repeated bit.
        /// </summary>
        private byte[] SetLengthOfArrayToDigitalDataLength(byte[] inputArray, int numOfSamplesInCycle)
        {
            var outputArray = new byte[NUM_OF_BYTES_DIGITAL_DATA];
            if (numOfSamplesInCycle > NUM_OF_BITS_DIGITAL_DATA)
            {
                for (var m = 0; m < NUM_OF_BYTES_DIGITAL_DATA; m++)
                {
                    outputArray[m] = inputArray[m];
                }
                return outputArray;
            }

            if (numOfSamplesInCycle == NUM_OF_BITS_DIGITAL_DATA)
            {
                return inputArray;
            }

            // The number of samples that fill whole bytes. Any leftover samples, n % 8, sit in the
            // high bits of the next byte, which is why the second loop adds an offset to the bit
            // index.
            var maxIndexFromArrayInCycle = numOfSamplesInCycle - (numOfSamplesInCycle % NUM_OF_BITS_IN_BYTE);
            var numberOfOrignalCharsInCycle = NUM_OF_BITS_DIGITAL_DATA / numOfSamplesInCycle;
            var remainingBits = NUM_OF_BITS_DIGITAL_DATA % numOfSamplesInCycle;
            var outputArrayIndex = 0;
            for (var n = 0; n < maxIndexFromArrayInCycle; n++)
            {
                var indexInOuterArray = n / NUM_OF_BITS_IN_BYTE;
                var indexInInnerArray = n % NUM_OF_BITS_IN_BYTE;
                var bOrig = (byte)((inputArray[indexInOuterArray] >> indexInInnerArray) & 0x01);
                for (var k = 0; k < numberOfOrignalCharsInCycle; k++)
                {
                    var indexInSmallArray = outputArrayIndex / NUM_OF_BITS_IN_BYTE;
                    outputArray[indexInSmallArray] = (byte)(outputArray[indexInSmallArray] << 1);
                    outputArray[indexInSmallArray] = (byte)(outputArray[indexInSmallArray] | bOrig);
                    outputArrayIndex++;
                }
            }

            // For n = 12: the first loop writes samples 0 to 7, 10 times each, giving 80 bits.
            // This loop reads bits 4 to 7 of byte 1 for samples 8 to 11, giving 40 more bits, for
            // 120 in total.
            for (var n = maxIndexFromArrayInCycle; n < numOfSamplesInCycle; n++)
            {
                var indexInOuterArray = n / NUM_OF_BITS_IN_BYTE;
                var indexInInnerArray = n % NUM_OF_BITS_IN_BYTE + (NUM_OF_BITS_IN_BYTE - (numOfSamplesInCycle - maxIndexFromArrayInCycle));
                var bOrig = (byte)((inputArray[indexInOuterArray] >> indexInInnerArray) & 0x01);
                for (var k = 0; k < numberOfOrignalCharsInCycle; k++)
                {
                    var indexInSmallArray = outputArrayIndex / NUM_OF_BITS_IN_BYTE;
                    outputArray[indexInSmallArray] = (byte)(outputArray[indexInSmallArray] << 1);
                    outputArray[indexInSmallArray] = (byte)(outputArray[indexInSmallArray] | bOrig);
                    outputArrayIndex++;
                }
            }

            // When 128 divides evenly by the stretch, for example n = 32 giving 32 × 4, the block
            // is already full.
            if (outputArrayIndex >= NUM_OF_BITS_DIGITAL_DATA)
                return outputArray;

            // In the n = 12 case, index 120 points to bit 0 of byte 14, which is the bit written
            // last. That bit is then repeated until 128 bits are reached.
            var startIndexInOuterArray = (outputArrayIndex - 1) / NUM_OF_BITS_IN_BYTE;
            var startIndexInInnerArray = outputArrayIndex % NUM_OF_BITS_IN_BYTE;
            if (startIndexInInnerArray > 0)
                startIndexInInnerArray--;
            var startBitmask = (byte)Math.Pow(2, startIndexInInnerArray);
            var b = (byte)(outputArray[startIndexInOuterArray] & startBitmask);
            if (b > 0)
                b = 1;
            while (outputArrayIndex < NUM_OF_BITS_DIGITAL_DATA)
            {
                var indexInSmallArray = outputArrayIndex / NUM_OF_BITS_IN_BYTE;
                outputArray[indexInSmallArray] = (byte) (outputArray[indexInSmallArray] << 1);
                outputArray[indexInSmallArray] = (byte) (outputArray[indexInSmallArray] | b);
                outputArrayIndex++;
            }
            return outputArray;
        }
    }
}
