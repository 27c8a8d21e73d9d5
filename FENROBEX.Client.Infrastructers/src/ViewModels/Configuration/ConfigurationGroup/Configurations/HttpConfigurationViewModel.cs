/*
 * Provides a configuration parameter view model that offers a fixed two-item choice list, HTTPS
 * first and then HTTP, where each item is a named entry holding a boolean value. The item names
 * come from the translator, with the given English text as the default.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations
{
    public class HttpOption : BaseNamedViewModel
    {
        public HttpOption(string name, bool val) : base(name)
        {
            // The flag is stored as a Bool-typed FENROBEX value and exposed through the general
            // BaseValue type.
            this.Value = new FENROBEXValue<bool>(val, FENROBEXType.Bool);
        }

        public BaseValue Value { get; set; }
    }

    public class HttpConfigurationViewModel : ConfigurationParameterViewModel
    {
        public HttpConfigurationViewModel(Client.Infrastructers.Data.Configurations.IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool ignoreSort = false)
            : base(paramValue, shouldChangedBeIgnored,ignoreSort)
        {
            // HTTPS carries true and HTTP carries false. The list is built anew for each instance,
            // and nothing here ties the choice to the parameter's value.
            Options = new ObservableCollection<HttpOption>();
            Options.Add(new HttpOption(
                    TranslationManager.Instance.TranslateOrSetDefault("Inf_GroupConfiguration_HTTPS", "HTTPS"), true));
            Options.Add(new HttpOption(
                TranslationManager.Instance.TranslateOrSetDefault("Inf_GroupConfiguration_HTTP", "HTTP"), false));
           
        }

        public ObservableCollection<HttpOption> Options { get; set; }

    }
}
