using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Communication;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Splash.Communication;
using FENROBEX.Data.PrivateLabel;
using FENROBEX.Translator;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Threading;

namespace FENROBEX.Splash.ViewModels
{
    public class SplashScreenViewModel : NotificationObject, IMessageReciever
    {
        private Dispatcher _dispatcher;
        private const string FENROBEX_IN_PROGRAM_FILES = "FENROBEX_Default_Files";

        public SplashScreenViewModel()
        {
            // The view model must be created on the UI thread, because every later update is
            // marshaled back to this dispatcher.
            this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            this.Message = TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Initializing", "Initializing");

            // Any exception while hosting is ignored, which leaves the splash without remote
            // messages.
            try
            {
                // The host gets this ready-made instance, so remote calls reach this view model;
                // security is off on the binding, so callers are not authenticated.
                ServiceHost serviceHost = new ServiceHost(new MessageServer(this));
                NetNamedPipeBinding defBinding = new NetNamedPipeBinding();
                defBinding.Security.Mode = NetNamedPipeSecurityMode.None;
                serviceHost.AddServiceEndpoint(typeof(ISplashCommunication), defBinding, new Uri("net.pipe://localhostSplashProcess"));
                serviceHost.Open();
            }
            catch (Exception)
            {
            }
        }

        public string Message { get; set; }
        public string AdditionalMessage { get; set; }

        public static string BaseDir
        {
            get
            {
                // Only the exact value "development" selects the solution's bin folder; any other
                // or missing value falls back to the roaming ApplicationData folder.
                string scadaEnv = Environment.GetEnvironmentVariable("SCADA_ENV");
                if (!String.IsNullOrEmpty(scadaEnv) && scadaEnv == "development")
                {
                    return Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin");
                }
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }
        }
        public string SplashScreenPath
        {
            get
            {
                return Path.Combine(BaseDir, @"FENROBEX\Configurations\Labels\Images\SplashScreen.jpg");
            }
        }
        public string Version
        {
            get
            {
                string result = string.Empty;
                string versionNumber = Assembly.GetEntryAssembly().GetName().Version.ToString();
                return result + TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Version", "Version") + " " + versionNumber;
            }
        }
        public string AllRightsReservedMessage
        {
            get
            {
                string companyName = FENROBEXPrivateLabel.Instance.CompanyName;
                string allRightsReserved = TranslationManager.Instance.TranslateOrSetDefault("Setup_Common_AllRightsReservedMsg", "All rights reserved.");
                return companyName + " " + allRightsReserved;
            }
        }

        public void UpdateMessage(string message)
        {
            // Invoke blocks the calling thread until the UI thread has applied the change.
            this._dispatcher.Invoke(new Action<string>(UpdateMessageThreadSafe), message);
        }
        public void UpdateAdditionalMessage(string message)
        {
            this._dispatcher.Invoke(new Action<string>(UpdateAdditionalMessageThreadSafe), message);
        }
        public void SubscribeViewTokenAddedEvent(IEventAggregator eventAggregator)
        {
        }

        internal void Clear()
        {
        }

        /// <summary>
        /// The auto-properties do not notify, so these helpers raise PropertyChanged explicitly
        /// after assigning.
        /// </summary>
        private void UpdateMessageThreadSafe(string message)
        {
            this.Message = message;
            RaisePropertyChanged("Message");
        }
        private void UpdateAdditionalMessageThreadSafe(string message)
        {
            this.AdditionalMessage = message;
            RaisePropertyChanged("AdditionalMessage");
        }

        /// <summary>
        /// Walks up from the given path, or the current directory, until a folder holds a .sln
        /// file, and returns null if the root is passed without a match; from C:\src\App\bin\Debug
        /// with C:\src\App.sln it returns C:\src.
        /// </summary>
        public static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new System.IO.DirectoryInfo(currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
                directory = directory.Parent;
            return directory;
        }

        public void ViewTokenAdded(ViewToken token)
        {
            this._dispatcher.Invoke(new Action<ViewToken>(ViewTokenAddedThreadSafe), token);
        }
        private void ViewTokenAddedThreadSafe(ViewToken token)
        {
            this.Message = token.ToolbarSettings.DisplayName + " " + TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Initializing", "Initializing");
            RaisePropertyChanged("Message");
        }


        /// <summary>
        /// MessageServer calls this on WCF threads, so the update is marshaled to the UI
        /// dispatcher.
        /// </summary>
        public void WriteMessage(string message)
        {
            this._dispatcher.Invoke(() =>
            {
                this.Message = message;
                RaisePropertyChanged("Message");
            });
        }
    }
}
