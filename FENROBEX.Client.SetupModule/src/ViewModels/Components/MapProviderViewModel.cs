/*
 * Wraps a map provider for display. The name is looked up in translations under a fixed prefix
 * joined to the provider's map code, falling back to the raw code. For example, code "ABC" uses
 * key "Inf_MapPRoviderType_ABC". The enabled flag is copied into its own settable property.
 */
using FENROBEX.Data.Map;
using FENROBEX.Translator;
using System.Linq;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class MapProviderViewModel
    {
        private const string MAP_PROVIDERS_PREFIX = "Inf_MapPRoviderType_";

        public MapProviderViewModel(MapProvider mapProvider)
        {
            ProviderName = TranslationManager.Instance.TranslateOrSetDefault(string.Concat(MAP_PROVIDERS_PREFIX, mapProvider.MapCode), mapProvider.MapCode);
            IsEnabled = mapProvider.IsEnabled;
            MapProvider = mapProvider;
        }

        public string ProviderName { get; private set; }

        public bool IsEnabled { get; set; }

        public MapProvider MapProvider { get; private set; }
    }
}
