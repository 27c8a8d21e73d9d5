/*
 * Supplies the splash screen's texts: a progress message, an extra message, the image path, the
 * version and a rights line. Callers on any thread update the messages through methods that apply
 * the change on the dispatcher captured at construction and raise change notification. While
 * subscribed to the view-token event, each added token replaces the message with its display name
 * followed by the translated initializing text; Clear ends that subscription.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.ViewTokenEvents;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Data.PrivateLabel;
using FENROBEX.Translator;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace FENROBEX.Client.ViewModels
{
    public class SplashScreenViewModel : NotificationObject
    {
        #region Field


        /// <summary>
        /// This is the dispatcher of the constructing thread, and every message update is run
        /// through it with Invoke.
        /// </summary>
        private Dispatcher _dispatcher;
        private IEventAggregator _eventAggregator;
        #endregion

        #region CTR

        public SplashScreenViewModel()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            // Set before any binding reads it, so no change notification is needed here.
            Message = TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Initializing", "Initializing");
        }



        #endregion

        #region Property
        /// <summary>
        /// Both auto-properties raise no notification themselves. Bound views see changes only
        /// through the ThreadSafe methods, which set them and then raise PropertyChanged.
        /// </summary>
        public string Message { get; set; }
        public string AdditionalMessage { get; set; }

        public string SplashScreenPath
        {
            get
            {
                // Resolves to BaseDir\FENROBEX\Configurations\Labels\Images\SplashScreen.jpg.
                return Path.Combine(
                FENROBEXClientGlobals.BaseDir,
                  "FENROBEX",
                   "Configurations\\Labels\\Images\\SplashScreen.jpg");
            }
        }

        public string Version
        {
            get
            {
                string result = string.Empty;

                // Version.ToString gives all four parts, so the result reads as the translated
                // word, a space and major.minor.build.revision.
                string assemblyVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();

                result = $"{TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Version", "Version")} {assemblyVersion}";

                return result;
            }
        }


        public string AllRightsReservedMessage
        {
            get
            {
                string companyName = FENROBEXPrivateLabel.Instance.CompanyName;
                string allRightsReservedMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_Common_AllRightsReservedMsg", "All rights reserved.");

                // Company name and translated text joined by one space.
                string result = $"{companyName} {allRightsReservedMessage}";

                return result;
            }
        }
        #endregion

        #region Function public


        public void UpdateMessage(string message)
        {
            // Invoke blocks the caller until the UI thread has applied the message.
            _dispatcher.Invoke(new Action<string>(UpdateMessageThreadSafe), message);
        }


        public void UpdateAdditionalMessage(string message)
        {
            _dispatcher.Invoke(new Action<string>(UpdateAdditionalMessageThreadSafe), message);
        }


        /// <summary>
        /// SubscribeViewTokenAddedEvent
        /// </summary>
        public void SubscribeViewTokenAddedEvent(IEventAggregator eventAggregator)
        {
            // Stored so Clear can unsubscribe from the same aggregator. A null aggregator leaves
            // nothing subscribed, and Clear then does nothing.
            this._eventAggregator = eventAggregator;
            if (this._eventAggregator != null)
            {
                this._eventAggregator.GetEvent<ViewTokenAddedEvent>().Subscribe(ViewTokenAdded);
            }
        }

        #region Function Internals
        internal void Clear()
        {
            if (this._eventAggregator != null)
            {
                // This must be the same handler that was passed to Subscribe, or Prism cannot find
                // and remove the subscription.
                this._eventAggregator.GetEvent<ViewTokenAddedEvent>().Unsubscribe(ViewTokenAdded);
            }
        }
        #endregion

        #endregion

        #region Function private


        private void UpdateMessageThreadSafe(string message)
        {
            Message = message;
            RaisePropertyChanged("Message");
        }


        private void UpdateAdditionalMessageThreadSafe(string message)
        {
            AdditionalMessage = message;
            RaisePropertyChanged("AdditionalMessage");
        }
        #endregion

        #region Handle Event 

        /// <summary>
        /// Receive ViewTokenAddedEvent event, and show on Splash Screen
        /// </summary>
        public void ViewTokenAdded(ViewToken token)
        {
            _dispatcher.Invoke(new Action<ViewToken>(ViewTokenAddedThreadSafe), token);
        }

        private void ViewTokenAddedThreadSafe(ViewToken token)
        {
            // For a token whose display name is Reports, with the default text, this gives
            // "Reports Initializing".
            Message = string.Format("{0} {1}", token.ToolbarSettings.DisplayName, TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Initializing", "Initializing"));
            RaisePropertyChanged("Message");
        }

        #endregion
    }
}
