/*
 * Exposes one investigation view data source together with its chart layout providers. Image
 * rendering is refused.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Data;
using System;
using System.Collections.Generic;
using System.IO;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    internal class ViewLayout : IViewLayoutProvider, IImageProvider
    {
        /// <summary>
        /// This holds the same enumerable passed to the constructor, not a copy, so a lazy sequence
        /// is re-evaluated on each enumeration.
        /// </summary>
        IEnumerable<IChartLayoutProvider> _chartsProvider;
        public ViewLayout(InvestigationViewDataSource viewData, IEnumerable<IChartLayoutProvider> chartsProvider)
        {
            ViewDataSource = viewData;
            _chartsProvider = chartsProvider;
        }

        public InvestigationViewDataSource ViewDataSource { get; private set; }

        public IEnumerable<IChartLayoutProvider> GetChartProviders()
        {
            return _chartsProvider;
        }
        /// <summary>
        /// Always throws NotSupportedException, whatever the arguments, so this layout cannot
        /// supply images through IImageProvider.
        /// </summary>
        public void GetImage(Stream stream, int? width = default(int?), int? height = default(int?), int? imageNumber = default(int?))
        {
            throw new NotSupportedException();
        }
    }
}
