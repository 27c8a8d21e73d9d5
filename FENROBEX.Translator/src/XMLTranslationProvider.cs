using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace FENROBEX.Translator
{
    /// <summary>
    /// Translations read from language XML files (root Messages, one Message element with an Id
    /// attribute per text, as LanguagePack reads them). The default entries come from the embedded
    /// XML of the program; the other languages from the messages folder, one sub folder per
    /// language code (Messages\de\*.xml, Messages\sv-SE\*.xml ...).
    /// </summary>
    public class XMLTranslationProvider
    {
        #region Members
        private const string DEFAULT_MESSAGES_DIRECTORY = "Messages";

        private readonly Dictionary<string, string> _defaultLanguage;
        private readonly string _messagesDirectoryPath;
        private Dictionary<string, string> _currentLanguageEntries = new Dictionary<string, string>();
        private CultureInfo _currentLanguage;
        #endregion

        #region Constructors
        /// <summary>
        /// The messages folder is "Messages" beside the program.
        /// </summary>
        public XMLTranslationProvider(Dictionary<string, string> defaultLanguage, string languageCode)
            : this(defaultLanguage, languageCode, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DEFAULT_MESSAGES_DIRECTORY))
        {
        }

        /// <summary>
        /// A null or empty languageCode means the thread's UI culture.
        /// </summary>
        public XMLTranslationProvider(Dictionary<string, string> defaultLanguage, string languageCode, string messagesDirectoryPath)
        {
            _defaultLanguage = defaultLanguage ?? new Dictionary<string, string>();
            _messagesDirectoryPath = messagesDirectoryPath;
            CurrentLanguage = string.IsNullOrEmpty(languageCode) ? Thread.CurrentThread.CurrentUICulture : new CultureInfo(languageCode);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting it loads the messages of that language: those of its own folder, else of the
        /// nearest parent culture's folder (fr-FR uses Messages\fr). A language without a folder
        /// answers with the default entries.
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                Dictionary<string, string> entries = new Dictionary<string, string>();
                for (CultureInfo culture = value; !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
                {
                    string languageDirectory = Path.Combine(_messagesDirectoryPath ?? string.Empty, culture.Name);
                    if (Directory.Exists(languageDirectory))
                    {
                        foreach (string file in Directory.GetFiles(languageDirectory, "*.xml"))
                        {
                            foreach (KeyValuePair<string, string> entry in TranslateUtils.LoadLanguageFromXMLString(File.ReadAllText(file)))
                            {
                                entries[entry.Key] = entry.Value;
                            }
                        }
                        break;
                    }
                }

                _currentLanguageEntries = entries;
                _currentLanguage = value;
            }
        }

        /// <summary>
        /// One culture per sub folder of the messages folder whose name is a language code.
        /// </summary>
        public IEnumerable<CultureInfo> Languages
        {
            get
            {
                List<CultureInfo> languages = new List<CultureInfo>();
                if (_messagesDirectoryPath != null && Directory.Exists(_messagesDirectoryPath))
                {
                    foreach (string directory in Directory.GetDirectories(_messagesDirectoryPath))
                    {
                        try
                        {
                            languages.Add(new CultureInfo(Path.GetFileName(directory)));
                        }
                        catch (CultureNotFoundException)
                        {
                        }
                    }
                }
                return languages;
            }
        }
        #endregion

        #region Translate Functions
        /// <summary>
        /// Lookup order is the current language, then the default entries, then defaultValue.
        /// </summary>
        public string TranslateOrSetDefault(string key, string defaultValue)
        {
            string result;
            if (key != null && (_currentLanguageEntries.TryGetValue(key, out result) || _defaultLanguage.TryGetValue(key, out result)))
            {
                return result;
            }
            return defaultValue;
        }
        #endregion
    }
}
