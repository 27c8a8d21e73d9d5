/*
 * Wraps a PhysicalDevice as a selectable list item. Its name, IP address, serial number, firmware
 * and device type are copied once in the constructor, so later changes to the device do not show
 * here.
 */
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Device;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class PhysicalDeviceViewModule : SelectableItem
    {
        public PhysicalDeviceViewModule(PhysicalDevice device) : base("", true, false)
        {
            Name = device.Name;
            IPAddress = device.IP;
            SerialNumber = device.SerialNumber;
            Firmware = device.Firmware;
            DeviceType = device.DeviceType;
        }

        public string Name { get; set; }
        public string IPAddress { get; set; }
        public string SerialNumber { get; set; }
        public string Firmware { get; set; }
        public string DeviceType { get; set; }

        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raises SelectionChanged with this item as sender and null event arguments whenever the
        /// base reports an IsSelected change.
        /// </summary>
        protected override void OnIsSelectedChangeHandler()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, null);
            }
        }
    }
}
