/*
 * Holds one energy reading as a metering event with event code 1001, made of five float values
 * named Kw_in, Kw_out, KVA, KVAr_in and KVAr_out. The copying constructor takes a single entry
 * from an EnergyRecord, which keeps a parallel series for each quantity. It picks that entry by
 * index and also copies the start and end time at the same position.
 */
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;

namespace FENROBEX.PQZIP.Records
{
    public class EnergyEventRecord : MeteringEventRecord
    {
        public const int METERING_ENERGY_DATA_LENGTH = 44;
        public const int EVENT_CODE = 1001;

        private float _Kw_in;
        private float _Kw_out;
        private float _KVA;
        private float _KVAr_in;
        private float _KVAr_out;

        public float Kw_in
        {
            get
            {
                return _Kw_in;
            }
            set
            {
                _Kw_in = value;
            }
        }

        public float Kw_out
        {
            get
            {
                return _Kw_out;
            }
            set
            {
                _Kw_out = value;
            }
        }

        public float KVA
        {
            get
            {
                return _KVA;
            }
            set
            {
                _KVA = value;
            }
        }

        public float KVAr_in
        {
            get
            {
                return _KVAr_in;
            }
            set
            {
                _KVAr_in = value;
            }
        }

        public float KVAr_out
        {
            get
            {
                return _KVAr_out;
            }
            set
            {
                _KVAr_out = value;
            }
        }

        /// <summary>
        /// Calls the base's parameterless constructor, so no event code is given here. All five
        /// readings start as NaN, so a reading that is never set can be told apart from a real
        /// zero.
        /// </summary>
        public EnergyEventRecord()
        {
            _Kw_in = float.NaN;
            _Kw_out = float.NaN;
            _KVA = float.NaN;
            _KVAr_in = float.NaN;
            _KVAr_out = float.NaN;
        }

        /// <summary>
        /// The index picks the same position in StartTime, EndTime and each present value series,
        /// so each of them must hold at least index+1 entries. For example, index 2 reads the third
        /// start time, end time and value of each quantity.
        /// </summary>
        public EnergyEventRecord(EnergyRecord record, int index) : base(EVENT_CODE)
        {
            _StartTime = record.StartTime[index];
            _EndTime = record.EndTime[index];

            _Kw_in = float.NaN;
            _Kw_out = float.NaN;
            _KVA = float.NaN;
            _KVAr_in = float.NaN;
            _KVAr_out = float.NaN;

            // A type missing from the record leaves its field NaN, not zero,
            // because this constructor sets NaN first.
            if (record.ValueExists(EnergyType.kw_in))
                _Kw_in = record.GetValues(EnergyType.kw_in)[index];

            if (record.ValueExists(EnergyType.kw_out))
                _Kw_out = record.GetValues(EnergyType.kw_out)[index];

            if (record.ValueExists(EnergyType.kVA))
                _KVA = record.GetValues(EnergyType.kVA)[index];

            if (record.ValueExists(EnergyType.kVAr_in))
                _KVAr_in = record.GetValues(EnergyType.kVAr_in)[index];

            if (record.ValueExists(EnergyType.kVAr_out))
                _KVAr_out = record.GetValues(EnergyType.kVAr_out)[index];
        }

    }
}
