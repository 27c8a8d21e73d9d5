/*
 * A home screen view model that adds no investigation logic of its own; it forwards both the
 * add-investigation command and file-based creation to the MainInvestigationViewModel given to its
 * constructor.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class HomeInvestigationViewModel : InvestigationViewModelBase
    {
        private readonly MainInvestigationViewModel _mainInvestigationViewModel;

        public HomeInvestigationViewModel(MainInvestigationViewModel mainInvestigationViewModel)
        {
            _mainInvestigationViewModel = mainInvestigationViewModel;
            DisplayName = "Home";
        }
        /// <summary>
        /// Read from the main view model on every access, so bindings get that view model's current
        /// command instance.
        /// </summary>
        public DelegateCommand AddNewInvestigationCommand => _mainInvestigationViewModel.AddNewInvestigationCommand;
        public void CreateInvestigation(IEnumerable<string> files)
        {
            _mainInvestigationViewModel.AddNewInvestigation(files);
        }
    }
}
