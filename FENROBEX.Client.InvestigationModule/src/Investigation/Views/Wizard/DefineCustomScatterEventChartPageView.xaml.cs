/*
 * Code-behind for a WPF wizard page user control that only builds the content declared in its
 * markup and keeps no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for DefineCustomScatterEventChartPageView.xaml
    /// </summary>
    public partial class DefineCustomScatterEventChartPageView : UserControl
    {
        public DefineCustomScatterEventChartPageView()
        {
            // Creates the page's declared elements; nothing may touch them before this.
            InitializeComponent();
        }//DefineCustomScatterEventChartPageView

    } //DefineCustomScatterEventChartPageView
} //Namespace
