/*
 * Abstract base for binary signals that carries a parameter, a signal type, a cycle count and an
 * optional compressed byte form, while subclasses supply cloning by cycle range, joining,
 * compression and decompression.
 */
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data
{
    public abstract class BinarySignal
    {
        protected BinaryParameter _Paramater;
        protected PQZIPEnumerations.SignalBaseType _SignalType;
        /// <summary>
        /// Plain field here; BinaryFrequencySignal uses -1 to mean the total is not yet summed.
        /// </summary>
        protected int _NumberOfCycles;
        /// <summary>
        /// Null means no compressed form exists; the constructor starts it that way, and
        /// BinaryFrequencySignal builds a blob only while it is null.
        /// </summary>
        protected byte[] _CompressedData;

        /// <summary>
        /// Positions and counts are in cycles, as BinaryFrequencySignal checks them against its
        /// cycle total.
        /// </summary>
        public abstract BinarySignal Clone(int StartCycle, int NumberOfCycles);

        public abstract BinarySignal Join(BinarySignal Signal);

        public abstract void Compress(bool DiscardData);

        public abstract void UnCompress(bool DiscardCompressedData);

        public int NumberOfCycles
        {
            get
            {
                return _NumberOfCycles;
            }
            set
            {
                _NumberOfCycles = value;
            }
        }
        public BinarySignal()
        {
            this._CompressedData = null;
        }

        public BinaryParameter Paramater
        {
            get
            {
                return _Paramater;
            }
            set
            {
                _Paramater = value;
            }
        }

        public PQZIPEnumerations.SignalBaseType SignalType
        {
            get
            {
                return _SignalType;
            }
            set
            {
                _SignalType = value;
            }
        }

        public byte[] CompressedData
        {
            get
            {
                return _CompressedData;
            }
            set
            {
                _CompressedData = value;
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }

    }
}
