/*
 * Code-behind for a WPF user control that loads its XAML and then gives one caption a translated
 * label.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// ChargeSeasonsView.xaml 的交互逻辑
    /// </summary>
    public partial class ChargeSeasonsView : UserControl
    {
        public ChargeSeasonsView()
        {
            InitializeComponent();

            // The caption text is set here in code, which replaces whatever the markup holds for
            // this block.
            WeekStructureBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("System_TOU_WeekStructure", "Week Structure") + ":";
        }
    }
}
