/*
 * Carries two flags, both false unless set, that choose whether trends of failed harmonics are
 * shown.
 */
namespace FENROBEX.PowerQuality.AdditionalInfo
{
    public class AdditionalReportChapterInfo
    {
        public bool IsShowTrendForFailedHarmonicInAllComplianceTimeRnage { get; set; }
        public bool IsShowTrendForDailyFailedHarmonic { get; set; }
    }
}
