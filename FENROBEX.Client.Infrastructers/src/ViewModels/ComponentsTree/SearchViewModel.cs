using Microsoft.Practices.Prism.Commands;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class SearchViewModel
    {
        public SearchViewModel(Action search)
        {
            SearchCommand = new DelegateCommand(search);
        }
        public string SearchCriteria { get; set; }
        /// <summary>
        /// The command is public, so a binding outside this class can reach it.
        /// </summary>
        public DelegateCommand SearchCommand { get; private set; }
    }
}
