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
        /// The command is private, so a binding outside this class cannot reach it.
        /// </summary>
        private DelegateCommand SearchCommand { get; set; }
    }
}
