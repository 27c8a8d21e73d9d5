// The client's user settings (Settings.settings and its generated class are not in the sources): the settings
// the client reads and writes, typed from its callers, saved per user by the framework's LocalFileSettingsProvider.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Security.Cryptography;
using FENROBEX.Server.Common.Security;

namespace FENROBEX.Client.Winform.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool EnableFontCorrection
        {
            get { return (bool)this["EnableFontCorrection"]; }
            set { this["EnableFontCorrection"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HideSplashScreen
        {
            get { return (bool)this["HideSplashScreen"]; }
            set { this["HideSplashScreen"] = value; }
        }

        /// <summary>A LanguagePack.Language name.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("English")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("FENROBEXSkin")]
        public string DefaultApplicationSkin
        {
            get { return (string)this["DefaultApplicationSkin"]; }
            set { this["DefaultApplicationSkin"] = value; }
        }

        [UserScopedSetting]
        public StringCollection ServersURLs
        {
            get { return (StringCollection)this["ServersURLs"]; }
            set { this["ServersURLs"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("SQL Server")]
        public string DatabaseEngine
        {
            get { return (string)this["DatabaseEngine"]; }
            set { this["DatabaseEngine"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string DatabaseServerName
        {
            get { return (string)this["DatabaseServerName"]; }
            set { this["DatabaseServerName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DatabaseUsername
        {
            get { return (string)this["DatabaseUsername"]; }
            set { this["DatabaseUsername"] = value; }
        }

        /// <summary>Saved encrypted with Encryption's DES, as the servers file keeps its login passwords. A saved
        /// value that does not decrypt was saved in clear by an earlier client and is read as it stands.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DatabasePassword
        {
            get
            {
                string saved = (string)this["DatabasePassword"];
                try { return Encryption.DecryptDataWithDES(saved); }
                catch (FormatException) { return saved; }
                catch (CryptographicException) { return saved; }
            }
            set { this["DatabasePassword"] = Encryption.EncryptDataWithDES(value); }
        }

        /// <summary>0 low, 1 medium, else high.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SecurityLevel
        {
            get { return (int)this["SecurityLevel"]; }
            set { this["SecurityLevel"] = value; }
        }

        /// <summary>Ticks of the user's offset from GMT.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public long GMTOffset
        {
            get { return (long)this["GMTOffset"]; }
            set { this["GMTOffset"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsSystemTime
        {
            get { return (bool)this["IsSystemTime"]; }
            set { this["IsSystemTime"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public int RefreshScreenIntervalInMilliSeconds
        {
            get { return (int)this["RefreshScreenIntervalInMilliSeconds"]; }
            set { this["RefreshScreenIntervalInMilliSeconds"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MinimizeToSystemTray
        {
            get { return (bool)this["MinimizeToSystemTray"]; }
            set { this["MinimizeToSystemTray"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int MaxAmountOfDisplayedPopups
        {
            get { return (int)this["MaxAmountOfDisplayedPopups"]; }
            set { this["MaxAmountOfDisplayedPopups"] = value; }
        }

        /// <summary>0 normal, 1 maximized.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormState
        {
            get { return (int)this["MainFormState"]; }
            set { this["MainFormState"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Point MainFormLocation
        {
            get { return (Point)this["MainFormLocation"]; }
            set { this["MainFormLocation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Size MainFormSize
        {
            get { return (Size)this["MainFormSize"]; }
            set { this["MainFormSize"] = value; }
        }

        /// <summary>Physical names of the components shown in the tree.</summary>
        [UserScopedSetting]
        public StringCollection VisibleComponents
        {
            get { return (StringCollection)this["VisibleComponents"]; }
            set { this["VisibleComponents"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsLockOpen
        {
            get { return (bool)this["IsLockOpen"]; }
            set { this["IsLockOpen"] = value; }
        }
    }
}
