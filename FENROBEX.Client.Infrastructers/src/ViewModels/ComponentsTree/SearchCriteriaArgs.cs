/*
 * Carries a search text as event data; it is set by the constructor and stays writable.
 */
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class SearchCriteriaArgs : EventArgs
    {
        public string SearchCriteria { get; set; }
        public SearchCriteriaArgs(string criteria)
        {
            SearchCriteria = criteria;
        }
    }
}
