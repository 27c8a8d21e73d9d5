/*
 * Extends the investigation view data source with a feeder number; the time range, resolution and
 * display type pass unchanged to the base constructor.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.Data.Measurements;
using TelroLor;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Data
{
    public class BasedOnTemplateInvestigationViewDataSource : InvestigationViewDataSource
    {
        public BasedOnTemplateInvestigationViewDataSource(ViewDisplayType viewDsiplayType, PQZDateTime startTime, PQZDateTime endTime, SyncInterval resolution)
            : base(viewDsiplayType, startTime, endTime, resolution)
        {

        }

        /// <summary>
        /// The constructor does not set this, so it stays 0 until a caller assigns it.
        /// </summary>
        public uint Feeder { get; set; }
    }

}
