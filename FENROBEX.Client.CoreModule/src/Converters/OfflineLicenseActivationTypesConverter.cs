using System;
using System.Windows.Data;
using FENROBEX.Client.CoreModule.Enums;

namespace FENROBEX.Client.CoreModule.Converters
{
    public class OfflineLicenseActivationTypesConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns true only when the bound value parses as an OfflineLicenseActivationType and
            // matches the enum name given in the converter parameter. For example, value
            // LoadLicenseFile with parameter "LoadLicenseFile" gives true. A null value or an
            // unparsable value gives false.
            var isTyped = false;
            var type = (string) parameter;
            if(value != null)
                if (Enum.TryParse(value.ToString(), out OfflineLicenseActivationType selectedType))
                    switch (selectedType)
                    {
                            case OfflineLicenseActivationType.CreateLicenseRequestFile:
                                if (type == "CreateLicenseRequestFile")
                                    isTyped = true;
                                break;
                            case OfflineLicenseActivationType.LoadLicenseFile:
                                if (type == "LoadLicenseFile")
                                    isTyped = true;
                                break;
                    }
            return isTyped;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps a radio button's checked state back to the enum. Checked selects the type named
            // by the parameter. Unchecked selects the other type. Any parameter other than
            // "CreateLicenseRequestFile" counts as LoadLicenseFile. A non-bool value throws on
            // this cast.
            var type = (bool) value;
            var outputType = (string) parameter;
            if (type)
            {
                if (outputType == "CreateLicenseRequestFile")
                    return OfflineLicenseActivationType.CreateLicenseRequestFile;
                return OfflineLicenseActivationType.LoadLicenseFile;
            }

            if (outputType == "CreateLicenseRequestFile")
                return OfflineLicenseActivationType.LoadLicenseFile;
            return OfflineLicenseActivationType.CreateLicenseRequestFile;
        }

        #endregion Implementation of IValueConverter
    }
}
