/*
 * Wizard page for choosing the event-based export's parameters and sample rate. Init builds a
 * selection workspace from the components and tags already chosen in the shared wizard data source
 * and seeds it with the saved event rate. SaveData writes the rate and selection back, IsValid
 * decides whether the page can be left, and CleanUp discards the saved event selection.
 */
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using System.Collections.Generic;
using System.Windows.Controls;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels.Pages
{
    public class SelectEventParametersPageViewModelComtrade : SelectParametersPageViewModelComtrade
    {
        public SelectEventParametersPageViewModelComtrade(ExportComtradeWizardDataSource wizardDataSource,
            string displayName = null)
            : base(wizardDataSource, displayName)
        {
        }

        public override void CleanUp()
        {
            if (_wizardDataSource != null)
            {
                _wizardDataSource.EventBasedSelectedParameters = null;
            }
            base.CleanUp();
        }

        public override void SaveData()
        {
            if (_wizardDataSource != null)
            {
                // int.Parse throws on text that is not a whole number, so this step relies on
                // IsValid having accepted the rate first.
                _wizardDataSource.EventBasedSampleRate = int.Parse(CurrentWorkspace.ComtradeSampleRate);

                var parameters = CurrentWorkspace.GetSelectedParameters();
                // A new set replaces the earlier one, so parameters unselected since the last save
                // drop out, and the HashSet ignores duplicates.
                _wizardDataSource.EventBasedSelectedParameters = new HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>();
                foreach (var par in parameters)
                {
                    _wizardDataSource.EventBasedSelectedParameters.Add(par);
                }
            }
        }

        public override void Init(bool doWorkingInEditMode)
        {
            _dataSource = new SelectComponentsSelectedItemsDataSource(_wizardDataSource.SelectedComponents, _wizardDataSource.SelectedTags);
            var selectParametersViewModel = new SelectParametersViewModelComtrade(_wizardDialogController, _wizardDataSource);
            // In edit mode the saved event selection is passed in so the page reopens with it.
            // Otherwise the workspace gets only the rate and the tree components.
            if (doWorkingInEditMode)
            {
                selectParametersViewModel.Init(_wizardDataSource.EventBasedSampleRate, _wizardDataSource.SelectedTreeComponents,
                _wizardDataSource.EventBasedSelectedParameters);
            }
            else
            {
                selectParametersViewModel.Init(_wizardDataSource.EventBasedSampleRate, _wizardDataSource.SelectedTreeComponents);

            }
            CurrentWorkspace = selectParametersViewModel;
        }

        public override bool IsValid()
        {
            // Unlike the base check, this also needs at least one selected parameter. For example,
            // rate "2000" with nothing selected fails, while "2000" with one parameter passes.
            if (CurrentWorkspace != null &&
                CurrentWorkspace.GetSelectedParameters().Count > 0
                && CurrentWorkspace != null & int.TryParse(CurrentWorkspace.ComtradeSampleRate, out int num) && num > 0)
            {
                return true;
            }
            return false;
        }
    }
}
