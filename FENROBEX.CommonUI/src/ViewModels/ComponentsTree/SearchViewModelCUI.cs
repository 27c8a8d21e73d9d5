/*
 * Pairs a bindable search text with a Prism command that runs the search callback passed in by the
 * owner.
 */
using Microsoft.Practices.Prism.Commands;
using System;

namespace FENROBEX.CommonUI.ViewModels.ComponentsTree
{
    public class SearchViewModelCUI
    {
        public SearchViewModelCUI(Action search)
        {
            SearchCommand = new DelegateCommand(search);
        }

        public string SearchCriteria { get; set; }
        public DelegateCommand SearchCommand { get; private set; }
    }
}
