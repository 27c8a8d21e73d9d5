using System.Collections.Generic;

namespace FENROBEX.PowerQuality
{
    /// <summary>
    /// XMLs with compliance additional info (<see cref="ComplianceAdditionalConfUtility"/>) will be fetched.
    /// </summary>
    public class AvailableComplianceAndChapters
    {
        /// <summary>
        /// Mapping of availible compliance codes to compliance chapters lists <see cref="AdditionalReportInfo.PrmCodeToAdditionalInfoMap"/>.
        /// <see cref="FENROBEX.PowerQuality.ComplianceAdditionalConfUtility"/>.</summary>
        public Dictionary<string, List<string>> ComplianceCodeToComplianceChaptersMap { get; private set; }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <remarks>CODE. Add. 03.09.2014.BUG 28128 
        /// "Harmonics-related functionality is necessary to be added into additional chapter info".</remarks>
        public AvailableComplianceAndChapters()
        {
            // Created empty here and never replaced, since the setter is private; callers fill it
            // in place.
            ComplianceCodeToComplianceChaptersMap = new Dictionary<string, List<string>>();
        }
    }
}
