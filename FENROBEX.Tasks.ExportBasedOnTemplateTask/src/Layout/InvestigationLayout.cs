/*
 * Holds an investigation's view layouts and tracks which view is selected by a 1-based index. The
 * selected provider itself is always the first in the list.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    class InvestigationLayout : IInvestigationLayoutProvider
    {
        private IEnumerable<IViewLayoutProvider> _viewsProvider;
        private ExportBasedOnTemplateTask _parent;
        /// <summary>
        /// 1-based index of the selected view; it is 1 until SelectView is called.
        /// </summary>
        private int viewIndex = 1;

        public InvestigationLayout(InvestigationDataSource investigationDataSource, IEnumerable<IViewLayoutProvider> viewsProvider, ExportBasedOnTemplateTask parent)
        {
            InvestigationDataSource = investigationDataSource;
            _viewsProvider = viewsProvider;
            _parent = parent;
        }

        public InvestigationDataSource InvestigationDataSource { get; private set; }

        /// <summary>
        /// Always returns the first view, whatever SelectView last chose. First throws on an empty
        /// sequence.
        /// </summary>
        public IViewLayoutProvider GetSelectedViewProvider()
        {
            return _viewsProvider.First();
        }

        /// <summary>
        /// Returns the index stored by the last SelectView call, whatever view is passed in.
        /// </summary>
        public int GetViewIndex(IViewLayoutProvider viewLayoutProvider)
        {
            return viewIndex;
        }

        public IEnumerable<IViewLayoutProvider> GetViewProviders()
        {
            return _viewsProvider;
        }

        /// <summary>
        /// Nothing is preloaded for any export type.
        /// </summary>
        public void PreloadData(ExportDataType exportType)
        {
        }

        public void SelectView(IViewLayoutProvider viewLayoutProvider)
        {
            // IndexOf gives -1 for a view that is not in the list, so the index becomes 0; the
            // second view in the list gives 2.
            viewIndex = _viewsProvider.ToList().IndexOf(viewLayoutProvider) + 1;
        }

        public object GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            return null;
        }
    }
}
