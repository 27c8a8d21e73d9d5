/*
 * Lets an exporter walk an investigation's views, select a view and look up its index, preload
 * data for an export type, and fetch extra data synchronously, unlike the asynchronous chart
 * version.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Data.Investigation.DataSource;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Interface for all classed that feds data to export
    /// </summary>
    public interface IInvestigationLayoutProvider
    {
        InvestigationDataSource InvestigationDataSource { get; }
       
        IEnumerable<IViewLayoutProvider> GetViewProviders();

        void PreloadData(ExportDataType exportType);
        
        int GetViewIndex(IViewLayoutProvider viewLayoutProvider);
        
        void SelectView(IViewLayoutProvider viewLayoutProvider);
        
        IViewLayoutProvider GetSelectedViewProvider();

        object GetAdditionalData(ExportAdditionalDataType additionalDataType);
    }
}
