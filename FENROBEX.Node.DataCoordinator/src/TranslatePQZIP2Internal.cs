/*
 * Converts a list of PQZIP records into a Package. Each DataRecord becomes a PQBinaryRecord that
 * carries its start and end ticks, cycle count, sync time, translated device info and the binary
 * signals it holds. Any other record is added unchanged. Records are added in the order of the
 * input list.
 */
using System.Collections.Generic;
using FENROBEX.Node.Common.Data;
using FENROBEX.PQZIP.Records;
using DataRecord = FENROBEX.PQZIP.Records.DataRecord;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.DataCoordinator
{
	internal static class TranslatePQZIP2Internal
	{
		internal static Package DoTranslate(List<Record> records)
		{
			Package results = new Package();

			foreach(Record record in records)
			{
				if(record is DataRecord)
				{
					DataRecord dataRecord = (DataRecord)record;
					PQBinaryRecord binRecord = new PQBinaryRecord(dataRecord.StartTimeTicks, dataRecord.EndTimeTicks,
						dataRecord.NumberOfCycles);
					binRecord.TenMinutesSync = dataRecord.SyncTime;

					InfoRecord infoRecord = dataRecord.InfoRecord;
					binRecord.Device = TranslateInfoRecord(infoRecord);

					// Probing every BinaryParameter value with TryGetSignal copies only the
					// signals this record holds and skips absent parameters without an error.
					foreach(BinaryParameter param in System.Enum.GetValues(typeof(BinaryParameter)))
					{
						BinarySignal signal;
						if(dataRecord.TryGetSignal<BinarySignal>(param, out signal))
						{
							binRecord.AddBinarySignal(param, signal);
						}
					}

					results.Add(binRecord);
				}
				else
				{
					// Records that are not DataRecord instances are added as they are, with no
					// translation.
					results.Add(record);
				}
			}

			return results;
		}

		/// <summary>
		/// Copies the analyzer and site metadata from the InfoRecord into a new DeviceInfo, field
		/// by field, by plain assignment.
		/// </summary>
		private static DeviceInfo TranslateInfoRecord(InfoRecord info)
		{
			DeviceInfo device = new DeviceInfo()
			{
				AnalyzerDeviceSerialNumber = info.AnalyzerDeviceSerialNumber,
				AnalyzerHardwareVersion = info.AnalyzerHWVersion,
				AnalyzerSoftwareVersion = info.AnalyzerSWVersion,
				AnalyzerProductName = info.AnalyzerProductName,
				CompanyName = info.CompanyName,
				ConnectionPoint = info.ConnectionPoint,
				InfoVersion = info.InfoRecordVersion,
				NetworkNominal = info.NetworkNominal,
				NetworkTopology = info.Topology,
				SiteName = info.SiteName,
				Technology = info.Technology,
				UserName = info.UserName,
				// PQDIF#
				AnalogInputChannels = info.AnalogInputChannels,
				AnalogOutputChannels = info.AnalogOutputChannels,
				DigitalInputChannels = info.DigitalInputChannels,
				DigitalOutputChannels = info.DigitalOutputChannels,
				RelayChannels = info.RelayChannels
			};
			return device;
		}
	}
}
