/*
 * Holds one compliance result shown in a list row: its display name, its result status and the
 * full real-time compliance record. Only Status raises a change notification, so replacing the
 * name or the record shows in the UI only when it reads them again.
 */
using System.Collections.Generic;

using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Data.PowerQuality.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.List
{
    public class OverviewListComponentTreeItemCompliance : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private ComplianceResultEnum _status;

        public OverviewListComponentTreeItemCompliance(string displayName, ComplianceResultEnum result, ComplianceRealTimeStatus data)
        {
            this.ComplianceName = displayName;
            _status = result;
            this.ComplianceData = data;
        }

        public string ComplianceName { get; set; }

        public ComplianceResultEnum Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }
        public ComplianceRealTimeStatus ComplianceData { get; set; }


    }
}
