/*
 * Holds one compliance result: an end time in ticks, a version, a running flag, a standard, a
 * duration and an array of 32-bit codes, one per compliance type. Each code packs window and
 * period fields that the query methods pick out with bit masks. XML walks the array, skipping zero
 * codes, to emit those fields per entry. The version, running flag and standard can also be set
 * together from one packed byte.
 */
using System;
using System.Text;
using System.Xml;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    public class ComplianceRecord : DataRecord
    {
        long _EndTime;
        byte _Version;
        bool _Running;
        CodeComplianceStandard _Standard;
        int _DurationInSeconds;

        /// <summary>
        /// Each entry packs bit 31 windowed info available, bit 23 period status, bits 16–22 period
        /// percent, bits 8–15 window time code, bit 7 window status and bits 0–6 window percent.
        /// </summary>
        uint[] _ComplianceCodes;

        public ComplianceRecord()
            :base()
        {
            _EndTime = DateTime.MinValue.Ticks;
            // With codes null, the query methods return false or 0, WindowTime throws, and XML
            // returns an empty string.
            _ComplianceCodes = null;
            _DurationInSeconds = 0;
            _Version = 0;
            _Running = false;
            _Standard = CodeComplianceStandard.ESKOM;
        }

        public long EndTimeTicks
        {
            get
            {
                return _EndTime;
            }
            set
            {
                _EndTime = value;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return new DateTime(_EndTime);
            }
        }

        /// <summary>
        /// Write-only unpack of one byte: bit 3 is the running flag, bits 0–2 the version and bits
        /// 4–7 the standard. For 0x2B the running bit is set, the version is 3 and standard 2 gives
        /// EN50160. A standard above 3 throws NotSupportedException after the running flag and
        /// version are already stored.
        /// </summary>
        public byte VersionRunningStandardBitMap
        {
            set
            {
                if (((value & 0x8) >> 3) == 1)
                    _Running = true;
                else
                    _Running = false;
                Version = (byte)(value & 0x7);
                switch ((value & 0xF0) >> 4)
                {
                    case 0:
                        _Standard = CodeComplianceStandard.CC;
                        break;
                    case 1:
                        _Standard = CodeComplianceStandard.ESKOM;
                        break;
                    case 2:
                        _Standard = CodeComplianceStandard.EN50160;
                        break;
                    case 3:
                        _Standard = CodeComplianceStandard.CER99;
                        break;
                    default:
                        throw new NotSupportedException("Compliance standard unknow");
                }
            }
        }

        public int DurationInSeconds
        {
            get
            {
                return _DurationInSeconds;
            }
            set
            {
                _DurationInSeconds = value;
            }
        }

        public byte Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
            }
        }

        public bool IsRunning
        {
            get
            {
                return _Running;
            }
            set
            {
                _Running = value;
            }
        }

        public CodeComplianceStandard Standard
        {
            get
            {
                return _Standard;
            }
            set
            {
                _Standard = value;
            }
        }

        public uint[] ComplianceCodes
        {
            get
            {
                return _ComplianceCodes;
            }
            set
            {
                _ComplianceCodes = value;
            }
        }

        /// <summary>
        /// Packs each code into 4 bytes in BitConverter byte order, code i at offset 4i;
        /// ComplianceCodes must be non-null or reading Length throws.
        /// </summary>
        public byte[] ComplianceCodeByteArray
        {
            get
            {
                uint[] complianceCodes = this.ComplianceCodes;
                byte[] byteValue = new byte[complianceCodes.Length * 4];
                int offset = 0;
                for (int i = 0; i < complianceCodes.Length; i++)
                {
                    byte[] tempValue = BitConverter.GetBytes(complianceCodes[i]);
                    Array.Copy(tempValue, 0, byteValue, offset, 4);
                    offset += 4;
                }
                return byteValue;
            }
        }

        /// <summary>
        /// For code 0x80A51234 this returns true. From byte 0xA5 the same code gives PeriodPercent
        /// 37 and PeriodStatus true, it gives WindowTime 0x12, and from byte 0x34 it gives
        /// WindowPercent 52 and WindowStatus false.
        /// </summary>
        public bool WindowedInfoAvailability(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
                return false;
            return ((_ComplianceCodes[Code.GetHashCode()] & 0x80000000) >> 31) == 1;
        }

        public byte PeriodPercent(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
                return 0;
            return (Byte)((_ComplianceCodes[Code.GetHashCode()] & 0x7F0000) >> 16);
        }

        public bool PeriodStatus(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
                return false;
            return (_ComplianceCodes[Code.GetHashCode()] & 0x800000) > 0;
        }

        /// <summary>
        /// Unlike the other queries, this throws rather than returning a default when there are no
        /// codes.
        /// </summary>
        public ComplianceWindowTimeCode WindowTime(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
                throw new InvalidOperationException("ComplianceCode is null");
            return (ComplianceWindowTimeCode)((_ComplianceCodes[Code.GetHashCode()] & 0xFF00) >> 8);
        }

        public byte WindowPercent(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
                return 0;
            return (byte)(_ComplianceCodes[Code.GetHashCode()] & 0x7F);
        }

        public bool WindowStatus(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
                return false;
            return (_ComplianceCodes[Code.GetHashCode()] & 0x80) > 0;
        }

        /// <summary>
        /// Create and return the xml of a ComplianceRecord.
        /// expect xml as
        /// ComplianceParamater 
        /// ->ComplianceTime
        /// ->IsRunning
        /// ->Standard
        /// ->DurationInSeconds
        /// ->Paramaters
        /// -->ParamatEntry - 1 per non-zero compliance code
        /// --->Code
        /// --->WindowedInfoAvailability
        /// --->PeriodPercent
        /// --->PeriodStatus
        /// --->WindowTime
        /// --->WindowPercent
        /// --->WindowStatus
        /// </summary>
        public string XML
        {
            get
            {
                // Without codes nothing is written at all, not even the header elements.
                if (_ComplianceCodes == null)
                    return string.Empty;
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Encoding = Encoding.UTF8;
                // Fragment conformance lets the writer emit the element without an XML
                // declaration.
                xws.ConformanceLevel = ConformanceLevel.Fragment;
                using (XmlWriter xw = XmlWriter.Create(sb, xws))
                {
                    xw.WriteStartElement("ComplianceParamater");
                    xw.WriteStartElement("ComplianceTime");
                    // The end time is written as raw ticks, not as a formatted date.
                    xw.WriteValue(_EndTime);
                    xw.WriteEndElement();
                    xw.WriteStartElement("IsRunning");
                    xw.WriteValue(this.IsRunning);
                    xw.WriteEndElement();
                    xw.WriteStartElement("Standard");
                    xw.WriteValue(this.Standard.ToString());
                    xw.WriteEndElement();
                    xw.WriteStartElement("DurationInSeconds");
                    xw.WriteValue(this.DurationInSeconds);
                    xw.WriteEndElement();
                    xw.WriteStartElement("Paramaters");
                    for (int i = 0; i < _ComplianceCodes.Length; i++)
                    {
                        // A zero code has every flag and percentage clear, so it produces no
                        // entry.
                        if (_ComplianceCodes[i] != 0)
                        {
                            xw.WriteStartElement("ParamatEntry");

                            xw.WriteStartElement("Code");
                            // The array index is cast back to ComplianceType, so entries appear in
                            // array order.
                            xw.WriteValue(((ComplianceType)(short)i).ToString());
                            xw.WriteEndElement();

                            xw.WriteStartElement("WindowedInfoAvailability");
                            xw.WriteValue(this.WindowedInfoAvailability((ComplianceType)(short)i));
                            xw.WriteEndElement();

                            xw.WriteStartElement("PeriodPercent");
                            xw.WriteValue((int)this.PeriodPercent((ComplianceType)(short)i));
                            xw.WriteEndElement();

                            xw.WriteStartElement("PeriodStatus");
                            xw.WriteValue(this.PeriodStatus((ComplianceType)(short)i));
                            xw.WriteEndElement();

                            xw.WriteStartElement("WindowTime");
                            xw.WriteValue(this.WindowTime((ComplianceType)(short)i).ToString());
                            xw.WriteEndElement();

                            xw.WriteStartElement("WindowPercent");
                            xw.WriteValue((int)this.WindowPercent((ComplianceType)(short)i));
                            xw.WriteEndElement();

                            xw.WriteStartElement("WindowStatus");
                            xw.WriteValue(this.WindowStatus((ComplianceType)(short)i));
                            xw.WriteEndElement();

                            xw.WriteEndElement();
                        }
                    }
                    xw.WriteEndElement();
                    xw.WriteEndElement();
                    // Close flushes the writer into sb before it is read below.
                    xw.Close();
                }
                return sb.ToString();
            }
        }
    }
}
