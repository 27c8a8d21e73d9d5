/*
 * A measurement parameter identified by a free-form group string and a FENROBEXType, built on
 * MeasurementParameterBase. Its code-building overrides put the group, plus "_" and the harmonic
 * number when one is set, in front of whatever the matching base method returns. Some of these
 * overrides return a non-empty _code unchanged instead. Equality, hashing and cloning combine the
 * group and type with the base-class versions.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using System;

namespace FENROBEX.Data.Measurements.CustomParameter
{ 
    public class CustomMeasurementParameter : MeasurementParameterBase
    {
        /// <summary>
        /// Overload for one optional harmonic number. Group and type are stored here, and every
        /// other argument goes to the base constructor.
        /// </summary>
        public CustomMeasurementParameter(string group, FENROBEXType type, SyncInterval syncInterval, CalculationBase calcBase,
                                            QuantityEnum quantity, AvgCalculationType avgType, int? harmonicNum = null, string code = null, MeasurmentsParameterDetails details = null)
                                            : base(code, syncInterval, calcBase, quantity, avgType, harmonicNum, details)
        {
            _group = group;
            _type = type;
        }

        /// <summary>
        /// Overload taking a harmonic range as min and max instead of a single number. Group and
        /// type are stored the same way.
        /// </summary>
        public CustomMeasurementParameter(string group, FENROBEXType type, SyncInterval syncInterval, CalculationBase calcBase,
                                      QuantityEnum quantity, AvgCalculationType avgType,
                                     int? harmonicNumMin, int? harmonicNumMax, string code = null, MeasurmentsParameterDetails details = null)
                                     : base(code, syncInterval, calcBase, quantity, avgType, harmonicNumMin, harmonicNumMax, details)
        {
            _group = group;
            _type = type;
        }
        public FENROBEXType Type
        {
            get { return _type; }
        }

        public string Group
        {
            get
            {
                return _group;
            }
        }

        /// <summary>
        /// GroupCode and GetGroupName both return the raw group string without any mapping.
        /// </summary>
        public override string GroupCode
        {
            get
            {
                return _group;
            }
        }
        public override string GetGroupName()
        {
            return _group;
        }
      
        /// <summary>
        /// A non-empty _code skips generation. Otherwise group "X" with harmonic 3 gives "X_3"
        /// followed by the base suffix, and with no harmonic it gives "X" plus the suffix.
        /// </summary>
        public override string BuidCodeFromParameter()
        {
            if (!string.IsNullOrEmpty(_code))
            {
                return _code;
            }
            string code = _group.ToString();
            if (_harmonicNum != null)
            {
                code += "_" + _harmonicNum;
            }
            return code + base.BuidCodeFromParameter();
        }
        /// <summary>
        /// Returns exactly what BuidCodeFromParameter returns, so this class has no separate
        /// quantity-free form.
        /// </summary>
        public override string BuildCodeStrWithoutQuantity()
        {
            return BuidCodeFromParameter();

        }
        /// <summary>
        /// Unlike BuidCodeFromParameter, this ignores _code and always builds the group, the
        /// optional harmonic and then the base suffix.
        /// </summary>
        public override string GetParameterCodeWithoutInterval()
        {
            string code = _group.ToString();
            if (_harmonicNum != null)
            {
                code += "_" + _harmonicNum;
            }
            return code + base.GetParameterCodeWithoutInterval();
        }

        /// <summary>
        /// Returns only the group and optional harmonic, such as "X_3", with no base suffix added.
        /// </summary>
        public override string GetShortParameterCodeForInstant()
        {
            string code = _group.ToString();
            if (_harmonicNum != null)
            {
                code += "_" + _harmonicNum;
            }
            return code;
        }
        /// <summary>
        /// Uses the same _code short-circuit as BuidCodeFromParameter, but leaves the harmonic out
        /// of the group prefix.
        /// </summary>
        public override string BuidCodeWithoutHarmonicFromParameter()
        {
            if (!string.IsNullOrEmpty(_code))
            {
                return _code;
            }
            string code = _group.ToString();
            return code + base.BuidCodeWithoutHarmonicFromParameter();
        }

        /// <summary>
        /// Ignores _code and appends the base calculation-base part to the group.
        /// </summary>
        public override string BuidCodeWithCalcBase()
        {
            string code = _group.ToString();
            return code + base.BuidCodeWithCalcBase();
        }

        /// <summary>
        /// The other object must be a CustomMeasurementParameter with an equal group and type
        /// before the base check runs.
        /// </summary>
        public override bool IsEqualExceptHarmonicNum(object obj)
        {
            CustomMeasurementParameter other = obj as CustomMeasurementParameter;
            if (other == null)
            {
                return false;
            }
            if (!_group.Equals(other.Group))
            {
                return false;
            }
            if (!_type.Equals(other.Type))
            {
                return false;
            }
            return base.IsEqualExceptHarmonicNum(obj);
        }

        /// <summary>
        /// Applies the same group and type gate as IsEqualExceptHarmonicNum, then finishes with
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            CustomMeasurementParameter other = obj as CustomMeasurementParameter;
            if (other == null)
            {
                return false;
            }
            if (!_group.Equals(other.Group))
            {
                return false;
            }
            if (!_type.Equals(other.Type))
            {
                return false;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// XORs the hashes of the same three parts that Equals compares: group, type and the base
        /// object.
        /// </summary>
        public override int GetHashCode()
        {
            return GroupCode.GetHashCode() ^ Type.GetHashCode() ^ base.GetHashCode();
        }

        public override string ToString()
        {
            return BuidCodeFromParameter();
        }

        /// <summary>
        /// Details and the sync interval go through their own Clone methods. The group, type,
        /// enums, harmonic and code are passed directly to the single-harmonic constructor.
        /// </summary>
        public override object Clone()
        {
            MeasurmentsParameterDetails _cloneDetails = null;
            if (_details != null)
            {
                _cloneDetails = (MeasurmentsParameterDetails)_details.Clone();
            }
            return new CustomMeasurementParameter(_group, _type, (SyncInterval)_syncInterval.Clone(), _calcBase,
                                                   _quantity, _avgType, _harmonicNum, _code, _cloneDetails);
        }

        /// <summary>
        /// Works like Clone but substitutes the given harmonic, which may be null.
        /// </summary>
        public override object CloneWithDiffrentHarmonic(int? harmonic)
        {
            MeasurmentsParameterDetails _cloneDetails = null;
            if (_details != null)
            {
                _cloneDetails = (MeasurmentsParameterDetails)_details.Clone();
            }
            return new CustomMeasurementParameter(_group, _type, (SyncInterval)_syncInterval.Clone(), _calcBase,
                                                   _quantity, _avgType, harmonic, _code, _cloneDetails);
        }

        /// <summary>
        /// _group serves as both the code prefix and the group name. _type appears in Equals and
        /// GetHashCode but in none of the code strings.
        /// </summary>
        private string _group;
        private FENROBEXType _type;
    }
}
