using System;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Class To Calculate DELTA (between two signals)
    /// </summary>
    public class SignalDataDeltaClassA : SignalDataBaseClassA
    {
        #region members
        /// <summary>
        /// Delta of two signals; both must share the same nominal frequency.
        /// </summary>
        private SignalDataBaseClassA _PlusSignal;
        private SignalDataBaseClassA _MinusSignal;
        #endregion
        

        /// <summary>
        /// Create Delta between two signals
        /// </summary>
        /// <param name="PlusSignal">Plus Signal</param>
        /// <param name="MinusSignal">Minus Signal</param>
        public SignalDataDeltaClassA(SignalDataBaseClassA PlusSignal,SignalDataBaseClassA MinusSignal,Server.Common.Data.Enums.NetworkTopology Topology,FENROBEX.Server.Common.Data.Codes.BinaryBasedBasicCodesType Phase):base(PlusSignal.FrequencyNominal,Topology,Phase)
        {
            if (PlusSignal== null)
            {
                throw new ArgumentNullException("PlusSignal Can't be null");
            }
            if (MinusSignal == null)
            {
                throw new ArgumentNullException("MinusSignal Can't be null");
            }
            if (PlusSignal.FrequencyNominal!=MinusSignal.FrequencyNominal)
            {
                throw new ArgumentException("Frequency Nominal must be the same");
            }
            _PlusSignal = PlusSignal;
            _MinusSignal = MinusSignal;
        }


        /// <summary>
        /// Starts new group (Look TFCC RMS Finalize()
        /// </summary>
        public void NextGroup()
        {
            // Each call builds a fresh data object from the current base data of both signals. The
            // voltage or current type comes from the plus signal.
            ClassABaseData PlusData = _PlusSignal.BaseData;
            ClassABaseData MinusData = _MinusSignal.BaseData;
            ClassABaseData _Data = new ClassABaseData(PlusData.VoltageCurrent);
            _Data.InitializeDelta(PlusData, MinusData, _IsCrestFactorNeeded);
            SetNextGroup(_Data);
        }

        // Y2013M2D19 Dependencies Reorganization, starts new empty group - no Samples
        public void NextGroupNoSample()
        {
            // Same as NextGroup, but passes the data to SetNextGroupNoSample so the group starts
            // with no samples.
            ClassABaseData PlusData = _PlusSignal.BaseData;
            ClassABaseData MinusData = _MinusSignal.BaseData;
            ClassABaseData _Data = new ClassABaseData(PlusData.VoltageCurrent);
            _Data.InitializeDelta(PlusData, MinusData, _IsCrestFactorNeeded);
            SetNextGroupNoSample(_Data);
        }

        #region Properties


        /// <summary>
        /// Type of Voltage or Current
        /// </summary>
        public override FENROBEX.Server.Common.Data.Enums.VoltageCurrent VoltageCurrent
        {
            get
            {
                // Taken from the plus signal only; the minus signal is not consulted.
                return _PlusSignal.VoltageCurrent;
            }
        }

        /// <summary>
        /// Current Duration in Ticks (Refered to BaseData)
        /// </summary>
        public override long CurrentGroupDuration
        {
            get
            {
                // Duration of the plus signal's group only; the minus signal's duration is not
                // read.
                return _PlusSignal.BaseData.Group.Duration;
            }
        }
    #endregion
    }
}
