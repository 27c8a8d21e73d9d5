/*
 * Carries the three notification settings between the configs page's InitData and SaveData, on top
 * of ExportDataWizardDataSource. It adds no summary parameters: CreateSummaryParametersList
 * returns an empty list and IsNoParametersSelected always returns true.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using System.AddIn;
using System.AddIn.Pipeline;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTaskUI.ViewModels
{
    public class ExportDANotificationsWizardDataSource : ExportDataWizardDataSource
    {
        public long DurationToCheckOfDataInHourse { get; set; }
        public float ThresholdOfBinaryInDB        { get; set; }
        public float DurationToCheckLastBinaryTimeInHourse { get; set; }
        
        public ExportDANotificationsWizardDataSource() : base(false) { }

        public override IEnumerable<string> CreateSummaryParametersList()
        {

            var parameters = new List<string>();
            return parameters;
        }
        public override bool IsNoParametersSelected() { return true; }
    }
}
