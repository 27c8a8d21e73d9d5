using System.Windows;
using System.Windows.Controls;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Containers;
using FENROBEX.CommonUI.Comparers;
using FENROBEX.CommonUI.Helpers;
using FENROBEX.CommonUI;
using TelroLor;
using FENROBEX.Data.Configurations.Options.PQZMeasurements;
using DevExpress.Data.Filtering;
using FENROBEX.AddOn.Interfaces.Enums;
using DevExpress.Xpf.Editors;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Windows.Threading;
using FENROBEX.Data.Configurations.Single;
using FENROBEX.Customers;
using TelroLor.StringBuilders;
using TelroLor.DateTimeFormat;
using TelroLor.FormatEnums;
using FENROBEX.Data.Measurements.Comparers;
using FENROBEX.Data.PQZ_XML.PQZ3CommonReport;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.CustomControls.ParametersSelection
{
    /// <summary>
    /// Interaction logic for ComponentsTreeAndWorkspaceViewComtrade.xaml
    /// </summary>
    public partial class ComponentsTreeAndWorkspaceViewComtrade : UserControl
    {
        /// <summary>
        /// Code-behind only builds the XAML. The view's layout declares no bindings or handlers of
        /// its own.
        /// </summary>
        public ComponentsTreeAndWorkspaceViewComtrade()
        {
            InitializeComponent();
        }
    }
}
