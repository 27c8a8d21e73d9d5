/*
 * Identifies a standard measurement by source, network, feeder and phase, on top of the base
 * group, interval, calculation and harmonic settings. The four code-building overrides each take
 * the matching base code and append a location suffix built by the same rules, so every code
 * variant of one parameter ends the same way. Equality checks the four location fields before
 * deferring to the base class. The clone methods rebuild the parameter through the constructors,
 * cloning the sync interval and any details object.
 */
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.StandardParameter
{
    public class NetworkFeederMeasurementParameter : StandardMeasurementParameter
    {
        /// <summary>
        /// Feeder, network and source numbers use 0 as "not set", and a zero value is left out of
        /// every code.
        /// </summary>
        protected uint _FeederNumber;
        protected uint _NetworkNumber;
        protected uint _SRCNumber;
        /// <summary>
        /// Phase None is likewise left out of codes.
        /// </summary>
        protected PhaseMeasurementEnum _Phase;
        #region ctor
        /// <summary>
        /// Single-harmonic form; unlike the channel parameter, this one passes details through to
        /// the base.
        /// </summary>
        public NetworkFeederMeasurementParameter(uint srcNumber, uint networkNumber, uint feederNumber, PhaseMeasurementEnum phase,
            Group group, SyncInterval syncInterval, CalculationBase calcBase, QuantityEnum quantity, AvgCalculationType avgType,
            int? harmonicNum = null, string code = null, MeasurmentsParameterDetails details = null)
            : base(group, syncInterval, calcBase, quantity, avgType, harmonicNum, code, details)
        {
            this._FeederNumber = feederNumber;
            this._NetworkNumber = networkNumber;
            this._SRCNumber = srcNumber;
            this._Phase = phase;
        }

        /// <summary>
        /// Harmonic-range form, chosen by Clone when both bounds are set.
        /// </summary>
        public NetworkFeederMeasurementParameter(uint srcNumber, uint networkNumber, uint feederNumber, PhaseMeasurementEnum phase,
            Group group, SyncInterval syncInterval, CalculationBase calcBase, QuantityEnum quantity, AvgCalculationType avgType,
            int? harmonicNumMin, int? harmonicNumMax, string code = null, MeasurmentsParameterDetails details = null)
            : base(group, syncInterval, calcBase, quantity, avgType, harmonicNumMin, harmonicNumMax, code, details)
        {
            this._FeederNumber = feederNumber;
            this._NetworkNumber = networkNumber;
            this._SRCNumber = srcNumber;
            this._Phase = phase;
        }

        /// <summary>
        /// With the arithmetic average: the form the energy module (FENROBEX.Client.EnergyModule) creates its feeder
        /// parameters in.
        /// </summary>
        public NetworkFeederMeasurementParameter(uint srcNumber, uint networkNumber, uint feederNumber, PhaseMeasurementEnum phase,
            Group group, SyncInterval syncInterval, CalculationBase calcBase, QuantityEnum quantity)
            : this(srcNumber, networkNumber, feederNumber, phase, group, syncInterval, calcBase, quantity, AvgCalculationType.Arithmetic)
        {
        }

        #endregion

        #region propeties
        /// <summary>
        /// These setters change fields that feed Equals and GetHashCode, so changing them on a
        /// parameter already used as a dictionary or set key breaks lookups.
        /// </summary>
        public PhaseMeasurementEnum Phase
        {
            get { return _Phase; }
            set { _Phase = value; }
        }

        public uint FeederNumber
        {
            get { return _FeederNumber; }
            set { _FeederNumber = value; }
        }

        public uint NetworkNumber
        {
            get { return _NetworkNumber; }
            set { _NetworkNumber = value; }
        }

        public uint SRCNumber
        {
            get { return _SRCNumber; }
            set { _SRCNumber = value; }
        }
        #endregion

        #region override object

        /// <summary>
        /// Rejects any object that is not a feeder parameter, then compares phase, feeder, network
        /// and source before the base checks that ignore the harmonic.
        /// </summary>
        public override bool IsEqualExceptHarmonicNum(object obj)
        {
            NetworkFeederMeasurementParameter para = obj as NetworkFeederMeasurementParameter;
            if ((object)para == null)
            {
                return false;
            }

            if (!this.Phase.Equals(para.Phase))
            {
                return false;
            }

            if (!this.FeederNumber.Equals(para.FeederNumber))
            {
                return false;
            }

            if (!this.NetworkNumber.Equals(para.NetworkNumber))
            {
                return false;
            }

            if (!this.SRCNumber.Equals(para.SRCNumber))
            {
                return false;
            }

            return base.IsEqualExceptHarmonicNum(obj);
        }

        /// <summary>
        /// Same location checks as IsEqualExceptHarmonicNum, then the full base comparison, which
        /// includes the harmonic.
        /// </summary>
        public override bool Equals(object obj)
        {
            NetworkFeederMeasurementParameter para = obj as NetworkFeederMeasurementParameter;
            if ((object)para == null)
            {
                return false;
            }

            if (!this.Phase.Equals(para.Phase))
            {
                return false;
            }

            if (!this.FeederNumber.Equals(para.FeederNumber))
            {
                return false;
            }

            if (!this.NetworkNumber.Equals(para.NetworkNumber))
            {
                return false;
            }

            if (!this.SRCNumber.Equals(para.SRCNumber))
            {
                return false;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes only the base, phase and source number. Feeder and network are left out, which
        /// keeps equal objects hashing alike but lets parameters that differ only in feeder or
        /// network share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ Phase.GetHashCode() ^ SRCNumber.GetHashCode();
        }

        #endregion

        #region code

        /// <summary>
        /// Appends phase, feeder, network and source in that order, skipping unset ones. With Phase
        /// None, feeder 2, network 1 and source 0 the suffix is "_FEEDER_2_NET_1", added after the
        /// base code.
        /// </summary>
        public override string BuidCodeFromParameter()
        {
            string s = "";
            if (Phase != PhaseMeasurementEnum.None)
            {
                s += "_" + this.Phase.ToString();
            }
            if (FeederNumber != 0)
            {
                s += "_FEEDER_" + this.FeederNumber.ToString();
            }
            if (NetworkNumber != 0)
            {
                s += "_NET_" + this.NetworkNumber.ToString();
            }
            if (SRCNumber != 0)
            {
                s += "_SRC_" + this.SRCNumber.ToString();
            }
            return base.BuidCodeFromParameter() + s;
        }

        /// <summary>
        /// Same suffix as BuidCodeFromParameter, placed after the base code that omits the
        /// harmonic.
        /// </summary>
        public override string BuidCodeWithoutHarmonicFromParameter()
        {
            string s = "";
            if (Phase != PhaseMeasurementEnum.None)
            {
                s += "_" + this.Phase.ToString();
            }
            if (FeederNumber != 0)
            {
                s += "_FEEDER_" + this.FeederNumber.ToString();
            }
            if (NetworkNumber != 0)
            {
                s += "_NET_" + this.NetworkNumber.ToString();
            }
            if (SRCNumber != 0)
            {
                s += "_SRC_" + this.SRCNumber.ToString();
            }
            return base.BuidCodeWithoutHarmonicFromParameter() + s;
        }

        /// <summary>
        /// Same location suffix, after the base code built without the quantity.
        /// </summary>
        public override string BuildCodeStrWithoutQuantity()
        {
            string s = "";
            if (Phase != PhaseMeasurementEnum.None)
            {
                s += "_" + this.Phase.ToString();
            }
            if (FeederNumber != 0)
            {
                s += "_FEEDER_" + this.FeederNumber.ToString();
            }
            if (NetworkNumber != 0)
            {
                s += "_NET_" + this.NetworkNumber.ToString();
            }
            if (SRCNumber != 0)
            {
                s += "_SRC_" + this.SRCNumber.ToString();
            }
            return base.BuildCodeStrWithoutQuantity() + s;
        }

        /// <summary>
        /// Same location suffix, after the base code built without the interval. A change to the
        /// suffix rules has to be made in all four methods to keep the codes consistent.
        /// </summary>
        public override string GetParameterCodeWithoutInterval()
        {
            string s = "";
            if (Phase != PhaseMeasurementEnum.None)
            {
                s += "_" + this.Phase.ToString();
            }
            if (FeederNumber != 0)
            {
                s += "_FEEDER_" + this.FeederNumber.ToString();
            }
            if (NetworkNumber != 0)
            {
                s += "_NET_" + this.NetworkNumber.ToString();
            }
            if (SRCNumber != 0)
            {
                s += "_SRC_" + this.SRCNumber.ToString();
            }
            return base.GetParameterCodeWithoutInterval() + s;
        }

        public override string ToString()
        {
            return BuidCodeFromParameter();
        }
        #endregion

        #region IMeasurementParameter
        /// <summary>
        /// Clones details only when present, then picks the range constructor if both harmonic
        /// bounds are set and the single-harmonic one otherwise.
        /// </summary>
        public override object Clone()
        {
            MeasurmentsParameterDetails detailsClone = null;
            if (_details != null)
            {
                detailsClone = (MeasurmentsParameterDetails)_details.Clone();
            }
            NetworkFeederMeasurementParameter newParameter = null;
            if (this._minimumHarmonicNum != null && this._maximumHarmonicNum != null)
                newParameter = new NetworkFeederMeasurementParameter(this._SRCNumber, this._NetworkNumber, this._FeederNumber, this._Phase, this._Group, (SyncInterval)this._syncInterval.Clone(), this._calcBase, this._quantity, this._avgType, this._minimumHarmonicNum, this._maximumHarmonicNum, this._code, detailsClone);
            else
                newParameter = new NetworkFeederMeasurementParameter(this._SRCNumber, this._NetworkNumber, this._FeederNumber, this._Phase, this._Group, (SyncInterval)this._syncInterval.Clone(), this._calcBase, this._quantity, this._avgType, this._harmonicNum, this._code, detailsClone);
            // The harmonic list is passed as-is rather than copied into a new HashSet.
            newParameter.HarmonicList = this._harmonicList;
            newParameter.IsHarmonicParameter = this._isHarmonicParameter;
            newParameter.Nominal = this.Nominal;
            return newParameter;
        }

        /// <summary>
        /// Clone the current parameter and change the harmonic number.
        /// </summary>
        /// <param name="harmonic">new harmonic number</param>
        /// <returns>new parameter</returns>
        public override object CloneWithDiffrentHarmonic(int? harmonic)
        {
            // Always builds a single-harmonic parameter with the given value, so a harmonic range
            // on the source is dropped. Details are cloned when present, and the harmonic list,
            // harmonic flag and Nominal are carried over.
            MeasurmentsParameterDetails detailsClone = null;
            if (_details != null)
            {
                detailsClone = (MeasurmentsParameterDetails)_details.Clone();
            }

            NetworkFeederMeasurementParameter newParameter = new NetworkFeederMeasurementParameter(this._SRCNumber, this._NetworkNumber, this._FeederNumber, this._Phase, this._Group, (SyncInterval)this._syncInterval.Clone(), this._calcBase, this._quantity, this._avgType, harmonic, this._code, detailsClone) { HarmonicList = this._harmonicList, IsHarmonicParameter = this._isHarmonicParameter, Nominal = this.Nominal };

            return newParameter;
        }

        /// <summary>
        /// Three uint numbers plus one byte for the phase enum: 3 × 4 + 1 = 13 bytes on top of the
        /// base size.
        /// </summary>
        public override long GetSizeInBytes()
        {
            return sizeof(uint) +
                    sizeof(uint) +
                    sizeof(uint) +
                    sizeof(byte) + // enum Phase
                    base.GetSizeInBytes();
        }
        #endregion

    }
}
