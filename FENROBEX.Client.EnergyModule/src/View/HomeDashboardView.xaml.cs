/*
 * Code-behind for the home dashboard control. The constructor only loads the XAML, and all layout
 * and behavior are declared in markup.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.EnergyModule.View
{
    /// <summary>
    /// Interaction logic for HomeDashboardView.xaml.
    /// </summary>
    public partial class HomeDashboardView : UserControl
    {
        public HomeDashboardView()
        {
            InitializeComponent();
        }
    }
}
