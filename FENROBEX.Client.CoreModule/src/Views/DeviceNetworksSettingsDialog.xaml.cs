/*
 * Code-behind for a DevExpress settings window that builds its XAML-defined layout; it declares no
 * event handlers or state of its own.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.CoreModule.Views
{
    /// <summary>
    /// DeviceNetworksSettingsDialogy.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceNetworksSettingsDialog : DXWindow
    {
        public DeviceNetworksSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
