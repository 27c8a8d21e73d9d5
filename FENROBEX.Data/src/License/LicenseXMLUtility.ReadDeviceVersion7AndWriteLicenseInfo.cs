/*
 * Reads a device license section and two order-ID sections from a forward-only XmlReader, and
 * writes the license info, customer, activation, order and FENROBEX server sections to an
 * XmlWriter. Each reader method first checks the current element name and then reads child
 * elements in a fixed order. The caller must place the reader on the section's start tag, and each
 * method leaves it on the next content node after the end tag. The device reader holds every value
 * in a local and builds the DeviceLicense only at the end. The writers emit elements in a fixed
 * order, and WriteFENROBEXServerLicense picks a per-version writer from the license file version.
 */
using System;
using System.Xml;
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.Device;
using FENROBEX.Data.License.Enums;

namespace FENROBEX.Data.License
{
	public static partial class LicenseXMLUtility
	{
		#region Read
		/// <summary>
		/// Reads one DeviceLicense element, child by child, in a fixed order. Children are handled
		/// in three ways. Required children throw when they are missing or not boolean. Children
		/// guarded by a reader.Name check default to false when absent but throw on bad text.
		/// Children read inside try/catch keep their default when absent. Returns null without
		/// reading anything when the reader is not on a DeviceLicense start tag.
		/// </summary>
		private static DeviceLicense ReadDeviceLicenseVersion_7(XmlReader reader)
		{
			// Stays null and is returned as null when the name check below fails. The caller has
			// to handle that case.
			DeviceLicense devLicense = null;

			if (reader.Name == Attributes.DeviceLicense.ToString())
			{
				// MoveToContent skips whitespace, comments and processing instructions. Without
				// it, the reader.Name checks further down could see a whitespace node instead of
				// the next element.
				reader.ReadStartElement(Attributes.DeviceLicense.ToString());
				reader.MoveToContent();

				// Required. ReadElementString(name) throws XmlException when the current element
				// has another name or holds child elements, so a missing PMUSupport stops the
				// whole read.
				string pmuSupportStr = reader.ReadElementString(Attributes.PMUSupport.ToString());
				reader.MoveToContent();
				if (string.IsNullOrEmpty(pmuSupportStr))
				{
					throw new Exception("PMUSupport value is missing");
				}
				bool pmuSupport;
				// bool.TryParse accepts "True" or "false" in any letter case, which matches what
				// Boolean.ToString writes.
				if (!bool.TryParse(pmuSupportStr, out pmuSupport))
				{
					throw new Exception("PMUSupport has wrong value");
				}
	
				string att = string.Empty;
				// Two element names are accepted for this value. If the current element is not the
				// first name, the second name is used. ReadElementString then throws when neither
				// name is present, so the value is required under one of the two names.
				if (reader.Name == Attributes.IEC61850GOOSESupport.ToString())
				{
					att = Attributes.IEC61850GOOSESupport.ToString();
				}
				else
				{
					att = Attributes.IEC61850GOOSEServerSupport.ToString();
				}
				string iec61850GooseServerSupportStr = reader.ReadElementString(att);
				reader.MoveToContent();
				if (string.IsNullOrEmpty(iec61850GooseServerSupportStr))
				{
					throw new Exception("IEC61850GOOSEServerSupport value is missing");
				}
				bool iec61850GooseServerSupport;
				if (!bool.TryParse(iec61850GooseServerSupportStr, out iec61850GooseServerSupport))
				{
					throw new Exception("IEC61850GOOSEServerSupport has wrong value");
				}
				
				att = string.Empty;
				// Same two-name rule as the GOOSE value: the MMS value is required under either
				// name.
				if (reader.Name == Attributes.IEC61850MMSSupport.ToString())
				{
					att = Attributes.IEC61850MMSSupport.ToString();
				}
				else
				{
					att = Attributes.IEC61850MMSServerSupport.ToString();
				}
				string iec61850MmsServerSupportStr = reader.ReadElementString(att);
				reader.MoveToContent();
				if (string.IsNullOrEmpty(iec61850MmsServerSupportStr))
				{
					throw new Exception("IEC61850MMSSupport value is missing");
				}
				bool iec61850MmsServerSupport;
				if (!bool.TryParse(iec61850MmsServerSupportStr, out iec61850MmsServerSupport))
				{
					throw new Exception("IEC61850MMSServerSupport has wrong value");
				}
				
				att = string.Empty;
				// Same two-name rule: the report value is required under either name.
				if (reader.Name == Attributes.IEC61850ReportsSupport.ToString())
				{
					att = Attributes.IEC61850ReportsSupport.ToString();
				}
				else
				{
					att = Attributes.IEC61850ReportServerSupport.ToString();
				}
				string iec61850ReportServerSupportStr = reader.ReadElementString(att);
				reader.MoveToContent();
				if (string.IsNullOrEmpty(iec61850ReportServerSupportStr))
				{
					throw new Exception("IEC61850ReportServerSupport value is missing");
				}
				bool iec61850ReportServerSupport;
				if (!bool.TryParse(iec61850ReportServerSupportStr, out iec61850ReportServerSupport))
				{
					throw new Exception("IEC61850ReportServerSupport has wrong value");
				}
				
				att = string.Empty;
				// Same two-name rule: the SV value is required under either name.
				if (reader.Name == Attributes.IEC61850SVSupport.ToString())
				{
					att = Attributes.IEC61850SVSupport.ToString();
				}
				else
				{
					att = Attributes.IEC61850SVServerSupport.ToString();
				}
				string iec61850SvServerSupportStr = reader.ReadElementString(att);
				reader.MoveToContent();
				if (string.IsNullOrEmpty(iec61850SvServerSupportStr))
				{
					throw new Exception("IEC61850SVServerSupport value is missing");
				}
				bool iec61850SvServerSupport;
				if (!bool.TryParse(iec61850SvServerSupportStr, out iec61850SvServerSupport))
				{
					throw new Exception("IEC61850SVServerSupport has wrong value");
				}
			
				// Optional. When the next element has another name, the read is skipped and the
				// value stays false. When the element is present, empty or non-boolean text still
				// throws, because no try/catch surrounds it.
				bool iec61850GooseClientSupport = false;
				if (reader.Name == Attributes.IEC61850GOOSEClientSupport.ToString())
				{
					string iec61850GooseClientSupportStr = reader.ReadElementString(Attributes.IEC61850GOOSEClientSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(iec61850GooseClientSupportStr))
					{
						throw new Exception("IEC61850GOOSEClientSupport value is missing");
					}
					if (!bool.TryParse(iec61850GooseClientSupportStr, out iec61850GooseClientSupport))
					{
						throw new Exception("IEC61850GOOSEClientSupport has wrong value");
					}
				}

				// Optional, with the same rule as the GOOSE client value.
				bool iec61850MmsClientSupport = false;
				if (reader.Name == Attributes.IEC61850MMSClientSupport.ToString())
				{
					string iec61850MmsClientSupportStr = reader.ReadElementString(Attributes.IEC61850MMSClientSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(iec61850MmsClientSupportStr))
					{
						throw new Exception("IEC61850MMSClientSupport value is missing");
					}
					if (!bool.TryParse(iec61850MmsClientSupportStr, out iec61850MmsClientSupport))
					{
						throw new Exception("IEC61850MMSClientSupport has wrong value");
					}
				}
				
				// Optional, with the same rule as the GOOSE client value.
				bool iec61850ReportClientSupport = false;
				if (reader.Name == Attributes.IEC61850ReportClientSupport.ToString())
				{
					string iec61850ReportClientSupportStr = reader.ReadElementString(Attributes.IEC61850ReportClientSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(iec61850ReportClientSupportStr))
					{
						throw new Exception("IEC61850ReportClientSupport value is missing");
					}
					if (!bool.TryParse(iec61850ReportClientSupportStr, out iec61850ReportClientSupport))
					{
						throw new Exception("IEC61850ReportClientSupport has wrong value");
					}
				}
				
				// Optional, with the same rule as the GOOSE client value.
				bool iec61850SvClientSupport = false;
				if (reader.Name == Attributes.IEC61850SVClientSupport.ToString())
				{
					string iec61850SvClientSupportStr = reader.ReadElementString(Attributes.IEC61850SVClientSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(iec61850SvClientSupportStr))
					{
						throw new Exception("IEC61850SVClientSupport value is missing");
					}
					if (!bool.TryParse(iec61850SvClientSupportStr, out iec61850SvClientSupport))
					{
						throw new Exception("IEC61850SVClientSupport has wrong value");
					}
				}
				
				// Optional, with the same rule as the GOOSE client value. Exceptions here
				// propagate to the caller.
				bool iccptase2 = false;
				if (reader.Name == Attributes.ICCPTASE2.ToString())
				{
					string iccptase2STR = reader.ReadElementString(Attributes.ICCPTASE2.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(iccptase2STR))
					{
						throw new Exception("iccptase2STR value is missing");
					}
					if (!bool.TryParse(iccptase2STR, out iccptase2))
					{
						throw new Exception("IEC61850SVClientSupport has wrong value");
					}
				}

				att = string.Empty;
				// Required under either of two names, with the same rule as the IEC 61850 server
				// values above.
				if (reader.Name == Attributes.ModbusSupport.ToString())
				{
					att = Attributes.ModbusSupport.ToString();
				}
				else
				{
					att = Attributes.ModbusSlaveSupport.ToString();
				}
				string modbusSlaveSupportStr = reader.ReadElementString(att);
				reader.MoveToContent();
				if (string.IsNullOrEmpty(modbusSlaveSupportStr))
				{
					throw new Exception("ModbusSlaveSupport value is missing");
				}
				bool modbusSlaveSupport;
				if (!bool.TryParse(modbusSlaveSupportStr, out modbusSlaveSupport))
				{
					throw new Exception("ModbusSlaveSupport has wrong value");
				}
				
				// Optional. It is read only when the next element is ModbusMasterSupport.
				bool modbusMasterSupport = false;
				if (reader.Name == Attributes.ModbusMasterSupport.ToString())
				{
					string modbusMasterSupportStr = reader.ReadElementString(Attributes.ModbusMasterSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(modbusMasterSupportStr))
					{
						throw new Exception("ModbusMasterSupport value is missing");
					}
					if (!bool.TryParse(modbusMasterSupportStr, out modbusMasterSupport))
					{
						throw new Exception("ModbusMasterSupport has wrong value");
					}
				}
				
				// From here on most values use try/catch instead of a name check. When the current
				// element has a different name, ReadElementString throws before advancing. The
				// catch then keeps the default and leaves the reader on that element for the next
				// field. When the element is present but empty, the thrown exception is swallowed
				// after the element was already consumed. Non-boolean text also ends as false,
				// because bool.TryParse writes false on failure.
				bool dnp3Support = false;
				try
				{
					string dnp3SupportStr = reader.ReadElementString(Attributes.DNP3Support.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(dnp3SupportStr))
					{
						throw new Exception("DNP3Support value is missing");
					}
					if (!bool.TryParse(dnp3SupportStr, out dnp3Support))
					{
						throw new Exception("DNP3Support has wrong value");
					}
				}
				catch (Exception)
				{
				}
		

				// Same try/catch pattern as DNP3Support, with a default of false.
				bool comtradeExportSupport = false;
				try
				{
					string comtradeExportSupportStr = reader.ReadElementString(Attributes.COMTRADEExportSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(comtradeExportSupportStr))
					{
						throw new Exception("COMTRADEExportSupport value is missing");
					}
					if (!bool.TryParse(comtradeExportSupportStr, out comtradeExportSupport))
					{
						throw new Exception("COMTRADEExportSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Same try/catch pattern, with a default of false.
				bool pqdifExportSupport = false;
				try
				{
					string pqdifExportSupportStr = reader.ReadElementString(Attributes.PQDIFExportSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(pqdifExportSupportStr))
					{
						throw new Exception("PQDIFExportSupport value is missing");
					}
					if (!bool.TryParse(pqdifExportSupportStr, out pqdifExportSupport))
					{
						throw new Exception("PQDIFExportSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Defaults to true. An absent or empty element keeps true. Present text that is
				// not boolean gives false, because TryParse assigns false before its exception is
				// thrown and swallowed.
				bool csvExportSupport = true;
				try
				{
					string csvExportSupportStr = reader.ReadElementString(Attributes.CSVExportSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(csvExportSupportStr))
					{
						throw new Exception("CSVExportSupport value is missing");
					}
					if (!bool.TryParse(csvExportSupportStr, out csvExportSupport))
					{
						throw new Exception("CSVExportSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}
				
				// Same try/catch pattern, with a default of false.
				bool energyModuleSupport = false;
				try
				{
					string energyModuleSupportStr = reader.ReadElementString(Attributes.EnergyModuleSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(energyModuleSupportStr))
					{
						throw new Exception("EnergyModuleSupport value is missing");
					}
					if (!bool.TryParse(energyModuleSupportStr, out energyModuleSupport))
					{
						throw new Exception("EnergyModuleSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Same try/catch pattern, with a default of false.
				bool complianceModuleSupport = false;
				try
				{
					string complianceModuleSupportStr = reader.ReadElementString(Attributes.ComplianceModuleSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(complianceModuleSupportStr))
					{
						throw new Exception("ComplianceModuleSupport value is missing");
					}
					if (!bool.TryParse(complianceModuleSupportStr, out complianceModuleSupport))
					{
						throw new Exception("ComplianceModuleSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Same try/catch pattern, with a default of false.
				bool continuesRecordingSupport = false;
				try
				{
					string continuesRecordingSupportStr = reader.ReadElementString(Attributes.ContinuesRecordingSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(continuesRecordingSupportStr))
					{
						throw new Exception("ContinuesRecordingSupport value is missing");
					}
					if (!bool.TryParse(continuesRecordingSupportStr, out continuesRecordingSupport))
					{
						throw new Exception("ContinuesRecordingSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Keeps SamplesPerCycle1024 unless the text parses as a uint. The parse goes into
				// a separate local, so a failed parse cannot overwrite the default.
				DeviceSamplingRate samplingRateInSamplesPerCycle = DeviceSamplingRate.SamplesPerCycle1024;
				try
				{
					uint tmpSamplingRateInSamplesPerCycle;
					// The cast accepts any uint, whether or not DeviceSamplingRate names that
					// value. Negative text fails to parse and leaves the default.
					if (uint.TryParse(reader.ReadElementString(Attributes.SamplingRateInSamplesPerCycle.ToString()), out tmpSamplingRateInSamplesPerCycle))
					{
						// When ReadElementString throws here because the name differs,
						// MoveToContent below is skipped. The reader is then still on that
						// element, ready for the next field.
						samplingRateInSamplesPerCycle = (DeviceSamplingRate)tmpSamplingRateInSamplesPerCycle;
					}
					reader.MoveToContent();
				}
				catch (Exception)
				{
				}

				// Defaults to 365 only when the element is absent or empty. Text that fails
				// int.TryParse stores 0, because the out value is assigned on failure. Both "abc"
				// and "3000000000" (above int.MaxValue) give 0.
				int recordingTimeInDays = 365;
				try
				{
					string recordingTimeInDaysStr = reader.ReadElementString(Attributes.RecordingTimeInDays.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(recordingTimeInDaysStr))
					{
						throw new Exception("RecordingTimeInDays value is missing");
					}
					if (!int.TryParse(recordingTimeInDaysStr, out recordingTimeInDays))
					{
						throw new Exception("RecordingTimeInDays has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Defaults to 10000 when absent or empty. A failed uint parse stores 0. For
				// example, "-5" fails and gives 0.
				uint periodRecording = 10000;
				try
				{
					string periodRecordingStr = reader.ReadElementString(Attributes.PeriodRecording.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(periodRecordingStr))
					{
						throw new Exception("PeriodRecording value is missing");
					}
					if (!uint.TryParse(periodRecordingStr, out periodRecording))
					{
						throw new Exception("PeriodRecording has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Defaults to 200 when absent or empty. Non-numeric or overflowing text stores 0,
				// by the same TryParse rule as RecordingTimeInDays.
				int numberOfEvents = 200;
				try
				{
					string numberOfEventsStr = reader.ReadElementString(Attributes.NumberOfEvents.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(numberOfEventsStr))
					{
						throw new Exception("NumberOfEvents value is missing");
					}
					if (!int.TryParse(numberOfEventsStr, out numberOfEvents))
					{
						throw new Exception("NumberOfEvents has wrong value");
					}
				}
				catch (Exception)
				{
				}
				
				// This value and the next two follow the try/catch pattern, each defaulting to
				// false. Present but non-boolean text also yields false.
				bool flickerSupport = false;
				try
				{
					string flickerSupportStr = reader.ReadElementString(Attributes.FlickerSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(flickerSupportStr))
					{
						throw new Exception("FlickerSupport value is missing");
					}
					if (!bool.TryParse(flickerSupportStr, out flickerSupport))
					{
						throw new Exception("FlickerSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				bool cbcFrequencySupport = false;
				try
				{
					string cbcFrequencySupportStr = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(cbcFrequencySupportStr))
					{
						throw new Exception("CBCFrequencySupport value is missing");
					}
					if (!bool.TryParse(cbcFrequencySupportStr, out cbcFrequencySupport))
					{
						throw new Exception("CBCFrequencySupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				bool harmonicsOver50Support = false;
				try
				{
					string harmonicsOver50SupportStr = reader.ReadElementString(Attributes.HarmonicsOver50Support.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(harmonicsOver50SupportStr))
					{
						throw new Exception("HarmonicsOver50Support value is missing");
					}
					if (!bool.TryParse(harmonicsOver50SupportStr, out harmonicsOver50Support))
					{
						throw new Exception("HarmonicsOver50Support has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// The sequence value comes in one of two layouts. The first is a single
				// SequenceSupport element. The second is PositiveSequenceSupport followed by two
				// more elements. In the second layout, PositiveSequenceSupport is required and
				// errors propagate, because no try/catch surrounds this block.
				bool sequenceSupport = false;
				if (reader.Name == Attributes.SequenceSupport.ToString())
				{
					string sequenceSupportStr = reader.ReadElementString(Attributes.SequenceSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(sequenceSupportStr))
					{
						throw new Exception("SequenceSupport value is missing");
					}
					if (!bool.TryParse(sequenceSupportStr, out sequenceSupport))
					{
						throw new Exception("SequenceSupport has wrong value");
					}
				}
				else
				{
					string positiveSequenceSupportStr = reader.ReadElementString(Attributes.PositiveSequenceSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(positiveSequenceSupportStr))
					{
						throw new Exception("SequenceSupport value is missing");
					}
					// Only the positive element sets sequenceSupport. The two elements after it
					// are read but their values are discarded.
					if (!bool.TryParse(positiveSequenceSupportStr, out sequenceSupport))
					{
						throw new Exception("SequenceSupport has wrong value");
					}

					// ReadElementString() without a name consumes whichever simple element comes
					// next, without checking its name. It throws when the reader is not on an
					// element with text-only content, for example when the next node is the end
					// tag.
					reader.ReadElementString();/// NegativeSequenceSupport
					reader.MoveToContent();
					reader.ReadElementString();/// ZeroSequenceSupport
					reader.MoveToContent();
				}
				
				// Same try/catch pattern, with a default of false.
				bool harmonicsPowerSupport = false;
				try
				{
					string harmonicsPowerSupportStr = reader.ReadElementString(Attributes.HarmonicsPowerSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(harmonicsPowerSupportStr))
					{
						throw new Exception("HarmonicsPowerSupport value is missing");
					}
					if (!bool.TryParse(harmonicsPowerSupportStr, out harmonicsPowerSupport))
					{
						throw new Exception("HarmonicsPowerSupport has wrong value");
					}
				}
				catch (Exception)
				{
				}

				// Optional. It is read only when the next element is FaultLocationSupport, and bad
				// text throws.
				bool faultLocationSupport = false;
				if (reader.Name == Attributes.FaultLocationSupport.ToString())
				{
					string faultLocationSupportStr = reader.ReadElementString(Attributes.FaultLocationSupport.ToString());
					reader.MoveToContent();
					if (string.IsNullOrEmpty(faultLocationSupportStr))
					{
						throw new Exception("FaultLocationSupport value is missing");
					}
					if (!bool.TryParse(faultLocationSupportStr, out faultLocationSupport))
					{
						throw new Exception("FaultLocationSupport has wrong value");
					}
				}

				// Built only after every read succeeded. Any exception that propagated earlier
				// leaves the caller with no partly filled license.
				devLicense = new DeviceLicense();
				devLicense.PMUSupport = pmuSupport;
				devLicense.IEC61850GOOSEServerSupport = iec61850GooseServerSupport;
				devLicense.IEC61850MMSServerSupport = iec61850MmsServerSupport;
				devLicense.IEC61850ReportServerSupport = iec61850ReportServerSupport;
				devLicense.IEC61850SVServerSupport = iec61850SvServerSupport;

				devLicense.IEC61850GOOSEClientSupport = iec61850GooseClientSupport;
				devLicense.IEC61850MMSClientSupport = iec61850MmsClientSupport;
				devLicense.IEC61850ReportClientSupport = iec61850ReportClientSupport;
				devLicense.IEC61850SVClientSupport = iec61850SvClientSupport;
				devLicense.ICCPTASE2 = iccptase2;
				devLicense.ModbusSlaveSupport = modbusSlaveSupport;
				devLicense.ModbusMasterSupport = modbusMasterSupport;
				devLicense.DNP3Support = dnp3Support;
				devLicense.COMTRADEExportSupport = comtradeExportSupport;
				devLicense.PQDIFExportSupport = pqdifExportSupport;
				devLicense.CSVExportSupport = csvExportSupport;
				devLicense.EnergyModuleSupport = energyModuleSupport;
				devLicense.ComplianceModuleSupport = complianceModuleSupport;
				devLicense.ContinuesRecordingSupport = continuesRecordingSupport;
				devLicense.SamplingRateInSamplesPerCycle = samplingRateInSamplesPerCycle;
				devLicense.RecordingTimeInDays = recordingTimeInDays;
				devLicense.PeriodRecording = periodRecording;
				devLicense.NumberOfEvents = numberOfEvents;
				devLicense.FlickerSupport = flickerSupport;
				devLicense.CBCFrequencySupport = cbcFrequencySupport;
				devLicense.HarmonicsOver50Support = harmonicsOver50Support;
				devLicense.SequenceSupport = sequenceSupport;
				devLicense.HarmonicsPowerSupport = harmonicsPowerSupport;
				devLicense.FaultLocationSupport = faultLocationSupport;

				// Requires the reader to be on the DeviceLicense end tag. Any child element not
				// matched above, such as an element after FaultLocationSupport, is still current
				// here, and ReadEndElement throws XmlException.
				reader.ReadEndElement();
				reader.MoveToContent();
			}

			return devLicense;
		}

		/// <summary>
		/// Reads an optional WebsiteOrederID from a NetworkPlanLicense element into the existing
		/// license object. The ref parameter is never reassigned; only the WebsiteOrderID property
		/// changes. If the reader is not on a NetworkPlanLicense start tag, nothing is read and the
		/// license is untouched.
		/// </summary>
		private static void ReadNetworkPlanLicenseFile(XmlReader reader, ref LicenseFileBase license)
		{
			if (reader.Name == Attributes.NetworkPlanLicense.ToString())
			{
				reader.ReadStartElement(Attributes.NetworkPlanLicense.ToString());
				reader.MoveToContent();

				// When the element is absent, WebsiteOrderID keeps whatever value it already had.
				if (reader.Name == Attributes.WebsiteOrederID.ToString())
				{
					string numberOfUsersStr = reader.ReadElementString(Attributes.WebsiteOrederID.ToString());
					reader.MoveToContent();

					uint id = 1;
					// uint.TryParse assigns its out value whether or not it succeeds. Non-numeric
					// or negative text therefore stores 0, and the return value is not checked.
					uint.TryParse(numberOfUsersStr, out id);

					license.WebsiteOrderID = id;
				}

				// Expects the end tag right after the optional order ID. Any other child element
				// makes ReadEndElement throw.
				reader.ReadEndElement();
				reader.MoveToContent();
			}
		}

		/// <summary>
		/// Same logic as ReadNetworkPlanLicenseFile, for a PushServerLicense wrapper element.
		/// Absent ID leaves WebsiteOrderID unchanged, and non-numeric text stores 0.
		/// </summary>
		private static void ReadPushServerLicenseFile(XmlReader reader, ref LicenseFileBase license)
		{
			if (reader.Name == Attributes.PushServerLicense.ToString())
			{
				reader.ReadStartElement(Attributes.PushServerLicense.ToString());
				reader.MoveToContent();

				if (reader.Name == Attributes.WebsiteOrederID.ToString())
				{
					string numberOfUsersStr = reader.ReadElementString(Attributes.WebsiteOrederID.ToString());
					reader.MoveToContent();

					uint id = 1;
					uint.TryParse(numberOfUsersStr, out id);

					license.WebsiteOrderID = id;
				}

				reader.ReadEndElement();
				reader.MoveToContent();
			}
		}
		#endregion Read

		#region Write
		/// <summary>
		/// Writes the LicenseInfo element with the license ID and product type, plus the file
		/// version when it is not 1.
		/// </summary>
		private static void WriteLicenseInfo(XmlWriter writer, LicenseInfoAndSecretCode licenseInfoAndSecertCode)
		{
			writer.WriteStartElement(Attributes.LicenseInfo.ToString());

			writer.WriteElementString(Attributes.LicenseID.ToString(), licenseInfoAndSecertCode.LicenseID.ToString());
			writer.WriteElementString(Attributes.ProductType.ToString(), licenseInfoAndSecertCode.Product.ToString());
			// Version 1 output carries no LicenseFileVersion element at all. Versions 2 and above
			// write it after ProductType.
			if (licenseInfoAndSecertCode.LicenseFileVersion != 1)
			{
				writer.WriteElementString(Attributes.LicenseFileVersion.ToString(), licenseInfoAndSecertCode.LicenseFileVersion.ToString());
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes nothing when licenseCustomerInfo is null. Otherwise the child elements go out in
		/// a fixed order, with the country placed between company and address only when
		/// writeCountry is true.
		/// </summary>
		private static void WriteLicenseCustomerInfo(XmlWriter writer, LicenseCustomerInfo licenseCustomerInfo, bool writeCountry)
		{
			if (licenseCustomerInfo != null)
			{
				writer.WriteStartElement(Attributes.CustomerInfo.ToString());

				writer.WriteElementString(Attributes.CustomerID.ToString(), licenseCustomerInfo.CustomerID);
				writer.WriteElementString(Attributes.CustomerName.ToString(), licenseCustomerInfo.CustomerName);
				writer.WriteElementString(Attributes.CustomerCompany.ToString(), licenseCustomerInfo.CustomerCompany);
				if (writeCountry)
				{
					writer.WriteElementString(Attributes.CustomerCountry.ToString(), licenseCustomerInfo.CustomerCountry);
				}
				writer.WriteElementString(Attributes.CustomerAddress.ToString(), licenseCustomerInfo.CustomerAddress);
				writer.WriteElementString(Attributes.CustomerPhone.ToString(), licenseCustomerInfo.CustomerPhone);

				writer.WriteEndElement();
			}
		}

        
		/// <summary>
		/// Writes nothing when license is null. Dates are formatted with the invariant culture as
		/// two-digit day, two-digit month and four-digit year, separated by slashes, so the output
		/// does not depend on the machine's culture.
		/// </summary>
		private static void WriteLicenseActivationInfo(XmlWriter writer, LicenseFileBase license)
		{
			if (license != null)
			{
				writer.WriteStartElement(Attributes.ActivationInfo.ToString());

				writer.WriteElementString(Attributes.LicenseTimeLimitType.ToString(), license.TimeLimitType.ToString());
				// The ActivationTime element is filled from license.ExpiredDate.
				writer.WriteElementString(Attributes.ActivationTime.ToString(), license.ExpiredDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
				// TimeSpan.Days is the whole-day part only. A validity of 36 hours is written as
				// 1, and one of 23 hours as 0.
				writer.WriteElementString(Attributes.TimeValidity.ToString(), license.TimeValidity.Days.ToString());
				writer.WriteElementString(Attributes.FirstActivationTime.ToString(), license.FirstActivationTime.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));

				writer.WriteEndElement();
			}
		}
        
		/// <summary>
		/// Maintenance is written in years for older formats and in days for newer ones. The switch
		/// point is version 7 for FENROBEX and version 5 for devices.
		/// </summary>
		private static void WriteLicenseOrderInfo(XmlWriter writer, LicenseFileBase license, int licenseVersionNumber, ProductType product)
		{
			// Writes nothing when license is null. The remaining elements go out in this order:
			// OrderID, then the maintenance value, then the descriptor.
			if (license != null)
			{
				writer.WriteStartElement(Attributes.OrderInfo.ToString());

				writer.WriteElementString(Attributes.OrderID.ToString(), license.OrderID);
				// && binds tighter than ||, so this reads as (FENROBEX and version < 7) or (Device and
				// version < 5). Any other product always takes the days branch.
				if (product == ProductType.FENROBEX && licenseVersionNumber < 7 || product == ProductType.Device && licenseVersionNumber < 5)
				{
					// Divides by 365 and rounds to the nearest year. For example, 730 days gives
					// 2, 547 days gives 1 (1.499 rounded), and 548 days gives 2 (1.501 rounded).
					uint maintenanceInYears = (uint)Math.Round(license.MaintenanceInDays / 365.0f);
					// Short maintenance periods still write one year. 100 days rounds to 0 and is
					// raised to 1.
					if (maintenanceInYears == 0)
					{
						maintenanceInYears = 1;
					}
					writer.WriteElementString(Attributes.MaintenanceInYears.ToString(), maintenanceInYears.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					// The days branch writes MaintenanceInDays unchanged.
					writer.WriteElementString(Attributes.MaintenanceInDays.ToString(), license.MaintenanceInDays.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				// The ProductDescriptor element is left out only for version 1.
				if (licenseVersionNumber != 1)
				{
					writer.WriteElementString(Attributes.ProductDescriptor.ToString(), license.ProductDescriptor);
				}

				writer.WriteEndElement();
	        }
		}

		/// <summary>
		/// The license must be a FENROBEXLicenseFile. Any other type makes the as cast return null, and
		/// the next member access throws.
		/// </summary>
		private static void WriteFENROBEXLicenseFile(XmlWriter writer, LicenseFileBase license)
		{
			if (license != null)
			{
				// The cast result is used below without a null check, as the summary states.
				FENROBEXLicenseFile fenrobexLicFile = license as FENROBEXLicenseFile;

				writer.WriteStartElement(Attributes.FENROBEXLicense.ToString());
				// The server section is written in the layout that matches the file's own
				// LicenseFileVersion.
				WriteFENROBEXServerLicense(writer, fenrobexLicFile.ServerLicense, fenrobexLicFile.LicenseFileVersion);
				WriteFENROBEXAddOnsLicense(writer, fenrobexLicFile.AddOnLicenses);
				// WebsiteOrederID is written only for file versions 5 and above. It comes after
				// the server and add-on sections, just before the closing tag.
				if (fenrobexLicFile.LicenseFileVersion > 4)
				{
					writer.WriteElementString(Attributes.WebsiteOrederID.ToString(), fenrobexLicFile.WebsiteOrderID.ToString());
				}
				writer.WriteEndElement();
	        }
		}

		/// <summary>
		/// Chooses the server-license layout from the file version. Versions 3 to 5 share one
		/// layout and versions 6 and 7 share another.
		/// </summary>
		private static void WriteFENROBEXServerLicense(XmlWriter writer, FENROBEXServerLicense serverLicense, int licenseFileVersion)
		{
			switch (licenseFileVersion)
			{
				case 1:
					WriteFENROBEXServerLicenseVersion_1(writer, serverLicense);
					break;
                case 2:
					WriteFENROBEXServerLicenseVersion_2(writer, serverLicense);
					break;
                case 3:
                case 4:
                case 5:
					WriteFENROBEXServerLicenseVersion_3(writer, serverLicense);
					break;
                case 6:
                case 7:
					WriteFENROBEXServerLicenseVersion_6(writer, serverLicense);
					break;
                case 8:
                    WriteFENROBEXServerLicenseVersion_8(writer, serverLicense);
                    break;
				// Any version outside 1 to 8, including 0 and 9, throws NotSupportedException, and
				// nothing is written for the server section.
				default:
					throw new NotSupportedException(string.Format("license file version: {0} is not supported", licenseFileVersion));
			}
		}


		/// <summary>
		/// Writes the version 1 server layout, or nothing when serverLicense is null. Booleans go
		/// out through ToString as "True" or "False", which bool.TryParse accepts when read back.
		/// </summary>
		private static void WriteFENROBEXServerLicenseVersion_1(XmlWriter writer, FENROBEXServerLicense serverLicense)
		{
			if (serverLicense != null)
			{
				writer.WriteStartElement(Attributes.FENROBEXServerLicense.ToString());

				writer.WriteElementString(Attributes.FENROBEXServerType.ToString(), serverLicense.LicenseType.ToString());
				writer.WriteElementString(Attributes.ServerVersion.ToString(), serverLicense.ServerVersion.ToString());
				writer.WriteElementString(Attributes.NumberOfUsers.ToString(), serverLicense.NumberOfUsers.ToString());
				writer.WriteElementString(Attributes.ShowComponentsOnMap.ToString(), serverLicense.ShowComponentsOnMap.ToString());
				writer.WriteElementString(Attributes.ShowRealTimeDataOnMap.ToString(), serverLicense.ShowRealTimeDataOnMap.ToString());
				writer.WriteElementString(Attributes.EnableElectricalModule.ToString(), serverLicense.EnableElectricalModule.ToString());
				writer.WriteElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString(), serverLicense.MaxNumberOfComponentsPerInvestigation.ToString());
				// The element name SupportPhasors carries the SupportPhasorsParameters property.
				writer.WriteElementString(Attributes.SupportPhasors.ToString(), serverLicense.SupportPhasorsParameters.ToString());
				writer.WriteElementString(Attributes.SupportScatters.ToString(), serverLicense.SupportScatters.ToString());
				writer.WriteElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfDorratorAutoFetchingComponents.ToString());
				writer.WriteElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
				writer.WriteElementString(Attributes.LimitDBSizeByTime.ToString(), serverLicense.LimitDatabaseSizeByTime.ToString());
				writer.WriteElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString(), serverLicense.DatabaseSizeInMonthsOfContinueReading.ToString());
				writer.WriteElementString(Attributes.SpectrumParametersAnglesSupport.ToString(), serverLicense.SpectrumParametersAnglesSupport.ToString());
				writer.WriteElementString(Attributes.ActivePowerHarmonicsSupport.ToString(), serverLicense.ActivePowerHarmonicsSupport.ToString());
				writer.WriteElementString(Attributes.ReactivePowerHarmonicsSupport.ToString(), serverLicense.ReactivePowerHarmonicsSupport.ToString());
				writer.WriteElementString(Attributes.ApparentPowerHarmonicsSupport.ToString(), serverLicense.ApparentPowerHarmonicsSupport.ToString());
				writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), serverLicense.CBCFrequencySupport.ToString());
				writer.WriteElementString(Attributes.CrestFactorSupport.ToString(), serverLicense.CrestFactorSupport.ToString());
				writer.WriteElementString(Attributes.KFactorSupport.ToString(), serverLicense.KFactorSupport.ToString());
				// The version 1 layout has no single sequence element. The same SequenceSupport
				// value is written under both PositiveSequenceSupport and NegativeSequenceSupport.
				writer.WriteElementString(Attributes.PositiveSequenceSupport.ToString(), serverLicense.SequenceSupport.ToString());
				writer.WriteElementString(Attributes.NegativeSequenceSupport.ToString(), serverLicense.SequenceSupport.ToString());
				// A null SupportedUnits list writes no wrapper. An empty list writes an empty
				// SupportedUnits element.
				if (serverLicense.SupportedUnits != null)
				{
					writer.WriteStartElement(Attributes.SupportedUnits.ToString());
					foreach (string item in serverLicense.SupportedUnits)
					{
						writer.WriteElementString(Attributes.SupportedUnit.ToString(), item);
					}
					writer.WriteEndElement();
				}
			
				writer.WriteEndElement();
			}
		}
        
		/// <summary>
		/// Writes the version 2 server layout, or nothing when serverLicense is null. It differs
		/// from version 1 in three ways: NumberOfMobileUsers after NumberOfUsers, one
		/// SequenceSupport element instead of the positive and negative pair, and
		/// EditEventConfigurations before the unit list.
		/// </summary>
		private static void WriteFENROBEXServerLicenseVersion_2(XmlWriter writer, FENROBEXServerLicense serverLicense)
		{
			if (serverLicense != null)
			{
				writer.WriteStartElement(Attributes.FENROBEXServerLicense.ToString());

				writer.WriteElementString(Attributes.FENROBEXServerType.ToString(), serverLicense.LicenseType.ToString());
				writer.WriteElementString(Attributes.ServerVersion.ToString(), serverLicense.ServerVersion.ToString());
				writer.WriteElementString(Attributes.NumberOfUsers.ToString(), serverLicense.NumberOfUsers.ToString());
				writer.WriteElementString(Attributes.NumberOfMobileUsers.ToString(), serverLicense.NumberOfMobileUsers.ToString());				
				writer.WriteElementString(Attributes.ShowComponentsOnMap.ToString(), serverLicense.ShowComponentsOnMap.ToString());
				writer.WriteElementString(Attributes.ShowRealTimeDataOnMap.ToString(), serverLicense.ShowRealTimeDataOnMap.ToString());
				writer.WriteElementString(Attributes.EnableElectricalModule.ToString(), serverLicense.EnableElectricalModule.ToString());
				writer.WriteElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString(), serverLicense.MaxNumberOfComponentsPerInvestigation.ToString());
				writer.WriteElementString(Attributes.SupportPhasors.ToString(), serverLicense.SupportPhasorsParameters.ToString());
				writer.WriteElementString(Attributes.SupportScatters.ToString(), serverLicense.SupportScatters.ToString());
				writer.WriteElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfDorratorAutoFetchingComponents.ToString());
				writer.WriteElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
				writer.WriteElementString(Attributes.LimitDBSizeByTime.ToString(), serverLicense.LimitDatabaseSizeByTime.ToString());
				writer.WriteElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString(), serverLicense.DatabaseSizeInMonthsOfContinueReading.ToString());
				writer.WriteElementString(Attributes.SpectrumParametersAnglesSupport.ToString(), serverLicense.SpectrumParametersAnglesSupport.ToString());
				writer.WriteElementString(Attributes.ActivePowerHarmonicsSupport.ToString(), serverLicense.ActivePowerHarmonicsSupport.ToString());
				writer.WriteElementString(Attributes.ReactivePowerHarmonicsSupport.ToString(), serverLicense.ReactivePowerHarmonicsSupport.ToString());
				writer.WriteElementString(Attributes.ApparentPowerHarmonicsSupport.ToString(), serverLicense.ApparentPowerHarmonicsSupport.ToString());
				writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), serverLicense.CBCFrequencySupport.ToString());
				writer.WriteElementString(Attributes.CrestFactorSupport.ToString(), serverLicense.CrestFactorSupport.ToString());
				writer.WriteElementString(Attributes.KFactorSupport.ToString(), serverLicense.KFactorSupport.ToString());
				writer.WriteElementString(Attributes.SequenceSupport.ToString(), serverLicense.SequenceSupport.ToString());
				writer.WriteElementString(Attributes.EditEventConfigurations.ToString(), serverLicense.EditEventConfigurations.ToString());
				// The unit list has the same rule as version 1: null writes nothing, and an empty
				// list writes an empty wrapper.
				if (serverLicense.SupportedUnits != null)
				{
					writer.WriteStartElement(Attributes.SupportedUnits.ToString());
					foreach (string item in serverLicense.SupportedUnits)
					{
						writer.WriteElementString(Attributes.SupportedUnit.ToString(), item);
					}
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

		#endregion Write
	}
}
