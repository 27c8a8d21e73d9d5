/*
 * Describes one measurement parameter by its sync interval, calculation base, quantity, averaging
 * type and optional harmonic number or harmonic range, and gives it value semantics so it can key
 * dictionaries of measured values. Equals and GetHashCode look only at the interval, calculation
 * base, quantity, harmonic fields and the curve-fix flag; code, averaging type, details, nominal,
 * timestamp and harmonic list do not count. The == operator adds an exact runtime-type check on
 * top of Equals, and a looser comparison ignores the harmonic numbers but includes the averaging
 * type. String codes are built from interval, calculation base and quantity, while subclasses
 * supply group data and cloning.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Measurements
{
    public abstract class MeasurementParameterBase : IComparable, ICloneable, IEquatable<MeasurementParameterBase>
    {
        /// <summary>
        /// Kept exactly as passed in and returned by GetOriginalParameterCode; ToString builds a
        /// different string from the other fields, and CompareTo orders by this value.
        /// </summary>
        protected string _code;
        protected QuantityEnum _quantity;
        protected AvgCalculationType _avgType;
        protected SyncInterval _syncInterval;
        protected CalculationBase _calcBase;
        protected int? _harmonicNum;
        protected int? _minimumHarmonicNum;
        protected int? _maximumHarmonicNum;
        /// <summary>
        /// Set by the constructors only when harmonic data is given, but the IsHarmonicParameter
        /// setter can change it independently of the harmonic numbers.
        /// </summary>
        protected bool _isHarmonicParameter;
        protected MeasurmentsParameterDetails _details;
        /// <summary>
        /// Starts null in both constructors and is not read by equality, hashing or size estimation
        /// here.
        /// </summary>
        protected HashSet<int> _harmonicList;

        #region constructors

        /// <summary>
        /// Single-harmonic form: a non-null harmonicNum marks the parameter as harmonic, and the
        /// range bounds stay null.
        /// </summary>
        public MeasurementParameterBase(string code, SyncInterval syncInterval, CalculationBase calcBase, QuantityEnum quantity, AvgCalculationType avgType, int? harmonicNum = null, MeasurmentsParameterDetails details = null)
        {
            this._code = code;
            this._quantity = quantity;
            this._avgType = avgType;
            this._syncInterval = syncInterval;
            this._calcBase = calcBase;
            this._harmonicNum = harmonicNum;
            this._minimumHarmonicNum = null;
            this._maximumHarmonicNum = null;
            this._isHarmonicParameter = false;
            if (_harmonicNum.HasValue)
            {
                _isHarmonicParameter = true;
            }
            this._details = details;
            IsNeedCurveFix = false;
            _harmonicList = null;
        }

        /// <summary>
        /// Range form: the parameter counts as harmonic only when both bounds are given; a single
        /// bound leaves the flag false but is still compared in Equals. The single harmonic number
        /// stays null.
        /// </summary>
        public MeasurementParameterBase(string code, SyncInterval syncInterval, CalculationBase calcBase, QuantityEnum quantity, AvgCalculationType avgType, int? minimumHarmonicNum, int? maximumHarmonicNum, MeasurmentsParameterDetails details = null)
        {
            this._code = code;
            this._quantity = quantity;
            this._avgType = avgType;
            this._syncInterval = syncInterval;
            this._calcBase = calcBase;
            this._minimumHarmonicNum = minimumHarmonicNum;
            this._maximumHarmonicNum = maximumHarmonicNum;
            this._isHarmonicParameter = false;
            IsNeedCurveFix = false;

            if (_minimumHarmonicNum.HasValue && _maximumHarmonicNum.HasValue)
            {
                _isHarmonicParameter = true;
            }

            this._details = details;
            _harmonicList = null;
        }

        #endregion constructors

        #region properties

        public bool IsNeedCurveFix { get; set; }

        public QuantityEnum Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }

        public AvgCalculationType AvgType
        {
            get
            {
                return _avgType;
            }
            set
            {
                _avgType = value;
            }
        }

        public SyncInterval SyncInterval
        {
            get
            {
                return _syncInterval;
            }
            set
            {
                _syncInterval = value;
            }
        }

        public CalculationBase CalcultionBase
        {
            get
            {
                return _calcBase;
            }
            set
            {
                _calcBase = value;
            }
        }

        public int? HarmonicNum
        {
            get
            {
                return _harmonicNum;
            }
            set
            {
                _harmonicNum = value;
            }
        }

        public int? MinimumHarmonicNum
        {
            get
            {
                return _minimumHarmonicNum;
            }
            set
            {
                _minimumHarmonicNum = value;
            }
        }

        public int? MaximumHarmonicNum
        {
            get
            {
                return _maximumHarmonicNum;
            }
            set
            {
                _maximumHarmonicNum = value;
            }
        }

        public bool IsHarmonicParameter
        {
            get
            {
                return _isHarmonicParameter;
            }
            set
            {
                _isHarmonicParameter = value;
            }
        }

        #region New Code

        public HashSet<int> HarmonicList { get => _harmonicList; set => _harmonicList = value; }

        #endregion

        public MeasurmentsParameterDetails Details
        {
            get
            {
                return _details;
            }
            set
            {
                _details = value;
            }
        }

        /// <summary>
        /// Not part of Equals or GetHashCode, so the container's Add can overwrite it on a
        /// parameter that is already a dictionary key.
        /// </summary>
        public float? Nominal { get; set; }

        public long? TimeStamp { get; set; }

        #endregion

        #region GetDetails

        public abstract string GroupCode { get; }
        public abstract string GetGroupName();

        public abstract string GetShortParameterCodeForInstant();

        #endregion GetDetails

        public string GetOriginalParameterCode()
        {
            return _code;
        }

        #region Fix code

        public virtual string BuidCodeFromParameter()
        {
            return BuildCodeStr();
        }

        public virtual string BuidCodeWithoutHarmonicFromParameter()
        {
            return BuildCodeStr();
        }

        /// <summary>
        /// Returns the same underscore plus calculation base string as BuidCodeWithCalcBase;
        /// subclasses may override either one.
        /// </summary>
        public virtual string BuildCodeStrWithoutQuantity()
        {
            return "_" + this.CalcultionBase.ToString();
        }

        public virtual string BuidCodeWithCalcBase()
        {
            return "_" + CalcultionBase.ToString();
        }

        /// <summary>
        /// Joins interval, calculation base and quantity with leading underscores, for example
        /// "_A_B_C" when their ToString results are A, B and C; ToString and the virtual Buid*
        /// methods fall back to it.
        /// </summary>
        private string BuildCodeStr()
        {
            string intervalStr = this.SyncInterval.ToString();
            string res = "_" + intervalStr + "_" + CalcultionBase.ToString() + "_" + Quantity.ToString();
            return res;
        }

        public virtual string GetParameterCodeWithoutInterval()
        {
            return "_" + CalcultionBase.ToString() + "_" + Quantity.ToString();
        }

        #endregion Fix code

        /// <summary>
        /// Checks interval, calculation base, quantity, harmonic flag, averaging type and curve-fix
        /// flag, so parameters differing only in harmonic number or range match; unlike Equals it
        /// does compare the averaging type.
        /// </summary>
        public virtual bool IsEqualExceptHarmonicNum(object obj)
        {
            MeasurementParameterBase param = obj as MeasurementParameterBase;
            if (param == null)
                return false;

            if (!(this.SyncInterval.Equals(param.SyncInterval)))
                return false;

            if (!(this.CalcultionBase.Equals(param.CalcultionBase)))
                return false;

            if (!(this.Quantity.Equals(param.Quantity)))
                return false;

            if (!(this._isHarmonicParameter.Equals(param.IsHarmonicParameter)))
                return false;

            if (!(this._avgType.Equals(param.AvgType)))
                return false;

            if (!(this.IsNeedCurveFix.Equals(param.IsNeedCurveFix)))
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            MeasurementParameterBase param = obj as MeasurementParameterBase;
            if (param == null)
                return false;

            // Fails when exactly one side has a harmonic number: 3 against null returns false,
            // null against null moves on, and 3 against 3 passes to the value check below.
            if (!(((this._harmonicNum == null) && (param.HarmonicNum == null)) || ((this._harmonicNum != null) && (param.HarmonicNum != null))))
            {
                return false;
            }

            if (_harmonicNum != null)
            {
                if (!(this._harmonicNum.Value.Equals(param.HarmonicNum.Value)))
                    return false;
            }

            if (!(this.SyncInterval.Equals(param.SyncInterval)))
                return false;

            if (!(this.CalcultionBase.Equals(param.CalcultionBase)))
                return false;

            if (!(this.Quantity.Equals(param.Quantity)))
                return false;

            if (!(this._isHarmonicParameter.Equals(param.IsHarmonicParameter)))
                return false;

            // Same null pairing and value check as for the harmonic number, applied to the lower
            // bound and then the upper bound.
            if (!(((this._minimumHarmonicNum == null) && (param.MinimumHarmonicNum == null)) || ((this._minimumHarmonicNum != null) && (param.MinimumHarmonicNum != null))))
            {
                return false;
            }

            if (_minimumHarmonicNum != null)
            {
                if (!(this._minimumHarmonicNum.Value.Equals(param.MinimumHarmonicNum.Value)))
                    return false;
            }

            if (!(((this._maximumHarmonicNum == null) && (param.MaximumHarmonicNum == null)) || ((this._maximumHarmonicNum != null) && (param.MaximumHarmonicNum != null))))
            {
                return false;
            }

            if (_maximumHarmonicNum != null)
            {
                if (!(this._maximumHarmonicNum.Value.Equals(param.MaximumHarmonicNum.Value)))
                    return false;
            }

            if (!(this.IsNeedCurveFix.Equals(param.IsNeedCurveFix)))
                return false;

            return true;
        }

        /// <summary>
        /// Uses only fields that Equals also compares, so equal parameters hash alike; the harmonic
        /// part is mixed in only when the flag is set, preferring the single number over the
        /// bounds, which count only when both are present.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = (_calcBase.GetHashCode() ^ _quantity.GetHashCode());

            if (_syncInterval != null)
                hash = hash ^ _syncInterval.GetHashCode();

            if (_isHarmonicParameter)
            {
                if (_harmonicNum != null)
                    hash = hash ^ _harmonicNum.Value.GetHashCode();
                else
                {
                    if (_minimumHarmonicNum != null && _maximumHarmonicNum != null)
                    {
                        hash = hash ^ _minimumHarmonicNum.Value.GetHashCode();
                        hash = hash ^ _maximumHarmonicNum.Value.GetHashCode();
                    }
                }
            }
            return hash;
        }

        public override string ToString()
        {
            return this.BuildCodeStr();
        }

        /// <summary>
        /// Stricter than Equals: parameters of different runtime types are never ==, even when
        /// Equals would return true. Dictionary lookups use Equals, not this operator.
        /// </summary>
        public static bool operator ==(MeasurementParameterBase P1, MeasurementParameterBase P2)
        {
            if ((object)P1 == (object)P2)
                return true;

            if (((object)P1 == null) || ((object)P2 == null))
                return false;

            if (!P1.GetType().Equals(P2.GetType()))
                return false;

            return P1.Equals(P2);
        }

        public static bool operator !=(MeasurementParameterBase P1, MeasurementParameterBase P2)
        {
            return !(P1 == P2);
        }

        public abstract object Clone();
        public abstract object CloneWithDiffrentHarmonic(int? harmonic);

        /// <summary>
        /// Rough size estimate: one unit per code character, one byte each for the three enums, two
        /// bools, four bytes if the harmonic number is set and four more if the upper bound is set,
        /// plus the details' own size. For example a 6-character code with harmonic 3 and no
        /// details gives 6+3+2+4 = 15.
        /// </summary>
        public virtual long GetSizeInBytes()
        {
            long sizeInBytes = 0;
            if (_code != null)
                sizeInBytes = sizeInBytes + _code.Length;

            sizeInBytes = sizeInBytes + sizeof(byte); //_qunatity
            sizeInBytes = sizeInBytes + sizeof(byte); //_avgType
            sizeInBytes = sizeInBytes + sizeof(byte); //_calcBase
            sizeInBytes = sizeInBytes + sizeof(bool);
            sizeInBytes = sizeInBytes + sizeof(bool); //_isHarmonicParameter

            if (_harmonicNum != null)
                sizeInBytes = sizeInBytes + sizeof(int);

            if (_maximumHarmonicNum != null)
                sizeInBytes = sizeInBytes + sizeof(int); ///minimum harmonic

            if (_details != null)
            {
                sizeInBytes = sizeInBytes + _details.GetSizeInBytes();
            }

            return sizeInBytes;
        }

        /// <summary>
        /// Pairs the subclass's group code with the calculation base.
        /// </summary>
        public ParameterAndCalcBase GetParameterAndCalc()
        {
            return new ParameterAndCalcBase(GroupCode, CalcultionBase);
        }

        //implementation of IComparable
        public int CompareTo(object obj)
        {
            // Anything that is not a parameter, null included, throws ArrayTypeMismatchException.
            // The other parameter's code is compared with this one's, so the order is descending
            // by code: with this code A and the other B, "B".CompareTo("A") is positive and A
            // sorts after B.
            if (!(obj is MeasurementParameterBase))
            {
                throw new System.ArrayTypeMismatchException("The object must be of type MeasurementParameterBase");
            }
            MeasurementParameterBase param = obj as MeasurementParameterBase;
            return param._code.CompareTo(this._code);
        }

        /// <summary>
        /// Forwards to Equals(object), so the default comparer used by Dictionary and HashSet gives
        /// the same answer as the override.
        /// </summary>
        public bool Equals(MeasurementParameterBase other)
        {
            return this.Equals((object)other);
        }
    }
}
