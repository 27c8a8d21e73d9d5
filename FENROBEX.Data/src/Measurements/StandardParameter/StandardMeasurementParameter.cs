/*
 * Abstract base for standard measurement parameters that adds a group to the shared parameter
 * fields. Codes are assembled as prefix, then group with harmonic, then the base class's part. The
 * prefix becomes "MULTI_STD_" for harmonic -1 or harmonic-range parameters and "STD_" otherwise.
 * Setting the group also decides whether curve fixing is needed, and the group takes part in
 * equality, hashing and the size estimate.
 */
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.StandardParameter
{
    public abstract class StandardMeasurementParameter : MeasurementParameterBase
    {
        protected Group _Group;

        #region ctor
        /// <summary>
        /// The waveform groups WAVE, WAVEF and WAVEH turn on IsNeedCurveFix; other groups leave it
        /// as the base set it.
        /// </summary>
        public StandardMeasurementParameter(Group group, SyncInterval syncInterval, CalculationBase calcBase,
            QuantityEnum quantity, AvgCalculationType avgType, int? harmonicNum = null, string code = null,MeasurmentsParameterDetails details = null)
            : base(code, syncInterval, calcBase, quantity, avgType, harmonicNum, details)
        {
            this._Group = group;
            switch (group)
            {
                case Group.WAVE:
                case Group.WAVEF:
                case Group.WAVEH:
                    IsNeedCurveFix = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Range form; applies the same waveform-group rule as the single-harmonic constructor.
        /// </summary>
        public StandardMeasurementParameter(Group group, SyncInterval syncInterval, CalculationBase calcBase,
            QuantityEnum quantity, AvgCalculationType avgType,
            int? harmonicNumMin, int? harmonicNumMax, string code = null, MeasurmentsParameterDetails details = null)
            : base(code, syncInterval, calcBase, quantity, avgType, harmonicNumMin, harmonicNumMax, details)
        {
            this._Group = group;
            switch (group)
            {
                case Group.WAVE:
                case Group.WAVEF:
                case Group.WAVEH:
                    IsNeedCurveFix = true;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region properties

        public Group Group
        {
            get { return _Group; }
            // Unlike the constructors, the setter also clears IsNeedCurveFix when switching to a
            // non-waveform group.
            set { _Group = value;
                IsNeedCurveFix = _Group == Group.WAVEH || _Group == Group.WAVEF || _Group == Group.WAVE;
            }
        }
        public override string GroupCode
        {
            get { return _Group.ToString(); }
        }
        #endregion

        #region code

        public override string BuidCodeFromParameter()
        {
            string g = BuildGroupAndHarmonic();
            return GetPrefixSTR() + g + base.BuidCodeFromParameter();
        }
        /// <summary>
        /// Takes MULTI_ from the harmonic-parameter flag instead of the harmonic fields that
        /// GetPrefixSTR reads, and leaves the harmonic out of the group part.
        /// </summary>
        public override string BuidCodeWithoutHarmonicFromParameter()
        {
            string g = BuildGroupWithoutHarmonic();
            string prefix = "";
            if (_isHarmonicParameter)
            {
                prefix += "MULTI_";
            }
            prefix += "STD_";
            return prefix + g + base.BuidCodeWithoutHarmonicFromParameter();
        }
        public override string BuildCodeStrWithoutQuantity()
        {
            string g = BuildGroupAndHarmonic();
            return GetPrefixSTR() + g + base.BuildCodeStrWithoutQuantity();
        }

        public override string GetParameterCodeWithoutInterval()
        {
            string g = BuildGroupAndHarmonic();
            return GetPrefixSTR() + g + base.GetParameterCodeWithoutInterval();
        }

        /// <summary>
        /// Only the prefix and the group with harmonic, with no base-class part.
        /// </summary>
        public override string GetShortParameterCodeForInstant()
        {
            string g = BuildGroupAndHarmonic();
            return GetPrefixSTR() + g;
        }

        /// <summary>
        /// Harmonic -1 gives "_ACT", another number n gives "_n", and a range 2 to 10 gives
        /// "_2:10"; for example, group WAVEH with harmonic 5 yields "WAVEH_5". A single harmonic
        /// wins over a range when both are set.
        /// </summary>
        private string BuildGroupAndHarmonic()
        {
            string g = _Group.ToString();
            if (_harmonicNum != null)
            {
                if (_harmonicNum.Value == -1)
                {
                    g += "_ACT";
                }
                else
                {
                    g += "_" + HarmonicNum.ToString();
                }
            }
            else if (_minimumHarmonicNum != null && _maximumHarmonicNum != null)
            {
                g += "_" + _minimumHarmonicNum.ToString() + ":" + _maximumHarmonicNum.ToString();
            }
            return g;
        }

        /// <summary>
        /// Harmonic -1 or both range bounds set gives "MULTI_STD_", so "WAVEH_ACT" becomes
        /// "MULTI_STD_WAVEH_ACT"; anything else gives "STD_".
        /// </summary>
        private string GetPrefixSTR()
        {
            string pref = "";
            if ((_harmonicNum != null && _harmonicNum.Value == -1) ||
                (_minimumHarmonicNum != null && _maximumHarmonicNum != null))
            {
                pref = "MULTI_";
            }
            pref += "STD_";
            return pref;
        }
        private string BuildGroupWithoutHarmonic()
        {
            return _Group.ToString();
        }

        public override string GetGroupName()
        {
            return _Group.ToString();
        }
        #endregion

        #region override object

        /// <summary>
        /// The group is compared first, then the base checks that ignore the harmonic.
        /// </summary>
        public override bool IsEqualExceptHarmonicNum(object obj)
        {
            StandardMeasurementParameter para = obj as StandardMeasurementParameter;

            if ((object)para == null)
            {
                return false;
            }

            if (!this.Group.Equals(para.Group))
            {
                return false;
            }

            return base.IsEqualExceptHarmonicNum(obj);
        }

        public override bool Equals(object obj)
        {
            var para = obj as StandardMeasurementParameter;

            if ((object)para == null)
            {
                return false;
            }

            if (!this.Group.Equals(para.Group))
            {
                return false;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// XORs the group into the base hash; Equals requires the same group, so equal parameters
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Group.GetHashCode() ^ base.GetHashCode();
        }

        public override string ToString()
        {
            return BuidCodeFromParameter();
        }

        #endregion

        #region IMeasurementParameter

        #region SizeInBytes

        /// <summary>
        /// Four bytes for the group enum on top of the base size.
        /// </summary>
        public override long GetSizeInBytes()
        {
            return sizeof(int) + // Group enum
                base.GetSizeInBytes();
        }
        #endregion
        #endregion
    }
}
