/*
 * Chooses between two row styles for tag configurations. A TagConfigurationViewModel whose
 * Parameter is a StandardConfiguration gets the standard style, as does any item that is not such
 * a view model, and every other parameter gets the user style. The static constructor merges the
 * style dictionary into the application resources once, before the first selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SystemModule.Selectors
{
    public class SystemTagConfigurationStyleSelector : StyleSelector
    {
        private const String STANDARD_CONFIGURATION = "SystemTagsStandardConfigurationTagStyle";
        private const String USER_CONFIGURATION = "SystemTagsUserConfigurationTagStyle";

        static SystemTagConfigurationStyleSelector()
        {
            LoadResources();
        }

        private static void LoadResources()
          {
              ResourceDictionary res = new ResourceDictionary();
              Uri uri = new Uri("/FENROBEX.Client.SystemModule;component/Resources/Styles/Styles.xaml", UriKind.Relative);
              res.Source = uri;
              // Application.Current must exist when this type is first used, because the
              // dictionary is added to its merged dictionaries.
              Application.Current.Resources.MergedDictionaries.Add(res);
          }


        public override Style SelectStyle(object item, DependencyObject container)
        {
            TagConfigurationViewModel provider = item as TagConfigurationViewModel;
            String realTag = STANDARD_CONFIGURATION;

            if (provider != null)
            {
                realTag = provider.Parameter is StandardConfiguration ? STANDARD_CONFIGURATION : USER_CONFIGURATION;
            }

            // The application resource indexer yields null for a missing key, so an unknown style
            // key returns null.
            return Application.Current.Resources[realTag] as Style;
        }
    }
}
