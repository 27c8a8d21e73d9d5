// Start PQSCADA Management Studio
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;

using DevExpress.LookAndFeel;
using DevExpress.Skins;

using FENROBEX.Logger;
using DevExpress.Utils.Paint;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;

namespace FENROBEX.Client.Winform
{
    static class Program
    {
        #region Win32 APIs
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        private const int SW_RESTORE = 9;
        #endregion

        #region Private Properties
        private static UnhandledExceptionHandler _UnhandledExceptionHandler;
        #endregion

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for COM-backed features
        /// such as the clipboard and common dialogs, so the attribute must stay on Main.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Created before logging, splash, language or skin setup, and kept in a static field
            // so the handler object stays referenced for the whole run of Main.
            _UnhandledExceptionHandler = new UnhandledExceptionHandler();

            //Fix dieresis and other special characters 
            if(Settings.Default.EnableFontCorrection)
                XPaint.ForceAPIPaint();
          
            // Both calls must run before the first window is created, which is the splash screen a
            // few lines down; SetCompatibleTextRenderingDefault throws InvalidOperationException
            // once any window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
                // The startup banner and environment details go to the log under the "system"
                // category before any localized text is available.
                Globals.Log.Report(LogType.Information, "----- Welcome to PQSCADA Management -----", "system");
                Globals.Log.Report(LogType.Information, "Initializing the PQSCADA Management...", "system");
                Globals.Log.Report(LogType.Information, "Operating System: " + Globals.GetOperationSystemInfo(), "system");
                Globals.Log.Report(LogType.Information, "Service Pack: " + Globals.OSVersion.ServicePack, "system");

                // Show the Splash Screen
                if (!Properties.Settings.Default.HideSplashScreen)
                    FENROBEX.Client.Winform.UIElements.frmSplashScreen.ShowSplashScreen();

                // One try covers every language load and the help setup. If any step throws, the
                // catch shows a fixed message and startup goes on with the languages loaded before
                // the failure, and Globals.HelpNamespace is not assigned here.
                try
                {
                    // Load available languages
                    Stream lang;
                    // The same reader and string are reused for every embedded message file.
                    StreamReader sr; string langs;

                    //Load English language and set it as default, 
                    //we always need English so if we don't find a 
                    //translation in the current culture we will 
                    //display the info in English
                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.en.FENROBEXClient.xml"); 
                    // GetManifestResourceStream returns null when no resource with that name is
                    // embedded; the StreamReader constructor then throws ArgumentNullException,
                    // which lands in the outer catch.
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    // Closing the reader also closes the underlying resource stream.
                    sr.Close();
                    // English is registered and made the default before anything else, so it stays
                    // the fallback even if a later language or the settings value fails.
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.English);
                    FENROBEX.Server.Common.LanguagePack.Instance.SetDefaultLanguage(FENROBEX.Server.Common.LanguagePack.Language.English);

                    //Use the English strings for debugging as well
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.OriginalDebug);

                    //Load all the other languages before starting 
                    //the application
                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.fr.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.French);

                    // Each block below follows the same read, close and register pattern for one
                    // language. A missing or unreadable resource stops all the remaining loads,
                    // because they share the outer try.
                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.es.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.Spanish);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.de.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.German);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.zh.tra.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.ChineseTraditional);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.zh.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.ChineseSimplified);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.zh.tra.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.ChineseTraditional);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.ru.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.Russian);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.sv_SE.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.Swedish);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.ja.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.Japanese);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.pl.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.Polish);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.bg.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.Bulgarian);

                    lang = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROBEX.Client.Winform.Messages.pt.FENROBEXClient.xml");
                    sr = new StreamReader(lang);
                    langs = sr.ReadToEnd();
                    sr.Close();
                    FENROBEX.Server.Common.LanguagePack.Instance.InitializeLanguage(langs, FENROBEX.Server.Common.LanguagePack.Language.Portuguese);


                    // The setting holds an enum member name, for example "French", which
                    // Enum.Parse converts below.
                    string defaultLanguage = Properties.Settings.Default.Language;

                    // English is set in advance so the catch and the help lookup always have a
                    // language value to fall back on.
                    FENROBEX.Server.Common.LanguagePack.Language defaultLanguageEnumVal = FENROBEX.Server.Common.LanguagePack.Language.English;
                    try
                    {
                        // The debug language is shown as English, so both the enum value and the
                        // help folder name become "English".
                        if (defaultLanguage == "OriginalDebug")
                        {
                            defaultLanguage = FENROBEX.Server.Common.LanguagePack.Language.English.ToString();
                        }
                        // Enum.Parse is case-sensitive and throws ArgumentException for an unknown
                        // or empty name, and ArgumentNullException for null. A numeric string such
                        // as "2" is accepted and converted to that underlying value.
                        defaultLanguageEnumVal = (FENROBEX.Server.Common.LanguagePack.Language)Enum.Parse(typeof(FENROBEX.Server.Common.LanguagePack.Language), defaultLanguage);
                        FENROBEX.Server.Common.LanguagePack.Instance.SetDefaultLanguage(defaultLanguageEnumVal);

                        
                        Globals.Log.Report(LogType.Information, "Loaded " + defaultLanguage + " language", "system");

                    }
                    catch
                    {
                        // defaultLanguage still holds the rejected text at this point. For
                        // example, a setting of "Klingon" gives the path Help\Klingon\..., which
                        // does not exist, so the English help path is used below.
                        Globals.Log.Report(LogType.Error, "Failed to load " + defaultLanguage + ". Loading English language instead.", "system");
                        defaultLanguageEnumVal = FENROBEX.Server.Common.LanguagePack.Language.English;
                        FENROBEX.Server.Common.LanguagePack.Instance.SetDefaultLanguage(defaultLanguageEnumVal);
                    }

                    // Init help: use the help file of the selected language, or the English one if it is not found
                    sr = null;
                    langs = null;

                    // The help path is StartupPath\Help\<language name>\<help file>. A default
                    // language of French looks under Help\French.
                    string helpFile = Path.Combine(Application.StartupPath, @"Help\" + defaultLanguage + @"\PQSCADA_4.1_Help.chm");                    
                    if (!File.Exists(helpFile))
                    {
                        Globals.Log.Report(LogType.Error, "Help file couldn't be found: " + helpFile, "system");
                        // Only the localized path is checked for existence; this English fallback
                        // is assigned as built.
                        helpFile = Path.Combine(Application.StartupPath, @"Help\" + FENROBEX.Server.Common.LanguagePack.Language.English.ToString() + @"\PQSCADA_4.1_Help.chm");
                    }
                    else
                    {
                        Globals.Log.Report(LogType.Information, "Help file is: " + helpFile, "system");
                    }

                    // This point is reached only when every language load above succeeded.
                    Globals.HelpNamespace = helpFile;
                }
                catch
                {
                    // The text is fixed English because the failure may have left no translation
                    // loaded to look it up in.
                    string message = "The application failed to load the appropriate language." +
                                        " Please contact your system administrator for support.";

                    Globals.Log.Report(LogType.Error, "The application failed to load the appropriate language. Please contact your system administrator for support.", "system");
                    MessageBox.Show(null, message, "Language error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                // The built-in enum value stays selected unless an external skin assembly loads
                // and its name parses as a DefaultSkin member.
                DefaultSkin defaultSkin = DefaultSkin.FENROBEXSkin;

                string skin = string.Empty;
                // This raw setting value is passed to SetSkinStyle later on. The DLL lookup below
                // uses Globals.DefaultApplicationSkin instead.
                string sysSkinName = Properties.Settings.Default.DefaultApplicationSkin; 

                // Load short name skin from settings
                try
                {
                    skin = Globals.DefaultApplicationSkin;

                    // A skin name such as "Ocean" is looked for as <startup folder>\Ocean.dll.
                    if (!string.IsNullOrEmpty(skin))
                    {
                        // load dll from the current startup folder
                        string LibraryPath = Path.Combine(Application.StartupPath, skin + ".dll");

                        // Load the assembly dll
                        Assembly skinLibrary = null;
                        if (File.Exists(LibraryPath))
                        {
                            // LoadFile loads the assembly from that exact path.
                            skinLibrary = Assembly.LoadFile(LibraryPath);
                        }

                        if (skinLibrary != null)
                        {
                            // The first type is used only to reach its Assembly, which is
                            // skinLibrary itself. GetTypes can throw ReflectionTypeLoadException,
                            // and an assembly with no types makes index 0 throw; both errors go to
                            // the outer catch.
                            Type[] skinTypes = skinLibrary.GetTypes();
                            Type skinType = skinTypes[0];

                            SkinManager.Default.RegisterAssembly(skinType.Assembly);

                            try
                            {
                                // The assembly is already registered even when its name is not a
                                // DefaultSkin member; in that case the built-in FENROBEXSkin enum
                                // value stays selected.
                                defaultSkin = (DefaultSkin)Enum.Parse(typeof(DefaultSkin), skin);
                                Globals.Log.Report(LogType.Information, "Loaded " + skin + " skin.", "system");
                            }
                            catch (ArgumentException)
                            {
                                string skinMessage = string.Format("Error loading skin {0}. Loading default skin instead.", skin);
                                Globals.Log.Report(LogType.Warning, skinMessage, "system");
                            }
                        }
                        else // If the skin library is not found, load the default skin
                        {
                            // Every path that does not register an external skin registers the
                            // built-in FENROBEXSkin assembly, so the form's skin style always has
                            // something to resolve against.
                            DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.FENROBEXSkin).Assembly);
                        }
                    }
                    else // If skin is empty, load the default skin
                    {
                        // An empty skin name registers only the built-in skin assembly.
                        DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.FENROBEXSkin).Assembly);
                    }
                }
                catch
                {
                    // The built-in skin is registered before the error dialog. The dialog text is
                    // translated through the language pack set up above, or the English default.
                    DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.FENROBEXSkin).Assembly);

                    string message = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SkinError");
                    MessageBox.Show(null, message, "Skin error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                // Init the Repositories
                FENROBEXRepository.Instance.eProblemLoadingConfiguration += Instance_eProblemLoadingConfiguration;
                // The problem handler is attached on the line above, before this load, so that
                // errors raised while reading server configurations reach the warning dialog. The
                // load, init and start calls then run in that order.
                FENROBEXRepository.Instance.LoadServersConfigurations();
                FENROBEXRepository.Instance.InitRepositories();
                FENROBEXRepository.Instance.StartRepositories();

                // The main form is created only after the skin assemblies are registered, so its
                // look-and-feel can resolve the skin name.
                frmMain frm = new frmMain();
                
                frm.SelectedSkin = defaultSkin;
                frm.SelectedSkinName = sysSkinName;  

                try
                {
                    // If setting the style through the active look-and-feel throws, the form's own
                    // LookAndFeel is used instead.
                    frm.LookAndFeel.ActiveLookAndFeel.SetSkinStyle(sysSkinName);
                }
                catch
                {
                    frm.LookAndFeel.SetSkinStyle(sysSkinName);
                }

                // Form-border skinning is switched on only when the Windows major version is 5 or
                // lower.
                if (Environment.OSVersion.Version.Major <= 5)
                    SkinManager.EnableFormSkins();

                // The splash screen is closed from the form's Shown event, which fires after the
                // main form first appears.
                frm.Shown += new EventHandler(frm_SplashShown);

                Globals.Log.Report(LogType.Information, "PQSCADA Management Studio initialized successfully!", "system");

            try
            {

                // Run blocks until the main form closes. Any exception that escapes the message
                // loop is caught here, so Main returns normally.
                Application.Run(frm);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Raised by the repository with the path of the configuration file it could not load. The
        /// path is formatted into the translated text, which is shown as a warning with an empty
        /// caption.
        /// </summary>
        private static void Instance_eProblemLoadingConfiguration(string filePath)
        {
            string message = string.Format(FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_ConfigurationLoadError"), filePath);
            MessageBox.Show(null, message, string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        /// <summary>
        /// This checks the same setting used when the splash was shown, so CloseForm is called only
        /// when a splash screen exists.
        /// </summary>
        private static void frm_SplashShown(object sender, EventArgs e)
        {

            // Hide the splash screen when the application is shown.
            if (!Properties.Settings.Default.HideSplashScreen)
                FENROBEX.Client.Winform.UIElements.frmSplashScreen.CloseForm();
        }
    }
}
