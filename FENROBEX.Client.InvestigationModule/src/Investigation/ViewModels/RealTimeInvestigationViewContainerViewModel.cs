/*
 * Wraps a single real-time investigation view in the shared container. It has no slave pane: its
 * master is a RealTimeInvestigationViewViewModel, which also becomes the selected view.
 */
using FENROBEX.Client.Investigation.Controllers;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Investigation.Enums;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class RealTimeInvestigationViewContainerViewModel : InvestigationViewContainerViewModelBase
    {
        public RealTimeInvestigationViewContainerViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, InvestigationViewDataSource viewDataSource, InvestigationViewModel investigationsViewsHolder, CreationMode mode)
            : base(eventAggregator, logger, investigationService, investigationDialogController, viewDataSource, investigationsViewsHolder, mode)
        {
            // The master must exist before SelectedView is assigned, because the setter selects
            // the view and possibly its first chart.
            MasterVM = new RealTimeInvestigationViewViewModel(eventAggregator, logger, investigationService, investigationDialogController, viewDataSource, investigationsViewsHolder, mode, this);
            if (viewDataSource != null)
                DisplayName = viewDataSource.DisplayName;
            // Because SelectedView is still null here, this assignment always goes through and
            // marks the master as selected.
            SelectedView = MasterVM;
        }

    }
}
