using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace FENROBEX.Translator
{
    /// <summary>
    /// Singleton through which the whole program translates. The client and each task put an
    /// XMLTranslationProvider in TranslationProvider; until then every call answers with the
    /// default text the caller gives.
    /// </summary>
    public class TranslationManager
    {
        #region Apply Singleton
        private static readonly TranslationManager _instance = new TranslationManager();

        private TranslationManager()
        {
        }

        public static TranslationManager Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Replaced whole by the client at start and by each task when it loads its language.
        /// </summary>
        public XMLTranslationProvider TranslationProvider { get; set; }

        /// <summary>
        /// The provider's language, or the thread's UI culture when no provider is set.
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            get
            {
                XMLTranslationProvider provider = TranslationProvider;
                return provider != null ? provider.CurrentLanguage : Thread.CurrentThread.CurrentUICulture;
            }
        }

        /// <summary>
        /// The languages the provider has messages for; empty when no provider is set.
        /// </summary>
        public IEnumerable<CultureInfo> Languages
        {
            get
            {
                XMLTranslationProvider provider = TranslationProvider;
                return provider != null ? provider.Languages : Enumerable.Empty<CultureInfo>();
            }
        }
        #endregion

        #region Translate Functions
        /// <summary>
        /// The text of the key in the current language (or the default language entries); when
        /// neither holds the key, defaultValue, which may be null.
        /// </summary>
        public string TranslateOrSetDefault(string key, string defaultValue)
        {
            XMLTranslationProvider provider = TranslationProvider;
            if (provider == null)
            {
                return defaultValue;
            }
            return provider.TranslateOrSetDefault(key, defaultValue);
        }

        /// <summary>
        /// Like TranslateOrSetDefault, but never null: without a default the key itself is given
        /// back, so callers can display it.
        /// </summary>
        public string Translate(string key, string defaultValue = null)
        {
            return TranslateOrSetDefault(key, defaultValue ?? key);
        }

        /// <summary>
        /// The translated text is a composite format string filled with args ({0}, {1}...).
        /// </summary>
        public string TranslateWithArgs(string key, string defaultValue, params object[] args)
        {
            return string.Format(TranslateOrSetDefault(key, defaultValue), args);
        }
        #endregion
    }
}
