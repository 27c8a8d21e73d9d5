/*
 * Starts the WPF client and applies its look, localization and translation before handing control
 * to Bootstrapper. OnStartup registers the custom theme and copies the saved workspace
 * localization settings into the shared LocalizationSettings singleton. It then builds the
 * translation provider from message dictionaries embedded in two assemblies that sit next to the
 * executable, and runs the bootstrapper with the command-line arguments. Errors reaching
 * HandleException show one message and end the process with exit code 1. When a second launch is
 * redirected here, Activate passes its arguments to the same bootstrapper and brings the main
 * window to the front.
 */
using FENROBEX.Client.Properties;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using DevExpress.Xpf.Core;
using FENROBEX.MyAnalytics;
using FENROBEX.Client.Infrastructers.Data;
using LocalizationData = FENROBEX.Data.LocalizationSettings;
using WorkspaceSettings = FENROBEX.Client.Infrastructers.Data.Workspace;

namespace FENROBEX.Client
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    /// 
    public partial class App : Application
    {
        #region Constants

        /// <summary>
        /// File name of an assembly, looked up in the executable's directory, whose embedded
        /// resource holds the first default message dictionary.
        /// </summary>
        private const string INFRASTRUCTURES_ASSEMBLY_NAME = "FENROBEX.Client.Infrastructers.dll";

        /// <summary>
        /// Manifest resource name inside that assembly. If it does not match exactly, no stream is
        /// found, the read throws, and LoadLanguageFromResource returns null, so this dictionary is
        /// left out of the merge.
        /// </summary>
        private const string INFRASTRUCTURES_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Client.Infrastructers.Messages.FENROBEXClient.xml";

        private const string COMMON_ASSEMBLY_NAME = "FENROBEX.CommonMessages.dll";

        private const string COMMON_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonMessages.Messages.FENROBEXCommonMessages.xml";

        /// <summary>
        /// Passed to ScadaAnalytics.InitiateAnalytics together with the workspace's ClientAnalytics
        /// settings.
        /// </summary>
        private const string ANALYTICS_APP_ID = "YOUR_ANALYTICS_APP_ID";

        #endregion Constants

        #region Properties

        /// <summary>
        /// Assigned by RunInReleaseMode. Activate calls through it, so it must be set before any
        /// later launch forwards its arguments.
        /// </summary>
        public Bootstrapper BootstrapperInstance { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The command line arrives as a collection and is copied into a string array for
        /// Bootstrapper.Activate. For example, a second launch with "a b" forwards {"a", "b"}. A
        /// launch with no arguments forwards nothing, but the main window is still activated.
        /// </summary>
        public void Activate(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            if (eventArgs.CommandLine != null
                && eventArgs.CommandLine.Count > 0)
            {
                string[] args = new string[eventArgs.CommandLine.Count];
                for (int i = 0; i < eventArgs.CommandLine.Count; i++)
                {
                    args[i] = eventArgs.CommandLine[i];
                }

                this.BootstrapperInstance.Activate(args);
            }

            MainWindow.Activate();
        }

        /// <summary>
        /// Order matters here: the theme is registered before any window is created, and
        /// localization runs before translation setup.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            RegisterTheme();
            
            // Must come before InitializeLanguageManager, because that method reads
            // LocalizationSettings.Instance.CurrentLanguage, which is assigned here.
            this.InitializeLocalizationSettings();
            this.InitializeLanguageManager();
            
            // With OnExplicitShutdown, closing windows does not end the application. It ends only
            // when Shutdown is called or the process exits.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            this.RunInReleaseMode(e.Args);
        }

        /// <summary>
        /// Same startup as RunInReleaseMode, but no AppDomain handler is attached and any exception
        /// from Run is discarded.
        /// </summary>
        private void RunInDebugMode(string[] args)
        {
            try
            {
                this.BootstrapperInstance = new Bootstrapper();
                this.BootstrapperInstance.Args = args;
                this.BootstrapperInstance.Run();
            }
            catch (Exception)
            { }
        }

        private void RunInReleaseMode(string[] args)
        {
            // The handler is attached before Run, so exceptions on any thread during and after
            // bootstrapping also end up in HandleException.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(App.AppDomainUnhandledException);
            try
            {
                this.BootstrapperInstance = new Bootstrapper();
                this.BootstrapperInstance.Args = args;
                this.BootstrapperInstance.Run();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// ExceptionObject is typed as object. If it is not an Exception, the "as" cast gives null
        /// and HandleException does nothing.
        /// </summary>
        private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandleException(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// A null exception is a no-op. Otherwise the localized UnhandledException text is shown,
        /// and Environment.Exit(1) ends the process without going through WPF shutdown.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            if (ex == null)
                return;

            MessageBox.Show(FENROBEX.Client.Properties.Resources.UnhandledException);

            Environment.Exit(1);
        }

        /// <summary>
        /// The theme is registered only when it is not already the current application theme. It
        /// points DevExpress at Generic.xaml in the theme assembly and then makes it the active
        /// theme.
        /// </summary>
        private void RegisterTheme()
        {
            if (ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme")
            {
                Theme.RegisterTheme(new Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml", "Standard Themes", null, null, null)
                {
                    FullName = "FENROBEXTheme",
                    AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1"
                });
                ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
            }
        }

        /// <summary>
        /// The merged default dictionary and the current language code are given to
        /// XMLTranslationProvider, which is installed on the TranslationManager singleton. The
        /// dictionary is null when both resource loads fail.
        /// </summary>
        private void InitializeLanguageManager()
        {
            var framworkLanguage = this.LoadDefaultLanguage();
            TranslationManager.Instance.TranslationProvider = new XMLTranslationProvider(framworkLanguage, LocalizationData.LocalizationSettings.Instance.CurrentLanguage.Language);
        }

        /// <summary>
        /// Each source that fails to load comes back as null and is skipped. The remaining
        /// dictionaries are combined with Merge. If neither loads, the result is null.
        /// </summary>
        private Dictionary<string, string> LoadDefaultLanguage()
        {
            Dictionary<string, string> infrastructerasLangauge = LoadLanguageFromResource(App.INFRASTRUCTURES_ASSEMBLY_NAME, App.INFRASTRUCTURES_DEFAULT_LANGUAGE_RESOURCE_PATH);
            Dictionary<string, string> commonLanguage = LoadLanguageFromResource(App.COMMON_ASSEMBLY_NAME, App.COMMON_DEFAULT_LANGUAGE_RESOURCE_PATH);

            List<Dictionary<string, string>> languages = new List<Dictionary<string, string>>();
            if (infrastructerasLangauge != null)
            {
                languages.Add(infrastructerasLangauge);
            }
            if (commonLanguage != null)
            {
                languages.Add(commonLanguage);
            }

            if (languages.Count > 0)
            {
                return languages.Merge();
            }

            return null;
        }

        /// <summary>
        /// Builds the path as the executing assembly's directory plus a backslash plus the file
        /// name, then loads that assembly. It reads the named resource as text and parses it with
        /// TranslateUtils. A missing file, a missing resource or a parse failure is caught, and
        /// null is returned.
        /// </summary>
        private Dictionary<string, string> LoadLanguageFromResource(string assemblyName, string reasourcePath)
        {
            Dictionary<string, string> langauge = null;
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + assemblyName;
                Assembly asm = Assembly.LoadFrom(path);
                string xml = string.Empty;
                using (Stream myStream = asm.GetManifestResourceStream(reasourcePath))
                {
                    using (StreamReader sR = new StreamReader(myStream))
                    {
                        xml = sR.ReadToEnd();
                    }
                }

                langauge = TranslateUtils.LoadLanguageFromXMLString(xml);
            }
            catch
            {
            }
            return langauge;
        }

        /// <summary>
        /// Copies the persisted workspace localization into the runtime LocalizationSettings
        /// singleton. It first ensures the workspace holds a settings object, creating a default
        /// one if needed. Everything runs inside one try, so an exception at any step leaves that
        /// step and all later assignments unset.
        /// </summary>
        private void InitializeLocalizationSettings()
        {
            try
            {
                if (FENROBEXClientWorkspace.Instance.LocalizationSettings == null)
                {
                    FENROBEXClientWorkspace.Instance.LocalizationSettings = new WorkspaceSettings.LocalizationSettings();
                }
                ScadaAnalytics.InitiateAnalytics(ANALYTICS_APP_ID, FENROBEXClientWorkspace.Instance.ClientAnalytics);
                // Date Time format init
                #region Date Time Format
                DateTimeFormatMode timeFormatMode = FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat.DateTimeFormatMode;
                // Each format mode selects a matching provider. An unrecognized mode falls to
                // default and leaves TimeFormatProvider unchanged.
                switch (timeFormatMode)
                {
                    case DateTimeFormatMode.AutoCulture:
                        LocalizationData.LocalizationSettings.Instance.TimeFormatProvider = new LocalizationData.AutoCultureDateTimeFormat();
                        break;
                    case DateTimeFormatMode.CustomCulture:
                        // CustomCulture mode expects DateTimeFormat to be a
                        // CustomCultureDateTimeFormat. Otherwise the cast gives null, the property
                        // access throws, and the catch below skips every later setting.
                        string culture = (FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat as WorkspaceSettings.CustomCultureDateTimeFormat).CurrentCulture;
                        LocalizationData.LocalizationSettings.Instance.TimeFormatProvider = new LocalizationData.CustomCultureDateTimeFormat(culture);
                        break;
                    case DateTimeFormatMode.ManualFormat:
                        var manualDateFormat = FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat as WorkspaceSettings.ManualDateTimeFormat;
                        // Date order and time format come from the saved settings, but the
                        // separators come from the current thread culture at startup.
                        var dateSeparator = Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator;
                        var timeSeparator = Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator;
                        LocalizationData.LocalizationSettings.Instance.TimeFormatProvider = new LocalizationData.ManualDateTimeFormat(manualDateFormat.DateOrder, manualDateFormat.TimeFormat, dateSeparator, timeSeparator);
                        break;
                    default:
                        break;
                }

                #endregion

                // Same pattern for the UTC offset: the saved offset type chooses which runtime
                // offset object is built. An unknown type leaves UtcOffset unchanged.
                UTCOffsetType utcOffsetMode = FENROBEXClientWorkspace.Instance.LocalizationSettings.UTCOffset.UTCOffsetType;
                switch (utcOffsetMode)
                {
                    case UTCOffsetType.AutoTimeZone:
                        // AutoTimeZone uses the machine's local time zone id, so the offset
                        // follows the operating system setting.
                        LocalizationData.LocalizationSettings.Instance.UtcOffset = new LocalizationData.TimeZoneUtcOffsetSettings(TimeZoneInfo.Local.Id);
                        break;
                    case UTCOffsetType.CustomTimeZone:
                        var customTimeZone = (FENROBEXClientWorkspace.Instance.LocalizationSettings.UTCOffset as WorkspaceSettings.CustomTimeZoneUtcOffsetSettings).CurrentTimeZoneID;
                        LocalizationData.LocalizationSettings.Instance.UtcOffset = new LocalizationData.TimeZoneUtcOffsetSettings(customTimeZone);
                        break;
                    case UTCOffsetType.Manual:
                        WorkspaceSettings.ManualUtcOffsetSettings manualUtcOffsetSettings = FENROBEXClientWorkspace.Instance.LocalizationSettings.UTCOffset as WorkspaceSettings.ManualUtcOffsetSettings;
                        LocalizationData.LocalizationSettings.Instance.UtcOffset = new LocalizationData.ManualUtcOffsetSettings(TelroLor.PQZTimeSpan.FromHours(manualUtcOffsetSettings.ManualOffset).TicksTelroLor);
                        break;
                    default:
                        break;
                }

                LocalizationData.LocalizationSettings.Instance.WeekStartsAt = FENROBEXClientWorkspace.Instance.LocalizationSettings.WeekStartsAt.Day;
                // This language object is what InitializeLanguageManager later passes to the
                // translation provider.
                LocalizationData.LocalizationSettings.Instance.CurrentLanguage = new LocalizationData.LanguageSettings(FENROBEXClientWorkspace.Instance.LocalizationSettings.CurrentLanguage.GetLanguageCode());

                //init percision
                LocalizationData.LocalizationSettings.Instance.NumberFormatSettings = new LocalizationData.NumbersFormatSettings(NumbersFormatEnum.Dorratra, null);
                // The number-format object is created fresh on every startup. Then the decimal
                // places for plain numbers and for percentages are copied separately from
                // PercisionSettings.
                LocalizationData.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = FENROBEXClientWorkspace.Instance.LocalizationSettings.PercisionSettings.NumbersDecimalPlaces;
                LocalizationData.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = FENROBEXClientWorkspace.Instance.LocalizationSettings.PercisionSettings.PercentageDecimalPlaces;
            }
            catch
            { }
        }

        #endregion Methods
    }
}
