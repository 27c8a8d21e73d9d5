/*
 * Holds the cycle statistics results for one measurement parameter as a list of statistics
 * matrices, with start and end time lists for the intervals they cover. It can start from a single
 * matrix with empty time lists or from complete lists. The copy constructor deep-copies each
 * matrix. The Value property returns the matrix list itself.
 */
using FENROBEX.Data.Measurements;
using System.Collections.Generic;
using FENROBEX.Data.MathProcessor;

namespace FENROBEX.Server.MathProcessor.ComputedSignals
{
    public class WaveformCycleStatisticsComputedSignal : IComputedSignal
    {
        private List<WaveformCycleStatisticsMatrix> _matrixDataAndInfoList;
        private MeasurementParameterBase _parameter;

        private List<long> _attributeStartTimeList;
        private List<long> _attributeEndTimeList;


        /// <summary>
        /// Both time lists start empty, so they hold no entry for the single matrix until the
        /// caller adds one.
        /// </summary>
        public WaveformCycleStatisticsComputedSignal(MeasurementParameterBase parameter, WaveformCycleStatisticsMatrix matrixDataAndInfo)
        {
            _parameter = parameter;
            _matrixDataAndInfoList = new List<WaveformCycleStatisticsMatrix>();
            _matrixDataAndInfoList.Add(matrixDataAndInfo);
            _attributeStartTimeList = new List<long>();
            _attributeEndTimeList = new List<long>();
        }

        /// <summary>
        /// New lists are made, but the matrices inside them are the caller's objects. A null list
        /// argument throws ArgumentNullException.
        /// </summary>
        public WaveformCycleStatisticsComputedSignal(MeasurementParameterBase parameter, List<WaveformCycleStatisticsMatrix> matrixDataAndInfoList, List<long> startTimeList, List<long> endTimeList)
        {
            _parameter = parameter;
            _matrixDataAndInfoList = new List<WaveformCycleStatisticsMatrix>(matrixDataAndInfoList);
            _attributeStartTimeList = new List<long>(startTimeList);
            _attributeEndTimeList = new List<long>(endTimeList);
        }

        /// <summary>
        /// Each matrix goes through its own copy constructor, while the parameter reference is
        /// shared. Both of comp's time lists must be non-null.
        /// </summary>
        public WaveformCycleStatisticsComputedSignal(WaveformCycleStatisticsComputedSignal comp)
        {
            if (comp._matrixDataAndInfoList != null)
            {
                _matrixDataAndInfoList = new List<WaveformCycleStatisticsMatrix>();
                for (int i = 0; i < comp._matrixDataAndInfoList.Count; i++)
                {
                    _matrixDataAndInfoList.Add(new WaveformCycleStatisticsMatrix(comp._matrixDataAndInfoList[i]));
                }
            }
            _parameter = comp.Parameter;
            _attributeStartTimeList = new List<long>(comp._attributeStartTimeList);
            _attributeEndTimeList = new List<long>(comp.AttributeEndTimeList);
        }

        public List<long> AttributeStartTimeList
        {
            get { return _attributeStartTimeList; }
            set { _attributeStartTimeList = value; }
        }

        public List<long> AttributeEndTimeList
        {
            get { return _attributeEndTimeList; }
            set { _attributeEndTimeList = value; }
        }

        public List<WaveformCycleStatisticsMatrix> MatrixDataAndInfoList
        {
            get { return _matrixDataAndInfoList; }
        }

        public MeasurementParameterBase Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        /// <summary>
        /// Returns the live list, so changes made through it alter this signal.
        /// </summary>
        public object Value
        {
            get { return _matrixDataAndInfoList; }
        }
    }
}
