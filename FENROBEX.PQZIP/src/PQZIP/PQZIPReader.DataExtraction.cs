/*
 * Decodes the per-signal data blocks of a PQZIP record byte buffer into arrays and dictionaries,
 * and maps format codes and time quality bytes onto server enums. Each Extract method, and
 * SkipUnknownChannelData, starts reading a count- or length-prefixed block at a shared ref pointer
 * and leaves that pointer just past the block, so calls must follow the order of the blocks in the
 * buffer. Multi-byte fields are read with BitConverter and byte-swapped when the instance field
 * _Endian is Big. EnsureBytesAvailable checks each block body before it is read. The static string
 * helpers format times down to sub-millisecond ticks.
 */
namespace FENROBEX.PQZIP
{
	public partial class PQZIPReader : FENROBEX.Data.BinaryAPI.BinaryReaderAPI 
	{
		/// <summary>
		/// Holds 2^31 as a double (2147483648.0), computed once when the type is initialised; it is
		/// static but not readonly.
		/// </summary>
		private static double TWO31 = System.Math.Pow( 2.0, 31.0 ); 

		/// <summary>
		/// Translates a signal parameter code from the record into the server's BinaryParameter.
		/// Any code without a case raises InvalidPQZIPFormatException, so a new code needs a case
		/// here before its data can be read.
		/// </summary>
		private FENROBEX.Server.Common.Data.Enums.BinaryParameter GetBinaryParameter( SignalParameterCodes.ParameterCode Code ) 
		{
			switch( Code ) 
			{
				case SignalParameterCodes.ParameterCode.HarmonicsWaveV1 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.V1;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveV2 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.V2;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveV3 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.V3;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveVN : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.VN;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveV5 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.V5;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveI1 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.I1;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveI2 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.I2;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveI3 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.I3;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveIN : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.IN;

				case SignalParameterCodes.ParameterCode.HarmonicsWaveI5 : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.I5;

				case SignalParameterCodes.ParameterCode.Frequency : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.Frequency;

				case SignalParameterCodes.ParameterCode.DigitalInput : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.IODigitalInput;

				case SignalParameterCodes.ParameterCode.DSPTimer : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.Frequency ;

				case SignalParameterCodes.ParameterCode.DigitalOutput : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.IODigitalOutput;

				case SignalParameterCodes.ParameterCode.AnalogInput : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.IOAnalogInput;

				case SignalParameterCodes.ParameterCode.AnalogOuput : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.IOAnalogOutput;

				case SignalParameterCodes.ParameterCode.Relay : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.IORelay;

				case SignalParameterCodes.ParameterCode.UserValues : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.UserValues ;

				case SignalParameterCodes.ParameterCode.Vdc : 
					return FENROBEX.Server.Common.Data.Enums.BinaryParameter.Vdc ;

				default : 
					throw new FENROBEX.PQZIP.Exceptions.InvalidPQZIPFormatException( "Signal Parameter code is unknown, code: " + Code.ToString() ); 
			}
		}
		
		/// <summary>
		/// Corrects a timestamp by an offset interpolated linearly between _RTCStartOffset at
		/// _RTCStart and _RTCEndOffset at _RTCEnd. Example: start 1000 with offset 10, end 3000
		/// with offset 30 and Time 2000 give (2000-1000)/2000*20 = 10, so Offset is 20 and the
		/// result is 2020. Times outside the start-end span are extrapolated along the same line.
		/// </summary>
		private long AddRelativeOffsetToETC( long Time ) 
		{
			double YOffsetDelta = _RTCEndOffset - _RTCStartOffset ; 
			double RTCDelta = _RTCEnd - _RTCStart ; 
		
			// The division is done in double because RTCDelta is double. The cast to long
			// truncates the product toward zero before the start offset is added.
			long Offset = _RTCStartOffset + (long) ( ( Time - _RTCStart ) / RTCDelta * YOffsetDelta ) ;
			
			return Time + Offset; 
		}

		/// <summary>
		/// Reads a frequency block laid out as a 4-byte byte count followed by 4-byte entries, each
		/// a ushort value and then a ushort skip count, and returns them flattened as value, skip,
		/// value, skip. StartPointer must point at the count and ends just past the block. Example:
		/// a count of 8 yields the 4-element array [v0, s0, v1, s1] and moves StartPointer by 12.
		/// </summary>
		private ushort[] ExtractFrequency(  byte[] RawData , ref uint StartPointer , int NumberOfCycles )
		{

			//
			// Validate data 
			//
			
			if( RawData == null ) 
			{
				throw new System.ArgumentNullException( "RawData" ) ; 	
			}
				
			// NumberOfCycles is not allowd to exceed ushort.MaxValue = 65535 
			if( ( NumberOfCycles < 0 ) || ( NumberOfCycles > ushort.MaxValue ) )
			{
				throw new System.ArgumentOutOfRangeException( "NumberOfCycles" ) ;
			}

			if( NumberOfCycles > ushort.MaxValue ) 
			{
				throw new FENROBEX.PQZIP.Exceptions.PQZIPStreamReaderException.InvalidFrequencySignalException() ; 
			}

			uint CurrentDataIndex = 0 ; 			// Holds the index that we read in the while loop 

			//
			// Extract the number of bytes to read 
			//
			uint NumberOfBytesToRead = System.BitConverter.ToUInt32( RawData , ( int) StartPointer ) ; 
			// The length is read in machine order and then swapped when the stream is marked
			// Big, so every field goes through the same conversion step.
			if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big )
			{
				EndianConverters.Convert( ref NumberOfBytesToRead ) ; 
			}
			// The count is consumed here, so StartPointer now points at the first entry and every
			// entry below is addressed relative to it.
			StartPointer = StartPointer + 4;

			// A zero count is rejected as a faulty record rather than returned as an empty array.
			if( NumberOfBytesToRead == 0 ) 
			{
				throw new FENROBEX.PQZIP.Exceptions.PQZIPStreamReaderException.FaultyRecordException( "Frequency length is Zero" ) ; 
			}
						
			
			// 
			// Inilaize variables   
			// 
			EnsureBytesAvailable( RawData , StartPointer , NumberOfBytesToRead ) ; 
			// Each 2 bytes of payload becomes one array slot, so the array length is half the byte
			// count. The bounds check above makes sure the whole payload lies inside RawData
			// before any entry is read.
			ushort[] Rtn = new ushort[ NumberOfBytesToRead / 2 ] ; 


			// Extract the data 
			while( CurrentDataIndex < NumberOfBytesToRead ) 
			{
				
				ushort Value = ( ushort ) System.BitConverter.ToUInt16( RawData, (int)( StartPointer + CurrentDataIndex ) ) ; 
				ushort SkipCount = ( ushort ) System.BitConverter.ToUInt16( RawData, (int)( StartPointer + CurrentDataIndex ) + 2 ) ; 
				
				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big )
				{
					EndianConverters.Convert( ref Value ) ; 
				}

				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big )
				{
					EndianConverters.Convert( ref SkipCount ); 
				}

				// The entry at byte offset 4n fills slots 2n and 2n+1, which is why the slot index
				// is CurrentDataIndex / 2.
				Rtn[ CurrentDataIndex / 2] = Value; 
				Rtn[ ( CurrentDataIndex / 2 ) + 1 ] = SkipCount ; 
				
				CurrentDataIndex = CurrentDataIndex + 4 ; 
			}//end while 

			// The pointer moves past the payload only after the loop, because the entries were
			// addressed from the start of the payload.
			StartPointer = StartPointer + NumberOfBytesToRead;

			return Rtn;  

		}//end method ExtractFrequency 

		/// <summary>
		/// Reads the 64-bit form of the frequency block: a 4-byte byte count, then 10-byte entries
		/// made of a ushort cycle count followed by an 8-byte double value, returned as two
		/// parallel arrays of equal length. Example: a count of 30 gives three entries, Cycles[i]
		/// and Values[i] for i from 0 to 2, and moves StartPointer by 34.
		/// </summary>
		private void ExtractFrequency64Bit(  byte[] RawData , ref uint StartPointer , int NumberOfCycles , out double[] Values , out ushort[] Cycles  )
		{

			//
			// Validate data 
			//
			
			if( RawData == null ) 
			{
				throw new System.ArgumentNullException( "RawData" ) ; 	
			}
				
			// NumberOfCycles is not allowd to exceed ushort.MaxValue = 65535 
			if( ( NumberOfCycles < 0 ) || ( NumberOfCycles > ushort.MaxValue ) )
			{
				throw new System.ArgumentOutOfRangeException( "NumberOfCycles" ) ;
			}

			if( NumberOfCycles > ushort.MaxValue ) 
			{
				throw new FENROBEX.PQZIP.Exceptions.PQZIPStreamReaderException.InvalidFrequencySignalException() ; 
			}

			uint CurrentDataIndex = 0 ; 			// Holds the index that we read in the while loop 

			//
			// Extract the number of bytes to read 
			//
			uint NumberOfBytesToRead = System.BitConverter.ToUInt32( RawData , ( int) StartPointer ) ; 
			if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big )
			{
				EndianConverters.Convert( ref NumberOfBytesToRead ) ; 
			}
			StartPointer = StartPointer + 4;

			if( NumberOfBytesToRead == 0 ) 
			{
				throw new FENROBEX.PQZIP.Exceptions.PQZIPStreamReaderException.FaultyRecordException( "Frequency length is Zero" ) ; 
			}
						
			
			// 
			// Inilaize variables 
			// 
			EnsureBytesAvailable( RawData , StartPointer , NumberOfBytesToRead ) ; 
			// Both arrays are sized by whole 10-byte entries, and Index fills them in step.
			Values = new double[ NumberOfBytesToRead / 10 ] ; 
			Cycles = new ushort[ NumberOfBytesToRead / 10 ] ;


			int Index = 0; 
			// Extract the data 
			while( CurrentDataIndex < NumberOfBytesToRead ) 
			{
				
				ushort Value = System.BitConverter.ToUInt16( RawData, (int)( StartPointer + CurrentDataIndex ) ) ; 
				// The double follows the cycle count directly at offset 2 within the entry, with
				// no padding.
				double FreqValue = System.BitConverter.ToDouble( RawData, (int)( StartPointer + CurrentDataIndex ) + 2 ) ; 
				
				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big )
				{
					EndianConverters.Convert( ref Value ); 
				}

				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big )
				{
					EndianConverters.Convert( ref FreqValue ); 
				}

				Cycles[ Index ] = Value;
				Values[ Index ] = FreqValue; 
				
				CurrentDataIndex += 10; 

				Index++; 

			}//end while 

			StartPointer = StartPointer + NumberOfBytesToRead;

		}//end method ExtractFrequency64Bit 

		/// <summary>
		/// Decodes the harmonics block into a dictionary keyed by harmonic number. The block holds
		/// a ushort harmonic count, then for each harmonic a 1-byte gap, a 4-byte body length and a
		/// body of cycle runs. Each run is stored in Harmonic.Data as three ushorts: cycle count,
		/// P1 and P2. A harmonic's cycle total must not exceed NumberOfCycles and is padded up to
		/// it, and a harmonic with a body length of 0 gets no entry.
		/// </summary>
		private System.Collections.Generic.Dictionary<int , FENROBEX.Node.Common.Data.Harmonic >  ExtractHarmonics( byte[] RawData , ref uint Pointer , int NumberOfCycles ) 
		{
			
			//
			// Validate data 
			//
			if( RawData == null ) 
			{
				throw new System.ArgumentNullException( "RawData" ) ; 	
			}

			// Only the position of the count is checked here; each harmonic body is checked
			// separately by EnsureBytesAvailable.
			if( Pointer  >= RawData.Length ) 
			{
				throw new System.IO.EndOfStreamException( "Not enough bytes to read.");
			}
			
			// Validate NumberOfCycles
			// Note that Vrms1/2 numbers can be legally larger than int16 since they are not sampled 
			if( NumberOfCycles > 32768 )
			{
				throw new System.ArgumentOutOfRangeException( "NumberOfCycles cant be above 32768" ) ; 
			}

			System.Collections.Generic.Dictionary< int , FENROBEX.Node.Common.Data.Harmonic > Rtn = new System.Collections.Generic.Dictionary<int, FENROBEX.Node.Common.Data.Harmonic>() ; 
			
			ushort NumberOfHarmonics = System.BitConverter.ToUInt16( RawData , ( int ) Pointer ) ;
			if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
			{
				EndianConverters.Convert( ref NumberOfHarmonics ) ; 
			}

			int TotalNumberOfHarmonics = NumberOfHarmonics; 			// number of harmonics to read

			Pointer = Pointer + 2 ; 

			// A zero count still consumes the 2 count bytes, so the pointer stays correct for the
			// next block.
			if( TotalNumberOfHarmonics == 0 ) 
			{
				return Rtn ; 
			}
			
			// Harmonic numbers are delta coded: each header byte is the gap to the previous number
			// minus one, starting from -1. Example: gap bytes 0, 0, 2 give harmonics 0, 1 and 4.
			// The numbers therefore strictly increase, so Rtn.Add never meets a duplicate key.
			int HarmonicNumber = -1 ; 

			for( int P = 1 ; P <= TotalNumberOfHarmonics ; P++ ) 
			{
				
				HarmonicNumber += RawData[ Pointer ]  + 1 ;

				uint NumberOfBytes = System.BitConverter.ToUInt32( RawData , ( int) ( Pointer + 1 ) ) ; 
				
				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
				{
					EndianConverters.Convert( ref NumberOfBytes ) ; 
				}

				// Skips the 1-byte gap and the 4-byte length to reach the body.
				Pointer = Pointer + 5 ; 

				if( NumberOfBytes != 0 ) 
				{
					int ByteCounter = 0 ;			// Note that this is in Bytes

					EnsureBytesAvailable( RawData , Pointer , NumberOfBytes ) ; 
					FENROBEX.Node.Common.Data.Harmonic H = new FENROBEX.Node.Common.Data.Harmonic(); 
					System.Collections.Generic.List<ushort> Temp= new System.Collections.Generic.List<ushort>( ( int ) ( NumberOfBytes / 2 ) ) ; 
					int CycleCounter = 0 ; 

					while( ByteCounter < NumberOfBytes ) 
					{
						ushort NumberOfCycleInHarmonic = System.BitConverter.ToUInt16( RawData , ( int )( Pointer + ByteCounter ) ) ; 
						
						// Testing for zero before the endian swap works because zero reads the
						// same in either byte order.
						if( NumberOfCycleInHarmonic == 0 ) 
						{
							throw new FENROBEX.PQZIP.Exceptions.InvalidPQZIPFormatException( "Zero cycles found on harmonic " + HarmonicNumber.ToString() ) ; 
						}

						if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
						{
							EndianConverters.Convert( ref NumberOfCycleInHarmonic ) ;
						}


						ushort P1 = 0 ; 
						ushort P2 = 0 ;

						// A set top bit marks a compact 2-byte run: the low 15 bits hold the cycle
						// count, and P1 and P2 stay 0. Example: 0x8005 is 5 cycles with no values.
						// Without the top bit the run is 6 bytes: the count, then P1, then P2.
						if( NumberOfCycleInHarmonic >= 32768 )
						{
							NumberOfCycleInHarmonic = ( ushort ) ( NumberOfCycleInHarmonic & 0x7FFF ) ; 
							ByteCounter = ByteCounter + 2; 
						}
						else
						{
							P1 = System.BitConverter.ToUInt16( RawData , ( int )( Pointer + ByteCounter + 2 ) ) ; 
							P2 = System.BitConverter.ToUInt16( RawData , ( int )( Pointer + ByteCounter + 4 ) ) ; 
						
							if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
							{
								EndianConverters.Convert( ref P1 );
							}

							if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
							{
								EndianConverters.Convert( ref P2 );
							}
						
							ByteCounter = ByteCounter + 6; 
						}
						
						// Each run is appended as a count, P1, P2 triple, so the length of Data is
						// always a multiple of 3.
						Temp.Add( NumberOfCycleInHarmonic ) ; 
						CycleCounter = CycleCounter + NumberOfCycleInHarmonic ;  
						Temp.Add( P1 ) ; 
						Temp.Add( P2 ) ; 

						// The running total is checked after every run, so the error reports the
						// first run that pushes the harmonic past NumberOfCycles.
						if( CycleCounter > NumberOfCycles ) 
						{
							throw new FENROBEX.PQZIP.Exceptions.InvalidPQZIPFormatException( "Too many cycles in harmonic " + HarmonicNumber.ToString() + ". CycleCounter= "  + CycleCounter.ToString() + " NumberOfCycles=" + NumberOfCycles.ToString() ) ; 
						}
					} 

					// Pads a short harmonic with one run of zero values. Example: NumberOfCycles
					// 100 and runs totalling 96 append the triple 4, 0, 0, so every stored
					// harmonic covers exactly NumberOfCycles.
					if( CycleCounter < NumberOfCycles ) // the number of cycles is in a 1/2 second resolution and not in an exact ammount 
					{
						ushort NumberOfMissingCycles = (ushort)(NumberOfCycles - CycleCounter ) ; 
						Temp.Add( NumberOfMissingCycles ) ; 
						Temp.Add( 0 ) ; 
						Temp.Add( 0 ) ; 
						CycleCounter = CycleCounter + NumberOfMissingCycles ; 
					}


					// Add to list 
					H.Data = Temp.ToArray() ; 
					Rtn.Add( HarmonicNumber , H ) ;

					// The pointer advances by the declared body length after decoding, because the
					// runs were read relative to the start of the body.
					Pointer = Pointer + NumberOfBytes ; 

				}//end if

			}//end for

			return Rtn ; 	

		}//end method ExtractHarmonics 


		/// <summary>
		/// Decodes a digital input, output or relay block into channels keyed by their channel
		/// byte. The block holds a ushort channel count, then for each channel a 1-byte channel
		/// number, a 4-byte body length and 4-byte entries of two ushorts, stored flattened as in
		/// ExtractFrequency. Channels with a zero body length are skipped. A channel number that
		/// appears twice in the block makes Dictionary.Add throw ArgumentException.
		/// </summary>
		private System.Collections.Generic.Dictionary< int , FENROBEX.Node.Common.Data.BinaryIODigitalSignal.BinaryIODigitalChannel > ExtractDigitalInputOutputAndRelay( byte[] RawData , ref uint StartPointer ) 
		{

			#region Validate data 
			// Unlike the harmonics reader, this treats an empty buffer the same as a null one and
			// raises ArgumentNullException.
			if( RawData == null  || RawData.Length == 0 ) 
			{
				throw new System.ArgumentNullException( "RawData" ); 
			}

			if( StartPointer >= RawData.Length ) 
			{
				throw new System.IO.EndOfStreamException( "Not enough bytes to read.");
			}
			#endregion

			System.Collections.Generic.Dictionary< int , FENROBEX.Node.Common.Data.BinaryIODigitalSignal.BinaryIODigitalChannel > Rtn = new System.Collections.Generic.Dictionary< int , FENROBEX.Node.Common.Data.BinaryIODigitalSignal.BinaryIODigitalChannel >(8) ; 

			ushort NumberOfChannels = System.BitConverter.ToUInt16( RawData , ( int ) StartPointer ) ;
			if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
			{
				EndianConverters.Convert( ref NumberOfChannels ) ; 
			}

			int TotalNumberOfChannels = NumberOfChannels; 			// number of channels to read
			StartPointer = StartPointer + 2 ; 

			if( TotalNumberOfChannels == 0 ) 
			{
				return Rtn ; 
			}
			

			for( int P = 1 ; P <= TotalNumberOfChannels; P++ ) 
			{
				
				// Channel numbers here are absolute bytes, not delta coded as in the harmonics and
				// analog readers.
				byte ChannelNumber = RawData[ StartPointer ] ; 
				
				uint NumberOfBytes = System.BitConverter.ToUInt32( RawData , ( int) ( StartPointer + 1 ) ) ; 
				
				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
				{
					EndianConverters.Convert( ref NumberOfBytes ) ; 
				}

				StartPointer = StartPointer + 5 ; 

				if( NumberOfBytes != 0 ) 
				{
					uint       Index = 0 ;					// Note that this is in Bytes					

					uint      _Index = 0 ; 

					// Create an ushort array of size NumberOfBytes / 2 
					EnsureBytesAvailable( RawData , StartPointer , NumberOfBytes ) ; 
					ushort[] RawChannelData = new ushort[ NumberOfBytes / 2 ] ;

					while( Index < NumberOfBytes ) 
					{
						ushort RawDataFromRecord = System.BitConverter.ToUInt16( RawData , ( int )( StartPointer + Index ) ) ; 
					
						if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
						{
							EndianConverters.Convert( ref RawDataFromRecord ) ;
						}

						ushort P1 = System.BitConverter.ToUInt16( RawData , ( int )( StartPointer + Index + 2 ) ) ; 
						
						if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
						{
							EndianConverters.Convert( ref P1 );
						}
						
						// The entry at byte offset 4n fills slots 2n and 2n+1; _Index tracks the
						// slot position separately from the byte position Index.
						RawChannelData[ _Index ] = RawDataFromRecord ; 
						RawChannelData[ _Index + 1 ] = P1 ; 

						_Index = _Index + 2 ; 
						Index = Index + 4; 
					} 

					// Creagte a binary digitalchannel form the array and store it in dictionary under the ChannelNumber
					FENROBEX.Node.Common.Data.BinaryIODigitalSignal.BinaryIODigitalChannel BHC = new FENROBEX.Node.Common.Data.BinaryIODigitalSignal.BinaryIODigitalChannel( RawChannelData , 16 ) ; 

					Rtn.Add( ( int ) ChannelNumber , BHC ) ; 

					StartPointer = StartPointer + NumberOfBytes ; 

				}//end if

			}//end for

			return Rtn ; 

		}//end method ExtractDigitalInputOutputAndRelay 

		/// <summary>
		/// Decodes an analog input or output block into channels keyed by channel number, with
		/// every value widened to double. Params gives each channel's value type by its 0-based
		/// position in the block, not by its channel number, so it needs an entry for every
		/// position up to the channel count or the lookup throws KeyNotFoundException. Each entry
		/// is a ushort cycle count followed by a value of the channel's type, and a channel's
		/// counts must add up to exactly NumberOfCycles.
		/// </summary>
		private System.Collections.Generic.Dictionary< int , FENROBEX.Node.Common.Data.BinarySimpleParameterSignal.BinarySimpleParameterChannel > ExtractAnalogInputOutput( System.Collections.Generic.Dictionary< int , FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.SimpleParameterType > Params , byte[] RawData , ref uint StartPointer , int NumberOfCycles ) 
		{
			
			#region Validate data 
			if( RawData == null  || RawData.Length == 0 ) 
			{
				throw new System.ArgumentNullException( "RawData" ); 
			}

			if( StartPointer >= RawData.Length ) 
			{
				throw new System.IO.EndOfStreamException( "Not enough bytes to read.");
			}
			// Validate NumberOfCycles
			// Note that Vrms1/2 numbers can be legally larger than int16 since they are not sampled 
			if( ( NumberOfCycles < 0 ) || ( NumberOfCycles > ushort.MaxValue ) )
			{
				throw new System.ArgumentOutOfRangeException( "NumberOfCycles" ) ;
			}

			if( NumberOfCycles > ushort.MaxValue  ) 
			{
				throw new FENROBEX.PQZIP.Exceptions.PQZIPStreamReaderException.InvalidSignalException() ; 
			}
			#endregion

			System.Collections.Generic.Dictionary< int , FENROBEX.Node.Common.Data.BinarySimpleParameterSignal.BinarySimpleParameterChannel > Rtn = new System.Collections.Generic.Dictionary< int , FENROBEX.Node.Common.Data.BinarySimpleParameterSignal.BinarySimpleParameterChannel >(4) ; 
			
			ushort NumberOfChannels = System.BitConverter.ToUInt16( RawData , ( int ) StartPointer ) ;
			if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
			{
				EndianConverters.Convert( ref NumberOfChannels ) ; 
			}

			int TotalNumberOfChannels = NumberOfChannels; 			// number of channels to read
			StartPointer = StartPointer + 2 ; 

			if( TotalNumberOfChannels == 0 ) 
			{
				return Rtn ; 
			}
			
			int ChannelNumber = 0 ; 
			int ChannelNumberToStoreIn = 0 ;
			int _CycleCounter = 0; 

			for( int P = 0 ; P < TotalNumberOfChannels ; P++ ) 
			{
				
				// The cycle total is reset for each channel because each channel must cover
				// NumberOfCycles on its own.
				_CycleCounter = 0 ; 
				ChannelNumber  = RawData[ StartPointer ] ;

				// The first channel byte is an absolute number; each later byte is the gap to the
				// previous channel minus one. Example: bytes 2, 0, 3 give channels 2, 3 and 7.
				if( P == 0 ) 
				{
					ChannelNumberToStoreIn = ChannelNumber ; 
				}
				else
				{
					ChannelNumberToStoreIn = ChannelNumberToStoreIn +  ChannelNumber + 1 ;
				}

				FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.SimpleParameterType Type = Params[ P ]; 


				uint NumberOfBytes = System.BitConverter.ToUInt32( RawData , ( int) ( StartPointer + 1 ) ) ; 
				
				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
				{
					EndianConverters.Convert( ref NumberOfBytes ) ; 
				}

				StartPointer = StartPointer + 5 ; 

				// A zero body length leaves the channel out of the result, but P and the channel
				// number have already advanced, so the type and number of the next channel stay
				// aligned.
				if( NumberOfBytes != 0 ) 
				{
					uint _Index = 0 ;					// Note that this is in Bytes
					

					// Create an ushort array of size NumberOfBytes / 2 
					EnsureBytesAvailable( RawData , StartPointer , NumberOfBytes ) ; 
					System.Collections.Generic.List < ushort > RawCycleData = new System.Collections.Generic.List< ushort >( ( int ) ( NumberOfBytes / 2 ) ); 
					System.Collections.Generic.List< double > RawChannelData = new System.Collections.Generic.List< double >( ( int ) ( NumberOfBytes / 2 ) ) ; 
					while( _Index < NumberOfBytes ) 
					{
						ushort CycleCount = System.BitConverter.ToUInt16( RawData , ( int )( StartPointer + _Index ) ) ; 
					
						if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
						{
							EndianConverters.Convert( ref CycleCount ) ;
						}

						// Zero is checked before the endian swap, which works because zero reads
						// the same in either byte order.
						if( CycleCount == 0 ) 
						{
							throw new FENROBEX.PQZIP.Exceptions.InvalidPQZIPFormatException( "Zero cycles found on channel " + ChannelNumberToStoreIn.ToString() ) ; 
						}

						_CycleCounter = _CycleCounter + CycleCount ; 

						double RawDataFromRecord = 0 ; 
						uint IncrementCounter = 0 ; 
						// The width of the value follows Type: Ushort is 2 bytes, Integer is 4
						// bytes signed, Float32 is 4 bytes and Double is 8 bytes. A type without a
						// case stores 0 and advances only past the 2-byte count.
						switch( Type ) 
						{
							case FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.SimpleParameterType.Ushort : 
								byte[] Temp = new byte[2]; 
								// Each value is copied out and reversed instead of going through
								// EndianConverters. The Ushort type is read as unsigned UInt16.
								System.Array.Copy( RawData , StartPointer + _Index + 2 , Temp , 0 , 2 ) ; 
								if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
								{
									System.Array.Reverse( Temp ) ; 
								}
								RawDataFromRecord = System.BitConverter.ToUInt16( Temp , 0 ); 
								IncrementCounter = 2; 
								break; 

							case FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.SimpleParameterType.Integer : 
								byte[] Temp2 = new byte[4]; 
								System.Array.Copy( RawData , StartPointer + _Index + 2 , Temp2 , 0 , 4 ) ; 
								if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
								{
									System.Array.Reverse( Temp2 ) ; 
								}
								RawDataFromRecord = System.BitConverter.ToInt32( Temp2 , 0 ); 
								IncrementCounter = 4; 
								break; 

							case FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.SimpleParameterType.Float32 : 
								byte[] Temp3 = new byte[4]; 
								System.Array.Copy( RawData , StartPointer + _Index + 2 , Temp3 , 0 , 4 ) ; 
								if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
								{
									System.Array.Reverse( Temp3 ) ; 
								}
								RawDataFromRecord = System.BitConverter.ToSingle( Temp3 , 0 ); 
								IncrementCounter = 4; 
								break; 

							case FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.SimpleParameterType.Double : 
								byte[] Temp4 = new byte[8]; 
								System.Array.Copy( RawData , StartPointer + _Index + 2 , Temp4 , 0 , 8 ) ; 
								if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
								{
									System.Array.Reverse( Temp4 ) ; 
								}
								RawDataFromRecord = System.BitConverter.ToDouble( Temp4 , 0 ); 
								IncrementCounter = 8; 
								break ; 
						}//end switch 

						RawCycleData.Add( CycleCount ) ; 
						RawChannelData.Add( RawDataFromRecord ) ; 

						// Example: a Float32 entry advances _Index by 6, and a Double entry
						// advances it by 10.
						_Index = _Index + 2 + IncrementCounter ; 

					} 


					// Unlike harmonics, analog channels get no padding: any total other than
					// NumberOfCycles, whether short or long, raises InvalidSignalException.
					if( _CycleCounter != NumberOfCycles ) 
					{
						throw new FENROBEX.PQZIP.Exceptions.PQZIPStreamReaderException.InvalidSignalException() ; 
					}

					// Creagte a binary simple parameter channel form the array and store it in dictionary under the ChannelNumberToStoreIn
					double[] RChannelData = RawChannelData.ToArray() ; 
					FENROBEX.Node.Common.Data.BinarySimpleParameterSignal.BinarySimpleParameterChannel BHC = new FENROBEX.Node.Common.Data.BinarySimpleParameterSignal.BinarySimpleParameterChannel( RawCycleData.ToArray() , RChannelData , Type ) ; 

					Rtn.Add( ChannelNumberToStoreIn , BHC ) ; 

					StartPointer = StartPointer + NumberOfBytes ; 

				}//end if

			}//end for

			return Rtn ; 

		}//end method ExtractAnalogInputOutput

		/// <summary>
		/// Maps the PQZIP time quality byte onto the binary sync quality: Locked becomes precise,
		/// Acquiring becomes coarse, the two not-locked states become good or poor clock, and any
		/// other byte becomes NotSet.
		/// </summary>
		private FENROBEX.Data.Binary.Enums.DataChunkSyncQuality  ConvertTimeQuality( byte PQZIPTimeQuality ) 
		{
			FENROBEX.Data.Binary.Enums.DataChunkSyncQuality Q = FENROBEX.Data.Binary.Enums.DataChunkSyncQuality.NotSet; 

			if( PQZIPTimeQuality == ( byte ) ( ( int ) Values.Enums.PQZIPTimeQuality.Locked ) )
			{
				Q = FENROBEX.Data.Binary.Enums.DataChunkSyncQuality.DSPSyncToEstPrecise; 
			}
			else if( PQZIPTimeQuality == ( byte ) ( ( int ) Values.Enums.PQZIPTimeQuality.Acquiring ) )
			{
				Q = FENROBEX.Data.Binary.Enums.DataChunkSyncQuality.DSPSyncToEstCoarse; 
			}
			else if( PQZIPTimeQuality == ( byte ) ( ( int ) Values.Enums.PQZIPTimeQuality.NotLockedGoodClock ) )
			{
				Q = FENROBEX.Data.Binary.Enums.DataChunkSyncQuality.DSPSyncToGoodClock; 
			}
			else if( PQZIPTimeQuality == ( byte ) ( ( int ) Values.Enums.PQZIPTimeQuality.NotLockedPoorClock ) )
			{
				Q = FENROBEX.Data.Binary.Enums.DataChunkSyncQuality.DSPSyncToPoorClock; 
			}
			else 
			{
				Q = FENROBEX.Data.Binary.Enums.DataChunkSyncQuality.NotSet; 
			}

			
			return Q ;  
		}//end method ConvertTimeQuality

		/// <summary>
		/// Throws EndOfStreamException when Count bytes starting at Pointer would run past the end
		/// of the buffer. The sum is done in ulong so it cannot wrap: in uint, Pointer 0xFFFFFFF0
		/// plus Count 0x20 would wrap to 0x10 and pass the check.
		/// </summary>
		private static void EnsureBytesAvailable( byte[] RawData , uint Pointer , uint Count ) 
		{
			if( ( ulong ) Pointer + ( ulong ) Count > ( ulong ) RawData.Length ) 
			{
				throw new System.IO.EndOfStreamException( "Not enough bytes to read." ); 
			}
		}
		
		/// <summary>
		/// Moves StartPointer past a channel block that is not decoded. It uses the common layout
		/// of a ushort channel count and, for each channel, a 1-byte number, a 4-byte body length
		/// and the body, and reads only the lengths.
		/// </summary>
		private void SkipUnknownChannelData( byte[] RawData , ref uint StartPointer ) 
		{
			ushort NumberOfChannels = System.BitConverter.ToUInt16( RawData , ( int ) StartPointer ) ;
			if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
			{
				EndianConverters.Convert( ref NumberOfChannels ) ; 
			}
			
			int TotalNumberOfChannels = NumberOfChannels; 			// number of channels to read
			StartPointer = StartPointer + 2 ; 

			for( int P = 1 ; P <= TotalNumberOfChannels ; P++ ) 
			{
				
				// The length sits after the 1-byte channel number, hence the +1.
				uint NumberOfBytesToRead = System.BitConverter.ToUInt32( RawData , ( int) StartPointer + 1 ) ; 
				
				if( _Endian == FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.Endian.Big ) 
				{
					EndianConverters.Convert( ref NumberOfBytesToRead ) ; 
				}

				StartPointer = StartPointer + 5 ; 

				if( NumberOfBytesToRead > 0 ) 
				{
					EnsureBytesAvailable( RawData , StartPointer , NumberOfBytesToRead ) ; 
					// Jump forward, hence skip unknown channel 
					StartPointer = StartPointer + NumberOfBytesToRead ;
				}

			}//end for
		}
		
		/// <summary>
		/// Counts the data records in every set of _infroRecordToDataRecord and returns 0 when the
		/// map is null. A record held in sets under several keys is counted once per set.
		/// </summary>
		private int GetTotalNumberOfRecords()
		{
			int NumberOfRecords = 0; 

			if( _infroRecordToDataRecord != null ) 
			{
				foreach( System.Collections.Generic.KeyValuePair<int ,System.Collections.Generic.HashSet< FENROBEX.PQZIP.Records.DataRecord >> kvp in _infroRecordToDataRecord ) 
				{
					NumberOfRecords = NumberOfRecords + kvp.Value.Count ; 
				}
			}

			return NumberOfRecords ; 
		}

		/// <summary>
		/// Formats the time as hours:minutes:seconds.milliseconds,ticks without zero padding. The
		/// last field is Ticks % 10000, the 100-nanosecond ticks below one millisecond. Example:
		/// 9:05:03.007 plus 1234 ticks prints 9:5:3.7,1234.
		/// </summary>
		public static string Time2String( System.DateTime TD ) 
		{
			return TD.Hour.ToString() + ":" + TD.Minute.ToString() + ":" + TD.Second.ToString() + "." + TD.Millisecond.ToString() + "," + ( TD.Ticks % 10000 ).ToString() ; 
		}

		/// <summary>
		/// Uses the same layout for a TimeSpan. The hour field is the Hours component, so whole
		/// days are not shown.
		/// </summary>
		public static string Time2String( System.TimeSpan TD ) 
		{
			return TD.Hours.ToString() + ":" + TD.Minutes.ToString() + ":" + TD.Seconds.ToString() + "." + TD.Milliseconds.ToString() + "," + ( TD.Ticks % 10000 ).ToString() ; 
		}

		/// <summary>
		/// Puts day/month/year, in that order and unpadded, in front of the Time2String layout.
		/// </summary>
		public static string DateTime2String( System.DateTime TD ) 
		{
			return TD.Day.ToString() + "/" + TD.Month.ToString() + "/" + TD.Year.ToString() + " - " + TD.Hour.ToString() + ":" + TD.Minute.ToString() + ":" + TD.Second.ToString() + "." + TD.Millisecond.ToString() + "," + ( TD.Ticks % 10000 ).ToString() ; 
		}

		/// <summary>
		/// Treats TD as DateTime ticks; a value outside the DateTime range makes the constructor
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		public static string DateTime2String( long TD ) 
		{
			System.DateTime DT = new System.DateTime( TD ) ; 
			return DT.Day.ToString() + "/" + DT.Month.ToString() + "/" + DT.Year.ToString() + " - " + DT.Hour.ToString() + ":" + DT.Minute.ToString() + ":" + DT.Second.ToString() + "." + DT.Millisecond.ToString() + "," + ( DT.Ticks % 10000 ).ToString() ; 
		}
	}//end class 

}
