/*
 * Carries one measurement parameter with three parallel lists: the values, and the start and end
 * time of each value. Equality compares the parameter, then each list element by element in order.
 * The hash uses the parameter alone, so equal objects hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    public class ParameterDataAndTime
    {
        public ParameterDataAndTime(MeasurementParameterBase parameter)
        {
            Parameter = parameter;
            Data = new List<BaseValue>();
            StartTime = new List<long>();
            EndTime = new List<long>();
        }

        /// <summary>
        /// Clones the parameter and builds new lists, so appends or clears on one copy do not reach
        /// the other; the list elements carry over as they are.
        /// </summary>
        public ParameterDataAndTime(ParameterDataAndTime paramDataAndTime)
        {
            Parameter = paramDataAndTime.Parameter.Clone() as MeasurementParameterBase;
            Data = new List<BaseValue>(paramDataAndTime.Data);
            StartTime = new List<long>(paramDataAndTime.StartTime);
            EndTime = new List<long>(paramDataAndTime.EndTime);
        }

        public MeasurementParameterBase Parameter { get; set; }
        /// <summary>
        /// Kept parallel with StartTime and EndTime: the same index in all three describes one
        /// sample.
        /// </summary>
        public List<BaseValue> Data { get; set; }
        public List<long> StartTime { get; set; }
        public List<long> EndTime { get; set; }

        public override bool Equals(object obj)
        {
            ParameterDataAndTime objParamDataTime = obj as ParameterDataAndTime;
            if (objParamDataTime == null)
            {
                return false;
            }

            if (!this.Parameter.Equals(objParamDataTime.Parameter))
            {
                return false;
            }

            List<BaseValue> listData = objParamDataTime.Data;
            // Order matters: [a, b] and [b, a] differ, and a length mismatch fails before any
            // element is compared.
            if (this.Data.Count != listData.Count)
            {
                return false;
            }
            for (int i = 0; i < this.Data.Count; i++)
            {
                // Values are compared with BaseValue's != operator.
                if (this.Data[i] != listData[i])
                {
                    return false;
                }
            }


            List<long> listStart = objParamDataTime.StartTime;
            if (this.StartTime.Count != listStart.Count)
            {
                return false;
            }
            for (int i = 0; i < this.StartTime.Count; i++)
            {
                if (this.StartTime[i] != listStart[i])
                {
                    return false;
                }
            }


            List<long> listEnd = objParamDataTime.EndTime;
            if (this.EndTime.Count != listEnd.Count)
            {
                return false;
            }
            for (int i = 0; i < this.EndTime.Count; i++)
            {
                if (this.EndTime[i] != listEnd[i])
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return Parameter.GetHashCode();
        }
    }
}
