/*
 * Describes one detected fault event by its index range, times, fault type and current figures.
 * Its distance and resistance vectors are averaged over the inclusive stability area that runs
 * from Single_Event_Stability_Area_Start to Single_Event_Stability_Area_End.
 */
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public class FaultEvent
    {
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }
        public FaultType FaultType { get; set; }
        public double MaxCurrent { get; set; }
        public double StableAreaMaxCurrent { get; set; }
        public bool Indicate { get; set; }
        public double AVGCurrent { get; set; }
        public int Single_Event_Stability_Area_Start { get; set; }
        public int Single_Event_Stability_Area_End { get; set; }
        public int Stable_Fault { get; set; }
        public double Current_Stability_Factor { get; set; }
        public List<Tuple<double, PQZDateTime>> ResultVector { get; set; }
        public List<Tuple<double, PQZDateTime>> ResistanceVector { get; set; }

        /// <summary>
        /// Inclusive count of indexes: StartIndex 10 and EndIndex 14 give 5.
        /// </summary>
        public int GetCycleDuration()
        {
            return EndIndex - StartIndex + 1;
        }

        public double DurationInMS
        {
            get
            {
                // Rounded to two decimals.
                return Math.Round((EndTime - StartTime).TotalMilliseconds, 2);
            }
        }

        /// <summary>
        /// Mean of the ResultVector values whose index lies in the stability area; area indexes
        /// beyond the vector are never reached. With no such index the result is 0, and
        /// FaultDataContainer.GetDistance leaves such events out.
        /// </summary>
        public double GetDistance()
        {
            double distance_ = 0;
            int len = 0;
            for (int i = 0; i < ResultVector.Count; i++)
            {
                if (i >= Single_Event_Stability_Area_Start && i <= Single_Event_Stability_Area_End)
                {
                    distance_ += ResultVector[i].Item1;
                    ++len;
                }
            }

            if (len > 0)
            {
                distance_ /= len;
            }

            return distance_;
        }

        /// <summary>
        /// Divides by n - 1 when as_sample is true and by n otherwise; e.g. 1, 2 and 3 give mean 2
        /// and a sum of squares of 2, so the result is 1 as a sample or about 0.816 as a
        /// population. The sequence is enumerated several times.
        /// </summary>
        public double StdDev(IEnumerable<double> values, bool as_sample)
        {
            // Get the mean.
            double mean = values.Sum() / values.Count();

            // Get the sum of the squares of the differences
            // between the values and the mean.
            var squares_query =
                        from double value in values
                        select (value - mean) * (value - mean);
            double sum_of_squares = squares_query.Sum();

            if (as_sample)
            {
                return Math.Sqrt(sum_of_squares / (values.Count() - 1));
            }
            else
            {
                return Math.Sqrt(sum_of_squares / (values.Count()));
            }
        }

        /// <summary>
        /// Unlike the container's version, this keeps only non-NaN values of zero or more inside
        /// the stability area and compares no timestamps. A null vector or no qualifying values
        /// give 0.
        /// </summary>
        public double GetResistanceLimit()
        {
            double resistanceSum = 0;
            int num = 0;

            if (ResistanceVector == null)
            {
                return 0;
            }
            for (int indx = 0; indx < ResistanceVector.Count; indx++)
            {
                if (!double.IsNaN(ResistanceVector[indx].Item1) && ResistanceVector[indx].Item1 >= 0 && indx >= Single_Event_Stability_Area_Start && indx <= Single_Event_Stability_Area_End)
                {
                    resistanceSum += ResistanceVector[indx].Item1;
                    num++;
                }
            }
            if (num == 0)
                num = 1;

            return resistanceSum / num;
        }

        /// <summary>
        /// Returns false only for aTobToc and aTobTocTog, and true for every other type.
        /// </summary>
        public bool ThreePhaseEvent()
        {
            return FaultType != FaultType.aTobToc && FaultType != FaultType.aTobTocTog;
        }
    }
}
