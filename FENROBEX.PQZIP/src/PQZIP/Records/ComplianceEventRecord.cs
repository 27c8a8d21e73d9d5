/*
 * Wraps one entry of a stored compliance record as a metering event with event code 1005. The
 * indexed constructor reads the same position from each of the record's parallel collections, so
 * every collection must hold at least index + 1 entries. ComplianceCodeByteArray turns the code
 * list into bytes, four per code.
 */
using System;
using System.Text;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using System.Linq;

namespace FENROBEX.PQZIP.Records
{
    public class ComplianceEventRecord : MeteringEventRecord
    {
        #region Constatns

        public const ushort EVENT_CODE = 1005;
        public const int COMPLIANCE_DATA_LENGTH = 6; 

        #endregion

        #region Private Fields

        private int _DurationInSeconds;
        private bool _IsModuleRunning;
        private CodeComplianceStandard _ComplianceStandard;
        private byte _Version;
        private uint[] _ComplianceCodes;


        #endregion

        #region Public Properties

        public int DurationInSeconds
        {
            get { return _DurationInSeconds; }
            set { _DurationInSeconds = value; }
        }

        public bool IsModuleRunning
        {
            get { return _IsModuleRunning; }
            set { _IsModuleRunning = value; }
        }

        public CodeComplianceStandard ComplianceStandard
        {
            get { return _ComplianceStandard; }
            set { _ComplianceStandard = value; }
        }

        public byte Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public uint[] ComplianceCodes
        { 
            get { return _ComplianceCodes; }
            set { _ComplianceCodes = value; }
        }

        /// <summary>
        /// Builds a new array on each read. Code i goes to byte offset 4 * i in the platform's byte
        /// order, as BitConverter gives it, so three codes give 12 bytes and an empty list gives an
        /// empty array. A null list throws at ca.Length.
        /// </summary>
        public byte[] ComplianceCodeByteArray
        {
            get
            {
                uint[] ca = ComplianceCodes;
                byte[] b = new byte[ca.Length * 4];
                int index = 0;
                for (int i = 0; i < ca.Length; i++)
                {
                    byte[] re = BitConverter.GetBytes(ca[i]);
                    Array.Copy(re , 0, b, index, 4);
                    index += 4;
                }

                return b;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Passes no event code to the base and leaves every field at its default, so callers fill
        /// the properties afterwards.
        /// </summary>
        public ComplianceEventRecord() : base () { }

        public ComplianceEventRecord(ComplianceRecord compRec, int index)
            : base(EVENT_CODE)
        {
            // Only the end time is copied from the record; the start time is not assigned here.
            _EndTime = compRec.EndTime[index];
            _DurationInSeconds = compRec.DurationInSeconds[index];
            // Running and Version are copied to a new array with ToArray on every access before
            // indexing.
            _IsModuleRunning = compRec.Running.ToArray()[index];
            _ComplianceStandard = compRec.Standard[index];
            _Version = compRec.Version.ToArray()[index];
            _ComplianceCodes = compRec.ComplianceCodes[index];
        }

        #endregion
    }
}
