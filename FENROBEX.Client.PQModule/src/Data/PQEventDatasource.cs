/*
 * Chart data source for an event-duration summary, for dips or, when IsDip is false, the opposite
 * direction. It holds duration-band points and the deviation limits shown in the legend. IsDip,
 * IsLast and IsSingleRule choose which comparison signs the legend uses. Clone goes through the
 * protected copy constructor, which deep-copies the points so that editing a clone's points leaves
 * the original untouched.
 */
using System.Collections.Generic;
using System.Windows.Media;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Measurements;


namespace FENROBEX.Client.PQModule.Data
{
    public class PQEventDatasource : SingleSourceDataSourceBase
    {
        public PQEventDatasource(string serverURL, System.Guid compID, bool isDips, bool isLast, bool isSingleRule, Color? color = null, bool isVisible = true)
            :base(serverURL, compID, color, isVisible)
        {
            IsDip = isDips;
            IsLast = isLast;
            IsSingleRule = isSingleRule;
        }

        /// <summary>
        /// Copies the limits and base state from other but takes the flags as arguments, so a copy
        /// may use different ones.
        /// </summary>
        protected PQEventDatasource(PQEventDatasource other, bool isDips, bool isLast, bool isSingleRule)
            : base(other)
        {
            this.MinDeviationLimit = other.MinDeviationLimit;
            this.MaxDeviationLimit = other.MaxDeviationLimit;
            IsDip = isDips;
            IsSingleRule = isSingleRule;
            IsLast = isLast;
            // A null Points list stays null in the copy.
            if (other.Points != null)
            {
                List<ComplianceSummaryEventPoint> p = new List<ComplianceSummaryEventPoint>();
                foreach (var point in other.Points)
                {
                    p.Add((ComplianceSummaryEventPoint)point.Clone());
                }
                Points = p;
            }
        }

        public bool IsDip { get; set; }

        public bool IsLast { get; set; }

        public bool IsSingleRule { get; set; }

        public IEnumerable<ComplianceSummaryEventPoint> Points { get; set; }

        public string Legend
        {
            get
            {
                string format = string.Empty;

                // A NaN minimum means only the maximum is printed, as {1}. For example, a dip with
                // max 90 gives "u < 90" and a non-dip gives "u > 90".
                if (float.IsNaN(MinDeviationLimit))
                {
                    if (IsDip)
                    {
                        format = "u < {1}";
                    }
                    else
                    {
                        format = "u > {1}";
                    }
                }
                else if (!float.IsNaN(MinDeviationLimit) && float.IsNaN(MaxDeviationLimit))
                {
                    // Minimum only: for example, 110 gives "u ≥ 110".
                    format = "u ≥ {0}";
                }
                else if (!float.IsNaN(MinDeviationLimit) && !float.IsNaN(MaxDeviationLimit))
                {
                    // With both bounds, dips and single-rule bands include the minimum. Otherwise
                    // the last band excludes both ends and the others include the maximum. For
                    // example, min 110 and max 120 on a band that is not last give "120 ≥ u >
                    // 110".
                    if (IsDip)
                    {
                        format = "{1} > u ≥ {0}";
                    }
                    else
                    {
                        if (IsSingleRule)
                        {
                            format = "{1} > u ≥ {0}";
                        }
                        else
                        {
                            format = IsLast ? "{1} > u > {0}" : "{1} ≥ u > {0}";
                        }
                    }
                }

                return string.Format(format, MinDeviationLimit, MaxDeviationLimit);
            }
        }

        /// <summary>
        /// Both limits default to 0, not NaN, so a new source shows a two-bound legend until the
        /// limits are set.
        /// </summary>
        public float MinDeviationLimit { get; set; }

        public float MaxDeviationLimit { get; set; }

        /// <summary>
        /// Returns the largest Count truncated to int. Counts 2 and 4.9 give 4, and an empty list
        /// gives 0. Points must not be null.
        /// </summary>
        public int MaxNumberOfEvents
        {
            get
            {
                int res = 0;
                foreach (var point in Points)
                {
                    if (res < point.Count)
                    {
                        res = (int)point.Count;
                    }
                }
                return res;
            }
        }

        public override object Clone()
        {
            return new PQEventDatasource(this, IsDip, IsLast, IsSingleRule);
        }
    }
}
