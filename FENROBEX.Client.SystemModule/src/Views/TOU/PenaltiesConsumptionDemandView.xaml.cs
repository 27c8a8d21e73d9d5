/*
 * Code-behind for a WPF user control that loads its XAML and then sets three captions to
 * translated labels, each followed by a colon.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// PenaltiesConsumptionDemandView.xaml 的交互逻辑
    /// </summary>
    public partial class PenaltiesConsumptionDemandView : UserControl
    {
        public PenaltiesConsumptionDemandView()
        {
            InitializeComponent();

            TariffBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Tariff", "Tariff") + ":";
            // The From and To captions reuse keys from the chart status messages, so changing
            // those translations also changes these labels.
            FromBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_From", "From") + ":";
            ToBlock.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_To", "To") + ":";
        }
    }
}
