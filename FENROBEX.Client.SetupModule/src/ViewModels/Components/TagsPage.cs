/*
 * Tags wizard page whose title is translated, falling back to "Tags". The wizard can continue only
 * once at least one parameter view model in Parameters has a value assigned; items of other types
 * are skipped.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class TagsPage : ComponentWizardPageViewModelBase
    {
        public TagsPage(string wizardPageName, ServerCompositeKey serverKey, IConfigurationDataSource datasource) : base(wizardPageName, datasource)
        {
            DisplayName = Translator.TranslationManager.Instance.TranslateOrSetDefault("System_Tags", "Tags");
        }

        public override bool IsValid()
        {
            return AtLeastOneTagValueSelected();
        }

        /// <summary>
        /// Stops at the first assigned value. An empty Parameters list returns false and keeps the
        /// page invalid.
        /// </summary>
        private bool AtLeastOneTagValueSelected()
        {
            foreach (var item in Parameters)
            {
                var vm = item as ConfigurationParameterViewModel;
                if (vm != null && vm.IsValueAssigned())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
