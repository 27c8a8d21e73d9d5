/*
 * Supplies a section heading whose display text is the translation of the group code, falling back
 * to the raw code when no translation exists; it never reports itself invalid.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ConfigurationHeaderViewModel : BaseNamedViewModel, IConfigurationElement
    {
        protected const string GROUP_NAME_PATTERN = "Inf_ConfigurationSectonName_";

        public ConfigurationHeaderViewModel(string groupCode)
            : base(groupCode)
        {
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + groupCode, groupCode);
        }

        public bool IsInvalid
        {
            get { return false; }
            set { }
        }
    }
}
