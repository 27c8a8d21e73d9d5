/*
 * Holds one demand billing period: its start and end, a duration recomputed from them on each
 * read, a percentage, and the peak value with its time.
 */
using FENROBEX.Data.TOU.Enums;
using System;

namespace FENROBEX.Data.TOU.Utils
{
    public class DemandBillingCostPerPeriod
    {
        public DateTime BillingStart { get; set; }
        public DateTime BillingEnd { get; set; }
        public TimeSpan Duration { get { return this.BillingEnd - this.BillingStart;} }
        public double Percentage { get; set; }
        public double PeakValue { get; set; }
        public DateTime PeakDate { get; set; }
    }
}
