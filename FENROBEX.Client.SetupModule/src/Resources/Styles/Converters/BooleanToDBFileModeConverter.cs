/*
 * Converts between a FileBasedState and the checked state of two bound boolean controls. One
 * control is identified by the converter parameter "browse" and the other by any other parameter
 * value. Convert reports true only for the control that matches the current state. ConvertBack
 * turns a control's checked flag back into a state. An input of the wrong type, or a null
 * parameter, yields null.
 */
using FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.SetupModule.Resources.Styles.Converters
{
    public class BooleanToDBFileModeConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Only a FileBasedState value with a non-null parameter is converted; anything else
            // falls through to null.
            if (value is FileBasedState browserState && parameter != null)
            {
                string param = parameter.ToString();
                if (browserState == FileBasedState.Browse)
                {
                    if (param == "browse")
                        return true;
                    else
                        return false ;
                }
                else if (param == "browse")
                {
                    // Any state other than Browse counts as the non-browse option, so
                    // SelectFromExistDetachedDataBasesInDefaultFolder gives false for "browse" and
                    // true for any other parameter.
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Only a bool with a non-null parameter is converted back; anything else yields null.
            if (value is bool ischecked && parameter != null)
            {
                string param = parameter.ToString();
                if (ischecked)
                {
                    if(param == "browse")
                    {
                         return FileBasedState.Browse;
                    }
                    else
                    {
                         return FileBasedState.SelectFromExistDetachedDataBasesInDefaultFolder;
                    }
                    
                }
                else
                {
                    // An unchecked control maps to the opposite state: unchecking "browse" gives
                    // SelectFromExistDetachedDataBasesInDefaultFolder, and unchecking the other
                    // control gives Browse.
                    if (param == "browse")
                    {
                        return FileBasedState.SelectFromExistDetachedDataBasesInDefaultFolder;
                    }
                    else
                    {
                        return FileBasedState.Browse;
                    }
                }
            }
            return null;
        }
    }
}
