/*
 * Represents one compliance row of the Overview widget: a component's compliance on one network
 * and feeder, with the start and end of that state. Network, Feeder and ComplianceCode can be set
 * only in the constructor, so those parts of the container key stay fixed. ComplianceName is also
 * part of that key, but it stays publicly settable.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.OverviewModule.ViewModels.PQ;
using FENROBEX.Data;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    public class ComponentComplianceViewModel : PQComponentBase
    {
        public ComponentComplianceViewModel(ServerCompositeKey key, Guid id, string componentName, string complianceName, uint network, uint feeder,PQZDateTime startDate,PQZDateTime endDate, string complianceCode)
            : base(key, id, componentName)
        {
            this.Network = network;
            this.Feeder = feeder;
            this.ComplianceName = complianceName;
            this.ComponentName = componentName;
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.ComplianceCode = complianceCode;
        }        

        public string ComplianceName { get; set; }      
        public PQZDateTime StartDate { get; set; }
        public PQZDateTime EndDate { get; set; }

        /// <summary>
        /// Refreshes only StartDate from a realtime status and raises notification for it. The
        /// other setters raise none.
        /// </summary>
        public void Assign(ComplianceRealTimeStatus status)
        {           
            StartDate = status.UTCStartDateTime;
            RaisePropertyChanged(nameof(StartDate));            
        }

        public uint Network { get; private set; }
        public uint Feeder { get; private set; }
        public string ComplianceCode { get; private set; }
    }
}
