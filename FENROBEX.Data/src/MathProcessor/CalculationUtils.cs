using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.MathProcessor
{
    public class CalculationUtils
    {

        /// <summary>
        /// Picks the closest of 50, 60 and 400 Hz. Exactly 55 Hz is equally far from 50 and 60 and
        /// goes to 50. Anything from 230 Hz upward goes to 400.
        /// </summary>
        public static FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum GetFreqNominalEnum(double freqNominalDouble)
        {
            FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum freqNominalEnum;

            var freq50Distance = Math.Abs(freqNominalDouble - 50);
            var freq60Distance = Math.Abs(freqNominalDouble - 60);
            var freq400Distance = Math.Abs(freqNominalDouble - 400);

            if (freq50Distance <= freq60Distance && freq50Distance < freq400Distance)
            {
                freqNominalEnum = FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum.Base50Freq;
            }
            else if (freq60Distance < freq50Distance && freq60Distance < freq400Distance)
            {
                freqNominalEnum = FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum.Base60Freq;
            }
            else
            {
                freqNominalEnum = FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum.Base400Ferq;
            }

            return freqNominalEnum;
        }

        /// <summary>
        /// Sorts the caller's array in place. Rank n = (N-1)·p/100 + 1 is not interpolated: a
        /// fractional rank gives the upper neighbour when isMaxVAlue is set, and the lower one
        /// otherwise. For example, N=5 and p=90 give n=4.6, so the 5th value is returned for max
        /// and the 4th otherwise. An empty array throws.
        /// </summary>
        public static double Percentile(float[] sequence, double excelPercentile, bool isMaxVAlue)
        {
            Array.Sort(sequence);
            int N = sequence.Length;
            double n = (N - 1) * (excelPercentile / 100) + 1;
            if (n == 1d)
            {
                return sequence[0];
            }
            else if (n == N)
            {
                return sequence[N - 1];
            }
            else
            {
                int k = (int)n;
                if (n != k)
                {
                    if (isMaxVAlue)
                    {
                        return sequence[k];
                    }
                }
                return sequence[k - 1];
            }
        }

        #region Clalculate Percentile

        // Excel's Percentile method returns a series of calculated interpolants raised to the desired percentile value. With
        // Excel's method, percentile values are calculated on the basis of the following equation:
        //
        // 𝑷𝒂 = 𝒔𝒐𝒓𝒕(𝑫)[𝑹𝒂] = 𝑽𝒂
        //
        // where
        // D = the empirical series consisting of n data values,
        // a = the desired percentile value,
        // Pa, a percentile interpolant, is equal to the sorted empirical series sort(D) with respect to its (𝑛 − 1)𝑎 + 1 rank,
        // which is calculated using a series of rank interpolants, 𝑹𝒂 , at the desired percentile value. This is equivalent to the
        // sort(D) series indexing method (𝑛 − 1)𝑎 + 1 and substituting the array index in [𝑹𝒂], along with any required
        // interpolation. At any percentile, linear interpolation is performed between the nearest two ranks if the calculated rank
        // value is non integral. As such, 𝑉𝒂 , the calculated value at percentile a, may or may not be equivalent to an observed
        // data point, and thus may or may not be reported.
        public static double Percentile(List<double> sequence, double excelPercentile, bool doSort)
        {
            // With doSort false, the list must already be in ascending order. Sorting changes the
            // caller's list.
            if (doSort)
            {
                sequence.Sort();
            }
            int N = sequence.Count;
            double n = (N - 1) * (excelPercentile / 100) + 1;
            if (n == 1d) return sequence[0];
            else if (n == N) return sequence[N - 1];
            else
            {
                int k = (int)n;
                double d = n - k;
                // Linear interpolation between neighbouring ranks. For example, values 10,20,30,40
                // with p=50 give n=2.5, so 20 + 0.5·10 = 25.
                return sequence[k - 1] + d * (sequence[k] - sequence[k - 1]);
            }
        }

        public static double Percentile(List<float> sequence, double excelPercentile, bool doSort)
        {
            // An empty list gives 0 here, while the double overload throws.
            if (sequence.Count == 0)
            {
                return 0;
            }

            if (doSort)
            {
                sequence.Sort();
            }
            int N = sequence.Count;
            double n = (N - 1) * (excelPercentile / 100) + 1;
            if (n == 1d) return sequence[0];
            else if (n == N) return sequence[N - 1];
            else
            {
                int k = (int)n;
                double d = n - k;
                return sequence[k - 1] + d * (sequence[k] - sequence[k - 1]);
            }
        }
        #endregion

        #region Calculate Std-Dev
        /// <summary>
        /// Sample standard deviation, divided by Count-1. A single value gives 0/0, which is NaN.
        /// An empty input gives 0. The sequence is enumerated several times, so a lazy query runs
        /// again on each pass.
        /// </summary>
        public static double CalculateStdDev(IEnumerable<double> values)
        {
            double ret = 0;
            if (values.Count() > 0)
            {
                //Compute the Average      
                double avg = values.Average();
                //Perform the Sum of (value-avg)_2_2      
                double sum = values.Sum(d => Math.Pow(d - avg, 2));
                //Put it all together      
                ret = Math.Sqrt((sum) / (values.Count() - 1));
            }
            return ret;
        }
        #endregion
        

    }
}
