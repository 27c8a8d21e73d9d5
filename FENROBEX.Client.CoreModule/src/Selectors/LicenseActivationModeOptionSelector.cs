/*
 * Picks the option template for license activation modes: an ExtendedOptionViewModel over
 * LicenseActivationMode gets ExtendedOptionTemplate, and every other item, null included, gets
 * OptionTemplate; an unset template property yields null.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.CoreModule.Selectors
{
    public class LicenseActivationModeOptionSelector : DataTemplateSelector
    {
        public DataTemplate ExtendedOptionTemplate
        {
            get;
            set;
        }

        public DataTemplate OptionTemplate
        {
            get;
            set;
        }

        #region Overrides of DataTemplateSelector

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ViewModels.InstallLicenseWizard.ExtendedOptionViewModel<Client.CoreModule.Enums.LicenseActivationMode>)
                return ExtendedOptionTemplate;
            else
                return OptionTemplate;
        }

        #endregion Overrides of DataTemplateSelector
    }
}
