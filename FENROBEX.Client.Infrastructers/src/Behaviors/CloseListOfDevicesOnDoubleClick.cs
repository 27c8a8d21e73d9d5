/*
 * Connects a ListView of devices to the DeviceIPConfigurationParameterViewModel stored in its Tag.
 * Releasing Escape in the list calls CloseDeviceList(false). A double click marks the selected
 * PhysicalDeviceViewModule, if any, as selected and then calls CloseDeviceList(true). Nothing
 * happens when the Tag holds another type or is null.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using FENROBEX.Client.Infrastructers.ViewModels.Configuration;

    public class CloseListOfDevicesOnDoubleClick : Behavior<System.Windows.Controls.ListView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseDoubleClick += AssociatedObject_MouseDoubleClick;
            AssociatedObject.KeyUp += AssociatedObject_KeyUp;
        }

        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            if (AssociatedObject.Tag is DeviceIPConfigurationParameterViewModel)
            {
                DeviceIPConfigurationParameterViewModel deviceIPConfigurationParameterViewModel = AssociatedObject.Tag as DeviceIPConfigurationParameterViewModel;
                if (deviceIPConfigurationParameterViewModel != null)
                {
                    // Only Escape closes the list, passing false; other keys are ignored.
                    if (e.Key == Key.Escape)
                    {
                        deviceIPConfigurationParameterViewModel.CloseDeviceList(false);
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseDoubleClick -= AssociatedObject_MouseDoubleClick;
        }

        private void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject.Tag is DeviceIPConfigurationParameterViewModel)
            {
                DeviceIPConfigurationParameterViewModel deviceIPConfigurationParameterViewModel = AssociatedObject.Tag as DeviceIPConfigurationParameterViewModel;
                if (deviceIPConfigurationParameterViewModel != null)
                {
                    // IsSelected is set before CloseDeviceList(true), so the chosen device is
                    // already marked when the list closes. With no selected item, the list still
                    // closes with true.
                    if (AssociatedObject.SelectedItem is PhysicalDeviceViewModule physicalDeviceViewModelRef)
                    {
                        physicalDeviceViewModelRef.IsSelected = true;
                    }

                    deviceIPConfigurationParameterViewModel.CloseDeviceList(true);
                }
            }
        }
    }
}
