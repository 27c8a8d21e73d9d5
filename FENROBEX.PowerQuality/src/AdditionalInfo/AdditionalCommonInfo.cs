/*
 * Holds one short, the number of minor ticks in a trend, set by the constructor and writable
 * later.
 */
namespace FENROBEX.PowerQuality.AdditionalInfo
{
    public class AdditionalCommonInfo
    {
        public short NumOfMinorTicksInTrend { get; set; }       
        public AdditionalCommonInfo(short numOfMinorTicksInTrend)
        {
            NumOfMinorTicksInTrend = numOfMinorTicksInTrend;
        }
    }
}
