/*
 * Value holder for a device's address, its upgrade and update-config addresses and its unit type,
 * all strings; as a struct it is copied on assignment, so edits to a copy don't reach the
 * original.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Tasks.UnitMaintenanceTaskUI.ViewModels.Pages;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.Tasks.UnitMaintenanceTaskUI.Controllers;

namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.ViewModels
{
    public struct DeviceConfigurations
    {
        public string DeviceIP { get; set; }
        public string UpgradeIP { get; set; }
        public string UpdateConfigIP { get; set; }
        public string UnitType { get; set; }
    }
}
