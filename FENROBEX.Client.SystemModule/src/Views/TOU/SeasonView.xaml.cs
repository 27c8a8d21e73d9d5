/*
 * Fills the name, start day and end day labels of a season view after its XAML loads. Each text
 * comes from TranslationManager by key, with the given English text as default, and has a colon
 * appended.
 */
using FENROBEX.Translator;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// Interaction logic for SeasonView.xaml
    /// </summary>
    public partial class SeasonView : UserControl
    {
        public SeasonView()
        {
            InitializeComponent();
            LabelName.Content = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Name", "Name") + ":";
            LabelStartDate.Content = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_StartDay", "Start Day") + ":";
            LabelEndDate.Content = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_EndDay", "End Day") + ":";
        }
    }
}
