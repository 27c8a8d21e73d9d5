/*
 * Window for step templates whose code-behind only loads its markup; its data and behaviour come
 * from the XAML and whatever DataContext it is given.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;

namespace FENROBEX.Client.SystemModule.Views.Dialogs.TOU
{
    /// <summary>
    /// Interaction logic for StepsTemplates.xaml
    /// </summary>
    public partial class StepsTemplatesDialogView : DXWindow
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public StepsTemplatesDialogView()
        {
            InitializeComponent();

        }


    }
}
