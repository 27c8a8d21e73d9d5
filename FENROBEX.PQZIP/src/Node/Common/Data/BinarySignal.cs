/*
 * Shared base for binary signals: holds the parameter kind, signal type, cycle count and
 * compressed byte form, and declares the cut, join, compress and decompress operations that each
 * signal type implements.
 */
using OldPQZIPEnumerations = FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;
using NewPQZIPEnumerations = FENROBEX.Server.Common.Data.Enums;
namespace FENROBEX.Node.Common.Data
{
    public abstract class BinarySignal
    {
        protected NewPQZIPEnumerations.BinaryParameter _Paramater;
        protected Server.Common.Data.Enums.PQZIPEnumerations.SignalBaseType _SignalType;
        protected int _NumberOfCycles;
        /// <summary>
        /// Null until a subclass compresses or a caller supplies bytes; subclasses use null to mean
        /// no compressed form is held.
        /// </summary>
        protected byte[] _CompressedData;
        
        public abstract BinarySignal Clone(int StartCycle, int NumberOfCycles);
        public abstract BinarySignal Join(BinarySignal Signal);
        public abstract void Compress(bool DiscardData);
        public abstract void UnCompress(bool DiscardCompressedData);

        /// <summary>
        /// A plain stored value: subclasses and callers must set it, and joins use it to size
        /// padding.
        /// </summary>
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
            _CompressedData = null;
        }
        public FENROBEX.Server.Common.Data.Enums.BinaryParameter Paramater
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
        public Server.Common.Data.Enums.PQZIPEnumerations.SignalBaseType SignalType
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
