/*
 * Wizard page for the periodic export's parameters and sample rate. Init, SaveData and CleanUp
 * follow the same flow as the event page but read and write the data source's periodic rate and
 * periodic selection. IsValid checks only the rate, so this page can be accepted with no
 * parameters selected.
 */
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using System.Collections.Generic;
using System.Windows.Controls;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels.Pages
{
    public class SelectPeriodicParametersPageViewModelComtrade : SelectParametersPageViewModelComtrade
    {
        public SelectPeriodicParametersPageViewModelComtrade(ExportComtradeWizardDataSource wizardDataSource,
            string displayName = null)
            : base(wizardDataSource, displayName)
        {

        }
        public override void CleanUp()
        {
            if (_wizardDataSource != null)
            {
                _wizardDataSource.PeriodicSelectedParameters = null;
            }
            base.CleanUp();
        }

        public override void SaveData()
        {
            if (_wizardDataSource != null)
            {
                // int.Parse throws on non-numeric text, so this step relies on IsValid having
                // accepted the rate.
                _wizardDataSource.PeriodicSampleRate = int.Parse(CurrentWorkspace.ComtradeSampleRate);

                var parameters = CurrentWorkspace.GetSelectedParameters();
                // A new set replaces the earlier selection, so parameters unselected since the
                // last save are not kept.
                _wizardDataSource.PeriodicSelectedParameters = new HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>();
                foreach (var par in parameters)
                {
                    _wizardDataSource.PeriodicSelectedParameters.Add(par);
                }
            }
        }

        public override void Init(bool doWorkingInEditMode)
        {
            _dataSource = new SelectComponentsSelectedItemsDataSource(_wizardDataSource.SelectedComponents, _wizardDataSource.SelectedTags);
            var selectParametersViewModel = new SelectParametersViewModelComtrade(_wizardDialogController, _wizardDataSource);
            // Edit mode hands over the saved periodic selection so it is preselected. A new task
            // starts with only the rate and the tree components.
            if (doWorkingInEditMode)
            {
                selectParametersViewModel.Init(_wizardDataSource.PeriodicSampleRate, _wizardDataSource.SelectedTreeComponents,
               _wizardDataSource.PeriodicSelectedParameters);
            }
            else
            {
                selectParametersViewModel.Init(_wizardDataSource.PeriodicSampleRate, _wizardDataSource.SelectedTreeComponents);
            }
            CurrentWorkspace = selectParametersViewModel;
        }

        public override bool IsValid()
        {

            // For example, "1000" passes, while "0" or "1k" keeps the page invalid.
            if (int.TryParse(CurrentWorkspace.ComtradeSampleRate, out int num) && num > 0)
            {
                return true;
            }
            return false;
        }
    }
}
