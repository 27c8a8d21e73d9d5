using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Event;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Scrollings;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Documents;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements.MeasurementParameter.SystemMapping;
using FENROBEX.PowerQuality;
using FENROBEX.Server.Data.Entities.Events;
using FENROBEX.Server.Data.Entities.PowerQuality.AggregatedEvents;
using FENROBEX.Server.Data.Entities.PowerQuality.AggregatedMeasurements;
using FENROBEX.Server.Data.Entities.PowerQuality.AggregatedSubEvents;
using FENROBEX.Server.Data.Entities.PowerQuality.Events;
using FENROBEX.Server.Data.Entities.PowerQuality.SubEvents;
using FENROBEX.Server.Data.Entities.PowerQuality.Transient;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// Tag tree item for the power-quality module; it adds nothing to the base class.
    /// </summary>
    public class PQTagTreeItemViewModel : TagTreeItemViewModel
    {
        public PQTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory,
            TreeViewModel tvm) : base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)
        {

        }
    }
}
