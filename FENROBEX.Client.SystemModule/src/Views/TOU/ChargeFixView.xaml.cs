/*
 * Code-behind for a WPF user control that loads its XAML and then sets one caption to a translated
 * label.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// ChargeFixView.xaml 的交互逻辑
    /// </summary>
    public partial class ChargeFixView : UserControl
    {
        public ChargeFixView()
        {
            InitializeComponent();

            // The colon is added outside the translation, so the translated text stays a bare
            // word.
            TariffBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Tariff", "Tariff") + ":";
        }
    }
}
