/*
 * Reports no parameters as selected and gives an empty summary list for report exports, replacing
 * both answers from the base export wizard data source.
 */
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports
{
    public class ExportReportWizardDataSource : ExportWizardDataSource
    {
        #region Constructors
        public ExportReportWizardDataSource()
        {
        }
        #endregion Constructors
        #region Public methods
        /// <summary>
        /// Returns true on every call, since this class keeps no parameter selection to inspect.
        /// </summary>
        public override bool IsNoParametersSelected()
        {
            return true;
        }
        public override IEnumerable<string> CreateSummaryParametersList()
        {
            return new List<string>();
        }
        #endregion Public methods
    }
}
