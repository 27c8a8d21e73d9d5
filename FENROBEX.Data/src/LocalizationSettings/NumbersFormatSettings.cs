namespace FENROBEX.Data.LocalizationSettings
{
    using System.Globalization;
    using FENROBEX.Data.LocalizationSettings.Enums;

    /// <summary>
    /// How numbers are written: the culture (the process culture, or a chosen one in Manual mode)
    /// and the decimal places for plain numbers and for percentages. The precision formats are
    /// composite formats for string.Format, such as "{0:F2}".
    /// </summary>
    public class NumbersFormatSettings
    {
        private const ushort DEFAULT_DECIMAL_PLACES = 2;

        private readonly NumbersFormatEnum _numbersFormat;
        private readonly string _customCulture;

        public NumbersFormatSettings() : this(NumbersFormatEnum.Auto, null)
        {
        }

        public NumbersFormatSettings(NumbersFormatEnum numbersFormat, string customCulture)
        {
            _numbersFormat = numbersFormat;
            _customCulture = customCulture;
            NumbersDecimalPlaces = DEFAULT_DECIMAL_PLACES;
            PrecentageDecimalPlaces = DEFAULT_DECIMAL_PLACES;
        }

        public ushort NumbersDecimalPlaces { get; set; }

        public ushort PrecentageDecimalPlaces { get; set; }

        public string NumbersPercisionFormat
        {
            get { return "{0:F" + NumbersDecimalPlaces + "}"; }
        }

        public string PercentagePercigionFormat
        {
            get { return "{0:F" + PrecentageDecimalPlaces + "}"; }
        }

        public CultureInfo GetCulture()
        {
            if (_numbersFormat == NumbersFormatEnum.Manual && !string.IsNullOrEmpty(_customCulture))
                return new CultureInfo(_customCulture);
            return CultureInfo.CurrentCulture;
        }
    }

    /// <summary>
    /// The language the user works in, as a culture name such as "en-US".
    /// </summary>
    public class LanguageSettings
    {
        public LanguageSettings(string language)
        {
            Language = language;
        }

        public string Language { get; private set; }
    }
}
