/*
 * Process-wide translation table that maps string IDs to texts, with one dictionary per language.
 * Dictionaries are loaded from a Messages XML document, or supplied ready-made as the Custom
 * language. SetDefaultLanguage picks the dictionary that Translate reads first, with fallback to
 * English and then to the ID itself. Instance creation and loading share one lock.
 * SetDefaultLanguage must run after the default language's dictionary is loaded, because it copies
 * the dictionary reference at that moment.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace FENROBEX.Server.Common
{
    /// <summary>
    /// Singleton class
    /// </summary>
    public class LanguagePack
    {
        #region Members
        /// <summary>
        /// Values run from English = 1 to OriginalDebug = 14, then Custom = 9000 and DesignLanguage
        /// = 9001. The dictionary-based InitializeLanguage always stores under Custom.
        /// </summary>
        public enum Language
        {
            English=1,
            French,
            Spanish,
            German,
            Russian,
            Swedish,
            ChineseSimplified,
            Japanese,
            Hebrew,
            Polish,
            Bulgarian,
            ChineseTraditional,
            Portuguese,
            OriginalDebug,
            Custom=9000,
            // Names the server and other parts use.
            DesignLanguage = 9001
        }

        private const Language DEFAULT_LANGUAGE = Language.English;
        #endregion

        #region Apply Singleton
        private static LanguagePack _Instance = null;
        private static object _InstanceLock = new object();

        private LanguagePack() : this(DEFAULT_LANGUAGE)
        {
        }

        private LanguagePack(Language SelectedLanguage)
        {
            _DefaultLanguage = SelectedLanguage;
            _Languages = new Dictionary<Language, Dictionary<String, String>>();
        }

        public static LanguagePack Instance
        {
            get{
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if(_Instance == null)
                {
                    lock (_InstanceLock)
                    {
                        if(_Instance == null)
                        {
                            _Instance = new LanguagePack();
                        }
                    }
                }
                return _Instance;
            }
        }
        #endregion

        #region Private Members
        private Language _DefaultLanguage;
        /// <summary>
        /// Set only by SetDefaultLanguage and null until then. While it is null, every Translate
        /// lookup throws internally and returns the ID, which skips the English fallback as well.
        /// </summary>
        private Dictionary<string, string> _DefaultLanguageDictionay;
        private Dictionary<Language, Dictionary<String, String>> _Languages;
        #endregion

        #region Translate Functions
        /// <summary>
        /// Lookup order is the default dictionary, then English when the default is another
        /// language, then the ID unchanged. If English was never loaded, its indexer throws and the
        /// catch returns the ID.
        /// </summary>
        public string Translate(String StringID)
        {
            try
            {
                string result;
                // Check if there is a dictionary for the default language
                if (_DefaultLanguageDictionay.TryGetValue(StringID, out result))
                {
                    return result;
                }

                // Check if the default languasge is also the English language and if not try to get it from English
                if (_DefaultLanguage != Language.English)
                {
                    if (_Languages[Language.English].TryGetValue(StringID, out result))
                    {
                        return result;
                    }
                }
                return StringID.ToString();
            }
            catch
            {
                return StringID.ToString();
            }
            
        }

        /// <summary>
        /// Formats the translated text with Params. If the placeholders do not fit the arguments,
        /// for example "{1}" with one argument, the raw ID comes back untranslated and unformatted.
        /// </summary>
        public string Translate(String StringID, params object[] Params)
        {
            try
            {
                return string.Format(Translate(StringID), Params);
            }
            catch (FormatException)
            {
                return StringID.ToString();
            }
        }

        /// <summary>
        /// Reads only the given language, with no English fallback; a language that was never
        /// loaded returns the ID.
        /// </summary>
        public string Translate(String StringID, Language Lang)
        {
            try
            {
                Dictionary<string, string> Dict = _Languages[Lang];
                string result;
                if(Dict.TryGetValue(StringID, out result))
                {
                    return result;
                }
                return StringID.ToString();

            }
            catch
            {
                return StringID.ToString();
            }
        }
        #endregion

        #region Load Languages
        /// <summary>
        /// Parses the XML and replaces the whole dictionary for Lang. A root other than Messages
        /// returns without any change, and child elements other than Message are skipped. A
        /// repeated Id keeps the last text. A Message without an Id attribute, or malformed XML,
        /// surfaces as an Exception naming the language, with the cause inside.
        /// </summary>
        public void InitializeLanguage(string XmlString, Language Lang)
        {
            try
            {
                lock (_InstanceLock)
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.LoadXml(XmlString);
                    XmlElement elmRoot = xDoc.DocumentElement;
                    if (elmRoot.Name != "Messages")
                    {
                        return;
                    }

                    XmlNode xNode = elmRoot.FirstChild;
                    Dictionary<string, string> Dict = new Dictionary<string, string>();
                    while (xNode != null)
                    {
                        if (xNode.Name == "Message")
                        {
                            string ID = xNode.Attributes["Id"].Value;
                            string Message = xNode.InnerText;
                            Dict[ID] = Message;
                        }
                        xNode = xNode.NextSibling;
                    }

                    // Stored under Lang only. If Lang is the current default, Translate keeps
                    // reading the old dictionary until SetDefaultLanguage is called again.
                    _Languages[Lang] = Dict;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error loading language {0}", Lang), ex);
            }
        }

        public void InitializeLanguage(Dictionary<string, string> LangDict)
        {
            lock (_InstanceLock)
            {
                try
                {
                    // Stores the caller's dictionary itself, so later changes the caller makes to
                    // it show up in translations.
                    _Languages[Language.Custom] = LangDict;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error loading language " + Language.Custom.ToString(), ex);
                }
            }
        }


        public void ClearLanguage(Language Lang)
        {
            _Languages.Remove(Lang);
        }

        /// <summary>
        /// The language is always recorded, but the dictionary switches only when one is loaded for
        /// it. Otherwise Translate keeps using the previous dictionary, or none.
        /// </summary>
        public void SetDefaultLanguage(Language Lang)
        {
            this._DefaultLanguage = Lang;
            if (_Languages.ContainsKey(Lang))
            {
                this._DefaultLanguageDictionay = _Languages[Lang];
            }
        }

        #endregion

        #region Static Properties
        public List<Language> GetLoadedLanguages
        {
            get
            {
                return new List<Language>(_Languages.Keys);
            }
        }
        public Language GetDefaultLanguage
        {
            get
            {
                return _Instance._DefaultLanguage;
            }
        }
        #endregion


        #region BZ 39510 Process durations

        /// <summary>
        /// Picks one unit and formats with invariant digits. Over 1.25 days gives days to one
        /// decimal (2 days gives "2.0"), and over 1 hour gives hours (30 hours, exactly 1.25 days,
        /// gives "30.0"). Over 1.25 minutes gives whole minutes (100 s gives "2"); anything else
        /// gives whole seconds (60 s gives "60").
        /// </summary>
        public string RemainingTime(TimeSpan Duration)
        {
            string durationString = "";
            if (Duration.TotalDays > 1.25)
            {
                durationString = Duration.TotalDays.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + " " + Translate("General_Days");
            }
            else if (Duration.TotalHours > 1)
            {
                durationString = Duration.TotalHours.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + " " + Translate("General_Hours");
            }
            else if ((Duration.TotalMinutes > 1.25) )
            {
                durationString = Duration.TotalMinutes.ToString("F0", System.Globalization.CultureInfo.InvariantCulture) + " " + Translate("General_Minutes");
            }
            else
            {
                durationString = Duration.TotalSeconds.ToString("F0", System.Globalization.CultureInfo.InvariantCulture) + " " + Translate("General_Seconds");
            }
            return durationString;
        }
        #endregion
    }
}
