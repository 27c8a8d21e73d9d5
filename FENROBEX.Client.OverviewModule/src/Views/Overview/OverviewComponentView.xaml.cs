/*
 * User control that exposes a settable CustomizedGMapControl reference alongside its XAML content.
 */
using FENROBEX.Client.OverviewModule.Controls;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.Views.Overview
{
    public partial class OverviewComponentView : UserControl
    {
        public OverviewComponentView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Plain auto-property that stays null until a caller assigns it.
        /// </summary>
        public CustomizedGMapControl MapParent
        {
            get;
            set;
        }
    }
}
