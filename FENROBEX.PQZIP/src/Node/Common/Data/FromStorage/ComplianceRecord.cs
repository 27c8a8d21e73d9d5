using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    /// <summary>
    /// A class holding all the data sent by the device.
    /// </summary>
    public class ComplianceRecord : DataRecord, IDALComplianceRecord
    {
        /// <summary>
        /// The compliance standard 
        /// </summary>
        List<CodeComplianceStandard> _Standard;
        /// <summary>
        /// The time stamps of the end of each period
        /// </summary>
        List<long> _EndTime;
        /// <summary>
        /// The version of each sample
        /// </summary>
        List<byte> _Version;
        /// <summary>
        /// If system is running metering
        /// </summary>
        List<bool> _Running;
        /// <summary>
        /// The duration in seconds
        /// </summary>
        List<int> _DurationInSeconds;
        /// <summary>
        /// The compliance codes for each sample
        /// </summary>
        List<uint[]> _ComplianceCodes;
        /// <summary>
        /// Initializes a new instance of the <see cref="ComplianceRecord"/> class.
        /// </summary>
        public ComplianceRecord()
        {
            _Standard = new List<CodeComplianceStandard>();
            _EndTime = new List<long>();
            _Version = new List<byte>();
            _ComplianceCodes = new List<uint[]>();
            _DurationInSeconds = new List<int>();
            _Running = new List<bool>();
        }
        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public List<long> EndTime
        {
            get { return _EndTime; }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public ICollection<byte> Version
        {
            get { return _Version.AsReadOnly(); }
        }
        /// <summary>
        /// Gets the running.
        /// </summary>
        /// <value>
        /// The running.
        /// </value>
        public ICollection<bool> Running
        {
            get { return _Running.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the duration in seconds.
        /// </summary>
        /// <value>
        /// The duration in seconds.
        /// </value>
        public List<int> DurationInSeconds
        {
            get { return _DurationInSeconds; }
        }

        /// <summary>
        /// Gets the compliance codes.
        /// </summary>
        /// <value>
        /// The compliance codes.
        /// </value>
        public List<uint[]> ComplianceCodes
        {
            get { return _ComplianceCodes; }
        }
        /// <summary>
        /// Gets the standard.
        /// </summary>
        /// <value>
        /// The standard.
        /// </value>
        public List<CodeComplianceStandard> Standard
        {
            get { return _Standard; }
        }
        /// <summary>
        /// Gets if <paramref name="Code"/> compliancy algorithms parameters are available for each period.
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level such information is not supported</para>
        /// </param>
        /// <returns>
        /// The availability status [true: algorithm is available, false otherwise].
        /// </returns>
        public bool[] WindowedInfoAvailability(CodeCompliancesType Code)
        {
            // Each code word is indexed by the enum value, so every uint[] must be longer than the
            // largest type value used.
            bool[] ret = new bool[_ComplianceCodes.Count];
            if (Code == CodeCompliancesType.OverAll) throw new NotSupportedException("Overall for this fucntion is not supported");
            for (int i = 0; i < ret.Length; i++)
            {
                // Bit 31 flags that the entry for this type is available.
                ret[i] = (_ComplianceCodes[i][Code.GetHashCode()] >> 31) == 1;
            }
            return ret;
        }
        /// <summary>
        /// Fins the percentage of the <paramref name="Code"/> type compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level such information is not supported</para>
        /// </param>
        /// <returns>The percentages for each sample</returns>
        public byte[] PeriodPercent(CodeCompliancesType Code)
        {
            byte[] ret = new byte[_ComplianceCodes.Count];
            if (Code == CodeCompliancesType.OverAll) throw new NotSupportedException("Overall for this fucntion is not supported");
            for (int i = 0; i < ret.Length; i++)
            {
                // Bits 16 to 22 hold the period percentage, from 0 to 127; bit 23 is the status
                // flag and is masked out here.
                ret[i] = (byte)((_ComplianceCodes[i][Code.GetHashCode()] & 0x7F0000) >> 16);
            }
            return ret;
        }
        /// <summary>
        /// Fins the percentage of the <paramref name="Code"/> type compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level such information is not supported</para>
        /// </param>
        /// <returns>The percentages for each sample</returns>
        public List<float> PeriodPercentFloat(CodeCompliancesType Code)
        {
            List<float> ret = new List<float>(_ComplianceCodes.Count);
            if (Code == CodeCompliancesType.OverAll) throw new NotSupportedException("Overall for this fucntion is not supported");
            for (int i = 0; i < _ComplianceCodes.Count; i++)
            {
                // Unlike WindowPercentFloat, this does not check bit 31, so an unavailable entry
                // reads as its raw bits rather than NaN.
                ret.Add((float)((_ComplianceCodes[i][Code.GetHashCode()] & 0x7F0000) >> 16));
            }
            return ret;
        }
        /// <summary>
        /// Fins the status of the <paramref name="Code"/> type compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level the overall status is returned</para>
        /// </param>
        /// <returns>The status for each sample</returns>
        public bool[] PeriodStatus(CodeCompliancesType Code)
        {
            bool[] ret = new bool[_ComplianceCodes.Count];
            if (Code == CodeCompliancesType.OverAll)
            {
                return PeriodStatus();
            }

            for (int i = 0; i < ret.Length; i++)
            {
                // Bit 23 is the period pass flag.
                ret[i] = (_ComplianceCodes[i][Code.GetHashCode()] & 0x800000) != 0;
            }
            return ret;
        }
        /// <summary>
        /// Finds the overall period status for each sample
        /// </summary>
        /// <returns>The status for each sample</returns>
        public bool[] PeriodStatus()
        {
            // Index 0 is skipped, which assumes slot 0 is the overall entry. Zero words count as
            // absent, not failing, so a code with no other entries gives true.
            bool[] ret = new bool[_ComplianceCodes.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                uint[] code = _ComplianceCodes[i];
                bool all = true;
                for (int j = 1; j < code.Length; j++)
                {
                    if (code[j] != 0 && (code[j] & 0x800000) == 0)
                    {
                        all = false;
                        break;
                    }
                }
                if (all) ret[i] = true;
                else ret[i] = false;
            }
            return ret;
        }
        /// <summary>
        /// Fins the status of the <paramref name="Code"/> type compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level the overall status is returned</para>
        /// </param>
        /// <returns>The status for each sample</returns>
        public List<float> PeriodStatusFloat(CodeCompliancesType Code)
        {
            List<float> ret = new List<float>(_ComplianceCodes.Count);
            if (Code == CodeCompliancesType.OverAll)
            {
                foreach (bool b in PeriodStatus())
                {
                    if (b) ret.Add(1);
                    else ret.Add(0);
                }
            }
            else
                for (int i = 0; i < _ComplianceCodes.Count; i++)
                {
                    if ((_ComplianceCodes[i][Code.GetHashCode()] & 0x800000) > 0)
                    {
                        ret.Add(1);
                    }
                    else
                    {
                        ret.Add(0);
                    }
                }
            return ret;
        }


        /// <summary>
        /// Fins the percentage of the <paramref name="Code"/> timeframe compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level such information is not supported</para>
        /// </param>
        /// <returns>The percentages for each sample</returns>
        public byte[] WindowPercent(CodeCompliancesType Code)
        {
            byte[] ret = new byte[_ComplianceCodes.Count];
            if (Code == CodeCompliancesType.OverAll) throw new NotSupportedException("Overall for this fucntion is not supported");
            for (int i = 0; i < ret.Length; i++)
            {
                // The low 7 bits hold the window percentage, and bit 7 holds the window status.
                ret[i] = (byte)(_ComplianceCodes[i][Code.GetHashCode()] & 0x7F);
            }
            return ret;
        }
        /// <summary>
        /// Fins the percentage of the <paramref name="Code"/> timeframe compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level such information is not supported</para>
        /// </param>
        /// <returns>The percentages for each sample</returns>
        public List<float> WindowPercentFloat(CodeCompliancesType Code)
        {
            List<float> ret = new List<float>(_ComplianceCodes.Count);
            if (Code == CodeCompliancesType.OverAll) throw new NotSupportedException("Overall for this fucntion is not supported");
            for (int i = 0; i < _ComplianceCodes.Count; i++)
            {
                // Casting to byte indexes the same slot as GetHashCode does for an enum.
                uint val = (_ComplianceCodes[i][(byte)Code]);
                // When bit 31 is clear the entry is unavailable, and NaN marks it so it is not
                // shown as 0 percent.
                if ((val & 0x80000000) == 0)
                    ret.Add(float.NaN);
                else
                    ret.Add((float)(val & 0x7F));
            }
            return ret;
        }
        /// <summary>
        /// Fins the status of the <paramref name="Code"/> timeframe compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level the overall status is returned</para>
        /// </param>
        /// <returns>The status for each sample</returns>
        public bool[] WindowStatus(CodeCompliancesType Code)
        {
            bool[] ret = new bool[_ComplianceCodes.Count];
            if (Code == CodeCompliancesType.OverAll)
            {
                return WindowStatus();
            }

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (_ComplianceCodes[i][Code.GetHashCode()] & 0x80) != 0;
            }
            return ret;
        }
        /// <summary>
        /// Fins the status of the <paramref name="Code"/> timeframe compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level the overall status is returned</para>
        /// </param>
        /// <returns>The status for each sample</returns>
        public List<float> WindowStatusFloat(CodeCompliancesType Code)
        {
            List<float> ret = new List<float>(_ComplianceCodes.Count);
            if (Code == CodeCompliancesType.OverAll)
            {
                foreach (bool b in WindowStatus())
                {
                    if (b) ret.Add(1);
                    else ret.Add(0);
                }
            }
            else
                for (int i = 0; i < _ComplianceCodes.Count; i++)
                {
                    uint val = (_ComplianceCodes[i][(byte)Code]);
                    if ((val & 0x80000000) == 0)
                        ret.Add(float.NaN);
                    else if ((val & 0x80) > 0)
                    {
                        ret.Add(1);
                    }
                    else
                    {
                        ret.Add(0);
                    }
                }
            return ret;
        }
        /// <summary>
        /// Finds the overall compliance status for each sample
        /// </summary>
        /// <returns></returns>
        public bool[] WindowStatus()
        {
            bool[] ret = new bool[_ComplianceCodes.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                uint[] code = _ComplianceCodes[i];
                bool all = true;
                // Index 0 is skipped and zero words count as passing, the same rule as
                // PeriodStatus but on bit 7.
                for (int j = 1; j < code.Length; j++)
                {
                    if (code[j] != 0 && (code[j] & 0x80) == 0)
                    {
                        all = false;
                        break;
                    }
                }
                if (all) ret[i] = true;
                else ret[i] = false;
            }
            return ret;
        }
        /// <summary>
        /// Fins the timeframe and status of the <paramref name="Code"/> timeframe compliancy algorithms
        /// </summary>
        /// <param name="Code">The type of algorithm.
        /// <para>At overall level such information is not supported</para>
        /// </param>
        /// <returns>The timeframe and status for each sample</returns>
        public List<ComplianceWindowTimeCode> WindowTime(CodeCompliancesType Code)
        {
            List<ComplianceWindowTimeCode> ret = new List<ComplianceWindowTimeCode>(_ComplianceCodes.Count);
            if (Code == CodeCompliancesType.OverAll) throw new NotSupportedException("Overall for this fucntion is not supported");
            for (int i = 0; i < _ComplianceCodes.Count; i++)
            {
                // Bits 8 to 15 are read as the window time code.
                ret.Add((ComplianceWindowTimeCode)(int)((_ComplianceCodes[i][Code.GetHashCode()] & 0xFF00) >> 8));
            }
            return ret;
        }

        void IDALComplianceRecord.SetTimeVectors(List<long> EndTime, List<int> DurationInSeconds)
        {
            if (EndTime == null)
                throw new ArgumentNullException("EndTime");

            if (DurationInSeconds == null)
                throw new ArgumentNullException("DurationInSeconds");

            if (EndTime.Count != DurationInSeconds.Count)
                throw new ArgumentException("EndTime.Count != DurationInSeconds.Count");

            // The lists are kept by reference, not copied.
            _EndTime = EndTime;
            _DurationInSeconds = DurationInSeconds;
        }
        /// <summary>
        /// Each byte array is split into little-endian-order uint words in the platform byte order
        /// that BitConverter uses. Standard is not null-checked.
        /// </summary>
        void IDALComplianceRecord.SetComplianceVector(List<byte[]> BytesArray, List<byte> Version, List<CodeComplianceStandard> Standard)
        {
            if (BytesArray == null)
                throw new ArgumentNullException("BytesArray");

            if (Version == null)
                throw new ArgumentNullException("Version");

            _Version = Version;
            _Standard = Standard;

            _ComplianceCodes = new List<uint[]>(BytesArray.Count);

            for (int i = 0; i < BytesArray.Count; i++)
            {
                uint[] value = new uint[BytesArray[i].Length / 4];
                // The length is checked after the array is allocated; a length that is not a
                // multiple of 4 throws before any words are read.
                if (BytesArray[i].Length % 4 != 0)
                    throw new ArgumentException(string.Format("BytesArray[{0}].Length % 4 != 0", i), "BytesArray");

                int j = 0;
                int k = 0;
                while (j < BytesArray[i].Length)
                {
                    value[k] = BitConverter.ToUInt32(BytesArray[i], j); j += 4;
                    k++;
                }

                _ComplianceCodes.Add(value);

            }


        }
        void IDALComplianceRecord.SetRunning(List<bool> Running)
        {
            if (Running == null)
                throw new ArgumentNullException("Running");
            _Running = Running;
        }

    }
}
