/*
 * Lets the user edit the client's localization settings: week start, date/time format, UTC offset,
 * language, and decimal places for numbers and percentages. On construction InitData copies the
 * stored workspace settings into private fields, or a fresh default object when none exist, and
 * also copies the session's current language. It writes the fields directly rather than through
 * the setters, so no change is flagged yet. Every editable setter raises one shared
 * _isChangesExists flag, which IsWorkspaceCanBeSaved combines with checks that the chosen modes
 * are complete. SaveWorkspace turns the selected modes back into concrete format and offset
 * objects, stores them in the workspace, pushes decimal places into the live session settings,
 * clears the flag and shows a restart notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System.Globalization;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Client.Infrastructers.Data.Workspace;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class LocalizationSettingsWorkspaceViewModel : ClientSettingsWorkspaceViewModel
    {
        #region Private Fields

        /// <summary>
        /// Sentinel entry placed first in AvaliableLanguages; its value and description are both
        /// this text, and when chosen it is saved as the language code like any other entry.
        /// </summary>
        private const string AUTO_LANGUAGE = "Auto";

        private Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;

        /// <summary>
        /// Starts as Sunday, but InitData always overwrites it from the stored settings.
        /// </summary>
        private WeekStartsAtEnum _weekStartsAt = WeekStartsAtEnum.Sunday;
        /// <summary>
        /// Working copy of the settings; SaveWorkspace replaces its format and offset objects and
        /// then assigns this same object back to the workspace.
        /// </summary>
        private Client.Infrastructers.Data.Workspace.LocalizationSettings _localizationSettings;
        private DateTimeFormatMode _selectedDateTimeFormatMode;
        private UTCOffsetType _selectedUTCOffsetType;
        private string _selectedCustomCultureDateAndTimeFormat;
        private DateOrderEnum _selectedDateFormat;
        private TimeFormatEnum _selectedTimeFormat;
        private string _selectedTimeZoneID;
        /// <summary>
        /// Held as float because that is the type handed to ManualUtcOffsetSettings on save; the UI
        /// sees it as decimal through ManualUtcOffsetValue.
        /// </summary>
        private float _manualUtcOffsetValue;
        private string _currentLanguage;
        private UInt16 _numbersDecimalPlaces;
        private UInt16 _percentageDecimalPlaces;
        /// <summary>
        /// Set by every editable setter, even when the new value equals the old one, and reset only
        /// in SaveWorkspace; it is the first gate in IsWorkspaceCanBeSaved.
        /// </summary>
        private bool _isChangesExists;

        /// <summary>
        /// Fallback language that AvaliableLanguages guarantees to include, even when the
        /// translator lists nothing or fails.
        /// </summary>
        private readonly string DEFAULT_LANGUAGE_CODE = "en-US";
        private readonly string DEFAULT_LANGUAGE_DESCRIPTION = "English (United States)";

        #endregion

        #region Ctor

        /// <summary>
        /// The base receives the description of the LocalizationSettings tree item type as the
        /// title; InitData runs here so that bindings read loaded values from the start.
        /// </summary>
        public LocalizationSettingsWorkspaceViewModel(Microsoft.Practices.Prism.Logging.ILoggerFacade logger) : base(EnumHelper.Description(ClientSettingsTreeItemType.LocalizationSettings))
        {
            _logger = logger;

            InitData();
        }

        #endregion

        #region Properties

        public IEnumerable<ValueAndDescription> WeekStartsAtTypes
        {
            // A fresh list is built from the enum's values and descriptions on every read.
            get { return EnumHelper.GetAllValuesAndDescriptions<WeekStartsAtEnum>(); }
        }

        public WeekStartsAtEnum WeekStartsAt
        {
            get { return _weekStartsAt; }
            set
            {
                _weekStartsAt = value;

                _isChangesExists = true;
            }
        }

        /// <summary>
        /// Nullable so that a binding can push null; null writes are ignored, keeping the previous
        /// mode and leaving the change flag untouched. The getter never yields null because the
        /// backing field is not nullable.
        /// </summary>
        public DateTimeFormatMode? SelectedDateTimeFormatMode
        {
            get { return _selectedDateTimeFormatMode; }
            set
            {
                if (value == null)
                    return;

                _selectedDateTimeFormatMode = value.Value;

                _isChangesExists = true;
            }
        }

        public string SelectedCustomCultureDateAndTimeFormat
        {
            get
            {
                return _selectedCustomCultureDateAndTimeFormat;
            }
            set
            {
                _selectedCustomCultureDateAndTimeFormat = value;

                _isChangesExists = true;
            }
        }

        /// <summary>
        /// Rebuilt on every read, with one entry per culture known to the runtime. The value is the
        /// culture name, such as "fr-FR", and the description is the display name. Entries are
        /// sorted by description so the list reads alphabetically.
        /// </summary>
        public IEnumerable<ValueAndDescription<string>> AvaliableCustomCultureDateAndTimeFormat
        {
            get
            {
                var infos = CultureInfo.GetCultures(CultureTypes.AllCultures);

                var valuesAndDescriptions = new List<ValueAndDescription<string>>();
                foreach (var info in infos)
                {
                    var valueAndDescription = new ValueAndDescription<string>();
                    valueAndDescription.Value = info.Name;
                    valueAndDescription.Description = info.DisplayName;

                    valuesAndDescriptions.Add(valueAndDescription);
                }

                // Сортировка перед выдачей
                valuesAndDescriptions = valuesAndDescriptions.OrderBy(x => x.Description).ToList();

                return valuesAndDescriptions;
            }
        }


        public IEnumerable<ValueAndDescription> DateFormatTypes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<DateOrderEnum>(); }
        }

        public DateOrderEnum SelectedDateFormat
        {
            get
            {
                return _selectedDateFormat;
            }
            set
            {
                _selectedDateFormat = value;

                _isChangesExists = true;
            }
        }

        public IEnumerable<ValueAndDescription> TimeFormatTypes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<TimeFormatEnum>(); }
        }

        public TimeFormatEnum SelectedTimeFormat
        {
            get
            {
                return _selectedTimeFormat;
            }
            set
            {
                _selectedTimeFormat = value;

                _isChangesExists = true;
            }
        }

        /// <summary>
        /// As with the format mode, null writes are ignored and the getter never yields null.
        /// </summary>
        public UTCOffsetType? SelectedUTCOffsetType
        {
            get { return _selectedUTCOffsetType; }
            set
            {
                if (value == null)
                    return;

                _selectedUTCOffsetType = value.Value;

                _isChangesExists = true;
            }
        }

        public string SelectedTimeZoneID
        {
            get
            {
                return _selectedTimeZoneID;
            }
            set
            {
                _selectedTimeZoneID = value;

                _isChangesExists = true;
            }
        }

        /// <summary>
        /// Rebuilt on every read from the system time zones. The value is the zone Id that
        /// SaveWorkspace passes to CustomTimeZoneUtcOffsetSettings, and the description is the
        /// zone's ToString text. Unlike the culture list, it is not re-sorted here.
        /// </summary>
        public IEnumerable<ValueAndDescription<string>> AvaliableTimeZoneTypes
        {
            get
            {
                var timeZoneInfos = TimeZoneInfo.GetSystemTimeZones();

                var valuesAndDescriptions = new List<ValueAndDescription<string>>();
                foreach (var info in timeZoneInfos)
                {
                    ValueAndDescription<string> valueAndDescription = new ValueAndDescription<string>();
                    valueAndDescription.Value = info.Id;
                    valueAndDescription.Description = info.ToString();

                    valuesAndDescriptions.Add(valueAndDescription);
                }

                return valuesAndDescriptions;
            }
        }

        /// <summary>
        /// Converts between the float field and decimal; for example, an entered 5.5 is stored as
        /// 5.5f and read back as 5.5.
        /// </summary>
        public decimal ManualUtcOffsetValue
        {
            get { return (decimal)_manualUtcOffsetValue; }
            set
            {
                _manualUtcOffsetValue = (float)value;
                _isChangesExists = true;
            }
        }

        /// <summary>
        /// Builds the list on every read: "Auto" first, then each translator language as its Name
        /// with its English name. Any exception while reading the translator is swallowed, keeping
        /// the entries already added.
        /// </summary>
        public IEnumerable<ValueAndDescription<String>> AvaliableLanguages
        {
            get
            {
                var valuesAndDescriptions = new List<ValueAndDescription<String>>();
                try
                {
                    ValueAndDescription<String> vad = new ValueAndDescription<string>();
                    vad.Value = AUTO_LANGUAGE;
                    vad.Description = AUTO_LANGUAGE;
                    valuesAndDescriptions.Add(vad);

                    foreach (var info in Translator.TranslationManager.Instance.Languages)
                    {
                        vad = new ValueAndDescription<string>();
                        vad.Value = info.Name;
                        vad.Description = info.EnglishName;

                        valuesAndDescriptions.Add(vad);
                    }
                }
                catch
                {

                }
                finally
                {
                    // Runs whether or not the translator failed, and appends en-US at the end when
                    // no entry has that value. For example, if Languages throws, the list becomes
                    // "Auto" then "en-US"; if the translator already lists en-US, nothing is
                    // appended.
                    bool isExists = false;
                    foreach (var vad in valuesAndDescriptions)
                    {
                        if (vad.Value == DEFAULT_LANGUAGE_CODE)
                        {
                            isExists = true;
                            break;
                        }
                    }
                    if (isExists == false)
                    {
                        var NewVad = new ValueAndDescription<string>();
                        NewVad.Value = DEFAULT_LANGUAGE_CODE;
                        NewVad.Description = DEFAULT_LANGUAGE_DESCRIPTION;

                        valuesAndDescriptions.Add(NewVad);
                    }
                }

                return valuesAndDescriptions;
            }
        }

        /// <summary>
        /// Loaded from the session's current language rather than from the workspace settings;
        /// SaveWorkspace stores it as a new ClientLanguage.
        /// </summary>
        public String CurrentLanguage
        {
            get
            {
                return _currentLanguage;
            }
            set
            {
                _currentLanguage = value;

                _isChangesExists = true;
            }
        }

        /// <summary>
        /// UInt16, so a negative count cannot be bound; the same value goes to both the workspace
        /// and the session settings on save.
        /// </summary>
        public UInt16 NumbersDecimalPlaces
        {
            get
            {
                return _numbersDecimalPlaces;
            }
            set
            {
                _numbersDecimalPlaces = value;

                _isChangesExists = true;
            }
        }

        public UInt16 PercentageDecimalPlaces
        {
            get
            {
                return _percentageDecimalPlaces;
            }
            set
            {
                _percentageDecimalPlaces = value;

                _isChangesExists = true;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns false until some setter has run. After that it still blocks saving while the
        /// chosen mode lacks its input: a custom-culture format with no culture name, or a
        /// time-zone offset with no zone Id. The manual and automatic modes have no extra check.
        /// </summary>
        protected override bool IsWorkspaceCanBeSaved()
        {
            if (!_isChangesExists)
                return false;

            // Если формат задается пользователем, и не введена строка формата
            if (SelectedDateTimeFormatMode == DateTimeFormatMode.FromCustomCulture && string.IsNullOrEmpty(SelectedCustomCultureDateAndTimeFormat) == true)
                return false;

            // Если время задается по таймзоне, и не указана таймзона
            if (SelectedUTCOffsetType == UTCOffsetType.FromTimeZone && string.IsNullOrEmpty(SelectedTimeZoneID) == true)
                return false;

            return true;
        }

        /// <summary>
        /// Order matters: _localizationSettings must be set before the two Init helpers, which read
        /// its DateTimeFormat and UTCOffset.
        /// </summary>
        private void InitData()
        {
            _localizationSettings = FENROBEXClientWorkspace.Instance.LocalizationSettings;
            //Если локализационных настроек нет, то необходимо сделать по умолчанию
            if (_localizationSettings == null)
                _localizationSettings = new Client.Infrastructers.Data.Workspace.LocalizationSettings();

            InitDateTimeFormatMode();
            InitUTCOffsetSettings();

            _weekStartsAt = _localizationSettings.WeekStartsAt.Day;

            //Текущий языка
            _currentLanguage = Data.LocalizationSettings.LocalizationSettings.Instance.CurrentLanguage.Language;

            // Точность отображения числа
            _numbersDecimalPlaces = _localizationSettings.PercisionSettings.NumbersDecimalPlaces;
            _percentageDecimalPlaces = _localizationSettings.PercisionSettings.PercentageDecimalPlaces;
        }

        /// <summary>
        /// Copies the stored mode, then reads the fields specific to the concrete subtype: the
        /// culture name for a custom-culture format, or the date order and time format for a manual
        /// one. For any other subtype those fields keep their defaults.
        /// </summary>
        private void InitDateTimeFormatMode()
        {
            Client.Infrastructers.Data.Workspace.DateTimeFormatBase dateTimeFormatBase = _localizationSettings.DateTimeFormat;

            _selectedDateTimeFormatMode = dateTimeFormatBase.DateTimeFormatMode;
            //Если формат вида "Формат на основе региональных настроек"
            if (dateTimeFormatBase is Client.Infrastructers.Data.Workspace.CustomCultureDateTimeFormat)
            {
                var localizationSettings_CustomCultureDateTimeFormat = dateTimeFormatBase as Client.Infrastructers.Data.Workspace.CustomCultureDateTimeFormat;

                _selectedCustomCultureDateAndTimeFormat = localizationSettings_CustomCultureDateTimeFormat.CurrentCulture;
            }
                
                //Если формат вида "Ручная настройка"
            else if (dateTimeFormatBase is Client.Infrastructers.Data.Workspace.ManualDateTimeFormat)
            {
                var localizationSettings_ManualDateTimeFormat = dateTimeFormatBase as Client.Infrastructers.Data.Workspace.ManualDateTimeFormat;

                _selectedDateFormat = localizationSettings_ManualDateTimeFormat.DateOrder;
                _selectedTimeFormat = localizationSettings_ManualDateTimeFormat.TimeFormat;
            }
        }

        /// <summary>
        /// Copies the stored offset type, then reads the zone Id for a time-zone subtype or the
        /// offset for a manual one; other subtypes leave both at their defaults.
        /// </summary>
        private void InitUTCOffsetSettings()
        {
            Client.Infrastructers.Data.Workspace.UtcOffsetSettingsBase utcOffsetSettingsBase = _localizationSettings.UTCOffset;

            _selectedUTCOffsetType = utcOffsetSettingsBase.UTCOffsetType;
            //Если формат вида "На основе таймзоны"
            if (utcOffsetSettingsBase is Client.Infrastructers.Data.Workspace.CustomTimeZoneUtcOffsetSettings)
            {
                var localizationSettings_CustomTimeZoneUtcOffsetSettings = utcOffsetSettingsBase as
                    Client.Infrastructers.Data.Workspace.CustomTimeZoneUtcOffsetSettings;

                _selectedTimeZoneID = localizationSettings_CustomTimeZoneUtcOffsetSettings.CurrentTimeZoneID;
            }
                //Если формат вида "Ручная настройка смещения"
            else if (utcOffsetSettingsBase is Client.Infrastructers.Data.Workspace.ManualUtcOffsetSettings)
            {
                var localizationSettings_ManualUtcOffsetSettings =
                    utcOffsetSettingsBase as Client.Infrastructers.Data.Workspace.ManualUtcOffsetSettings;

                _manualUtcOffsetValue = localizationSettings_ManualUtcOffsetSettings.ManualOffset;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// A change counts as pending only when the form could also be saved, so an edit that
        /// leaves the chosen mode incomplete reports no pending change.
        /// </summary>
        protected override bool IsChangesExistImpl()
        {
            return IsWorkspaceCanBeSaved();
        }

        /// <summary>
        /// Builds new format and offset objects from the selected modes instead of editing the
        /// existing ones, so values of an unchosen mode are dropped. For example, switching from
        /// Manual to FromCustomCulture replaces the ManualDateTimeFormat with a
        /// CustomCultureDateTimeFormat that holds only the culture name.
        /// </summary>
        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            //Неделя
            _localizationSettings.WeekStartsAt.Day = WeekStartsAt;

            //Формат даты и времени
            switch (SelectedDateTimeFormatMode)
            {
                case DateTimeFormatMode.FromCurrentCulture:
                    _localizationSettings.DateTimeFormat = new Client.Infrastructers.Data.Workspace.AutoCultureDateTimeFormat();
                    break;
                case DateTimeFormatMode.FromCustomCulture:
                    _localizationSettings.DateTimeFormat = new Client.Infrastructers.Data.Workspace.CustomCultureDateTimeFormat(SelectedCustomCultureDateAndTimeFormat);
                    break;
                case DateTimeFormatMode.Manual:
                    _localizationSettings.DateTimeFormat = new Client.Infrastructers.Data.Workspace.ManualDateTimeFormat(SelectedDateFormat, SelectedTimeFormat);
                    break;
            }

            //Смещение относит UTC
            switch (SelectedUTCOffsetType)
            {
                case UTCOffsetType.FromCurrentTimeZone:
                    _localizationSettings.UTCOffset = new Client.Infrastructers.Data.Workspace.AutoTimeZoneUtcOffsetSettings();
                    break;
                case UTCOffsetType.FromTimeZone:
                    _localizationSettings.UTCOffset = new Client.Infrastructers.Data.Workspace.CustomTimeZoneUtcOffsetSettings(SelectedTimeZoneID);
                    break;
                case UTCOffsetType.Manual:
                    // Passes the float field itself, not the decimal property.
                    _localizationSettings.UTCOffset = new Client.Infrastructers.Data.Workspace.ManualUtcOffsetSettings(_manualUtcOffsetValue);
                    break;
            }

            //Язык
            _localizationSettings.CurrentLanguage = new Client.Infrastructers.Data.Workspace.ClientLanguage(CurrentLanguage);

            //Сохраняем настройки
            FENROBEXClientWorkspace.Instance.LocalizationSettings = _localizationSettings;

            //Устанавливаем текущую точность отображения цифр
            //Для отображения в интерфейсе
            _localizationSettings.PercisionSettings.NumbersDecimalPlaces = _numbersDecimalPlaces;
            _localizationSettings.PercisionSettings.PercentageDecimalPlaces = _percentageDecimalPlaces;
            //Для текущей сессии управления точностью цифр
            Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = _numbersDecimalPlaces;
            // Decimal places also go into the session-wide number format settings; the other
            // settings in this method reach only the workspace object.
            Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = _percentageDecimalPlaces;

            // Reset before Clear and the dialog so that no pending change remains; setting any
            // property again raises the flag anew.
            _isChangesExists = false;

            Clear();

            // Shown modally after the state has been reset; the button pressed is not read, and
            // the method returns OK either way.
            MessageWindow exitWindow = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettingsTreeItemType_LocalizationSettings", "Localization Settings"),
                                                            TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettings_RestartMessage", "You need to restart the application so that the changed settings will take effect."),
                                                            Client.Infrastructers.Enums.MessageWindowButtonType.OKCancel);

            exitWindow.ShowDialog();

            return new Tuple<PQZStatus, String>(PQZStatus.OK, "");
        }

        /// <summary>
        /// Returns no data; SaveWorkspace does not read its data parameter and works from this
        /// view-model's fields.
        /// </summary>
        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            return null;
        }

        protected override string SaveWorkspaceMessage { get { return String.Empty; } }

        #endregion
    }
}
