/*
 * Code-behind for a WPF user control that loads its XAML and then sets one caption to a translated
 * label.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// ChargeTaxView.xaml 的交互逻辑
    /// </summary>
    public partial class ChargeTaxView : UserControl
    {
        public ChargeTaxView()
        {
            InitializeComponent();

            TariffBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Tariff", "Tariff") + ":";
        }
    }
}
