using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace FENROBEX.Translator
{
    /// <summary>
    /// Reads the language XML that the programs embed or keep in their messages folders.
    /// </summary>
    public static class TranslateUtils
    {
        /// <summary>
        /// Expects a root named Messages whose Message children carry an Id attribute; the text is
        /// the element's inner text. Any other root gives an empty dictionary. Duplicate Ids keep
        /// the last text, and nodes other than Message are skipped.
        /// </summary>
        public static Dictionary<string, string> LoadLanguageFromXMLString(string xml)
        {
            Dictionary<string, string> language = new Dictionary<string, string>();
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(xml);
            XmlElement elmRoot = xDoc.DocumentElement;
            if (elmRoot.Name != "Messages")
            {
                return language;
            }

            foreach (XmlNode xNode in elmRoot.ChildNodes)
            {
                if (xNode.Name == "Message")
                {
                    language[xNode.Attributes["Id"].Value] = xNode.InnerText;
                }
            }
            return language;
        }

        /// <summary>
        /// The default entries of a program: the local (task) messages embedded in the local
        /// assembly, then the common messages embedded in the common assembly. Local texts take
        /// precedence. A source that can't be read is left out.
        /// </summary>
        public static Dictionary<string, string> LoadDefaultLanguage(string localAssemblyPath, string localResourcePath, string commonAssemblyPath, string commonResourcePath)
        {
            List<Dictionary<string, string>> languages = new List<Dictionary<string, string>>();
            Dictionary<string, string> language = LoadLanguageFromResource(localAssemblyPath, localResourcePath);
            if (language != null)
            {
                languages.Add(language);
            }
            language = LoadLanguageFromResource(commonAssemblyPath, commonResourcePath);
            if (language != null)
            {
                languages.Add(language);
            }
            return languages.Merge();
        }

        /// <summary>
        /// One dictionary of all entries; for a key in several dictionaries the first one's text
        /// is kept.
        /// </summary>
        public static Dictionary<string, string> Merge(this IEnumerable<Dictionary<string, string>> languages)
        {
            Dictionary<string, string> merged = new Dictionary<string, string>();
            foreach (Dictionary<string, string> language in languages)
            {
                foreach (KeyValuePair<string, string> entry in language)
                {
                    if (!merged.ContainsKey(entry.Key))
                    {
                        merged.Add(entry.Key, entry.Value);
                    }
                }
            }
            return merged;
        }

        /// <summary>
        /// Null when the assembly or the resource can't be loaded or read.
        /// </summary>
        private static Dictionary<string, string> LoadLanguageFromResource(string assemblyPath, string resourcePath)
        {
            try
            {
                Assembly asm = Assembly.LoadFrom(assemblyPath);
                using (Stream stream = asm.GetManifestResourceStream(resourcePath))
                using (StreamReader reader = new StreamReader(stream))
                {
                    return LoadLanguageFromXMLString(reader.ReadToEnd());
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
