/*
 * Code-behind for a user control with no logic of its own, since everything it shows comes from
 * its XAML.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FENROBEX.Client.OverviewModule.Views.Overview
{
    /// <summary>
    /// Interaction logic for OverviewPlaceHolderView.xaml
    /// </summary>
    public partial class OverviewPlaceHolderView : UserControl
    {
        public OverviewPlaceHolderView()
        {
            InitializeComponent();
        }

        
    }
}
