/*
 * Pairs a parameter code with an optional chart code and a harmonic min/max type, and defines
 * equality on the two codes only, with a hash that fits that equality.
 */
using FENROBEX.CommonReport;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.CommonReport
{
    public class ComplianceChapterAndChartCode
    {
        public string PrmCode { get; set; }

        public string ChartCode { get; set; }

        public HarmonicChartMinMaxEnum HarmonicChartMinMaxType { get; set; }

        public ComplianceChapterAndChartCode(string prmCode)
        {
            this.PrmCode = prmCode;
        }

        public ComplianceChapterAndChartCode(string prmCode, string chartCode)
        {
            this.PrmCode = prmCode;
            this.ChartCode = chartCode;
        }

        /// <summary>
        /// Equal only when PrmCode matches and ChartCode is null on both sides or equal on both;
        /// HarmonicChartMinMaxType is never compared, and the other object's PrmCode must not be
        /// null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ComplianceChapterAndChartCode))
                return false;

            ComplianceChapterAndChartCode mdChCode = (ComplianceChapterAndChartCode)obj;

            if (mdChCode.PrmCode.Equals(this.PrmCode))
            {
                // Exactly one null ChartCode means unequal, and this check keeps the Equals call
                // below from running on a null ChartCode.
                if (mdChCode.ChartCode == null && this.ChartCode != null ||
                    mdChCode.ChartCode != null && this.ChartCode == null)
                    return false;

                if ((this.ChartCode != null && mdChCode.ChartCode.Equals(this.ChartCode)) ||
                    (this.ChartCode == null && mdChCode.ChartCode == null))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Hashes only PrmCode, which equal instances always share; instances differing only by
        /// ChartCode collide but still compare unequal.
        /// </summary>
        public override int GetHashCode()
        {
            return this.PrmCode.GetHashCode();
        }
    }
}
