/*
 * Confirmation window asking whether a named TOU configuration should be removed. The
 * parameterised constructor fills the message text, while the parameterless one leaves the text
 * block as the markup defines it.
 */
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Core;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.Views.Dialogs.TOU
{
    /// <summary>
    /// Interaction logic for RemoveTOUConfigurationDialog.xaml
    /// </summary>
    public partial class RemoveTOUConfigurationDialog : DXWindow
    {
        #region Life-cycle

        /// <summary>
        /// Constructor
        /// </summary>
        public RemoveTOUConfigurationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor which also accepts parameters
        /// </summary>
        public RemoveTOUConfigurationDialog(string confName)
        {
            // InitializeComponent has to run first so that removeConfText exists before its Text
            // is set.
            InitializeComponent();
            // The key is passed with an English fallback pattern whose {0} placeholder is filled
            // from confName, so the message names the configuration being removed.
            removeConfText.Text =
                TranslationManager.Instance.TranslateWithArgs(
                                      "System_TOU_RemoveConfiguration_Message",
                                      "Are you sure you want to remove the following TOU Configuration: '{0}'?",
                                      new string[] { confName });
        }

        #endregion
    }
}
