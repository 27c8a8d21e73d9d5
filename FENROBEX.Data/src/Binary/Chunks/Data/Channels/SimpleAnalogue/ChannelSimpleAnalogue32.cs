using FENROBEX.Data.Binary.Enums;
using System;
using System.Text;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue
{
    /// <summary>
    /// Channel whose Data is a stream of 16-bit little-endian control words. The top three bits
    /// select the entry type and the rest hold a cycle count and/or a factor. Most types are
    /// followed by a 4-byte amplitude.
    /// </summary>
    public class ChannelSimpleAnalogue32 : ChannelDataBase
    {
     public ChannelSimpleAnalogue32(bool isChannelSynchronizer = false,
           float? toleranceAmp = null, float? tolerancePhase = null, uint? syncronizationChannelNummber = null,
           float? multFactor = null, float? dcOffset = null, float? multFactorVI = null) :
           base(isChannelSynchronizer, toleranceAmp, tolerancePhase, syncronizationChannelNummber, multFactor, dcOffset, multFactorVI, null, null)
        {
        }

        /// <summary>
        /// Cuts the stream after CyclesInPart cycles. PartialChannel receives the leading part and
        /// the returned channel receives the remainder. If the total never exceeds CyclesInPart,
        /// both stay without data.
        /// </summary>
        public ChannelDataBase SplitChannel(int CyclesInPart, out ChannelDataBase PartialChannel)
        {
            ChannelSimpleAnalogue32 ch1 = new ChannelSimpleAnalogue32(IsChannelSynchronizer, ToleranceAmp, TolerancePhase, SyncronizationChannelNummber, MultFactor, DcOffset, MultFactorVI);
            PartialChannel = new ChannelSimpleAnalogue32(IsChannelSynchronizer, ToleranceAmp, TolerancePhase, SyncronizationChannelNummber, MultFactor, DcOffset, MultFactorVI);

            if (this.Data == null || this.Data.Length == 0)
            {
                return ch1;
            }

            UInt16 componentControlBytes;
            int numOfCycles = 0;
            byte[] ch1Data = null;
            byte[] ch2Data = null;
            ChannelControlBitsType componentControlBitsType;
            UInt16 d1 = 0, d2 = 0;
            UInt16 factor = 0;
            UInt16 ch2ccb = 0;
            int number_of_bytes_to_advance = 0;
            int num_of_bytes_to_advace = 0;

            // The step size is set by the decoded type: 6 bytes when an amplitude follows,
            // otherwise 2.
            for (int i = 0; i < this.Data.Length; i += num_of_bytes_to_advace)
            {
                componentControlBytes = BitConverter.ToUInt16(this.Data, i);
                componentControlBitsType = (ChannelControlBitsType)(componentControlBytes >> 13);

                switch (componentControlBitsType)
                {
                    case ChannelControlBitsType.SameFactor:
                        d1 = (UInt16)((componentControlBytes & 0x1FFF));
                        number_of_bytes_to_advance = 4;
                        num_of_bytes_to_advace = 2 + number_of_bytes_to_advance;
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        factor++;
                        d1 = (UInt16)((componentControlBytes & 0x1FFF));
                        number_of_bytes_to_advance = 4;
                        num_of_bytes_to_advace = 2 + number_of_bytes_to_advance;
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        factor--;
                        d1 = (UInt16)((componentControlBytes & 0x1FFF));
                        number_of_bytes_to_advance = 4;
                        num_of_bytes_to_advace = 2 + number_of_bytes_to_advance;
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:
                        // Bits 9-12 carry a 4-bit factor and bits 0-8 carry a 9-bit cycle count,
                        // so this type holds at most 511 cycles.
                        factor = (UInt16)((componentControlBytes & 0x1E00) >> 9);
                        d1 = (UInt16)((componentControlBytes & 0x1FF));
                        number_of_bytes_to_advance = 4;
                        num_of_bytes_to_advace = 2 + number_of_bytes_to_advance;
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:
                        d1 = (UInt16)(componentControlBytes & 0x1FFF);
                        number_of_bytes_to_advance = 0;
                        num_of_bytes_to_advace = 2 + number_of_bytes_to_advance;
                        break;
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:
                        factor = (UInt16)((componentControlBytes & 0x1E00) >> 9);
                        d1 = 0;
                        number_of_bytes_to_advance = 0;
                        num_of_bytes_to_advace = 2 + number_of_bytes_to_advance;
                        break;
                    default:
                        throw new NotSupportedException("Unknown Channel Simple Analog Amplitude 32 Component Control Bits Type");
                }

                // Example: with CyclesInPart = 100, a run of 30 seen when the total reaches 120
                // gives diff 20, so d1 becomes 10 and d2 becomes 20.
                numOfCycles = numOfCycles + d1;

                if (numOfCycles > CyclesInPart)
                {
                    //Split the data between first and second channels here
                    //First, adjust the d1 for first channel and create d2 for the second
                    int diff = numOfCycles - CyclesInPart;
                    //First channel gets d1 adjusted for the extra 
                    d1 = (UInt16)(d1 - diff);
                    //Second channel gets the rest of it
                    d2 = (UInt16)(diff);

                    #region First Channel Data

                    //First, create data for the first channel
                    if (d1 == 0)
                    {
                        //If d1 is zero, then we copy the original data till here
                        ch1Data = new byte[i];
                        // When d1 is 0, the leading part ends just before the entry being split.
                        Array.Copy(this.Data, ch1Data, i);
                    }
                    else
                    {
                        // Only this type needs the factor re-encoded, because it shares the
                        // control word with the cycle count.
                        if (componentControlBitsType == ChannelControlBitsType.NewFactorWithAmplitude)
                        {
                            // d1 must stay within 9 bits here, or it would overwrite the factor
                            // bits.
                            ch2ccb = (UInt16)(((UInt16)componentControlBitsType << 13) | (factor << 9) | (d1));
                        }
                        else
                        {
                            ch2ccb = (UInt16)((UInt16)componentControlBitsType << 13 | (d1));
                        }
                        //we copy the original data till here can add 0
                        //we need to copy (this data till i + ccb(2bytes) + amount of bytes we advance) since we changed it
                        ch1Data = new byte[i + 2 + number_of_bytes_to_advance];
                        Array.Copy(this.Data, ch1Data, i);
                        // Overwrites the copied control word with the reduced count and keeps the
                        // original amplitude bytes that follow it.
                        Array.Copy(BitConverter.GetBytes(ch2ccb), 0, ch1Data, i, 2);
                        Array.Copy(this.Data, i + 2, ch1Data, i + 2, number_of_bytes_to_advance);
                    }

                    #endregion

                    #region Second Channel Data

                    //Second, crate data for the second channel
                    //adding max value if we overload the size of the cycle section
                    if (componentControlBitsType == ChannelControlBitsType.ZeroAmplitude)
                    {
                        // A zero-amplitude entry has no amplitude bytes, so the remainder opens with a
                        // factor-only entry followed by a zero-amplitude entry holding d2 cycles.
                        ch2Data = new byte[(this.Data.Length - i) + 2];
                        Array.Copy(BitConverter.GetBytes((ushort)(((UInt16)ChannelControlBitsType.NewFactorWithOutAmplitude << 13) | (factor << 9))), 0, ch2Data, 0, 2);
                        Array.Copy(BitConverter.GetBytes((ushort)(((UInt16)ChannelControlBitsType.ZeroAmplitude << 13) | d2)), 0, ch2Data, 2, 2);
                        Array.Copy(this.Data, i + 2, ch2Data, 4, this.Data.Length - (i + 2));
                    }
                    else if (d2 > 511)
                    {
                        // The remainder opens with a factor-plus-amplitude entry, which is needed
                        // so the decoder has the running factor. That entry holds only 511 cycles,
                        // so the leftover goes into an extra entry.
                        ch2Data = new byte[(this.Data.Length - i) + 2 + number_of_bytes_to_advance];
                        // Type bits 011 with the current factor and 511 cycles, followed by the
                        // same amplitude bytes.
                        Array.Copy(BitConverter.GetBytes((ushort)((0 << 15) | (1 << 14) | (1 << 13) | (factor << 9) | (511))), 0, ch2Data, 0, 2);
                        Array.Copy(this.Data, i + 2, ch2Data, 2, number_of_bytes_to_advance);

                        //Adjust the extra amound cycles (d2 is adjusted) to adjust d2 section so the rest of the cycles will be added
                        d2 = (UInt16)(d2 - 511);

                        //Write the rest of cycles
                        Array.Copy(BitConverter.GetBytes((ushort)((0 << 15) | (0 << 14) | (0 << 13) | (0 << 9) | (d2))), 0, ch2Data, number_of_bytes_to_advance + 2, 2);
                        // Copies the rest of the stream from after the split entry's control word,
                        // so the entry's amplitude follows the new word.
                        Array.Copy(this.Data, i + 2, ch2Data, 2 + number_of_bytes_to_advance + 2, this.Data.Length - (i + 2));
                    }
                    else
                    {
                        ch2Data = new byte[this.Data.Length - i];
                        // Same opening entry, but all d2 cycles fit in its 9-bit count.
                        Array.Copy(BitConverter.GetBytes((ushort)((0 << 15) | (1 << 14) | (1 << 13) | (factor << 9) | (d2))), 0, ch2Data, 0, 2);
                        Array.Copy(this.Data, i + 2, ch2Data, 2, this.Data.Length - (i + 2));
                    }
                    #endregion

                    //Complete the data assigning
                    PartialChannel.Data = ch1Data;
                    ch1.Data = ch2Data;

                    break;
                }
            }

            return ch1;
        }

        /// <summary>
        /// Sums the cycle counts of all entries. Returns false only when Data is null, and an
        /// unknown type throws.
        /// </summary>
        public override bool TryGetNumberOfCycles(out int numOfCycles)
        {
            numOfCycles = 0;
            if (this.Data == null)
            {
                return false;
            }

            UInt16 componentControlBytes;
            ChannelControlBitsType componentControlBitsType;
            for (int i = 0; i < this.Data.Length;)
            {
                componentControlBytes = BitConverter.ToUInt16(this.Data, i);
                componentControlBitsType = (ChannelControlBitsType)(componentControlBytes >> 13);
                switch (componentControlBitsType)
                {
                    case ChannelControlBitsType.SameFactor:
                        // Here the whole word is added as the count, which is correct only while
                        // the type bits of this case are zero.
                        numOfCycles = numOfCycles + componentControlBytes;
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        //01-xxxx xxxx xxxx
                        numOfCycles = numOfCycles + (componentControlBytes & 0x1FFF);
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        //011-xxxx xxxx xxxx
                        numOfCycles = numOfCycles + (componentControlBytes & 0x1FFF);
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:
                        //100x-- ---- ---- ----
                        //000x--xx xxxx xxxx
                        numOfCycles = numOfCycles + (componentControlBytes & 0x1FF);
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:
                        //000-- ---- ---- ----
                        //000-xxxx xxxx xxxx
                        numOfCycles = numOfCycles + (componentControlBytes & 0x1FFF);
                        i = i + 2;
                        break;
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:
                        //100x-- ---- ---- ----
                        //000x--xx xxxx xxxx
                        i = i + 2;
                        break;
                    default:
                        throw new NotSupportedException("Unknown Channel Simple Analog Amplitude 32 Component Control Bits Type");
                }
            }

            return true;
        }



        #region Get Methods

        /// <summary>
        /// Decodes Data into runs. The factor carries over from entry to entry, and each amplitude
        /// is shifted left by the current factor.
        /// </summary>
        public override IFormatedData GetFormatedData()
        {
            ChannelSimpleAnalogue32FormatedData formatedData = new ChannelSimpleAnalogue32FormatedData();
            formatedData.Tolerance = ToleranceAmp != null ? (float)ToleranceAmp : 0;
            formatedData.MultFactor = MultFactor;
            formatedData.MultFactorVI = MultFactorVI;
            formatedData.DCOffset = DcOffset;

            if (this.Data == null || this.Data.Length == 0)
            {
                return formatedData;
            }

            UInt16 componentControlBytes;
            UInt16 numOfCycles = 0;
            int value = 0;
            UInt16 factor = 0;
            ChannelControlBitsType componentControlBitsType;
            for (int i = 0; i < this.Data.Length;)
            {
                componentControlBytes = BitConverter.ToUInt16(this.Data, i);
                componentControlBitsType = (ChannelControlBitsType)(componentControlBytes >> 13);
                switch (componentControlBitsType)
                {
                    case ChannelControlBitsType.SameFactor:
                        //0-xxxx xxxx xxxx xxxx
                        numOfCycles = componentControlBytes; ;
                        value = BitConverter.ToInt32(this.Data, i + 2);
                        // Example: a stored 3 with factor 2 decodes to 12. The shift is on Int32,
                        // so high bits can be lost.
                        value = value << factor;
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        //01--xxx xxxx xxxx xxxx
                        factor++;
                        numOfCycles = (UInt16)(componentControlBytes & 0x1FFF);
                        value = BitConverter.ToInt32(this.Data, i + 2);
                        value = value << factor;
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        //011-xxxx xxxx xxxx
                        factor--;
                        numOfCycles = (UInt16)(componentControlBytes & 0x1FFF);
                        value = BitConverter.ToInt32(this.Data, i + 2);
                        value = value << factor;
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:
                        //100x-- ---- ---- ----
                        factor = (UInt16)((componentControlBytes & 0x1E00) >> 9);
                        //000x--xx xxxx xxxx
                        numOfCycles = (UInt16)((UInt16)(componentControlBytes & 0x1FF));
                        value = BitConverter.ToInt32(this.Data, i + 2);
                        value = value << factor;
                        i = i + 2 + 4;
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:
                        //000
                        //000-- ---- ---- ----
                        //000-xxxx xxxx xxxx
                        numOfCycles = (UInt16)(componentControlBytes & 0x1FFF);
                        value = 0;
                        i = i + 2;
                        break;
                    // No cycles or value are read here, so this entry adds no run.
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:
                        //100x-- ---- ---- ----
                        //000x--xx xxxx xxxx
                        factor = (UInt16)((componentControlBytes & 0x1E00) >> 9);
                        i = i + 2;
                        continue;
                    default:
                        throw new NotSupportedException("Unknown Channel Simple Analog Amplitude 32 Component Control Bits Type");
                }

                // Every other entry adds one run, so Cycles and Amplitude stay the same length.
                formatedData.Cycles.Add(numOfCycles);
                formatedData.Amplitude.Add(value);
            }

            return formatedData;
        }

        #endregion

        public override ChannelDataBase Clone()
        {
            // MultFactorVI is carried into the copy. The byte array is copied so that edits to
            // the clone leave the source untouched.
            ChannelSimpleAnalogue32 newChannel = new ChannelSimpleAnalogue32(IsChannelSynchronizer, ToleranceAmp, TolerancePhase, SyncronizationChannelNummber, MultFactor, DcOffset, MultFactorVI);
            if (this.Data != null)
            {
                newChannel.Data = (byte[])this.Data.Clone();
            }

            return newChannel;
        }
    }
}
