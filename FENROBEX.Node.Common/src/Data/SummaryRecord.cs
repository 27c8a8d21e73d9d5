using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data
{
	/// <summary>
	/// A summary of one parameter at one resolution: parallel start, end and status vectors with
	/// one value per entry.
	/// </summary>
	public class SummaryRecord : DataRecord, IDALSummaryRecord
	{
		#region members
		private ParameterCode _Parameter;
		private List<object> _Signals;
		private List<Int64> _StartTime;
		private List<Int64> _EndTime;
		private List<SummaryStatus> _Status;
		private SummaryResolution _SummaryResolution;
		private CodesAggregationType _Aggregation;
		#endregion members

		#region constructors
		/// <summary>
		/// Creates a summary record to be stored to the database
		/// </summary>
		/// <param name="SummaryResolution"></param>
		/// <param name="Parameter"></param>
		/// <param name="StartTime">Start time vector</param>
		/// <param name="EndTime">End time vector</param>
		public SummaryRecord(SummaryResolution SummaryResolution, ParameterCode Parameter, List<Int64> StartTime, List<Int64> EndTime)
		{
			_Parameter = Parameter;
			_StartTime = StartTime;
			_EndTime = EndTime;
			_Signals = new List<object>();
			_Status = new List<SummaryStatus>();
			_SummaryResolution = SummaryResolution;

            // Defaults to Statistical, unless a VoltageCurrentCode supplies its own aggregation
            // type.
            _Aggregation = CodesAggregationType.Statistical;
            if (_Parameter is VoltageCurrentCode)
            {
                _Aggregation = (_Parameter as VoltageCurrentCode).AggregationType;
            }
		}

        /// <summary>
        /// Creates a summary record to be stored to the database
        /// </summary>
        /// <param name="SummaryResolution"></param>
        /// <param name="Parameter"></param>
        public SummaryRecord(SummaryResolution SummaryResolution, ParameterCode Parameter)
        {
            _Parameter = Parameter;
            // The time vectors are null here, so Count and SetSummaryValues throw until StartTime
            // is set.
            _StartTime = null;
            _EndTime = null;
            _Signals = new List<object>();
            _Status = new List<SummaryStatus>();
            _SummaryResolution = SummaryResolution;

            _Aggregation = CodesAggregationType.Statistical;
            if (_Parameter is VoltageCurrentCode)
            {
                _Aggregation = (_Parameter as VoltageCurrentCode).AggregationType;
            }
        }
		#endregion constructors

		#region methods
		/// <summary>
		/// Check to see if the signals conatined can be
		/// converted to the given value type.
		/// </summary>
		/// <typeparam name="T">Value type to check for.</typeparam>
		/// <param name="group">Group of the signals in the record.</param>
		/// <returns>true if the value vector contains a vector of the given value type</returns>
		public bool Contains<T>(FENROBEX.Server.Common.Data.Codes.CodesGroup group)
		{
			//if it's a container for values then it can only be of type float double or long
			if ((!typeof(T).Equals(typeof(float))) 
				&& (!typeof(T).Equals(typeof(double))) 
				&& (!typeof(T).Equals(typeof(Int64))))
			{
				throw new ArgumentException("T must be a value type.");
			}

			//if we have signals and the first one in the list is of type T, the concentration will determine the whole list
			if (_Parameter.Group == group
				&& (_Signals.Count > 0)
				&& (_Signals[0] is T))
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Check to see if the signals conatined can be
        /// converted to the given value type.
        /// </summary>
        /// <typeparam name="T">Value type to check for.</typeparam>
        /// <returns>True if the value vector contains a vector of the given value type</returns>
        public bool Contains<T>(FENROBEX.Server.Common.Data.Codes.ParameterCode code)
        {
            //if it's a container for values then it can only be of type float double or long
            if ((!typeof(T).Equals(typeof(float)))
                && (!typeof(T).Equals(typeof(double)))
                && (!typeof(T).Equals(typeof(Int64))))
            {
                throw new ArgumentException("T must be a value type.");
            }

            //if we have signals and the first one in the list is of type T, the concentration will determine the whole list
            if (_Parameter == code
                && (_Signals.Count > 0)
                && (_Signals[0] is T))
            {
                return true;
            }
            return false;
        }
        #endregion methods

        #region properties
        public List<Int64> StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public List<Int64> EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public List<SummaryStatus> Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        
        public CodesAggregationType Aggregation
        {
            get { return _Aggregation; }
        }

        public SummaryResolution SummaryResolution
        {
            get { return _SummaryResolution; }
            set { _SummaryResolution = value; }
        }

		public int Count
		{
			get { return _StartTime.Count; }
		}

		/// <summary>
		/// Gets the parameter code for the current summary file.
		/// </summary>
		public ParameterCode Parameter
		{
			get { return _Parameter; }
		}
        #endregion properties

        #region data set methods
		public List<T> GetSummaryVector<T>()
		{
			// Each element is unboxed to T, so T must match the stored type exactly; for example a
			// boxed float read as double throws InvalidCastException.
			if ((!typeof(T).Equals(typeof(StatisticData))) && (!typeof(T).Equals(typeof(object))) && (!typeof(T).Equals(typeof(float))) && (!typeof(T).Equals(typeof(double))) && (!typeof(T).Equals(typeof(Int64))))
			{
				throw new ArgumentException("T must be a value type.");
			}

			List<T> Result = _Signals.ConvertAll(new Converter<object, T>(CastTo<T>));
			return Result;
		}

		public void AddSummaryValue<T>(T Value)
		{
			if (_Signals == null)
			{
				_Signals = new List<object>();
			}

			// Each existing value is checked against the new T, so a mismatch is rejected before
			// it is added.
			if ((_Signals.Count > 0) && !_Signals.All(IsOfType<T>))
			{
				throw new ArgumentException("All values must be the same type.");
			}

			_Signals.Add(Value);
		}

		public void SetSummaryValues<T>(List<T> Data)
        {
			if ((!typeof(T).Equals(typeof(float))) && (!typeof(T).Equals(typeof(double))) && (!typeof(T).Equals(typeof(Int64))))
			{
				throw new ArgumentException("T must be a value type.");
			}

            if (Data == null)
            {
                throw new ArgumentNullException("prmData");
            }

            if (Data.Count == 0)
            {
                return;
            }

            // Values are appended while only the length is checked against the time vector, so
            // calling this twice leaves more values than times.
            if (_StartTime.Count != Data.Count)
            {
                throw new ArgumentException("The data vector length is different then the time vector", "prmData");
            }

			List<object> NewData = Data.ConvertAll<object>(new Converter<T, object>(ToObject<T>));
			_Signals.AddRange(NewData);
        }

		public void SetSummaryValueOfTypeObject(List<object> Data)
		{
			// No type or length check is done; mixed types will break GetSummaryVector and
			// Contains.
			_Signals.AddRange(Data);
		}
		#endregion data set methods

		#region static methods
		private static T CastTo<T>(object p)
		{
			return (T)(p);
		}

		private static bool IsOfType<T>(object p)
		{
			return p is T;
		}

		private static object ToObject<T>(T p)
		{
			return p;
		}
		#endregion static methods
	}
}
