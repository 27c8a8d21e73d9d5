/*
 * Shows the Priredor task summary in the notifications window. The constructor builds a
 * PriredorTaskSummaryViewModel over the same wizard data source, and TaskSummarySource hands its
 * lines to the base window.
 */
namespace FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel
{
    using CommonUI.ExportWizard.ViewModels;
    using CommonUI.ExportWizard.ViewModels.Pages;
    using System.Collections.Generic;

    public class PriredorNotificationsWindowViewModel : NotificationsWindowViewModel
    {
        private PriredorExportReportWizardDataSource _priredorDataSource;
        private PriredorTaskSummaryViewModel _priredorTaskSummaryGenerator;
        public PriredorNotificationsWindowViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode, bool includeParameters)
            : base(wizardDataSource, isInEditMode, includeParameters)
        {
            _priredorDataSource = wizardDataSource as PriredorExportReportWizardDataSource;
            _priredorTaskSummaryGenerator = new PriredorTaskSummaryViewModel(wizardDataSource);
        }

        public override IEnumerable<string> TaskSummarySource
        {
            get
            {
                // Every read rebuilds the list from the data source's current values.
                return _priredorTaskSummaryGenerator.priredorTaskSummary;
            }
        }
    }
}
