/*
 * Holds the settings of one measurable parameter of a unit: its name, quantity, sync interval,
 * fetching support and chosen fetching method, fetch periods, resolution flags, value type and an
 * optional details string. The support flag drives both GetSupportedMethods, which turns it into
 * the FetchingMethodEnum values that may be chosen, and HasCalcHistorical, so the two switches
 * must agree when a support value gains a case. Equality and hashing use only the name, sync
 * interval and quantity. Entries with different fetch settings therefore collapse together in sets
 * and dictionaries. Lookups of the measurement parameter, group and calculation base are handed to
 * MeasurementParameterFactory with the stored name.
 */
using FENROBEX.Data.Measurements.StandardParameter;
using System;
using System.Collections.Generic;

using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Measurements.ParameterOfUnit
{
    /// <summary>
    /// Class that describes parameters of a unit
    /// Has parameter name, supports instant or not, fetching method and fetching period
    /// </summary>
    public class ParameterOfUnit
    {
        string _paramName;
        byte _quantity;
        SupportInstantParameterEnum _supportInstant;
        SupportChannelTypeEnum _supportChannelType;
        FetchingMethodEnum _fetchingMethod;
        SupportFetchingMethodEnum _supportFetching;
        float _fetchPeriod;
        /// <summary>
        /// Only the full constructor and the copy constructor set this field. The shorter
        /// constructor leaves it at 0, which is also what the XML reader uses when the element is
        /// absent.
        /// </summary>
        float _fetchHistoricalPeriod;
        /// <summary>
        /// Kept as an opaque string and used in Equals and GetHashCode, so it must not be null when
        /// the object is hashed.
        /// </summary>
        string _syncInterval;
        bool _isResolution2;
        bool _isResolution3;
        /// <summary>
        /// Both value constructors default this to REAL4. ParameterOfUnitUtils neither writes nor
        /// reads it, so an XML round trip always gives REAL4.
        /// </summary>
        FENROBEXType _paramType;
        string _paramDetails;

        /// <summary>
        /// The full constructor, used by the XML reader, and the only value constructor that sets
        /// the historical fetch period. It takes the fetching method before the support flag, the
        /// reverse of the shorter constructor; the two are distinct enum types.
        /// </summary>
        public ParameterOfUnit(string parameter,
            byte quantity,
            string syncInterval,
            SupportInstantParameterEnum supportInstant,
            FetchingMethodEnum fetchingMethod,
            SupportFetchingMethodEnum supportFetchMethod,
            float fetchPeriod,
            float fetchingHistoricalPeriod,
            bool isResolution2,
            bool isResolution3,
            SupportChannelTypeEnum supportChannelType,
            string paramDetails,
            FENROBEXType paramType = FENROBEXType.REAL4)
        {
            _paramName = parameter;
            _quantity = quantity;
            _supportInstant = supportInstant;
            _supportChannelType = supportChannelType;
            _fetchingMethod = fetchingMethod;
            _supportFetching = supportFetchMethod;
            _fetchPeriod = fetchPeriod;
            _fetchHistoricalPeriod = fetchingHistoricalPeriod;
            _syncInterval = syncInterval;
            _isResolution2 = isResolution2;
            _isResolution3 = isResolution3;
            _supportChannelType = supportChannelType;
            _paramType = paramType;
            _paramDetails = paramDetails;
        }

        /// <summary>
        /// Takes the support flag before the fetching method and leaves the historical period at 0.
        /// Details defaults to an empty string, which the XML writer treats as having no details.
        /// </summary>
        public ParameterOfUnit(string parameter, byte quantity, string syncInterval, SupportInstantParameterEnum supportInstant, SupportFetchingMethodEnum supportFetchMethod,FetchingMethodEnum fetchingMethod,
            float fetchPeriod,
            bool isResolution2,
            bool isResolution3,
            SupportChannelTypeEnum supportChannelType,
           FENROBEXType paramType = FENROBEXType.REAL4,
            string paramDetails = "")
        {
            _paramName = parameter;
            _quantity = quantity;
            _supportInstant = supportInstant;
            _supportChannelType = supportChannelType;
            _fetchingMethod = fetchingMethod;
            _supportFetching = supportFetchMethod;
            _fetchPeriod = fetchPeriod;
            _syncInterval = syncInterval;
            _isResolution2 = isResolution2;
            _isResolution3 = isResolution3;
            _supportChannelType = supportChannelType;
            _paramType = paramType;
            _paramDetails = paramDetails;
        }

        //copy constructor
        public ParameterOfUnit(ParameterOfUnit other)
        {
            // Every backing field is copied, but STDParam is an auto-property outside these
            // fields, so it is null in the copy. other must not be null.
            _paramName = other._paramName;
            _quantity = other._quantity;
            _supportInstant = other._supportInstant;
            _supportChannelType = other._supportChannelType;
            _fetchingMethod = other._fetchingMethod;
            _supportFetching = other._supportFetching;
            _fetchPeriod = other._fetchPeriod;
            _fetchHistoricalPeriod = other._fetchHistoricalPeriod;
            _syncInterval = other._syncInterval;
            _isResolution2 = other._isResolution2;
            _isResolution3 = other._isResolution3;
            _supportChannelType = other._supportChannelType;
            _paramType = other._paramType;
            _paramDetails = other._paramDetails;
        }


        /// <summary>
        /// Builds a new list on each call from _supportFetching alone; the chosen FetchingMethod
        /// has no effect. Entries come in a fixed order: CALC_HISTORICAL, then FETCH_HISTORICAL,
        /// FETCH_INSTANT, FETCH_REPORT or AUTO_FETCH as the flag names them, then NO_FETCH_AND_CALC
        /// and NONE_AND_DELETE. For example, CALC_AND_FETCH_REPORT yields CALC_HISTORICAL,
        /// FETCH_REPORT, NO_FETCH_AND_CALC, NONE_AND_DELETE.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FetchingMethodEnum> GetSupportedMethods()
        {
            List<FetchingMethodEnum> supportedMethods = new List<FetchingMethodEnum>();
            switch (_supportFetching)
            {
                // NONE yields an empty list, so not even NONE_AND_DELETE is offered.
                case SupportFetchingMethodEnum.NONE:
                    break;
                case SupportFetchingMethodEnum.CALC:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.FETCH_HISTORICAL:
                    supportedMethods.Add(FetchingMethodEnum.FETCH_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.FETCH_INSTANCE:
                    supportedMethods.Add(FetchingMethodEnum.FETCH_INSTANT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.CALC_AND_FETCH_HISTORICAL:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.CALC_AND_FETCH_INSTANCE:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_INSTANT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.CALC_AND_FETCH_HISTORICAL_AND_FETCH_INSTANCE:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_INSTANT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.FETCH_HISTORICAL_AND_FETCH_INSTANCE:
                    supportedMethods.Add(FetchingMethodEnum.FETCH_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_INSTANT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.CALC_AND_FETCH_HISTORICAL_AND_FETCH_REPORT:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_REPORT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.CALC_AND_FETCH_INSTANCE_AND_FETCH_REPORT:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_INSTANT);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_REPORT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.FETCH_INSTANCE_AND_FETCH_REPORT:
                    supportedMethods.Add(FetchingMethodEnum.FETCH_INSTANT);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_REPORT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.FETCH_HISTORICAL_AND_FETCH_REPORT:
                    supportedMethods.Add(FetchingMethodEnum.FETCH_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_REPORT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.CALC_AND_FETCH_REPORT:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.FETCH_REPORT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                case SupportFetchingMethodEnum.FETCH_REPORT:
                    supportedMethods.Add(FetchingMethodEnum.FETCH_REPORT);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                // Plain AUTO_FETCH is the only non-empty case without the NO_FETCH_AND_CALC and
                // NONE_AND_DELETE entries. CALC_AND_AUTO_FETCH below includes them.
                case SupportFetchingMethodEnum.AUTO_FETCH:
                    supportedMethods.Add(FetchingMethodEnum.AUTO_FETCH);
                    break;
                case SupportFetchingMethodEnum.CALC_AND_AUTO_FETCH:
                    supportedMethods.Add(FetchingMethodEnum.CALC_HISTORICAL);
                    supportedMethods.Add(FetchingMethodEnum.AUTO_FETCH);
                    supportedMethods.Add(FetchingMethodEnum.NO_FETCH_AND_CALC);
                    supportedMethods.Add(FetchingMethodEnum.NONE_AND_DELETE);
                    break;
                // Any value without a case here throws NotSupportedException instead of returning
                // an empty list.
                default:
                    throw new NotSupportedException();
            }

            return supportedMethods;
        }


        /// <summary>
        /// Returns true for exactly the eight support values whose GetSupportedMethods list
        /// contains CALC_HISTORICAL. Unlike that method, it never throws: any other value gives
        /// false.
        /// </summary>
        public bool HasCalcHistorical()
        {
            switch (_supportFetching)
            {
                case SupportFetchingMethodEnum.CALC:
                case SupportFetchingMethodEnum.CALC_AND_FETCH_HISTORICAL:
                case SupportFetchingMethodEnum.CALC_AND_FETCH_INSTANCE:
                case SupportFetchingMethodEnum.CALC_AND_FETCH_REPORT:
                case SupportFetchingMethodEnum.CALC_AND_FETCH_HISTORICAL_AND_FETCH_INSTANCE:
                case SupportFetchingMethodEnum.CALC_AND_FETCH_HISTORICAL_AND_FETCH_REPORT:
                case SupportFetchingMethodEnum.CALC_AND_FETCH_INSTANCE_AND_FETCH_REPORT:
                case SupportFetchingMethodEnum.CALC_AND_AUTO_FETCH:
                    return true;
                default:
                    return false;
                    
            }
        }



        /// <summary>
        /// The name and Quantity can be set publicly, yet both take part in Equals. The name also
        /// feeds GetHashCode, so renaming an instance already in a HashSet or used as a dictionary
        /// key leaves it filed under its old hash.
        /// </summary>
        public string ParameterName
        {
            get { return _paramName; }
            set { _paramName = value; }

        }
        public byte Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        public string SyncInterval
        {
            get { return _syncInterval; }
            // This and the other empty private setters discard the value, so these properties
            // change only through a constructor.
            private set { }
        }

        /// <summary>
        /// False only for the two not-supported values. Every other SupportInstantParameterEnum
        /// value counts as real-time support.
        /// </summary>
        public bool DoesSupportRT
        {
            get
            {
                return this.SupportInstant != SupportInstantParameterEnum.NotSupported
                    && this.SupportInstant != SupportInstantParameterEnum.NotSupportedForInstantAndSampleForHistorical;
            }
        }

        public SupportInstantParameterEnum SupportInstant
        {
            get { return _supportInstant; }
            private set { }
        }
        public SupportChannelTypeEnum SupportChannelType
        {
            get { return _supportChannelType; }
            private set { }
        }

        /// <summary>
        /// Only outside code sets this. No constructor fills it, the copy constructor does not
        /// carry it over, and Equals ignores it.
        /// </summary>
        public StandardMeasurementParameter STDParam { get; set; }
        /// <summary>
        /// Supporting flags
        /// </summary>
        public SupportFetchingMethodEnum SupportFetching
        {
            get { return _supportFetching; }
            private set { }
        }

        /// <summary>
        /// Methos for fetching data for current parameter
        /// </summary>
        public FetchingMethodEnum FetchingMethod
        {
            get { return _fetchingMethod; }
            set { _fetchingMethod = value; }
        }

        /// <summary>
        /// Minimal period for fetching value - usually different interval
        /// </summary>
        public float FetchPeriod
        {
            get { return _fetchPeriod; }
            set { _fetchPeriod = value; }
        }

        /// <summary>
        /// Minimal period for fetching historical value - usually different interval
        /// </summary>
        public float FetchHistoricalPeriod
        {
            get { return _fetchHistoricalPeriod; }
            set { _fetchHistoricalPeriod = value; }
        }

        /// <summary>
        /// Flags signaling that the parameter is a Resolution2 and Resolution3 parameter
        /// </summary>
        public bool IsResolution2
        {
            get { return _isResolution2; }
            private set { }
        }
        public bool IsResolution3
        {
            get { return _isResolution3; }
            private set { }
        }
        /// <summary>
        /// GetParameter below does not use this and always asks the factory for REAL4.
        /// </summary>
        public FENROBEXType ParamType
        {
            get { return _paramType; }
            private set { }
        }
        public string ParamDetails
        {
            get { return _paramDetails; }
            private set { }
        }


        /// <summary>
        /// Returnes param base part of Parameter Name
        /// </summary>
        public MeasurementParameterBase GetParameterBase()
        {
            // Hands the full stored name and the literal "ISN" to MeasurementParameterFactory,
            // which does any splitting. Nothing is cached here.
            return MeasurementParameterFactory.GenerateNewMesurmentParameter(_paramName, "ISN");
        }


        /// <summary>
        /// Returns the parameter built from the whole Parameter Name without splitting it
        /// </summary>
        public MeasurementParameterBase GetParameter()
        {
            // Always passes REAL4, not this instance's ParamType, together with null, true and an
            // empty string.
            return MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(this._paramName,
                FENROBEXType.REAL4, null, true, "");
        }


        /// <summary>
        /// Returns group and calculation base of the parameter
        /// </summary>
        public void GetGroupAndCalcBase(out string group, out CalculationBase calcBase)
        {
            // Both out values come directly from the factory's handling of the stored name.
            MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(_paramName, out group, out calcBase);
        }


        /// <summary>
        /// Override of equals method so then collections can use them
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null argument fails the is test and gives false. Subclass instances pass it.
            if (!(obj is ParameterOfUnit))
                return false;

            ParameterOfUnit other = (ParameterOfUnit)obj;


            // Only name, sync interval and quantity decide equality. Fetching method, periods,
            // support flags, details and STDParam are ignored. String comparison with == is
            // ordinal and case-sensitive.
            return this._paramName == other.ParameterName &&
                this._syncInterval == other.SyncInterval &&
                this._quantity == other.Quantity;
  
        }

        /// <summary>
        /// Override of hash code method so that the object be used in a hashset of dictionary
        /// </summary>
        public override int GetHashCode()
        {
            // Leaving Quantity out of the hash stays consistent with Equals, because equal objects
            // share name and interval. Entries that differ only in quantity share a bucket. A null
            // name or sync interval throws NullReferenceException here.
            return _paramName.GetHashCode() ^ _syncInterval.GetHashCode();

        }

        /// <summary>
        /// Returns only the name, so entries that Equals tells apart by interval or quantity print
        /// the same.
        /// </summary>
        public override string ToString()
        {
            return _paramName;
        }
    }
}
