/*
 * Holds one computed angle signal: per-interval angle and amplitude vectors, matching start and
 * end time lists, and the measurement parameter they belong to. Callers fill it through the
 * property setters after construction. The copy constructor makes an independent copy of the
 * arrays and lists, so either object can change without affecting the other. It has no single
 * value, so the interface's Value property throws.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.ComputedSignals
{
    public class AngleComputedSignal : IComputedSignal
    {
        private int _computeID;
        private MeasurementParameterBase _parameter;
        private double _value;
        private double[] _angleVector;
        private double[] _ampVector;

        private List<long> _attributeStartTime;
        private List<long> _attributeEndTime;



        /// <summary>
        /// Only the parameter is set. The compute ID and value stay 0, and all vectors and time
        /// lists stay null until assigned through the properties.
        /// </summary>
        public AngleComputedSignal(MeasurementParameterBase parameter)
        {
            _parameter = parameter;
        }

        public AngleComputedSignal(int computeID,MeasurementParameterBase parameter)
        {
            _computeID = computeID;
            _parameter = parameter;
        }

        public AngleComputedSignal(int computeID, MeasurementParameterBase parameter, double value)
        {
            _computeID = computeID;
            _parameter = parameter;
            _value = value;
        }

        /// <summary>
        /// Arrays are copied into new arrays and time lists into new lists, each only when the
        /// source is non-null. The parameter reference is shared, not cloned.
        /// </summary>
        public AngleComputedSignal(AngleComputedSignal comp)
        {
            _computeID = comp._computeID;
            _parameter = comp._parameter;
            _value = comp._value;

            if (comp.AngleVector != null)
            {
                _angleVector = new double[comp.AngleVector.Length];
                comp._angleVector.CopyTo(_angleVector,0);
            }

            if (comp._ampVector != null)
            {
                _ampVector = new double[comp._ampVector.Length];
                comp._ampVector.CopyTo(_ampVector, 0);
            }

            if (comp._attributeStartTime != null)
            {
                _attributeStartTime = new List<long>(comp._attributeStartTime);
            }

            if (comp._attributeEndTime != null)
            {
                _attributeEndTime = new List<long>(comp._attributeEndTime);
            }
        }

        public MeasurementParameterBase Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        public double[] AngleVector
        {
            get { return _angleVector; }
            set { _angleVector = value; }
        }

        public double[] AmpVector
        {
            get { return _ampVector; }
            set { _ampVector = value; }
        }

        /// <summary>
        /// Requires AngleVector to be set, because a null vector makes this getter throw. Each call
        /// builds a new array by narrowing every element to float, e.g. 0.1 becomes the nearest
        /// float, 0.1f.
        /// </summary>
        public float[] angleVectorsFloat
        {
            get
            {
                var angleAsFloat = new float[_angleVector.Length];

                for (int i = 0; i < _angleVector.Length; i++)
                {
                    angleAsFloat[i] = (float)_angleVector[i];
                }

                return angleAsFloat;
            }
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
        /// Throws on every read because the signal holds vectors rather than one value.
        /// </summary>
        public object Value
        {
            get { throw new NotImplementedException("There is no one value in Angle Computed Signal"); }
        }
    }

}
