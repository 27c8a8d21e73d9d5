/*
 * Code-behind for a WPF user control. After loading its XAML, it fills two caption text blocks
 * with translated labels, and each label ends with a colon.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// ChargeConsumptionView.xaml 的交互逻辑
    /// </summary>
    public partial class ChargeConsumptionView : UserControl
    {
        public ChargeConsumptionView()
        {
            InitializeComponent();

            // The colon is added after translation, so translated strings for these keys should
            // not include one.
            SeasontBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Season", "Seasons") + ":";
            SpecialBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SpetcialDay", "Spetcial days") + ":";
        }
    }
}
