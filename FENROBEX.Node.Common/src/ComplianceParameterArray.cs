/*
 * Collects many ComplianceParameter results of one version into parallel lists of event time,
 * running flag, duration and compliance words, so entry i of each list belongs to the same result.
 * The per-type readers apply the same bit masks as ComplianceParameter to each stored word array
 * and return one value per entry. The parameterless PeriodStatus and WindowStatus fold twelve
 * fixed types into one flag per entry. Results come in one at a time through Add, directly or
 * through the array constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;


namespace FENROBEX.Node.Common
{
    public class ComplianceParameterArray
    {
        private List<DateTime> _EventTime;
        private byte _Version;
        private List<bool> _Running;
        private CodeComplianceStandard _Standard;
        private List<int> _DurationInSeconds;
        /// <summary>
        /// Each item is the array returned by ComplianceParameter.ComplianceCodes, indexed by
        /// compliance type with the version in slot 0.
        /// </summary>
        private List< uint[]> _ComplianceCodes;

        public ComplianceParameterArray()
        {
            _Version = 0;
            _EventTime = new List<DateTime>();
            _Running = new List< bool>();
            _DurationInSeconds = new List<int>();
            _ComplianceCodes = new List<uint[]>();
        }
        /// <summary>
        /// Chains to the parameterless constructor so the lists exist before Add runs.
        /// </summary>
        public ComplianceParameterArray(ComplianceParameter[] CPs) : this()
        {
            for (int i = 0; i < CPs.Length; i++)
            {
                Add(CPs[i]);
            }
        }

        public void Add(ComplianceParameter Par)
        {
            // This is set on every call, before the version check, so it reflects the last
            // parameter passed in, even one that is then dropped.
            _Standard = Par.Standard;
            // The first non-zero version locks the collection. While the version is still 0, any
            // parameter is accepted and its version taken. A parameter with a different version
            // returns before any list changes, which keeps the four lists the same length.
            if (_Version == 0)
            {
                _Version = Par.Version;
            }
            else if (_Version != Par.Version)
            {
                return;
            }
            _EventTime.Add(Par.EventTime);
            _Running.Add(Par.IsRunning);
            _DurationInSeconds.Add(Par.DurationInSeconds);
            // Stores the array from the ComplianceCodes getter, which has just written the
            // parameter's version into slot 0.
            _ComplianceCodes.Add(Par.ComplianceCodes);
        }

        public DateTime[] EventTime
        {
            get { return _EventTime.ToArray(); }
        }
        /// <summary>
        /// Gives the same times as EventTime, as DateTime ticks in 100-nanosecond units.
        /// </summary>
        public long[] EventTimeLong
        {
            get
            {
                long[] l = new long[_EventTime.Count];
                for (int i = 0; i < _EventTime.Count; i++)
                {
                    l[i] = _EventTime[i].Ticks;
                }
                return l;
            }
        }
        public byte Version
        {
            get { return _Version; }
        }
        public CodeComplianceStandard Standard
        {
            get { return _Standard; }
        }
        public bool[] Running
        {
            get { return _Running.ToArray(); }
        }
        public int[] DurationInDSeconds
        {
            get { return _DurationInSeconds.ToArray(); }
        }

        /// <summary>
        /// Returns one flag per stored entry, taken from bit 31 of that entry's word for Code; an
        /// empty collection gives an empty array.
        /// </summary>
        public bool[] WindowedInfoAvailability(ComplianceType Code)
        {
            bool[] vb = new bool[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] =((_ComplianceCodes[i][(Code).GetHashCode()] & 0x80000000u)>>31) == 1;
            }
            return vb;
        }
        public byte[] PeriodPercent(ComplianceType Code)
        {
            byte[] vb = new byte[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (byte)((_ComplianceCodes[i][(Code).GetHashCode()] & 0x007F0000u)>>16);
            }
            return vb;
        }
        /// <summary>
        /// Gives the same 0–127 value as PeriodPercent, as a float for numeric use.
        /// </summary>
        public float[] PeriodPercentFloat(ComplianceType Code)
        {
            float[] vb = new float[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (float)((_ComplianceCodes[i][(Code).GetHashCode()] & 0x007F0000u) >> 16);
            }
            return vb;
        }
        public bool[] PeriodStatus(ComplianceType Code)
        {
            bool[] vb = new bool[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (_ComplianceCodes[i][(Code).GetHashCode()] & 0x00800000u) != 0;
            }
            return vb;
        }
        /// <summary>
        /// An entry is true only when bit 23 is set in the words of all twelve listed types, and
        /// &amp;&amp; stops at the first clear bit. For example, if only Period3S lacks the bit,
        /// that entry is false.
        /// </summary>
        public bool[] PeriodStatus()
        {
            bool[] vb = new bool[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (_ComplianceCodes[i][ComplianceType.Period10mS.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Period200mS.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Period3S.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate10mS.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate150_180Cycle.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate12CycleCycleShift.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate200mS.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate200mSCycleShift.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate3S.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate3SCycleShift.GetHashCode()] & 0x00800000u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.AggregateWeeklyPQCompliance.GetHashCode()] & 0x00800000u) > 0 &&
					    (_ComplianceCodes[i][ComplianceType.Harmonics3Sec.GetHashCode()] & 0x00800000u) != 0;
            }
            return vb;
        }
        /// <summary>
        /// Maps bit 23 to 1.0 when set and 0.0 when clear, one value per entry.
        /// </summary>
        public float[] PeriodStatusFloat(ComplianceType Code)
        {
            float[] vb = new float[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                if ((_ComplianceCodes[i][(Code).GetHashCode()] & 0x00800000u) > 0)
                {
                    vb[i] = 1.0f;
                }
                else
                {
                    vb[i] = 0.0f;
                }
            }
            return vb;
        }
        /// <summary>
        /// Casts bits 8–15 to the window time enum; C# allows the cast even for a byte value with
        /// no named member.
        /// </summary>
        public ComplianceWindowTimeCode[] WindowTime(ComplianceType Code)
        {
            ComplianceWindowTimeCode[] vb = new ComplianceWindowTimeCode[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (ComplianceWindowTimeCode)((_ComplianceCodes[i][(Code).GetHashCode()] & 0x0000FF00u) >> 8);
            }
            return vb;
        }
        public byte[] WindowPercent(ComplianceType Code)
        {
            byte[] vb = new byte[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (byte)(_ComplianceCodes[i][(Code).GetHashCode()] & 0x0000007Fu);
            }
            return vb;
        }
        public bool[] WindowStatus(ComplianceType Code)
        {
            bool[] vb = new bool[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (_ComplianceCodes[i][(Code).GetHashCode()] & 0x00000080u) != 0;
            }
            return vb;
        }
        /// <summary>
        /// Applies the same twelve-type combination as PeriodStatus(), but on bit 7, the window
        /// status.
        /// </summary>
        public bool[] WindowStatus()
        {
            bool[] vb = new bool[_ComplianceCodes.Count];

            for (int i = 0; i < vb.Length; i++)
            {
                vb[i] = (_ComplianceCodes[i][ComplianceType.Period10mS.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Period200mS.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Period3S.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate10mS.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate150_180Cycle.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate12CycleCycleShift.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate200mS.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate200mSCycleShift.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate3S.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.Aggregate3SCycleShift.GetHashCode()] & 0x00000080u) > 0 &&
                        (_ComplianceCodes[i][ComplianceType.AggregateWeeklyPQCompliance.GetHashCode()] & 0x00000080u) > 0 &&
					    (_ComplianceCodes[i][ComplianceType.Harmonics3Sec.GetHashCode()] & 0x00000080u) != 0;
            }
            return vb;
        }

    }
}
