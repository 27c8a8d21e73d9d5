/*
 * Supplies a caption row for configuration lists whose display name is the translation found under
 * a fixed prefix plus the group code, falling back to the bare code when no translation exists.
 * For example, group code "Net" looks up the prefix followed by "Net" and shows "Net" if that key
 * is missing. Visibility changes raise notifications, and the row never reports itself invalid.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class CaptionViewModule : BaseNamedViewModel, IConfigurationElement
    {
        #region Private members

        private const string GROUP_NAME_PATTERN = "Inf_ConfigurationSectonName_";

        private bool _isVisible;

        #endregion

        #region Ctor

        public CaptionViewModule(string groupCode) : base(groupCode)
        {
            DisplayName = Translator.TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + groupCode,
                groupCode);
        }
        #endregion

        #region Public properties

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsInvalid
        {
            get =>false;
            set{}
        }

        #endregion
    }
}
