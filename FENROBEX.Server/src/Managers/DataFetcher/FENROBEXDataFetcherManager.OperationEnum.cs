/*
 * Declares a private enum, nested in the partial data-fetcher manager, that names six kinds of
 * work: fetching configurations, binary, historical, instant and event data, and connection
 * control.
 */
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        private enum FENROBEXDataFetcherManagerOperation 
        {
            FetchConfigurations,
            FetchBinaryData,
            FetchHistoricalData,
            FetchInstantData,
            FetchEvents,
            ConnectionControl
        };
    }
}
