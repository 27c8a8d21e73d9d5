/*
 * Supplies tooltip text for a TagValueUsedState in a WPF binding, translating one of two fixed
 * keys with an English default through TranslationManager. The Standard and UsedByComponents
 * states each get a message that the value cannot be deleted. Any other state, or a value of
 * another type, gets an empty string, so the tooltip text is empty.
 */
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Translator;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters
{
    #region TagConfiguration Tooltips

    public class TagValueUsedStateTooltipConverter : IValueConverter
    {
        #region Constances
        /// <summary>
        /// These are translation keys, not display text; the English fallbacks are passed beside
        /// them in Convert.
        /// </summary>
        private const string STANDARD_CONFIGURATION_VALUE = "Setup_TagsConfigurations_StandardTagValueTooltip";
        private const string USED_BYCOMPONENT_VALUE = "Setup_TagsConfigurations_UsedByComponetValueTooltip";
        #endregion

        #region IValueConverter - Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TagValueUsedState)
            {
                TagValueUsedState state = (TagValueUsedState)value;
                string retVal = string.Empty;

                // There is no default branch, so an unlisted state returns retVal still empty.
                switch (state)
                {
                    case TagValueUsedState.Standard:
                        retVal = TranslationManager.Instance.TranslateOrSetDefault(STANDARD_CONFIGURATION_VALUE, "This value is system value and cannot be deleted");                    
                        break;
                    case TagValueUsedState.UsedByComponents:
                        retVal = retVal = TranslationManager.Instance.TranslateOrSetDefault(USED_BYCOMPONENT_VALUE, "This value used by one of components  and cannot be deleted");
                        break;
                }

                return retVal;
            }

            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }
    #endregion
}
