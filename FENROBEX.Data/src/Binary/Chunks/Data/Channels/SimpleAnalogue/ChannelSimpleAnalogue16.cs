using System;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using FENROBEX.Data.Binary.Enums;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue
{
    /// <summary>
    /// The Data stream is a sequence of 16-bit words. The top 3 bits of each word hold the control
    /// type, and the packets are 2 or 4 bytes long depending on that type.
    /// </summary>
    public class ChannelSimpleAnalogue16 : ChannelDataBase
    {
        public ChannelSimpleAnalogue16(bool isChannelSynchronizer = false, float? toleranceAmp = null, float? tolerancePhase = null,
            uint? syncronizationChannelNummber = null, float? multFactor = null, float? dcOffset = null, float? multFactorVI = null)
            : base(isChannelSynchronizer, toleranceAmp, tolerancePhase, syncronizationChannelNummber, multFactor, dcOffset, multFactorVI)
        {
        }

        /// <summary>
        /// Splits after CyclesInPart cycles. PartialChannel gets the first part and the return
        /// value gets the rest. If the split is never reached, the returned channel has no Data and
        /// PartialChannel stays empty.
        /// </summary>
        public ChannelDataBase SplitChannel(int CyclesInPart,out ChannelDataBase PartialChannel)
        {            
            ChannelSimpleAnalogue16 super = new ChannelSimpleAnalogue16(this.IsChannelSynchronizer, this.ToleranceAmp, this.TolerancePhase,
                this.SyncronizationChannelNummber, this.MultFactor, this.DcOffset,this.MultFactorVI);

            PartialChannel = new ChannelSimpleAnalogue16(this.IsChannelSynchronizer, this.ToleranceAmp, this.TolerancePhase,
                this.SyncronizationChannelNummber, this.MultFactor, this.DcOffset,this.MultFactorVI);


            if (Data == null || Data.Length == 0)
                return super;

            UInt16 _16bit;
            int CyclesInPacket = 0;
            int TotalCyclesInPacket = 0;
            int NumOfCyclesForNextPart = 0;  
            int index = 0;
            int indexInData = 0;
            int AddAmplitude = 0;
            UInt16 firstPacket = 0;
            UInt16 LastPacket = 0;
            UInt16 newPacket = 0;

            UInt16 PartialNumOfPackages = 0;

            byte[] First = null;
            byte[] Second = null;

            ChannelControlBitsType _channelControlBitsType;
            for (int byteIndex = 0; byteIndex < Data.Length; )
            {
                _16bit = System.BitConverter.ToUInt16(Data, byteIndex);
                // Shifting by 13 keeps the 3 control bits. The lower 13 bits hold the cycle count,
                // or a 4-bit factor plus a 9-bit count.
                _channelControlBitsType = (ChannelControlBitsType)(_16bit >> 13);
                switch (_channelControlBitsType)
                {
                    case ChannelControlBitsType.SameFactor:
                        // SameFactor needs no mask here, because its control bits are assumed to
                        // be zero, so the whole word is the count.
                        CyclesInPacket = _16bit;
                        TotalCyclesInPacket = TotalCyclesInPacket + CyclesInPacket;
                        AddAmplitude = 2;
                        indexInData = 4;
                        byteIndex = byteIndex + indexInData;
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        index++;
                        CyclesInPacket = _16bit & 8191;
                        TotalCyclesInPacket = TotalCyclesInPacket + CyclesInPacket;
                        AddAmplitude = 2;
                        indexInData = 4;
                        byteIndex = byteIndex + indexInData;
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        index--;
                        CyclesInPacket = _16bit & 8191;
                        TotalCyclesInPacket = TotalCyclesInPacket + CyclesInPacket;
                        AddAmplitude = 2;
                        indexInData = 4;
                        byteIndex = byteIndex + indexInData;                     
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:                        
                        // 7680 is 0x1E00, which selects bits 9 to 12 as the shift factor. 511
                        // selects the low 9 bits as the cycle count.
                        index = (_16bit & 7680) >> 9;
                        CyclesInPacket = _16bit & 511;
                        TotalCyclesInPacket = TotalCyclesInPacket + CyclesInPacket;                          
                        AddAmplitude = 2;
                        indexInData = 4;
                        byteIndex = byteIndex + indexInData;                      
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:                      
                        CyclesInPacket = _16bit & 8191;
                        TotalCyclesInPacket = TotalCyclesInPacket + CyclesInPacket;
                        AddAmplitude = 0;
                        indexInData = 2;
                        byteIndex = byteIndex + indexInData;                       
                        break;
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:                        
                        index = (_16bit & 7680) >> 9;
                        AddAmplitude = 0;
                        indexInData = 2;
                        byteIndex = byteIndex + indexInData;                    
                        break;
                    default:
                        throw new System.NotSupportedException("Unknown Channel Simple Analog Amplitude 16 Component Control Bits Type");
                }
                
                // Splits only when the running total passes CyclesInPart. A total that lands
                // exactly on it continues to the next packet.
                if (TotalCyclesInPacket > CyclesInPart)
                {                 
                    NumOfCyclesForNextPart = TotalCyclesInPacket - CyclesInPart;
                    // Moves byteIndex back to the start of the packet that crosses the split, so
                    // the copies below split that packet in two.
                    byteIndex = byteIndex - indexInData;

                    // Example: with CyclesInPart 100, a total of 120 and 30 cycles in this packet,
                    // 10 cycles stay in the first part and 20 move to the second.
                    PartialNumOfPackages = (ushort)(CyclesInPacket - NumOfCyclesForNextPart);
                    LastPacket = (ushort)(NumOfCyclesForNextPart);

                    if (PartialNumOfPackages==0)
                    {
                        
                        First = new byte[byteIndex];
                        System.Array.Copy(Data, First, byteIndex);
                    }
                    else
                    {
                        if (_channelControlBitsType == ChannelControlBitsType.NewFactorWithAmplitude)
                        {
                            // Only NewFactorWithAmplitude needs the factor written back into the
                            // rebuilt word. The other types carry the count alone.
                            firstPacket = (ushort)(((ushort)_channelControlBitsType << 13) | (index << 9) | PartialNumOfPackages);
                        }
                        else
                        {
                            firstPacket = (ushort)(((ushort)_channelControlBitsType << 13) | PartialNumOfPackages);
                        }


                        First = new byte[byteIndex+2+AddAmplitude];
                        System.Array.Copy(Data, First, byteIndex);
                        System.Array.Copy(System.BitConverter.GetBytes(firstPacket), 0, First, byteIndex, 2);
                        System.Array.Copy(Data, byteIndex+2, First, byteIndex+2, AddAmplitude);
                    }

                    // A NewFactorWithAmplitude word can hold at most 511 cycles in its 9 bits. A
                    // larger remainder is split into 511 cycles plus a SameFactor packet that
                    // reuses the same amplitude.
                    if (_channelControlBitsType == ChannelControlBitsType.ZeroAmplitude)
                    {
                        Second = new byte[Data.Length - byteIndex + 2];
                        System.Array.Copy(System.BitConverter.GetBytes((ushort)((ushort)ChannelControlBitsType.NewFactorWithOutAmplitude << 13 | index << 9)), Second, 2);
                        System.Array.Copy(System.BitConverter.GetBytes((ushort)((ushort)ChannelControlBitsType.ZeroAmplitude << 13 | LastPacket)), 0, Second, 2, 2);
                        System.Array.Copy(Data, byteIndex + 2, Second, 4, Data.Length - (byteIndex + 2));
                    }
                    else if (LastPacket>511)
                    {
                        Second = new byte[Data.Length-byteIndex+2+AddAmplitude];

                        //Add NewFactorWithAmplitude Package
                        System.Array.Copy(System.BitConverter.GetBytes((ushort)((ushort)ChannelControlBitsType.NewFactorWithAmplitude << 13 | index << 9 | 511)), Second, 2);
                        System.Array.Copy(Data, byteIndex+2, Second, 2, AddAmplitude);

                        LastPacket = (ushort)(LastPacket - 511);                     

                        //Add SameFactor package
                        System.Array.Copy(System.BitConverter.GetBytes((ushort)((ushort)ChannelControlBitsType.SameFactor << 13 | LastPacket)), 0, Second, AddAmplitude + 2, 2);

                        //Copy and Add Data
                        System.Array.Copy(Data, byteIndex + 2, Second, 2 + AddAmplitude+2, Data.Length - (byteIndex + 2)); 
                        
                    }
                    else
                    {
                        Second = new byte[Data.Length - byteIndex];
                        // The rest always starts with a NewFactorWithAmplitude word, so the second
                        // part's shift factor is set again and does not depend on earlier packets.
                        System.Array.Copy(System.BitConverter.GetBytes((ushort)((ushort)ChannelControlBitsType.NewFactorWithAmplitude << 13 | index << 9 | LastPacket)), Second, 2);
                        System.Array.Copy(Data, byteIndex + 2, Second, 2, Data.Length - (byteIndex + 2));
                    }
                    

                    PartialChannel.Data = First;
                    super.Data = Second;

                    break;
                }
            }

            return super;
        }
        
        /// <summary>
        /// Adds up the cycles of every packet. NewFactorWithOutAmplitude only changes the factor
        /// and adds no cycles. An empty Data returns true with a count of 0.
        /// </summary>
        public override bool TryGetNumberOfCycles(out int numOfCycles)
        {
            numOfCycles = 0;

            if (Data == null)
                return false;

            for (int byteIndex = 0; byteIndex < Data.Length; )
            {
                var _16bit = System.BitConverter.ToUInt16(Data, byteIndex);
                ChannelControlBitsType _channelControlBitsType = (ChannelControlBitsType)(_16bit >> 13);
                switch (_channelControlBitsType)
                {
                    case ChannelControlBitsType.SameFactor:
                        numOfCycles = numOfCycles + _16bit;
                        byteIndex = byteIndex + 4;
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        numOfCycles = numOfCycles + (_16bit & 8191);
                        byteIndex = byteIndex + 4;
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        numOfCycles = numOfCycles + (_16bit & 8191);
                        byteIndex = byteIndex + 4;
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:
                        numOfCycles = numOfCycles + (_16bit & 511);
                        byteIndex = byteIndex + 4;
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:
                        numOfCycles = numOfCycles + (_16bit & 8191);
                        byteIndex = byteIndex + 2;
                        break;
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:
                        byteIndex = byteIndex + 2;
                        break;
                    default:
                        throw new System.NotSupportedException("Unknown Channel Simple Analog Amplitude 16 Component Control Bits Type");
                }
            }

            return true;
        }

        /// <summary>
        /// Decodes each packet into a pair of cycle count and amplitude. The amplitude is shifted
        /// left by the current factor, and the result is cast back to Int16.
        /// </summary>
        public override IFormatedData GetFormatedData()
        {
            ChannelSimpleAnalogue16FormatedData channelFormattedData = new ChannelSimpleAnalogue16FormatedData();           
            channelFormattedData.Tolerance = ToleranceAmp!=null? ToleranceAmp.Value : 0;
            channelFormattedData.MultFactor = MultFactor;
            channelFormattedData.MultFactorVI = MultFactorVI;
            channelFormattedData.DCOffset = DcOffset;

            if (Data == null || Data.Length == 0)
                return channelFormattedData;


            UInt16 _16bit;
            UInt16 CurrentCyclesRepetition = 0;
            Int16 CurrentAmplitude = 0;

            UInt16 index = 0;

            // Stops one byte early so that a trailing odd byte is never read as half a word.
            for (int byteIndex = 0; byteIndex < Data.Length -1; )
            {
                _16bit = System.BitConverter.ToUInt16(Data, byteIndex);
                switch ((ChannelControlBitsType)(_16bit >> 13))
                {
                    case ChannelControlBitsType.SameFactor:
                        CurrentCyclesRepetition = (UInt16)_16bit;
                        CurrentAmplitude = (Int16)(System.BitConverter.ToInt16(Data, byteIndex + 2) << index);
                        byteIndex = byteIndex + 4;
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        index++;
                        CurrentCyclesRepetition = (UInt16)(_16bit & 8191);
                        CurrentAmplitude = (Int16)(System.BitConverter.ToInt16(Data, byteIndex + 2) << index);
                        byteIndex = byteIndex + 4;                      
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        index--;
                        CurrentCyclesRepetition = (UInt16)(_16bit & 8191);
                        CurrentAmplitude = (Int16)(System.BitConverter.ToInt16(Data, byteIndex + 2) << index);
                        byteIndex = byteIndex + 4;                        
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:                                              
                        index = (UInt16)((_16bit & 7680) >> 9);                       
                        CurrentCyclesRepetition = (UInt16)(_16bit & 511);
                        CurrentAmplitude = (Int16)(System.BitConverter.ToInt16(Data, byteIndex + 2) << index);   
                        byteIndex = byteIndex + 4;
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:                        
                        CurrentCyclesRepetition = (UInt16)(_16bit & 8191);
                        CurrentAmplitude = (Int16)0;
                        byteIndex = byteIndex + 2;                     
                        break;
                    // Only changes the factor, so this word adds nothing to the lists.
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:
                        index = (UInt16)((_16bit & 7680) >> 9);
                        byteIndex = byteIndex + 2;
                        continue;
                    default:
                        throw new System.NotSupportedException("Unknown Channel Simple Analog Amplitude 16 Component Control Bits Type");
                }   
                
                channelFormattedData.Cycles.Add(CurrentCyclesRepetition);
                channelFormattedData.Amplitude.Add(CurrentAmplitude);
            }

            return channelFormattedData;
        }

        /// <summary>
        /// Copies Data so the clone can be changed on its own. MultFactorVI is passed to the
        /// new channel.
        /// </summary>
        public override ChannelDataBase Clone()
        {
            ChannelSimpleAnalogue16 TMPChannelDataBase = new ChannelSimpleAnalogue16(this.IsChannelSynchronizer, this.ToleranceAmp, this.TolerancePhase,
            this.SyncronizationChannelNummber, this.MultFactor, this.DcOffset, this.MultFactorVI);

            if (this.Data != null)
                TMPChannelDataBase.Data = (byte[])this.Data.Clone();            

            return TMPChannelDataBase;
        }
    }
}
