using System;
using System.ComponentModel;

namespace FENROBEX.Translator.Utils
{
    /// <summary>
    /// A DescriptionAttribute whose text is translated: Description looks the key up in the
    /// current language and falls back to the default text. With the text alone there is no key
    /// and the text is shown as it is.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _key;

        public LocalizedDescriptionAttribute(string description)
            : base(description)
        {
        }

        public LocalizedDescriptionAttribute(string key, string defaultDescription)
            : base(defaultDescription)
        {
            _key = key;
        }

        public override string Description
        {
            get
            {
                if (_key == null)
                {
                    return DescriptionValue;
                }
                return TranslationManager.Instance.TranslateOrSetDefault(_key, DescriptionValue);
            }
        }
    }
}
