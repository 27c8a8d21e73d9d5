using FENROBEX.Server.Common;
using Xunit;

namespace FENROBEX.ServerCommon.Tests
{
    public class LanguagePackTests
    {
        const string English = "<Messages><Message Id=\"General_Hours\">hours</Message><Message Id=\"Job_Started\">Job {0} started</Message><Message Id=\"Only_English\">English text</Message></Messages>";
        const string French = "<Messages><!-- translated --><Message Id=\"General_Hours\">heures</Message><Message Id=\"Job_Started\">Tâche {0} lancée</Message></Messages>";

        [Fact]
        public void LoadedLanguageAnswersAndFallsBackToEnglishThenToTheId()
        {
            LanguagePack pack = LanguagePack.Instance;
            pack.InitializeLanguage(English, LanguagePack.Language.English);
            pack.InitializeLanguage(French, LanguagePack.Language.French);
            pack.SetDefaultLanguage(LanguagePack.Language.French);
            try
            {
                Assert.Equal("heures", pack.Translate("General_Hours"));
                Assert.Equal("Tâche 42 lancée", pack.Translate("Job_Started", 42));
                Assert.Equal("English text", pack.Translate("Only_English"));
                Assert.Equal("Unknown_Id", pack.Translate("Unknown_Id"));
                Assert.Equal("Only_English", pack.Translate("Only_English", LanguagePack.Language.French));
                Assert.Equal("1.5 heures", pack.RemainingTime(System.TimeSpan.FromMinutes(90)));
            }
            finally
            {
                pack.SetDefaultLanguage(LanguagePack.Language.English);
            }
        }

        [Fact]
        public void AnXmlWithAnotherRootLeavesTheLoadedLanguageInPlace()
        {
            LanguagePack pack = LanguagePack.Instance;
            pack.InitializeLanguage("<Messages><Message Id=\"Greeting\">Hola</Message></Messages>", LanguagePack.Language.Spanish);
            pack.InitializeLanguage("<Strings><Message Id=\"Greeting\">Adios</Message></Strings>", LanguagePack.Language.Spanish);

            Assert.Equal("Hola", pack.Translate("Greeting", LanguagePack.Language.Spanish));
        }
    }
}
