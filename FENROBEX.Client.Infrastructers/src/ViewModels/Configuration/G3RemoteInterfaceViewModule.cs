/*
 * Shows a G3 device's screen as an image and sends function-key presses to it through the
 * configuration service. Index -1 asks for the current screen, and key presses pass their index.
 * After loading, StartRefresh fetches the screen once a second. Two one-shot timers, started on
 * each StartRefresh, give the session a lifetime: after four minutes G3State becomes
 * "AboutToDisconnect". After five minutes it becomes "Disconnected" and polling stops. Timer and
 * service callbacks send G3State and screen changes through the dispatcher.
 */
using DevExpress.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G3;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using System.Windows.Threading;
using System.Timers;
using FENROBEX.Data.G3.Enums;
using Microsoft.Practices.Prism.Commands;
using System.Threading;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class G3RemoteInterfaceViewModule : DynamicLoadedConfigurationGroupBase
    {
        string _name;
        private IConfigurationService _configurationService;
        private Guid _componentID;
        private Dispatcher _dispatcher;
        /// <summary>
        /// Holds one of "Disconnected", "AboutToDisconnect" or "Connected"; the view binds to it
        /// through G3State.
        /// </summary>
        string _g3State = "Disconnected";
        private System.Timers.Timer _aboutToDisconnectTimer;
        private System.Timers.Timer _disconnectedTimer;

        /// <summary>
        /// The command parameter is the key index as text; text that is not a number is ignored.
        /// The command is disabled while a request is in progress (Loading state).
        /// </summary>
        public Microsoft.Practices.Prism.Commands.DelegateCommand<string> FCommand { get; set; }
        public BitmapImage CurrentScreen { get; set; }

        public G3ProductTypeEnum ProductCode { get; set; }

        public string G3State
        {
            get { return _g3State; }
            set
            {
                _g3State = value;
                RaisePropertyChanged("G3State");
            }
        }

        public G3RemoteInterfaceViewModule(BaseDataSourceConfiguration configuration, Guid componentID, Dispatcher dispatcher) : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("Inf_ConfigurationSectonName_RemoteInterface", "Remote Interface"), dispatcher)
        {
            _configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            _name = TranslationManager.Instance.TranslateOrSetDefault("Inf_ConfigurationSectonName_RemoteInterface", "Remote Interface");
            // 240000 ms (4 minutes) until the warning state and 300000 ms (5 minutes) until
            // disconnect; AutoReset false makes each fire once per start.
            _aboutToDisconnectTimer = new System.Timers.Timer(240000);
            _aboutToDisconnectTimer.Elapsed += AboutToDisconnectTimer_Elapsed;
            _disconnectedTimer = new System.Timers.Timer(300000);
            _disconnectedTimer.Elapsed += DisconnectedTimer_Elapsed;
            _aboutToDisconnectTimer.AutoReset = false;
            _disconnectedTimer.AutoReset = false;
            _componentID = componentID;
            _dispatcher = dispatcher;
            CurrentScreen = new BitmapImage();
            FCommand = new DelegateCommand<string>(f =>
            {
                int indexF;
                if (int.TryParse(f, out indexF))
                {
                    SendNewF(indexF);
                }
            }, s => VisualState != WizardVisualState.Loading);
            SupportRefreshOnSelection = true;
        }

        /// <summary>
        /// Runs on a timer thread, so the state change goes through the dispatcher; polling is then
        /// stopped until the next StartRefresh restarts both timers.
        /// </summary>
        private void DisconnectedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stop the refresh
            _dispatcher.Invoke(() => G3State = "Disconnected");
            _aboutToDisconnectTimer.Stop();
            _disconnectedTimer.Stop();
            StopRefresh();
        }

        /// <summary>
        /// Once set, the warning state is kept by successful polls until the next StartRefresh sets
        /// "Connected".
        /// </summary>
        private void AboutToDisconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _aboutToDisconnectTimer.Stop();
            _dispatcher.Invoke(() => G3State = "AboutToDisconnect");
        }

        /// <summary>
        /// Disables the keys while the key-press request runs, then returns to Content even if it
        /// threw; its response is not read here.
        /// </summary>
        private async void SendNewF(int index)
        {
            VisualState = WizardVisualState.Loading;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            FCommand.RaiseCanExecuteChanged();
            try
            {
                await _configurationService.GetG3Screen(Configuration.ServerKey, _componentID, index);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
            VisualState = WizardVisualState.Content;
            FCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Every call shown uses the default, so the error state and status text are always set;
        /// the command state is refreshed in either case.
        /// </summary>
        private void SetError(PQZStatus responseStatus, bool notifyState = true)
        {
            if (notifyState)
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = responseStatus.Description();
            }
            FCommand.RaiseCanExecuteChanged();
        }

        private void SetScreen(byte[] data)
        {
            try
            {
                VisualState = WizardVisualState.Content;
                NotificationMessage = String.Empty;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, which is why the stream can be
                // disposed right after it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                var stream = new MemoryStream(data);
                image.StreamSource = stream;
                image.EndInit();
                stream.Dispose();
                CurrentScreen = image;
                // CurrentScreen has no change notification of its own, so it is raised here after
                // the image is swapped.
                RaisePropertyChanged("CurrentScreen");
                FCommand.RaiseCanExecuteChanged();
            }
            catch (Exception e)
            {
                // If decoding fails, the old image stays, and the error text is shown while the
                // state remains Content.
                NotificationMessage = e.Message;
                UILoggerUtils.LogException(e, false);
            }

        }

        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            StopRefresh();

            // A failed product-type request sets the error state, but loading goes on; a later
            // successful screen fetch switches back to Content.
            var prodCodeResp = await ConfigurationService.GetG3ProductType(Configuration.ServerKey, _componentID);

            if (prodCodeResp.ResponseStatus == PQZStatus.OK)
            {
                ProductCode = prodCodeResp.Response;
                RaisePropertyChanged("ProductCode");
            }
            else
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = prodCodeResp.ResponseStatus.Description();
            }

            // Index -1 fetches the current screen without pressing any key.
            var response = await ConfigurationService.GetG3Screen(Configuration.ServerKey, _componentID, -1);

            if (response.ResponseStatus != PQZStatus.OK)
            {
                _dispatcher.Invoke(() => {
                    SetError(response.ResponseStatus);
                    G3State = "Disconnected";
                });
            }
            else
            {
                _dispatcher.Invoke(() => {
                    SetScreen(response.Response);
                    G3State = "Connected";
                });
            }

            // Polling is started only when the group is not already loaded.
            if (!IsLoaded)
            {
                StartRefresh();
            }
        }

        protected override async Task StartRefresh(CancellationToken ct)
        {
            // Stopping before starting resets both timers, so every refresh start gives a fresh
            // four- and five-minute window.
            _aboutToDisconnectTimer.Stop();
            _disconnectedTimer.Stop();
            _aboutToDisconnectTimer.Start();
            _disconnectedTimer.Start();
            _dispatcher.Invoke(() => G3State = "Connected");
            while (!ct.IsCancellationRequested)
            {
                var response = await ConfigurationService.GetG3Screen(Configuration.ServerKey, _componentID, -1);
                // Checked after the fetch so that a response arriving after StopRefresh does not
                // update the screen or state.
                if (ct.IsCancellationRequested)
                    return;

                if (response.ResponseStatus != PQZStatus.OK)
                {
                    _dispatcher.Invoke(() => {
                        SetError(response.ResponseStatus);
                        G3State = "Disconnected";
                    });
                }
                else
                {
                    _dispatcher.Invoke(() => {
                        SetScreen(response.Response);
                        if (G3State != "AboutToDisconnect")
                            G3State = "Connected";
                    });
                }
                // Sets the polling pace: about one screen fetch per second plus request time.
                await Task.Delay(1000);
            }
        }
    }
}
