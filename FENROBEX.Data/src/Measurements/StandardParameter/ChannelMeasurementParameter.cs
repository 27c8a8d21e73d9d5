/*
 * Adds a channel number, and an optional channel description, to a standard measurement parameter.
 * Each code-building override takes the matching base code and appends a channel suffix, so the
 * channel comes at the end of the code. Equality and hashing add the channel number to the base
 * checks, and the description is left out of both. The clone methods rebuild the parameter through
 * the constructors, calling Clone on the sync interval and building a new harmonic set from the
 * source's.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.StandardParameter
{
    public class ChannelMeasurementParameter : StandardMeasurementParameter
    {
        /// <summary>
        /// Channel number; 0 is treated as no specific channel and is shown as "#" by
        /// GetChannelSTR.
        /// </summary>
        protected uint _channelNum;
        protected string _channelDescription;

        #region ctor
        /// <summary>
        /// Single-harmonic form: a null harmonicNum means no harmonic, and details are passed to
        /// the base as null in every constructor here.
        /// </summary>
        public ChannelMeasurementParameter(uint channelNum, Group group, SyncInterval syncInterval, CalculationBase calcBase,
            QuantityEnum quantity, AvgCalculationType avgType, int? harmonicNum = null, string code = null)
            : base(group, syncInterval, calcBase, quantity, avgType, harmonicNum, code, null)
        {
            this._channelNum = channelNum;
        }

        /// <summary>
        /// Harmonic-range form, used by Clone when both bounds are set.
        /// </summary>
        public ChannelMeasurementParameter(uint channelNum, Group group, SyncInterval syncInterval, CalculationBase calcBase,
            QuantityEnum quantity, AvgCalculationType avgType, int? harmonicNumMin, int? harmonicNumMax, string code = null)
            : base(group, syncInterval, calcBase, quantity, avgType, harmonicNumMin, harmonicNumMax, code, null)
        {
            this._channelNum = channelNum;
        }

        /// <summary>
        /// Only this constructor stores a channel description; CloneWithDiffrentHarmonic uses it so
        /// the description survives that clone.
        /// </summary>
        public ChannelMeasurementParameter(uint channelNum, string channelName, Group group, SyncInterval syncInterval, CalculationBase calcBase,
            QuantityEnum quantity, AvgCalculationType avgType, int? harmonicNum = null, string code = null)
            : base(group, syncInterval, calcBase, quantity, avgType, harmonicNum, code, null)
        {
            this._channelNum = channelNum;
            this._channelDescription = channelName;
        }
        #endregion

        #region properties
        public uint ChannelNumber
        {
            get { return _channelNum; }
            set { _channelNum = value; }
        }

        public string ChannelDescription
        {
            get { return _channelDescription; }
            set { _channelDescription = value; }
        }
        #endregion

        #region code

        /// <summary>
        /// Builds the channel suffix: channel 3 gives "_CH_3", channel 0 gives the placeholder
        /// "_CH_#".
        /// </summary>
        private string GetChannelSTR()
        {
            if (ChannelNumber != 0)
            {
                return "_CH_" + ChannelNumber.ToString();
            }
            return "_CH_#";
        }

        public override string BuidCodeFromParameter()
        {
            return base.BuidCodeFromParameter() + GetChannelSTR();
        }

        public override string GetParameterCodeWithoutInterval()
        {
            return base.GetParameterCodeWithoutInterval() + GetChannelSTR();
        }

        public override string GetShortParameterCodeForInstant()
        {
            return base.GetShortParameterCodeForInstant() + GetChannelSTR();
        }

        public override string BuidCodeWithoutHarmonicFromParameter()
        {
            return base.BuidCodeWithoutHarmonicFromParameter() + GetChannelSTR();
        }

        /// <summary>
        /// Appends "_CH_" with the raw channel number straight after the base code, so channel 0
        /// gives "_CH_0" here.
        /// </summary>
        public override string BuildCodeStrWithoutQuantity()
        {
            return base.BuildCodeStrWithoutQuantity() + "_CH_" + _channelNum.ToString();
        }
        #endregion

        #region override object

        /// <summary>
        /// Checks the channel number before handing off to the base, so parameters on different
        /// channels never match, even when only the harmonic differs.
        /// </summary>
        public override bool IsEqualExceptHarmonicNum(object obj)
        {
            ChannelMeasurementParameter para = obj as ChannelMeasurementParameter;
            if ((object)para == null)
            {
                return false;
            }

            if (!this._channelNum.Equals(para.ChannelNumber))
            {
                return false;
            }

            return base.IsEqualExceptHarmonicNum(obj);
        }

        /// <summary>
        /// Same order as IsEqualExceptHarmonicNum, but the base check also compares the harmonic;
        /// the description is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChannelMeasurementParameter para = obj as ChannelMeasurementParameter;
            if ((object)para == null)
            {
                return false;
            }

            if (!this._channelNum.Equals(para.ChannelNumber))
            {
                return false;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// XORs the channel number into the base hash; because Equals requires equal channel
        /// numbers, equal parameters still hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _channelNum.GetHashCode() ^ base.GetHashCode();
        }

        public override string ToString()
        {
            return BuidCodeFromParameter();
        }
        #endregion

        #region IMeasurementParameter
        /// <summary>
        /// Uses the range constructor only when both harmonic bounds are set, otherwise the
        /// single-harmonic one. The harmonic set is built into a new HashSet rather than passed
        /// as-is. The description and Nominal are not passed on to the copy.
        /// </summary>
        public override object Clone()
        {
            ChannelMeasurementParameter newParameter = null;
            if (this._minimumHarmonicNum != null && this._maximumHarmonicNum != null)
                newParameter = new ChannelMeasurementParameter(this._channelNum, this._Group, (SyncInterval)this._syncInterval.Clone(), this._calcBase, this._quantity, this._avgType, this._minimumHarmonicNum, this._maximumHarmonicNum, this._code);
            else
                newParameter = new ChannelMeasurementParameter(this._channelNum, this._Group, (SyncInterval)this._syncInterval.Clone(), this._calcBase, this._quantity, this._avgType, this._harmonicNum, this._code);
            if (this._harmonicList != null)
            {
                newParameter.HarmonicList = new HashSet<int>(this._harmonicList);
            }
            newParameter.IsHarmonicParameter = this._isHarmonicParameter;
            return newParameter;
        }

        /// <summary>
        /// Always uses the single-harmonic constructor with the given harmonic, so a harmonic range
        /// on the source is not carried over. Unlike Clone, it keeps the channel description and
        /// Nominal.
        /// </summary>
        public override object CloneWithDiffrentHarmonic(int? harmonic)
        {
            ChannelMeasurementParameter newParameter = new ChannelMeasurementParameter(this._channelNum, this._channelDescription, this._Group, (SyncInterval)this._syncInterval.Clone(), this._calcBase, this._quantity, this._avgType, harmonic, this._code);
            if (this._harmonicList != null)
            {
                newParameter.HarmonicList = new HashSet<int>(this._harmonicList);
            }
            newParameter.IsHarmonicParameter = this._isHarmonicParameter;
            newParameter.Nominal = this.Nominal;
            return newParameter;
        }

        /// <summary>
        /// Four bytes for the channel number on top of the base size; the description is not
        /// counted.
        /// </summary>
        public override long GetSizeInBytes()
        {
            return sizeof(uint) + // channel number
                base.GetSizeInBytes();
        }
        #endregion
    }
}
