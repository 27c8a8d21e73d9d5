/*
 * Converts per-point sums of sine and cosine into angles: FinalizeAngleGraph rebuilds _Data from
 * VectorValue, one float per entry, so VectorValue must be filled first.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Node.MathTools;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public class AngleGraph : BasicGraph
    {
        private List<VectorValues> _AvgData;


        public AngleGraph()
        {
            _AvgData = new List<VectorValues>();
        }


        public List<VectorValues> VectorValue
        {
            get { return _AvgData; }
            set { _AvgData = value; }
        }


        public void FinalizeAngleGraph()
        {
            _Data = new List<float>(_AvgData.Count);
            double sumSinValue, sumCosValue, angle;

            for (int i = 0; i < _AvgData.Count; i++)
            {
                // A null entry yields NaN, which keeps the output indexes aligned with the input
                // entries.
                if (_AvgData[i] == null)
                {
                    _Data.Add(float.NaN);
                }
                else
                {
                    sumSinValue = _AvgData[i].SumSinValue;
                    sumCosValue = _AvgData[i].SumCosValue;

                    // Atan2 of the summed components gives the direction of the resultant vector
                    // in (-π, π]; for example, sums of sin 1 and cos 0 give π/2.
                    angle = Math.Atan2(sumSinValue, sumCosValue);
                    angle = MathProcessor.GetAngleBetweenZeroAnd2PI(angle);
                    _Data.Add((float)angle);
                }
            }
        }
    }
}
