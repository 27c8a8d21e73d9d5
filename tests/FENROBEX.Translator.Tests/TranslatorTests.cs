using System.Globalization;
using System.IO;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;
using Xunit;

namespace FENROBEX.Translator.Tests
{
    // One class: the tests share TranslationManager.Instance, so they must not run in parallel.
    public class TranslatorTests
    {
        private static XMLTranslationProvider CreateProvider(string languageCode)
        {
            // A messages folder with a German language, as the tasks keep it beside their assembly.
            string messages = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(messages, "de"));
            File.WriteAllText(Path.Combine(messages, "de", "Task.xml"),
                "<Messages><Message Id=\"Common_Task_TaskName\">Aufgabenname</Message>" +
                "<Message Id=\"Setup_UserType_Admin\">Verwalter</Message></Messages>");

            var defaults = TranslateUtils.LoadLanguageFromXMLString(
                "<Messages><Message Id=\"Common_Task_TaskName\">Task name</Message><!-- skipped --></Messages>");
            return new XMLTranslationProvider(defaults, languageCode, messages);
        }

        [Fact]
        public void TranslatesFromTheLoadedLanguageAndSwitches()
        {
            var provider = CreateProvider("en-US");
            TranslationManager.Instance.TranslationProvider = provider;

            Assert.Equal("Task name", TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Name"));
            Assert.Equal("Feeder", TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FeederName", "Feeder"));
            Assert.Equal("Common_Task_FeederName", TranslationManager.Instance.Translate("Common_Task_FeederName"));
            Assert.Contains(TranslationManager.Instance.Languages, c => c.Name == "de");

            // A task switches its existing provider by language code; de-DE falls back to the de folder.
            provider.CurrentLanguage = new CultureInfo("de-DE");
            Assert.Equal("Aufgabenname", TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Name"));
            Assert.Equal("Delete 'A'?", TranslationManager.Instance.TranslateWithArgs("Missing", "Delete '{0}'?", "A"));
        }

        [Fact]
        public void EnumDescriptionFollowsTheCurrentLanguage()
        {
            TranslationManager.Instance.TranslationProvider = CreateProvider("en");
            Assert.Equal("Admin", EnumHelper.Description(SecurityLevelType.Admin));

            TranslationManager.Instance.TranslationProvider.CurrentLanguage = new CultureInfo("de");
            Assert.Equal("Verwalter", SecurityLevelType.Admin.Description());
            Assert.Contains(EnumHelper.GetAllValuesAndDescriptions<SecurityLevelType>(),
                v => (SecurityLevelType)v.Value == SecurityLevelType.Admin && v.Description == "Verwalter");
        }

        [Fact]
        public void TaskDefaultsTakePrecedenceOverCommonMessages()
        {
            string assembly = typeof(TranslatorTests).Assembly.Location;
            var defaults = TranslateUtils.LoadDefaultLanguage(assembly, "Tests.Messages.Local.xml", assembly, "Tests.Messages.Common.xml");

            Assert.Equal("Report name", defaults["Common_Task_TaskName"]);
            Assert.Equal("Device name", defaults["Common_Task_DeviceName"]);
        }
    }
}
