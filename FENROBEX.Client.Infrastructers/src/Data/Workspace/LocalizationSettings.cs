/*
 * XML-serialisable client localisation preferences: UTC offset, date and time format, number
 * format, decimal precision, language and first day of the week. The offset and date/time settings
 * are small class hierarchies whose base type lists each subclass with XmlInclude. A property
 * typed as the base can therefore be written and read back as the concrete subclass. Each
 * subclass's parameterless constructor, which the serialiser uses, sets the base's mode enum to
 * match the subclass. The parameterised constructors pass the mode through the base constructor
 * instead.
 */
using System;
using System.Xml.Serialization;
using FENROBEX.Data.LocalizationSettings.Enums;
using System.Threading;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    #region UtcOffsetSettings

    [Serializable]
    [XmlInclude(typeof(AutoTimeZoneUtcOffsetSettings))]
    [XmlInclude(typeof(CustomTimeZoneUtcOffsetSettings))]
    [XmlInclude(typeof(ManualUtcOffsetSettings))]
    [XmlType]
    public class UtcOffsetSettingsBase
    {
        [XmlAttribute]
        public UTCOffsetType UTCOffsetType { get; set; }

        /// <summary>
        /// Subclass parameterless constructors run this first, then overwrite the mode with their
        /// own value.
        /// </summary>
        public UtcOffsetSettingsBase()
        {
            UTCOffsetType = UTCOffsetType.AutoTimeZone;
        }

        public UtcOffsetSettingsBase(UTCOffsetType utcOffsetType)
        {
            UTCOffsetType = utcOffsetType;
        }
    }

    [Serializable]
    [XmlType]
    public class AutoTimeZoneUtcOffsetSettings : UtcOffsetSettingsBase
    {
        public AutoTimeZoneUtcOffsetSettings()
        {
            UTCOffsetType = UTCOffsetType.AutoTimeZone;
        }
    }

    [Serializable]
    [XmlType]
    public class CustomTimeZoneUtcOffsetSettings : UtcOffsetSettingsBase
    {
        [XmlAttribute]
        public string CurrentTimeZoneID { get; set; }

        public CustomTimeZoneUtcOffsetSettings()
        {
            UTCOffsetType = UTCOffsetType.CustomTimeZone;
            // Defaults to the machine's local time zone id. When the object is deserialised, a
            // stored attribute replaces this value.
            CurrentTimeZoneID = System.TimeZoneInfo.Local.Id;
        }

        public CustomTimeZoneUtcOffsetSettings(string timeZoneID)
            : base(UTCOffsetType.CustomTimeZone)
        {
            CurrentTimeZoneID = timeZoneID;
        }
    }

    [Serializable]
    [XmlType]
    public class ManualUtcOffsetSettings : UtcOffsetSettingsBase
    {
        [XmlAttribute]
        public float ManualOffset { get; set; }

        public ManualUtcOffsetSettings()
        {
            UTCOffsetType = UTCOffsetType.Manual;
            ManualOffset = 0;
        }

        public ManualUtcOffsetSettings(float manualOffset)
            : base(UTCOffsetType.Manual)
        {
            ManualOffset = manualOffset;
        }
    }

    #endregion UtcOffsetSettings

    #region DateTimeFormat

    [Serializable]
    [XmlInclude(typeof(AutoCultureDateTimeFormat))]
    [XmlInclude(typeof(CustomCultureDateTimeFormat))]
    [XmlInclude(typeof(ManualDateTimeFormat))]
    [XmlType]
    public class DateTimeFormatBase
    {
        [XmlAttribute]
        public DateTimeFormatMode DateTimeFormatMode { get; set; }

        /// <summary>
        /// Subclass parameterless constructors run this first, then overwrite the mode with their
        /// own value.
        /// </summary>
        public DateTimeFormatBase()
        {
            DateTimeFormatMode = DateTimeFormatMode.AutoCulture;
        }

        public DateTimeFormatBase(DateTimeFormatMode dateTimeFormatMode)
        {
            DateTimeFormatMode = dateTimeFormatMode;
        }
    }

    [Serializable]
    [XmlType]
    public class AutoCultureDateTimeFormat : DateTimeFormatBase
    {
        public AutoCultureDateTimeFormat()
        {
            DateTimeFormatMode = DateTimeFormatMode.AutoCulture;
        }
    }

    [Serializable]
    [XmlType]
    public class CustomCultureDateTimeFormat : DateTimeFormatBase
    {
        [XmlAttribute]
        public string CurrentCulture { get; set; }

        public CustomCultureDateTimeFormat()
        {
            DateTimeFormatMode = DateTimeFormatMode.CustomCulture;
            // Defaults to the current thread's culture name, for example "en-US". A stored
            // attribute replaces it on deserialisation.
            CurrentCulture = Thread.CurrentThread.CurrentCulture.Name;
        }

        public CustomCultureDateTimeFormat(string culture)
            : base(DateTimeFormatMode.CustomCulture)
        {
            CurrentCulture = culture;
        }
    }

    [Serializable]
    [XmlType]
    public class ManualDateTimeFormat : DateTimeFormatBase
    {
        [XmlAttribute]
        public DateOrderEnum DateOrder { get; set; }

        [XmlAttribute]
        public TimeFormatEnum TimeFormat { get; set; }

        /// <summary>
        /// Derives defaults from the current culture's short date and time patterns. The year check
        /// runs first, so YMD wins even when M also precedes d. Examples: "yyyy-MM-dd" has y at 0
        /// before d at 8, giving YMD. "M/d/yyyy" has M at 0 before d at 2 and y at 4 after it,
        /// giving MDY. "dd.MM.yyyy" has d at 0 before both, giving DMY. A pattern without 'd' makes
        /// IndexOf return -1, so both comparisons fail and the result is DMY.
        /// </summary>
        public ManualDateTimeFormat()
        {
            DateTimeFormatMode = DateTimeFormatMode.Manual;

            //get the current culture day-month-year order to be the default
            string monthDayPattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            bool isMdatternBeforeD = monthDayPattern.IndexOf('M') < monthDayPattern.IndexOf('d');
            bool isYpatternBeforeD = monthDayPattern.IndexOf('y') < monthDayPattern.IndexOf('d');

            if (isYpatternBeforeD) this.DateOrder = DateOrderEnum.YMD;
            else if (isMdatternBeforeD) this.DateOrder = DateOrderEnum.MDY;
            else this.DateOrder = DateOrderEnum.DMY;

            //get the current culture date-time format to be the default
            if (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("tt"))
                this.TimeFormat = TimeFormatEnum.AM_PM;
            else
                this.TimeFormat = TimeFormatEnum.TwentyFourHours;
        }

        public ManualDateTimeFormat(DateOrderEnum dateOrder, TimeFormatEnum timeFormat)
            : base(DateTimeFormatMode.Manual)
        {
            DateOrder = dateOrder;
            TimeFormat = timeFormat;
        }
    }

    #endregion DateTimeFormat

    #region NumbersFormatSettings

    [Serializable]
    [XmlType]
    public class NumbersFormatSettings
    {
        public NumbersFormatSettings()
        {
            NumbersFormatType = NumbersFormatEnum.AutoCultureLocale;
            // The manual separator starts as an empty string rather than null.
            ManualDigitSeparatorValue = string.Empty;
        }

        /// <summary>
        /// NumbersFormatEnum
        /// </summary>
        [XmlAttribute]
        public NumbersFormatEnum NumbersFormatType { get; set; }

        [XmlAttribute]
        public string ManualDigitSeparatorValue { get; set; }
    }

    #endregion NumbersFormatSettings

    [Serializable]
    [XmlType]
    public class PercisionSettings
    {
        /// <summary>
        /// The ushort type keeps both counts non-negative. Plain numbers default to 3 decimal
        /// places and percentages to 2.
        /// </summary>
        public PercisionSettings()
        {
            NumbersDecimalPlaces = 3;
            PercentageDecimalPlaces = 2;
        }
        [XmlAttribute]
        public ushort NumbersDecimalPlaces { get; set; }
        [XmlAttribute]
        public ushort PercentageDecimalPlaces { get; set; }
    }

    [Serializable]
    [XmlType]
    public class ClientLanguage
    {
        /// <summary>
        /// Default LanguageName for an instance built without an argument, including one created by
        /// the serialiser.
        /// </summary>
        private const string AUTO_LANGUAGE = "Auto";

        public ClientLanguage()
        {
            LanguageName = AUTO_LANGUAGE;
        }

        public ClientLanguage(string languageName)
        {
            this.LanguageName = languageName;
        }

        [XmlAttribute]
        public string LanguageName { get; set; }

        /// <summary>
        /// Returns LanguageName unchanged, so a default instance yields "Auto" and not a culture
        /// code.
        /// </summary>
        public string GetLanguageCode()
        {
            return LanguageName;
        }
    }

    [Serializable]
    [XmlType]
    public class LocalizationSettings
    {
        public LocalizationSettings()
        {
            // DateTimeFormat and UTCOffset start as the base types, not as a subclass, with modes
            // AutoCulture and AutoTimeZone respectively.
            DateTimeFormat = new DateTimeFormatBase();
            UTCOffset = new UtcOffsetSettingsBase();
            NumbersFormat = new NumbersFormatSettings();
            WeekStartsAt = new WeekStartsAt();
            CurrentLanguage = new ClientLanguage();
            PercisionSettings = new PercisionSettings();
        }

        [XmlElement]
        public DateTimeFormatBase DateTimeFormat { get; set; }

        [XmlElement]
        public UtcOffsetSettingsBase UTCOffset { get; set; }

        [XmlElement]
        public WeekStartsAt WeekStartsAt { get; set; }

        [XmlElement]
        public NumbersFormatSettings NumbersFormat { get; set; }

        [XmlElement]
        public ClientLanguage CurrentLanguage { get; set; }

        /// <summary>
        /// This is separate from PercisionSettings.NumbersDecimalPlaces. The constructor does not
        /// set it, so it starts at 0.
        /// </summary>
        [XmlElement]
        public ushort NumberDecimalPlaces { get; set; }

        [XmlElement]
        public PercisionSettings PercisionSettings { get; set; }

    }
}
