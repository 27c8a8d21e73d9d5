/*
 * Converts device-side records and raw words into the reader's own record and container types.
 * ConvertEventRecords receives each EventRecord and wraps its events in an EventsRecord. Energy,
 * flickering and temperature records also get a BaseDataRecord, and both records are queued on
 * _records, the data record first. ConvertEvent is the public path for loose event lists: it
 * replaces _LastInfoRecord with one built from the given topology and _lastTechnology, then
 * converts each event. The remaining helpers unpack digital IO words into bit or byte buffers,
 * scale harmonic triples to integers and map enums between the two models.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data;
using FENROBEX.PQZIP;
using FENROBEX.Data.BinaryAPI;
using FENROBEX.PQZIP.Records;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using System.Collections;
using FENROBEX.Server.Common;
using System.Runtime.InteropServices;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Extensions;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Translator;
using FENROBEX.Data.Common.Units;

namespace FENROBEX.PQZIP
{
	public partial class PQZIPReader : BinaryReaderAPI
	{
		#region IODigitalData Methods

		/// <summary>
		/// Builds a 16-byte, 128-bit image of one cycle of digital samples, taking bits most
		/// significant first from each input word. With fewer samples than the constant, each
		/// sample is repeated CountOfByteRepeat times so the samples stretch across the buffer.
		/// With 64 samples, each bit is written twice and notAligned is 0. inputData must hold at
		/// least ceil(numOfSamplesInInput / 16) words. A sample count of 0 throws
		/// DivideByZeroException in the division below.
		/// </summary>
		private byte[] ConvertToByteArray(ushort[] inputData, int numOfSamplesInInput)
		{
			byte[] dataArr = new byte[16]; // 128 bits = 16 bytes 
			// With at least 128 samples the 8 input words are first copied little-endian into the
			// 16 bytes. With more than 128 samples the copy is returned as is; with exactly 128 the
			// shifting loop below then pushes those copied bits out of every byte it touches.
			if (numOfSamplesInInput >= PQZIPReader.BITS_ALLOWED_IN_PQZ_DIGITAL_DATA)
			{
				for (int i = 0; i < 8; i++)
				{
					byte[] val = BitConverter.GetBytes(inputData[i]);
					dataArr[i * 2] = (byte)(val[0]);
					dataArr[i * 2 + 1] = (byte)(val[1]);
				}
			}

			if (numOfSamplesInInput > PQZIPReader.BITS_ALLOWED_IN_PQZ_DIGITAL_DATA)
			{
				return dataArr;
			}
			int CountOfByteRepeat = PQZIPReader.BITS_ALLOWED_IN_PQZ_DIGITAL_DATA / numOfSamplesInInput;
			int notAligned = PQZIPReader.BITS_ALLOWED_IN_PQZ_DIGITAL_DATA % numOfSamplesInInput;

			int bitNumber = 0;
			// Each write shifts the target byte left and ORs the sample into bit 0, so after eight
			// writes the first bit written sits in the byte's top bit. Because bitNumber runs on
			// without a gap, bytes fill one after another. Example with 35 samples:
			// CountOfByteRepeat is 128 / 35 = 3, so this loop fills bits 0 to 104.
			for (int i = 0; i < numOfSamplesInInput; i++)
			{
				int uShortNumber = i / 16; //biut35 -> (35/16) = 2 
				int bitToCheck = i % 16; //bit35 ->  34%16 = 2

				// The shift 16 - bitToCheck - 1 reads sample 0 from bit 15 of word 0, sample 15
				// from bit 0 and sample 16 from bit 15 of word 1.
				byte sampleData = (byte)((inputData[uShortNumber] >> (16 - bitToCheck - 1)) & 1);//we need to calc in short sicne on input of CNVData will be in shorts so yes 35 samples = 35 shorts
				for (int j = 0; j < CountOfByteRepeat; j++)
				{
					int byteToInsert = bitNumber / 8;

					dataArr[byteToInsert] <<= 1;
					dataArr[byteToInsert] |= sampleData;

					bitNumber++;
				}
			}

			// The leftover bits are filled with the last sample, read from index
			// numOfSamplesInInput - 1.
			if (notAligned > 0)
			{
				// With 35 samples this reads word 2, bit 2 counted from the top, and writes it
				// into bits 105 to 127.
				int uShortNumber = (numOfSamplesInInput - 1) / 16; //biut35 -> (34/16) = 2 
				int bitToCheck = (numOfSamplesInInput - 1) % 16; //bit35 ->  34%16 = 2
				byte sampleData = (byte)((inputData[uShortNumber] >> (16 - bitToCheck - 1)) & 1);//we need to calc in short sicne on input of CNVData will be in shorts so yes 35 samples = 35 shorts
				for (int i = bitNumber; i < BITS_ALLOWED_IN_PQZ_DIGITAL_DATA; i++)
				{
					int byteToInsert = i / 8;

					dataArr[byteToInsert] <<= 1;
					dataArr[byteToInsert] |= sampleData;
				}
			}

			return dataArr;
		}

		/// <summary>
		/// Splits an input that alternates cycle word and data word into two parallel lists, so
		/// cycles[k] belongs to data[k]. An odd-length input leaves both lists empty, and nothing
		/// signals the mismatch. An empty input gives two empty lists.
		/// </summary>
		private void GetFormatedDataFromIODigitalChannel(ushort[] input, out List<ushort> cycles, out List<byte[]> data)
		{

			//first entery will be cycle
			//second entery will be data
			//third entery will be cycle
			//forth entery will be data

			cycles = new List<ushort>();
			data = new List<byte[]>();
			if (input.Length % 2 == 0)
			{
				for (int i = 0; i < input.Length; i++)
				{
					if (i % 2 == 0)
					{
						cycles.Add(input[i]);
					}
					else
					{
						// BitConverter gives the word's bytes in machine byte order, which
						// ConvertUShortTo16Bytes then walks from its last byte back to its first.
						byte[] bytes = System.BitConverter.GetBytes(input[i]);
						byte[] finalBytes = ConvertUShortTo16Bytes(bytes);
						data.Add(finalBytes);
					}
				}
			}


		}

		/// <summary>
		/// Expands each input byte, last byte first, into one output byte per mask value. The mask
		/// starts at the constant cast to a byte and halves until it reaches zero. Each output byte
		/// is 255 when the masked bits are set and 0 otherwise. With a starting mask of 0x80 on a
		/// little-endian machine, the word 0x0005 gives bytes {0x05, 0x00}. The output is then
		/// eight 0 values for 0x00, followed by 0,0,0,0,0,255,0,255 for 0x05: sixteen bytes in all.
		/// </summary>
		private byte[] ConvertUShortTo16Bytes(byte[] dataInOneCycle)
		{
			List<byte> result = new List<byte>();

			for (int i = dataInOneCycle.Length; i > 0; --i)
			{
				for (byte mask = (byte)PQZIPReader.BITS_ALLOWED_IN_PQZ_DIGITAL_DATA; mask > 0; mask /= 2)
				{
					if ((mask & dataInOneCycle[i - 1]) == mask)
					{
						result.Add(255);
					}
					else
					{
						result.Add(0);
					}
				}
			}
			return result.ToArray();
		}

		#endregion IODigitalData Methods

		#region Conversion Functions
		/// <summary>
		/// Reads baseHarmonic.Data as triples of cycle, magnitude and angle. A trailing partial
		/// triple is ignored by the integer division, so seven items give two cycles. Each value is
		/// converted, multiplied by Nominal and by 2^23 - 1, divided by MultiplyFactor and
		/// truncated to int. For example, magnitude 0.5, Nominal 2 and MultiplyFactor 8388607 give
		/// 0.5 * 2 * 8388607 / 8388607 = 1.
		/// </summary>
		private FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage.HarmonicData ConvertHarmonicComponentToChannelHarmonicAverage(FENROBEX.Node.Common.Data.Harmonic baseHarmonic, double Nominal, double MultiplyFactor, bool createZeroHarmonic)
		{
			FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage.HarmonicData channelHarmonicAverage = new FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage.HarmonicData();
			// When createZeroHarmonic is set or MultiplyFactor is 0, the else branch builds one
			// entry instead of per-cycle values. That entry has zero X and Y and the sum of all
			// cycle counts as its cycle.
			if (!createZeroHarmonic && MultiplyFactor != 0)
			{
				for (int cycleNumber = 0; cycleNumber < baseHarmonic.Data.Count() / 3; cycleNumber++)
				{
					channelHarmonicAverage.Cycles.Add(baseHarmonic.Data[cycleNumber * 3]);
					ushort magnitudeUshort = baseHarmonic.Data[cycleNumber * 3 + 1];
					ushort angleUshort = baseHarmonic.Data[cycleNumber * 3 + 2];
					double magnitude = FENROBEXConverters.Convert511ToDouble(magnitudeUshort);
					double angle = FENROBEXConverters.Convert511ToDouble(angleUshort);

					double magnitudeDouble = magnitude * Nominal;
					double angleDouble = angle * Nominal;

					magnitudeDouble *= Math.Pow(2, 23) - 1;
					angleDouble *= Math.Pow(2, 23) - 1;

					int magnitudeInt = 0;
					int angleInt = 0;
					if (MultiplyFactor != 0)
					{
						magnitudeInt = (int)(magnitudeDouble / MultiplyFactor);
						angleInt = (int)(angleDouble / MultiplyFactor);
					}
					channelHarmonicAverage.XParams.Add(magnitudeInt);
					channelHarmonicAverage.YParams.Add(angleInt);

				}
			}
			else
			{
				channelHarmonicAverage.Cycles.Add(0);
				channelHarmonicAverage.XParams.Add(0);
				channelHarmonicAverage.YParams.Add(0);
				for (int cycleNumber = 0; cycleNumber < baseHarmonic.Data.Count() / 3; cycleNumber++)
				{
					// Triples (10, m, a) and (20, m, a) leave Cycles[0] at 30.
					channelHarmonicAverage.Cycles[0] += baseHarmonic.Data[cycleNumber * 3];
				}
			}
			return channelHarmonicAverage;
		}


		/// <summary>
		/// Maps binary channel parameters to tag types. Any parameter not listed, including ones
		/// added later to the enum, falls through to TagConfigEnum.NONE instead of failing.
		/// </summary>
		private TagConfigEnum ConvertSignalParamToTagType(FENROBEX.Server.Common.Data.Enums.BinaryParameter param)
		{
			switch (param)
			{
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.V1: return TagConfigEnum.V1N;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.V2: return TagConfigEnum.V2N;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.V3: return TagConfigEnum.V3N;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.VN: return TagConfigEnum.VN;

				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.I1: return TagConfigEnum.I1;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.I2: return TagConfigEnum.I2;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.I3: return TagConfigEnum.I3;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.IN: return TagConfigEnum.IN;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.I5: return TagConfigEnum.Iab;//Not Supported Now so use iab... such as in PQZConverter

				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.V5: return TagConfigEnum.Vab;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.Vdc: return TagConfigEnum.VDC;
				case FENROBEX.Server.Common.Data.Enums.BinaryParameter.Frequency: return TagConfigEnum.FREQUENCY;
			}
			return TagConfigEnum.NONE;
		}

		/// <summary>
		/// Unlike ConvertSignalParamToTagType, an unmapped topology throws NotSupportedException.
		/// Two_Phase_TR maps to TopologyEnum.Single, the reverse of the mapping used in
		/// ConvertEvent.
		/// </summary>
		private TopologyEnum ConvertDataRecTopologyToTopologyType(FENROBEX.Server.Common.Data.Enums.NetworkTopology topology)
		{
			switch (topology)
			{
				case FENROBEX.Server.Common.Data.Enums.NetworkTopology.SingleLN: return TopologyEnum.SINGLE_LN;
				case FENROBEX.Server.Common.Data.Enums.NetworkTopology.SingleLL: return TopologyEnum.SINGLE_LL;
				case FENROBEX.Server.Common.Data.Enums.NetworkTopology.Delta: return TopologyEnum.DELTA;
				case FENROBEX.Server.Common.Data.Enums.NetworkTopology.Wye: return TopologyEnum.WYE;
				case FENROBEX.Server.Common.Data.Enums.NetworkTopology.Two_Phase_TR: return TopologyEnum.Single;
				default: throw new NotSupportedException("unknown Network Topology Type");
			}
		}
		#endregion Conversion Functions

		#region Events
		/// <summary>
		/// The else below pairs only with the SystemEventRecord test. Every record that is not a
		/// SystemEventRecord, a PQEventRecord included, therefore also goes through
		/// CreateBaseDataRecord. That call yields a data record only for energy, flickering and
		/// temperature records. Any data record is queued before the events record, and the events
		/// record is queued even when it holds no events.
		/// </summary>
		private void ConvertEventRecords(EventRecord eventRecord)
		{

			var eventRec = new EventsRecord(null, PQZStatus.OK);
			eventRec.EventRequestType = EventRequestTypeEnum.SingleRequestEvents;
			FENROBEX.Server.Common.Data.Event.EventBase eve = null;

			if (eventRecord is FENROBEX.PQZIP.Records.PQEventRecord)

			{
				// The same conversion serves PQ and system events. Each source event may yield
				// several converted events, and all of them are added.
				eve = ((FENROBEX.PQZIP.Records.PQEventRecord)eventRecord).GetEvent();
				foreach (var ev in ConvertPQZipEventBaseTOPQZEventBase(eve))
				{
					eventRec.AddEvent(ev);
				}
			}
			if (eventRecord is FENROBEX.PQZIP.Records.SystemEventRecord)
			{
				eve = ((FENROBEX.PQZIP.Records.SystemEventRecord)eventRecord).GetEvent();
				foreach (var ev in ConvertPQZipEventBaseTOPQZEventBase(eve))
				{
					eventRec.AddEvent(ev);
				}
			}
			else
			{
				BaseDataRecord dataRec = null;
				dataRec = CreateBaseDataRecord(eventRecord);
				// A null result means the record type has no data form, so nothing extra is
				// queued.
				if (dataRec != null)
					_records.AddRecordWithPriorityToConfigurationRecord(dataRec);
			}
			_records.AddRecordWithPriorityToConfigurationRecord(eventRec);


		}

		/// <summary>
		/// Replaces _LastInfoRecord on every call, even when events is empty, so earlier topology
		/// and technology values do not carry over. Only PQEvent and SystemEvent items are
		/// converted; any other event type is skipped without notice. Converted events keep the
		/// order of the input sequence.
		/// </summary>
		public EventsContainer ConvertEvent(IEnumerable<FENROBEX.Server.Common.Data.Event.EventBase> events, TopologyEnum topologyEnum)
		{
			_LastInfoRecord = new FENROBEX.PQZIP.Records.InfoRecord();

			// Wye is the fallback for any TopologyEnum value without a case, such as NONE.
			FENROBEX.Server.Common.Data.Enums.NetworkTopology top = FENROBEX.Server.Common.Data.Enums.NetworkTopology.Wye;

			switch (topologyEnum)
			{
				case TopologyEnum.SINGLE_LN:
					top = FENROBEX.Server.Common.Data.Enums.NetworkTopology.SingleLN;
					break;
				case TopologyEnum.Single:
					top = FENROBEX.Server.Common.Data.Enums.NetworkTopology.Two_Phase_TR;
					break;
				case TopologyEnum.WYE:
					top = FENROBEX.Server.Common.Data.Enums.NetworkTopology.Wye;
					break;
				case TopologyEnum.SINGLE_LL:
					top = FENROBEX.Server.Common.Data.Enums.NetworkTopology.SingleLL;
					break;
				case TopologyEnum.DELTA:
					top = FENROBEX.Server.Common.Data.Enums.NetworkTopology.Delta;
					break;
			}


			_LastInfoRecord.Topology = top;

			_LastInfoRecord.Technology = _lastTechnology;

			var events_cont = new EventsContainer();

			foreach (var bEvent in events)
			{
				if (bEvent is FENROBEX.Server.Common.Data.Event.PQEvent)
				{
					foreach (var ev in ConvertPQZipEventBaseTOPQZEventBase(bEvent))
					{
						events_cont.AddEvent(ev);
					}
				}
				else if (bEvent is FENROBEX.Server.Common.Data.Event.SystemEvent)
				{
					foreach (var ev in ConvertPQZipEventBaseTOPQZEventBase(bEvent))
					{
						events_cont.AddEvent(ev);
					}
				}
			}

			return events_cont;
		}

		/// <summary>
		/// Dispatches on the record's runtime type and returns null for any type other than energy,
		/// flickering or temperature records. The callee's `as` cast therefore always receives a
		/// matching type.
		/// </summary>
		private BaseDataRecord CreateBaseDataRecord(EventRecord eventRecord)
		{
			BaseDataRecord dataRecord = null;
			if (eventRecord is EnergyEventRecord)
			{
				dataRecord = CreateEnergyEventRecord(eventRecord);
			}
			else if (eventRecord is FlickeringEventRecord)
			{
				dataRecord = CreateFlickeringRecord(eventRecord);
			}
			else if (eventRecord is TemperatureEventRecord)
			{
				dataRecord = CreateTemperatureRecord(eventRecord);
			}
			return dataRecord;
		}

		/// <summary>
		/// Treats EndTime as DateTime ticks and snaps it to the nearest ten-minute boundary. It
		/// adds 5 minutes, keeps the tens of the minute and drops the seconds, so a tie at x5
		/// rounds up. Example: 12:34:50 becomes 12:39:50, then minute 30, so end is 12:30:00 and
		/// start is 12:20:00. A reading at 12:36 gives an end of 12:40. A negative EndTime sets
		/// both times to PQZDateTime.MinValue.
		/// </summary>
		private BaseDataRecord CreateFlickeringRecord(EventRecord eventRecord)
		{
			FlickeringEventRecord rec = eventRecord as FlickeringEventRecord;

			PQZDateTime start;
			PQZDateTime end;
			if (rec.EndTime >= 0)
			{
				DateTime fixTime = new DateTime(rec.EndTime) + TimeSpan.FromMinutes(5);
				int number10_5 = fixTime.Minute / 10;
				number10_5 *= 10;
				end = new PQZDateTime(fixTime.Year, fixTime.Month, fixTime.Day, fixTime.Hour, number10_5, 0);
				start = end - PQZTimeSpan.FromMinutes(10);
			}
			else
			{
				start = PQZDateTime.MinValue;
				end = PQZDateTime.MinValue;
			}
			// The daylight-saving times are left at zero, and the single time stamp is the
			// interval start.
			PQZDateTime startDaylightSaving = new PQZDateTime(0);
			PQZDateTime endDaylightSaving = new PQZDateTime(0);
			List<PQZDateTime> timeStumps = new List<PQZDateTime>{
            start,
        };

			var data = CreateFlickeringContainer(rec);
			var dataRecord = new BaseDataRecord(null, PQZStatus.OK, start, end, startDaylightSaving, endDaylightSaving, timeStumps, data);
			return dataRecord;
		}

		/// <summary>
		/// Builds one single-value entry per voltage channel, in the order V1, V2, V3, V12, V23,
		/// V31, keyed by channel ids 1, 2, 3, 12, 13 and 14. All six entries share the same group,
		/// sync, calculation base, quantity and average settings. Each value is added with status
		/// OK, with no NaN check here, unlike the temperature record.
		/// </summary>
		private MeasurementParameterAndValuesContainer CreateFlickeringContainer(FlickeringEventRecord flickeringEventRec)
		{
			MeasurementParameterAndValuesContainer values = new MeasurementParameterAndValuesContainer();
			var syncint = new SyncInterval(IntervalSynchronized.ISN);//Not synchronized parameter
			Group group = Group.Flickering;//To Display in the numerical tab in the GUI
			CalculationBase calBase = CalculationBase.CalcAccordingToTopology;//No NOminal needed	
			QuantityEnum quantity = QuantityEnum.NONE;//Not needed in our case
			AvgCalculationType calcType = AvgCalculationType.None;//No avg calc type

			{//Plt1
				List<BaseValue> plt = new List<BaseValue>();
				BaseDataValue<float> plt1Value = new BaseDataValue<float>(flickeringEventRec.V1, FENROBEXType.REAL4, DataValueStatus.OK);
				plt.Add(plt1Value);
				ChannelMeasurementParameter plt1 = new ChannelMeasurementParameter(1/*Va*/, group, syncint, calBase, quantity, calcType);
				values.Add(plt1, plt, PQZStatus.OK);
			}
			{//Plt2
				List<BaseValue> plt = new List<BaseValue>();
				BaseDataValue<float> plt2 = new BaseDataValue<float>(flickeringEventRec.V2, FENROBEXType.REAL4, DataValueStatus.OK);
				plt.Add(plt2);
				ChannelMeasurementParameter plt1 = new ChannelMeasurementParameter(2/*Vb*/, group, syncint, calBase, quantity, calcType);
				values.Add(plt1, plt, PQZStatus.OK);
			}
			{//Plt3
				List<BaseValue> plt = new List<BaseValue>();
				BaseDataValue<float> plt3 = new BaseDataValue<float>(flickeringEventRec.V3, FENROBEXType.REAL4, DataValueStatus.OK);
				plt.Add(plt3);
				ChannelMeasurementParameter plt1 = new ChannelMeasurementParameter(3/*Vc*/, group, syncint, calBase, quantity, calcType);
				values.Add(plt1, plt, PQZStatus.OK);
			}
			{//Plt12
				List<BaseValue> plt = new List<BaseValue>();
				BaseDataValue<float> plt12 = new BaseDataValue<float>(flickeringEventRec.V12, FENROBEXType.REAL4, DataValueStatus.OK);
				plt.Add(plt12);
				ChannelMeasurementParameter plt1 = new ChannelMeasurementParameter(12/*Vab*/, group, syncint, calBase, quantity, calcType);
				values.Add(plt1, plt, PQZStatus.OK);
			}
			{//Plt23
				List<BaseValue> plt = new List<BaseValue>();
				BaseDataValue<float> plt23 = new BaseDataValue<float>(flickeringEventRec.V23, FENROBEXType.REAL4, DataValueStatus.OK);
				plt.Add(plt23);
				ChannelMeasurementParameter plt1 = new ChannelMeasurementParameter(13/*Vbc*/, group, syncint, calBase, quantity, calcType);
				values.Add(plt1, plt, PQZStatus.OK);
			}
			{//Plt31
				List<BaseValue> plt = new List<BaseValue>();
				BaseDataValue<float> plt31 = new BaseDataValue<float>(flickeringEventRec.V31, FENROBEXType.REAL4, DataValueStatus.OK);
				plt.Add(plt31);
				ChannelMeasurementParameter plt1 = new ChannelMeasurementParameter(14/*Vca*/, group, syncint, calBase, quantity, calcType);
				values.Add(plt1, plt, PQZStatus.OK);
			}
			return values;
		}

		/// <summary>
		/// Uses the same ten-minute snapping as CreateFlickeringRecord. Here only EndTime &gt; 0 is
		/// converted, so an EndTime of 0 keeps both times at MinValue, whereas the flickering
		/// record converts 0.
		/// </summary>
		private BaseDataRecord CreateTemperatureRecord(EventRecord eventRecord)
		{
			TemperatureEventRecord rec = eventRecord as TemperatureEventRecord;

			PQZDateTime start = PQZDateTime.MinValue;
			PQZDateTime end = PQZDateTime.MinValue;
			if (rec.EndTime > 0)
			{
				DateTime fixTime = new DateTime(rec.EndTime) + TimeSpan.FromMinutes(5);
				int number10_5 = fixTime.Minute / 10;
				number10_5 *= 10;
				end = new PQZDateTime(fixTime.Year, fixTime.Month, fixTime.Day, fixTime.Hour, number10_5, 0);
				start = end - PQZTimeSpan.FromMinutes(10);
			}


			List<PQZDateTime> timeStumps = new List<PQZDateTime>
			{
				start,

			};

			PQZDateTime startDaylightSaving = new PQZDateTime(0);
			PQZDateTime endDaylightSaving = new PQZDateTime(0);

			#region Temperature DSP Value
			// All three temperature parameters are built before the NaN checks. Only the DSP
			// description goes through TranslationManager, with "Temperature DSP" as its default;
			// the other two use fixed strings.
			CustomMeasurementParameter temperatureDSPParam = new CustomMeasurementParameter(TEMP_DSP, FENROBEXType.REAL4, new SyncInterval(IntervalSynchronized.ISN),
						CalculationBase.CalcAccordingToTopology, QuantityEnum.NONE, AvgCalculationType.None);
			{//Init Details of parameter temperature DSP
				temperatureDSPParam.Details = new MeasurmentsParameterDetails(new StandartUnits(UnitsEnum.Dgree),
				TranslationManager.Instance.TranslateOrSetDefault(TEMP_DSP, "Temperature DSP"));
				temperatureDSPParam.Details.SupportInstantParam = SupportInstantParameterEnum.Always;
			}
			var temper = new List<BaseValue>();
			BaseDataValue<float> tempDSPValue = new BaseDataValue<float>(rec.DSP, FENROBEXType.REAL4, DataValueStatus.OK);
			temper.Add(tempDSPValue);

			MeasurementParameterAndValues dsp = new MeasurementParameterAndValues(temperatureDSPParam, temper, PQZStatus.OK);
			#endregion

			#region Temperature PSU Value
			CustomMeasurementParameter temperaturePSUParam = new CustomMeasurementParameter(TEMP_PSU, FENROBEXType.REAL4, new SyncInterval(IntervalSynchronized.ISN),
						CalculationBase.CalcAccordingToTopology, QuantityEnum.NONE, AvgCalculationType.None);
			{
				temperaturePSUParam.Details = new MeasurmentsParameterDetails(new StandartUnits(UnitsEnum.Dgree),
				"The temperture of the PSU");
				temperaturePSUParam.Details.SupportInstantParam = SupportInstantParameterEnum.Always;
			}
			var temperPSU = new List<BaseValue>();
			BaseDataValue<float> tempPSUValue = new BaseDataValue<float>(rec.PSU, FENROBEXType.REAL4, DataValueStatus.OK);
			temperPSU.Add(tempPSUValue);

			MeasurementParameterAndValues psu = new MeasurementParameterAndValues(temperaturePSUParam, temperPSU, PQZStatus.OK);
			#endregion

			#region Temperature External Value
			CustomMeasurementParameter temperatureExternalParam = new CustomMeasurementParameter(TEMP_EXTERNAL, FENROBEXType.REAL4, new SyncInterval(IntervalSynchronized.ISN),
						CalculationBase.CalcAccordingToTopology, QuantityEnum.NONE, AvgCalculationType.None);
			{
				temperatureExternalParam.Details = new MeasurmentsParameterDetails(new StandartUnits(UnitsEnum.Dgree),
				"The temperture of the EXTERNAL");
				temperatureExternalParam.Details.SupportInstantParam = SupportInstantParameterEnum.Always;
			}
			var temperExternal = new List<BaseValue>();
			BaseDataValue<float> tempExternalValue = new BaseDataValue<float>(rec.ExternalTemperature, FENROBEXType.REAL4, DataValueStatus.OK);
			temperExternal.Add(tempExternalValue);

			MeasurementParameterAndValues external = new MeasurementParameterAndValues(temperatureExternalParam, temperExternal, PQZStatus.OK);
			#endregion

			// Readings that are NaN are left out, so the container can hold zero to three entries.
			// A record whose three readings are all NaN still yields a BaseDataRecord with an
			// empty container.
			var data = new MeasurementParameterAndValuesContainer();
			if (!Single.IsNaN(rec.DSP))
			{
				data.Add(dsp);
			}
			if (!Single.IsNaN(rec.PSU))
			{
				data.Add(psu);
			}
			if (!Single.IsNaN(rec.ExternalTemperature))
			{
				data.Add(external);
			}

			var dataRecord = new BaseDataRecord(null, PQZStatus.OK, start, end, startDaylightSaving, endDaylightSaving, timeStumps, data);
			return dataRecord;

		}

		/// <summary>
		/// Uses StartTime and EndTime as raw DateTime ticks with no rounding, unlike the flickering
		/// and temperature records. new DateTime throws ArgumentOutOfRangeException for ticks
		/// outside its range, negative ones included. The energy values come from
		/// CreateEnergyParameters.
		/// </summary>
		private BaseDataRecord CreateEnergyEventRecord(EventRecord eventRecord)
		{
			EnergyEventRecord energy = eventRecord as EnergyEventRecord;
			PQZDateTime start = new PQZDateTime(new DateTime(energy.StartTime));
			PQZDateTime end = new PQZDateTime(new DateTime(energy.EndTime));
			PQZDateTime startDaylightSaving = new PQZDateTime(0);
			PQZDateTime endDaylightSaving = new PQZDateTime(0);

			MeasurementParameterAndValuesContainer measureData = CreateEnergyParameters(energy);
			List<PQZDateTime> timeStumps = new List<PQZDateTime>
			{
				start,

			};

			var dataRecord = new BaseDataRecord(null, PQZStatus.OK, start, end, startDaylightSaving, endDaylightSaving, timeStumps, measureData);

			return dataRecord;
		}
		#endregion Events
	}
}
