/*
 * Represents a summary result for a standard measurement parameter. It holds either one scalar
 * value with an optional amplitude over a single start-end time span, or a vector of values with
 * per-entry start and end times. The many constructors each fill a different subset of these
 * fields and all set the status to Ok; fields a constructor does not take stay at 0 or null.
 * Callers read the scalar through the boxed Value, and the caller can change the status later.
 */
using FENROBEX.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.ComputedSignals
{
    /// <summary>
    /// An summary computed representation of the SummaryResult computed signal in the database
    /// </summary>
    public class SummaryComputedSignal : IComputedSignal
    {
        
        /// <summary>
        /// Stays 0 for the constructors that take no compute ID.
        /// </summary>
        int _computeID;
        protected StandardMeasurementParameter _parameter;

        double _value;
        double _ampValue;
        protected long _startTime;
        protected long _endTime; 

        CalculatedStatus _status;
        private double[] _attributeVector;

        private List<long> _attributeStartTime;
        private List<long> _attributeEndTime;

        /// <summary>
        /// Only the parameter is cloned. The time lists and the value array are the same references
        /// as in comp, so changes to their contents are seen by both objects. Requires comp's
        /// parameter to be non-null, and a Clone result of another type leaves the parameter null.
        /// </summary>
        public SummaryComputedSignal(SummaryComputedSignal comp)
        {
            _computeID = comp._computeID;
            _parameter = comp._parameter.Clone() as StandardMeasurementParameter;
            _value = comp._value;
            _ampValue = comp._ampValue;
            _startTime = comp._startTime;
            _endTime = comp._endTime;
            _status = comp._status;
            _attributeStartTime = comp._attributeStartTime;
            _attributeEndTime = comp._attributeEndTime;
            _attributeVector = comp._attributeVector;
        }

        public SummaryComputedSignal(int computeID, StandardMeasurementParameter parameter, double value, double ampValue)
        {
            _computeID = computeID;
            _parameter = parameter;
            _value = value;
            _status = CalculatedStatus.Ok;
            _ampValue = ampValue;
        }

        /// <summary>
        /// Sets a single time span and value; the amplitude stays 0.
        /// </summary>
        public SummaryComputedSignal(int computeID, StandardMeasurementParameter parameter, long startTime, long endTime, double value)
        {
            _computeID = computeID;
            _parameter = parameter;
            _startTime = startTime;
            _endTime = endTime;
            _value = value;
            _status = CalculatedStatus.Ok;
           
        }

        /// <summary>
        /// For test Reporting.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="value"></param>
        public SummaryComputedSignal(StandardMeasurementParameter parameter,long startTime, long endTime, double value )
        {
            _parameter = parameter;
            _startTime = startTime;
            _endTime = endTime;
            _value = value;
            _status = CalculatedStatus.Ok;

        }

        public SummaryComputedSignal(int computeID, StandardMeasurementParameter parameter, double value)
        {
            _computeID = computeID;
            _parameter = parameter;
            _value = value;
            _status = CalculatedStatus.Ok;
            
        }

        public SummaryComputedSignal(StandardMeasurementParameter parameter, double value)
        {
            _parameter = parameter;
            _value = value;
            _status = CalculatedStatus.Ok;
        }

        public SummaryComputedSignal(int computeID, StandardMeasurementParameter parameter, long startTime, long endTime)
        {
            _computeID = computeID;
            _parameter = parameter;
            _startTime = startTime;
            _endTime = endTime;
            _status = CalculatedStatus.Ok;
        }

        /// <summary>
        /// The lists and array are stored as given, not copied, and their lengths are not checked
        /// against each other.
        /// </summary>
        public SummaryComputedSignal(StandardMeasurementParameter parameter, List<long> startTimeList, List<long> endTimeList, double[] values)
        {
            _parameter = parameter;
            _attributeStartTime = startTimeList;
            _attributeEndTime = endTimeList;
            _attributeVector = values;
            _status = CalculatedStatus.Ok;
        }

        public SummaryComputedSignal(int computeID, StandardMeasurementParameter parameter, List<long> startTimeList, List<long> endTimeList, double[] values)
        {
            _computeID = computeID;
            _parameter = parameter;
            _attributeStartTime = startTimeList;
            _attributeEndTime = endTimeList;
            _attributeVector = values;
            _status = CalculatedStatus.Ok;
        }
       
        /// <summary>
        /// MinVector or MaxVector
        /// </summary>
        public double[] AttributeVectors
        {
            get { return _attributeVector; }
            set { _attributeVector = value; }
        }

        public List<long> AttributeStartTime
        {
            get { return _attributeStartTime; }
            set { _attributeStartTime = value; }
        }

        public List<long> AttributeEndTime
        {
            get { return _attributeEndTime; }
            set { _attributeEndTime = value; }
        }

        /// <summary>
        /// The setter keeps only a StandardMeasurementParameter. Any other parameter type, or null,
        /// stores null, after which Quantity and ToString throw.
        /// </summary>
        public MeasurementParameterBase Parameter
        {
            get { return _parameter; }
            set { _parameter = value as StandardMeasurementParameter; }
           
        }

        public FENROBEX.Data.Measurements.Enums.QuantityEnum Quantity
        {
            get { return _parameter.Quantity; }

        }

        public long StartTime
        {
            get { return _startTime; }
            set { _startTime = value;}
        }

        public long EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        /// <summary>
        /// Returns the amplitude boxed as a double. It is 0 unless the constructor that takes
        /// ampValue was used.
        /// </summary>
        public object AmpValue
        {
            get { return _ampValue; }
        }

        /// <summary>
        /// Boxes the scalar on each read. It is 0 for the vector constructors, since they never set
        /// it.
        /// </summary>
        public Object Value
        {
            get
            {
                return _value;
            }
        }

        public CalculatedStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// Gives the quantity name, two spaces, then the value; e.g. a value of 230.5 ends the
        /// string with "  230.5", formatted by the current culture.
        /// </summary>
        public override string ToString()
        {
            return _parameter.Quantity.ToString()
                + "  " + _value.ToString();
        }

        /// <summary>
        /// Read-only after construction; the copy constructor carries it over.
        /// </summary>
        public int ComputeID
        {
            get { return _computeID; }
        }


    }

}
