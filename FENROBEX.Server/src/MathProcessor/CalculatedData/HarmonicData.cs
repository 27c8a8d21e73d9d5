/*
 * Plain container for one harmonic's running values: minimum, maximum, sum, a per-cycle vector, a
 * counter and a data mode, all set from outside. Only the harmonic number is fixed at
 * construction. The numbers start at zero, and the vector stays null until InitiateVector or the
 * setter provides one.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.MathProcessor.Enums;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public class HarmonicData
    {
        #region private Members
        private Int32 _harmonic;
        
        private Double _minValue;
        private Double _maxValue;
        private Double _sumValue;
       
        private List<Double> _vector;
        private Int32 _counter;
        private DataMode _mode;
        #endregion

        #region public
        public HarmonicData(Int32 harmonic)
        {
            _harmonic = harmonic;
        }

        #endregion

        #region Getters / Setters
        public Int32 Harmonic
        {
            get { return _harmonic; }
        }

        public Double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public Double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public Double SumValue
        {
            get { return _sumValue; }
            set { _sumValue = value; }
        }

        public List<Double> Vector
        {
            get { return _vector; }
            set { _vector = value; }
        }

        public Int32 Counter
        {
            get { return _counter; }
            set { _counter = value; }
        }

        public DataMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        #endregion

        /// <summary>
        /// Creates an empty list with capacity for numOfCycles values; Count stays 0 until values
        /// are added, and any earlier vector is dropped.
        /// </summary>
        public void InitiateVector(Int32 numOfCycles)
        {
            _vector = new List<double>(numOfCycles);
        }
    }

}
