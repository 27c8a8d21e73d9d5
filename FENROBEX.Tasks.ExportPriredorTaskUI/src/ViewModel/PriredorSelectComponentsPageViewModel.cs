namespace FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel
{
    using Data;
    using CommonUI.ExportWizard.ViewModels;
    using CommonUI.ExportWizard.ViewModels.Pages;
    using CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;

    ///<summary>
    /// View Model class for the select components page when Export Priredor task is created.
    /// </summary>
    public class PriredorSelectComponentsPageViewModel : SelectComponentsPageViewModel
    {
        private ExportWizardDataSource _wizardDataSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriredorSelectComponentsPageViewModel"/> class.
        /// </summary>
        /// <param name="wizardDataSource">The wizard data source.</param>
        /// <param name="isInEditMode">if set to <c>true</c> [is in edit mode].</param>
        /// <param name="disableMultyselection">if set to <c>true</c> [disable multyselection].</param>
        public PriredorSelectComponentsPageViewModel(ExportWizardDataSource wizardDataSource
            , bool isInEditMode, bool disableMultyselection = false)
            : base(wizardDataSource, isInEditMode, disableMultyselection)
        {
            _wizardDataSource = wizardDataSource;
        }

      

        public override void SaveData()
        {
            // Does nothing, not even base.SaveData, when no wizard data source was supplied.
            if (_wizardDataSource != null)
            {
                //Saving selected component 
                PriredorComponentsGroupViewModel selection = this.CurrentWorkspace as PriredorComponentsGroupViewModel;
                PriredorExportReportWizardDataSource priredorWizardDataSource = _wizardDataSource as PriredorExportReportWizardDataSource;
                // Stored as a (component id, feeder id) pair, the same key used to look the
                // component up again in edit mode and in the summary.
                priredorWizardDataSource.BeforeComponent = new System.Tuple<System.Guid, uint>(selection.Before_Component.CompID, selection.Before_Component.FeederID);
                priredorWizardDataSource.AfterComponent = new System.Tuple<System.Guid, uint>(selection.After_Component.CompID, selection.After_Component.FeederID);

                // Runs after the before/after pair is written, so base saving sees the pair
                // already stored.
                base.SaveData();
            }
        }
    }
}
