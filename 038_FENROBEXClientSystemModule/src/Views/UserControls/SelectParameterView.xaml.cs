using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Rms.CustomParameter;
using FENROBEX.Client.Infrastructers.ViewModels.Rms.CustomParameter.AggregatedParameter;
using FENROBEX.Client.Infrastructers.ViewModels.Rms.CustomParameter.FormulaBasedParameter;
using FENROBEX.Client.Infrastructers.ViewModels.Rms.CustomParameter.HarmonicParameter;
using FENROBEX.Client.Infrastructers.ViewModels.Rms.TOU;
using FENROBEX.Client.Infrastructers.ViewModels.Sorting;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.UserControls
{
    /// <summary>
    /// Lógica de interacción para SelectParameterView.xaml
    /// </summary>
    public partial class SelectParameterView : UserControl
    {
        public SelectParameterView()
        {
            // Picker behavior comes from XAML bindings; code-behind only builds the content.
            InitializeComponent();
        }        
    }
}
