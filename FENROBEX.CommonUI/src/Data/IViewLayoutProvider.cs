/*
 * Contract for an exportable view that exposes its data source and the charts it contains.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Data.Investigation.DataSource;
using FENROBEX.Data;

namespace FENROBEX.CommonUI.Data
{
    public interface IViewLayoutProvider : IImageProvider
    {
        InvestigationViewDataSource ViewDataSource { get; }

        IEnumerable<IChartLayoutProvider> GetChartProviders();
    }
}
