/*
 * Holds one compliance result: an event time, a duration, a version/running/standard byte, and an
 * array of 32-bit compliance words indexed by compliance type, where word 0 carries the version.
 * VersionRunningStandardBitMap unpacks the packed byte. The words arrive either as a uint array or
 * as a byte array of four bytes per word. Each per-type reader masks one field out of the word for
 * that type. The XML property combines all of these into a fragment that lists only the non-zero
 * words, and Main round-trips a sample array through the byte form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common
{
    public class ComplianceParameter : Parameter 
    {
        private DateTime _EventTime;
        private byte _Version;
        private bool _Running;
        private CodeComplianceStandard _Standard;
        private int _DurationInSeconds;
        private uint[] _ComplianceCodes;

        public ComplianceParameter()
        {
            _EventTime = DateTime.MinValue;
            _ComplianceCodes = null;
            _DurationInSeconds = 0;
            _Version = 0;
            _Running = false;
            // This standard applies until VersionRunningStandardBitMap or Standard sets another
            // one; in the bit map, Class A is standard value 1.
            _Standard = CodeComplianceStandard.IEC61000_4_30_Ed3_Class_A;
        }

        public DateTime EventTime
        {
            get { return _EventTime; }
            set { _EventTime = value; }
        }

        /// <summary>
        /// Write-only unpacking: bits 0–2 are the version (0–7), bit 3 is the running flag, and
        /// bits 4–7 select the standard. For example 0x2B (0010 1011) gives version 3, running true
        /// and standard 2, which is IEEE1159_3.
        /// </summary>
        public byte VersionRunningStandardBitMap
        {
            set
            {
                if (((value & 0x08) >> 3) == 1)
                    _Running = true;
                else
                    _Running = false;

                _Version = (byte)(value & 0x07);

                // High-nibble values 4 to 15 throw, but by then _Running and _Version already hold
                // the new bits.
                switch ((value & 0xF0) >> 4)
                {
                    case 0:
                        _Standard = CodeComplianceStandard.IEC61000_4_30_Ed3_Class_S;
                        break;
                    case 1:
                        _Standard = CodeComplianceStandard.IEC61000_4_30_Ed3_Class_A;
                        break;
                    case 2:
                        _Standard = CodeComplianceStandard.IEEE1159_3;
                        break;
                    case 3:
                        _Standard = CodeComplianceStandard.IEC61000_2_4__EN50160;
                        break;
                    default:
                        throw new NotSupportedException("Unknown compliance standard");
                }
            }
        }
        public int DurationInSeconds
        {
            get { return _DurationInSeconds; }
            set { _DurationInSeconds = value; }
        }
        public byte Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        public Boolean IsRunning
        {
            get { return _Running; }
            set { _Running = value; }
        }
        public CodeComplianceStandard Standard
        {
            get { return _Standard; }
            set { _Standard = value; }
        }
        /// <summary>
        /// Slot 0 holds the version, not a compliance word. The getter writes _Version into that
        /// slot on every read, which changes the stored array itself. The byte-array setter reads
        /// the version back from it.
        /// </summary>
        public uint[] ComplianceCodes
        {
            get
            {
                _ComplianceCodes[0] = _Version;
                return _ComplianceCodes;
            }
            set
            {
                _ComplianceCodes = value;
            }
        }
        /// <summary>
        /// Goes through ComplianceCodes so slot 0 is refreshed with the version first. It then
        /// writes each word as four bytes in the machine's byte order through BitConverter, so two
        /// words give eight bytes.
        /// </summary>
        public byte[] ComplianceCodeByteArray
        {
            get
            {
                int i,l;
                uint[] CC;
                List<byte> CB;

                CC = ComplianceCodes;
                l = CC.Length;
                CB = new List<byte>(l * 4);
                for (i = 0; i < l; i++)
                {
                    CB.AddRange(BitConverter.GetBytes(CC[i]));
                }
                return CB.ToArray();
            }
            set
            {
                int j, i;
                byte[] t = value;

                // The word count is the byte length divided by four, and the loop reads four bytes
                // per word.
                _ComplianceCodes = new uint[t.Length / 4];
                j = 0;
                i = 0;
                while (j < t.Length)
                {
                    _ComplianceCodes[i] = BitConverter.ToUInt32(t, j);
                    j += 4;
                    i++;
                }
                // The low byte of word 0 becomes the version, matching what the getter writes
                // there.
                _Version = (byte)_ComplianceCodes[0];
            }
        }

        /// <summary>
        /// Each word holds: bit 31 the windowed-info flag, bit 23 the period status, bits 16–22 the
        /// period percent (0–127), bits 8–15 the window time code, bit 7 the window status, and
        /// bits 0–6 the window percent. For 0x80A50385 these are true, true, 37, 3, true and 5.
        /// With no words set, every reader returns false, 0 or Fine.
        /// </summary>
        public bool WindowedInfoAvailability(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
            {
                return false;
            }
            // Code.GetHashCode() serves as the array index. The XML loop casts index i back to
            // ComplianceType, so slot i belongs to the type whose value is i.
            return ((_ComplianceCodes[(Code).GetHashCode()] & 0x80000000u) >> 31) == 1;
        }
        public byte PeriodPercent(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
            {
                return 0;
            }
            return (byte)((_ComplianceCodes[(Code).GetHashCode()] & 0x007F0000u) >> 16);
        }
        public bool PeriodStatus(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
            {
                return false;
            }
            return (_ComplianceCodes[(Code).GetHashCode()] & 0x00800000u) != 0;
        }
        public ComplianceWindowTimeCode WindowTime(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
            {
                return ComplianceWindowTimeCode.Fine;
            }
            return (ComplianceWindowTimeCode)((_ComplianceCodes[(Code).GetHashCode()] & 0x0000FF00u) >> 8);
        }
        public byte WindowPercent(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
            {
                return 0;
            }
            return (byte)(_ComplianceCodes[(Code).GetHashCode()] & 0x0000007Fu);
        }
        public bool WindowStatus(ComplianceType Code)
        {
            if (_ComplianceCodes == null)
            {
                return false;
            }
            return (_ComplianceCodes[(Code).GetHashCode()] & 0x00000080u) != 0;
        }

        /// <summary>
        /// Builds the fragment in a StringBuilder and returns an empty string when no words are
        /// set. The event time is written as ticks and the enums by name. One entry is written per
        /// non-zero word, so zero words are left out.
        /// </summary>
        public string XML
        {
            get
            {
                if(_ComplianceCodes == null)
                    return string.Empty;

                StringBuilder _Result = new StringBuilder();
                System.Xml.XmlWriterSettings Setting = new System.Xml.XmlWriterSettings();
                Setting.Encoding = UTF8Encoding.UTF8;
                // Fragment conformance lets the writer emit a bare element without an XML
                // declaration.
                Setting.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;

                using (System.Xml.XmlWriter xml = System.Xml.XmlWriter.Create(_Result, Setting))
                {
                    xml.WriteStartElement("ComplianceParamater");

                    xml.WriteStartElement("ComplianceTime");
                    xml.WriteValue(_EventTime.Ticks);
                    xml.WriteEndElement();

                    xml.WriteStartElement("IsRunning");
                    xml.WriteValue(IsRunning);
                    xml.WriteEndElement();

                    xml.WriteStartElement("Standard");
                    xml.WriteValue(Standard.ToString());
                    xml.WriteEndElement();

                    xml.WriteStartElement("DurationInSeconds");
                    xml.WriteValue(DurationInSeconds);
                    xml.WriteEndElement();
                    
                    xml.WriteStartElement("Paramaters");
                    for (int i = 0; i < _ComplianceCodes.Length; i++)
                    {
                        // Slot 0 is not skipped, so a non-zero version produces an entry under the
                        // type whose value is 0.
                        if (_ComplianceCodes[i] != 0)
                        {
                            xml.WriteStartElement("ParamatEntry");

                            xml.WriteStartElement("Code");
                            xml.WriteValue(((ComplianceType)i).ToString());
                            xml.WriteEndElement();

                            xml.WriteStartElement("WindowedInfoAvailability");
                            xml.WriteValue(WindowedInfoAvailability((ComplianceType)i));
                            xml.WriteEndElement();

                            xml.WriteStartElement("PeriodPercent");
                            xml.WriteValue((int)PeriodPercent((ComplianceType)i));
                            xml.WriteEndElement();

                            xml.WriteStartElement("PeriodStatus");
                            xml.WriteValue(PeriodStatus((ComplianceType)i));
                            xml.WriteEndElement();

                            xml.WriteStartElement("WindowTime");
                            xml.WriteValue(WindowTime((ComplianceType)i).ToString());
                            xml.WriteEndElement();

                            xml.WriteStartElement("WindowPercent");
                            xml.WriteValue((int)WindowPercent((ComplianceType)i));
                            xml.WriteEndElement();
                            
                            xml.WriteStartElement("WindowStatus");
                            xml.WriteValue(WindowStatus((ComplianceType)i));
                            xml.WriteEndElement();

                            xml.WriteEndElement();
                        }  
                    }

                    xml.WriteEndElement();

                    xml.WriteEndElement();
                    xml.Close();
                }
                return _Result.ToString();
            }
        }

        /// <summary>
        /// The setter stores this same array, and the byte getter first writes the version (0) into
        /// slot 0, so codes[0] goes from 1 to 0. The 20 bytes then read back as {0, 10, 100, 1000,
        /// 10000}.
        /// </summary>
        public static void Main()
        {
            uint[] codes = new uint[5];
            codes[0] = 1;
            codes[1] = 10;
            codes[2] = 100;
            codes[3] = 1000;
            codes[4] = 10000;
            ComplianceParameter CP = new ComplianceParameter();
            CP.ComplianceCodes = codes;
            byte[] bytes = CP.ComplianceCodeByteArray;
            CP.ComplianceCodeByteArray = bytes;
            codes = CP.ComplianceCodes;
        }
        
    }
}
