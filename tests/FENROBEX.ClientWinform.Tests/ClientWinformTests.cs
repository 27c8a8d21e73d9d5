using System.IO;
using System.Reflection;
using System.Windows.Forms;

using FENROBEX.Client.Winform;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Server.Common;

using Xunit;

namespace FENROBEX.ClientWinform.Tests
{
    // The Windows Forms client (119) under Xvfb: its language files and its main window.
    public class ClientWinformTests
    {
        private static string ReadLanguageFile(string lang)
        {
            Assembly client = typeof(frmMain).Assembly;
            using (Stream stream = client.GetManifestResourceStream("FENROBEX.Client.Winform.Messages." + lang + ".FENROBEXClient.xml"))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void LanguageFilesTranslateTheConnectDialogAndTheSelectedLanguageWins()
        {
            // As Program.Main loads them: English as the default, then the other languages.
            LanguagePack.Instance.InitializeLanguage(ReadLanguageFile("en"), LanguagePack.Language.English);
            LanguagePack.Instance.SetDefaultLanguage(LanguagePack.Language.English);
            using (frmConnectToServer form = new frmConnectToServer())
            {
                form.LoadLanguage();
                Assert.Equal("Connect To Server", form.Text);
            }

            // The French file (English until translated) loads; a French text then replaces the English one.
            LanguagePack.Instance.InitializeLanguage(ReadLanguageFile("fr"), LanguagePack.Language.French);
            LanguagePack.Instance.InitializeLanguage("<Messages><Message Id=\"Server_ConnectToServer_Title\">Connexion au serveur</Message></Messages>", LanguagePack.Language.French);
            LanguagePack.Instance.SetDefaultLanguage(LanguagePack.Language.French);
            try
            {
                using (frmConnectToServer form = new frmConnectToServer())
                {
                    form.LoadLanguage();
                    Assert.Equal("Connexion au serveur", form.Text);
                    // Texts French lacks come from English.
                    Assert.Equal("Connect", LanguagePack.Instance.Translate("Server_ConnectToServer_Cmd_Connect"));
                }
            }
            finally
            {
                LanguagePack.Instance.SetDefaultLanguage(LanguagePack.Language.English);
            }
        }

        [Fact]
        public void MainWindowBuildsFromItsDesignerAndResources()
        {
            using (frmMain form = new frmMain())
            {
                form.Show();
                Application.DoEvents();
                Assert.NotNull(form.Icon);
                Assert.True(form.Ribbon.Pages.Count >= 2);
                form.Close();
            }
        }
    }
}
