/*
 * Runs Prism's MEF startup for the client. Before base.Run it starts a separate splash process,
 * connects to it over a named pipe, and runs the user-file and add-on upgrade, sending progress
 * text to the splash. Prism then builds the catalogs, container, shell and modules. Catalog
 * contents depend on FENROBEXClientGlobals.ApplicationType: Setup builds load four named module
 * assemblies, and other builds scan the Modules folder. After the modules initialize, the splash
 * is closed, the shell is shown and a SwitchModuleEvent picks the first module, from the startup
 * arguments or the build's default. The overrides share state in fields (the event aggregator, the
 * shell, the pipe factory and the splash process), so they rely on Prism calling them in its fixed
 * order.
 */
using FENROBEX.Client.Controls;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Communication;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Events.ViewTokenEvents;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.UISecurity;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.ViewModels;
using FENROBEX.Client.Views;
using FENROBEX.CommonUI.Security;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using DevExpress.Xpf.Grid.TreeList;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.DevDept;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client
{
    using System.ComponentModel.Composition.Primitives;
    using FENROBEX.CopyFilesOnStartup;

    /// <summary>
    /// Prism calls the overrides below in its own order during Run, and fields set by an earlier
    /// override are read by later ones.
    /// </summary>
    public class Bootstrapper : MefBootstrapper
    {
        /// <summary>
        /// Eight minutes expressed in milliseconds, that is 480000.
        /// </summary>
        private readonly int MAX_TIME_TO_INITIALIZE_CLIENT = (int)TimeSpan.FromMinutes(8).TotalMilliseconds;

        #region Fields

        /// <summary>
        /// Created with the bootstrapper, so the logger's constructor applies the workspace log
        /// settings before Prism starts. CreateLogger hands this same instance to Prism.
        /// </summary>
        private readonly ApplicationLogger _logger = new ApplicationLogger();

        private SplashScreenViewModel _splashScreenViewModel;

        /// <summary>
        /// Set by CreateShell and shown by InitializeModules, which Prism calls later.
        /// </summary>
        private ShellView _shell;

        /// <summary>
        /// Read from the container in ConfigureContainer. Activate and InitializeModules publish
        /// through it, so they depend on that step having run.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Stays null when the splash executable is not found. CloseSplashScreen kills the process
        /// only when this is set.
        /// </summary>
        private Process _splashProcess;

        /// <summary>
        /// Set by the first CreateChannel call that returns, even if the send after it then fails.
        /// WriteMessageToSplash checks it for null before sending.
        /// </summary>
        private ISplashCommunication _splashServer;

        /// <summary>
        /// Stays null when no splash was started. In that case the State read in CloseSplashScreen
        /// ends its first try block.
        /// </summary>
        private ChannelFactory<ISplashCommunication> _channelFactory;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Read by InitializeModules: null or empty opens the default module, otherwise the
        /// arguments go to Activate.
        /// </summary>
        public string[] Args { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Command-line arguments open the investigation view, routed through the system module in
        /// Setup builds; empty or null arguments do nothing.
        /// </summary>
        public void Activate(string[] args)
        {
            if (args == null
                || args.Length == 0)
            {
                return;
            }

            // The raw arguments travel inside the investigation event args, whichever module
            // receives the switch.
            var eventInvestigationModule = new SwitchToInvestigationEventArgs();
            eventInvestigationModule.Args = args;

            SwitchModulesEventsArgs switchArgs;
            // For example, a Setup build sends the switch to "SystemModule" with the investigation
            // args attached, and every other application type sends it to "InvestigationModule".
            switch (FENROBEXClientGlobals.ApplicationType)
            {
                case FENROBEXApplicationType.SETUP:
                    switchArgs = new SwitchModulesEventsArgs("SystemModule", eventInvestigationModule);
                    break;
                default:
                    switchArgs = new SwitchModulesEventsArgs("InvestigationModule", eventInvestigationModule);
                    break;
            }

            // Requires the event aggregator that ConfigureContainer fetched, so this must not run
            // before the container is set up.
            this._eventAggregator.GetEvent<SwitchModuleEvent>().Publish(switchArgs);
        }

        /// <summary>
        /// Prism calls this before the container is created, and every catalog added here feeds the
        /// MEF container built from it.
        /// </summary>
        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            // The client assembly and the infrastructure assembly are added for both build types.
            var coreAssemblyCatalog = new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(Bootstrapper).Assembly);
            this.AggregateCatalog.Catalogs.Add(coreAssemblyCatalog);
            var infrastructersAssemblyCatalog = new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(FENROBEX.Client.Infrastructers.RegionNames).Assembly);
            this.AggregateCatalog.Catalogs.Add(infrastructersAssemblyCatalog);

            // Setup builds load a fixed list of four module assemblies, paths relative to the
            // working directory; other builds load every assembly in the Modules folder.
            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.SETUP)
            {

                // Paths are relative to the current working directory. LoadFrom throws if a file
                // is missing, and this method does not catch it.
                var comModuleName = Path.Combine("Modules", "FENROBEX.Client.Communication.dll");
                var comModuleAsm = System.Reflection.Assembly.LoadFrom(comModuleName);
                this.AggregateCatalog.Catalogs.Add(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(comModuleAsm));

                var coreModuleName = Path.Combine("Modules", "FENROBEX.Client.CoreModule.dll");
                var coreModuleAsm = System.Reflection.Assembly.LoadFrom(coreModuleName);
                this.AggregateCatalog.Catalogs.Add(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(coreModuleAsm));

                var setupModuleName = Path.Combine("Modules", "FENROBEX.Client.SetupModule.dll");
                var setupModuleAsm = System.Reflection.Assembly.LoadFrom(setupModuleName);
                this.AggregateCatalog.Catalogs.Add(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(setupModuleAsm));

                var systemModuleName = Path.Combine("Modules", "FENROBEX.Client.SystemModule.dll");
                var systemModuleAsm = System.Reflection.Assembly.LoadFrom(systemModuleName);
                this.AggregateCatalog.Catalogs.Add(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(systemModuleAsm));
            }
            else
            {
                // Any assembly placed in the Modules folder is picked up without a code change.
                var directoryCatalog = new System.ComponentModel.Composition.Hosting.DirectoryCatalog("Modules");
                this.AggregateCatalog.Catalogs.Add(directoryCatalog);
            }

        }

        /// <summary>
        /// Prism attaches the behaviors from the returned factory to each region it creates.
        /// </summary>
        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            var defaultRegionBehaviours = base.ConfigureDefaultRegionBehaviors();
            // Adds the behavior to regions only when no behavior is already registered under that
            // key.
            defaultRegionBehaviours.AddIfMissing("AutoPopulateExportedViewsBehavior", typeof(AutoPopulateExportedViewsBehavior));
            return defaultRegionBehaviours;
        }

        protected override CompositionContainer CreateContainer()
        {
            return base.CreateContainer();
        }

        /// <summary>
        /// Runs after the container exists. The aggregator is cached here because Activate and
        /// InitializeModules read the field, not the container.
        /// </summary>
        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();
            this._eventAggregator = Container.GetExportedValue<IEventAggregator>();
            if (this._eventAggregator != null)
            {
                this._eventAggregator.GetEvent<ViewTokenAddedEvent>().Unsubscribe(this.ViewTokenAdded);
            }

            // The security provider gets the same aggregator and is installed before CreateShell
            // resolves the shell.
            UISecurityManager.Instance.SetProvider(new ClientSecurityProvider(this._eventAggregator));
        }

        protected override void ConfigureServiceLocator()
        {
            base.ConfigureServiceLocator();
        }

        public override void Run(bool runWithDefaultConfiguration)
        {
            // The splash screen and add-on upgrade run before Prism starts, so the user sees
            // progress during module loading.
            StartSplashScreen();
            try {
                // Opens a bundled empty DXF drawing with an Eyeshot model before Prism starts;
                // failures are only logged and startup continues.
                var emptyFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + ReadWriteFileAutodesk.COMPANY_NAME + @"\EmptyDrawing.DXF";
                // The path is the executable's folder plus a subfolder named by COMPANY_NAME. A
                // missing file or read error lands in the catch below.
                var par11 = ReadWriteFileAutodesk.Instance.GetReadAutodesk(emptyFile);
                var model1 = new devDept.Eyeshot.Model();
                model1.DoWork(par11);
            }
            catch (Exception ex) {
                UILoggerUtils.LogException(ex);
            }

            // Runs Prism's sequence: logger, catalogs, container, shell, and then
            // InitializeModules, which closes the splash.
            base.Run(runWithDefaultConfiguration);
        }

        protected override DependencyObject CreateShell()
        {
            // Resolving through MEF composes the shell's imports. The shell is only cached here
            // and shown later, once the modules have loaded.
            var shell = this.Container.GetExportedValue<ShellView>();
            this._shell = shell;
            return shell;
        }

        protected override ILoggerFacade CreateLogger()
        {
            // Returns the same instance made with the field, so the settings applied in its
            // constructor also govern Prism's own messages.
            return this._logger;
        }

        /// <summary>
        /// The splash screen closes only after all modules have initialized, then the shell is
        /// shown and the first module is chosen.
        /// </summary>
        protected override void InitializeModules()
        {
            base.InitializeModules();
            CloseSplashScreen();

            // Shown only after the splash is closed, so the two windows do not overlap on screen.
            this._shell.Show();

            // With no startup arguments the default module is opened; otherwise the arguments
            // choose the view, as for a redirected launch.
            if (this.Args == null || this.Args.Length == 0)
            {
                SwitchModulesEventsArgs switchArgs = null;
                switch (FENROBEXClientGlobals.ApplicationType)
                {
                    case FENROBEXApplicationType.SETUP:
                        switchArgs = new SwitchModulesEventsArgs("SystemModule", null);
                        break;
                    // Client and any unlisted type both open "InvestigationModule", and only Setup
                    // opens "SystemModule".
                    case FENROBEXApplicationType.Client:
                    default:
                        switchArgs = new SwitchModulesEventsArgs("InvestigationModule", null);
                        break;
                }

                this._eventAggregator.GetEvent<SwitchModuleEvent>().Publish(switchArgs);
            }
            else
            {
                this.Activate(this.Args);
            }

            // The client is marked loaded before the finished event is published, so subscribers
            // see the loaded state.
            FENROBEXClientGlobals.SetClientLoaded();
            this._eventAggregator.GetEvent<ClientInitializingProcessFinishedEvent>().Publish(EventArgs.Empty);
        }

        /// <summary>
        /// Every failure is caught. Failed connection attempts and upgrade errors are logged, and a
        /// missing executable or other error only shows a message box, so startup goes on without a
        /// splash.
        /// </summary>
        private void StartSplashScreen()
        {
            try
            {
                // Looked up next to the executing assembly, not in the working directory used for
                // the module paths.
                string splashPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FENROBEX.Client.Splash.exe");
                if (File.Exists(splashPath))
                {
                    try
                    {
                        this._splashProcess = new Process();
                        this._splashProcess.StartInfo.FileName = splashPath;
                        this._splashProcess.Start();

                        // The splash process hosts a named-pipe service; the client keeps
                        // connecting until the first message goes through.
                        NetNamedPipeBinding binding = new NetNamedPipeBinding();
                        // Transport security is switched off for this pipe binding.
                        binding.Security.Mode = NetNamedPipeSecurityMode.None;
                        EndpointAddress endpoint =
                          new EndpointAddress("net.pipe://localhostSplashProcess");
                        this._channelFactory = new ChannelFactory<ISplashCommunication>(binding, endpoint);

                        // Example: if the service first answers on the fourth attempt, three
                        // failures are logged, about 600 ms is spent sleeping and tryIndex ends at
                        // 3. After 50 failures the loop ends with gotService false and the upgrade
                        // still runs.
                        bool gotService = false;
                        int tryIndex = 0;
                        // At most 50 attempts 200 ms apart, about 10 seconds, while the splash
                        // process starts its service.
                        while (!gotService && tryIndex < 50)
                        {
                            try
                            {
                                // Each attempt creates a fresh channel, because a WCF channel
                                // faults after a failed call and cannot be reused.
                                this._splashServer = this._channelFactory.CreateChannel();
                                // The first message also serves as the connection test. Its text
                                // comes from TranslationManager, with an English default.
                                this._splashServer.SendMessage(TranslationManager.Instance.TranslateOrSetDefault("Info_CheckToUpdates", "Check for updates"));
                                gotService = true;
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                                Thread.Sleep(200);
                                tryIndex++;
                            }
                        }

                        // Reached only when the splash executable exists and started without
                        // throwing, so a missing splash file also skips the upgrade.
                        try
                        {
                            UILoggerUtils.Log("Start update addons", LogLevel.TraceVerbose);
                            // Upgrade progress messages are forwarded to the splash screen as they
                            // arrive.
                            UpgardeUserFilesAndAddOns.UpgradeUserData((string m) =>
                            {
                                this.WriteMessageToSplash(m);
                            });
                        }
                        catch (Exception exx1)
                        {
                            UILoggerUtils.LogException(exx1);
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }
                else
                {
                    // Without the splash executable, neither the pipe connection nor the add-on
                    // upgrade is attempted.
                    MessageBox.Show("FENROBEX.Client.Splash.exe not found, splash path: " + splashPath);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("Exception: "+ex.Message);
            }
        }

        /// <summary>
        /// Lock serialises calls on the channel; a missing splash connection drops the message
        /// silently.
        /// </summary>
        private void WriteMessageToSplash(string message)
        {
            try
            {
                // Locks on the bootstrapper instance, so any other code that locks the
                // bootstrapper also waits on splash sends.
                lock (this)
                {
                    // A send on a closed or faulted channel throws and is logged below rather than
                    // stopping the caller.
                    if (this._splashServer != null) this._splashServer.SendMessage(message);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private static void SplashErrorDataRecieved(object sender, DataReceivedEventArgs e)
        {
            Process p = (Process)sender;

            if (p.ExitCode != 0)
            {
                MessageBox.Show("SplashErrorDataRecieved");
            }
        }

        /// <summary>
        /// Close the factory gracefully when it can be closed, otherwise abort it; then kill the
        /// splash process. Each step ignores its own failures.
        /// </summary>
        private void CloseSplashScreen()
        {
            // Called only after every module has initialized, so the splash stays up for the whole
            // module load.
            try
            {
                // For example, a factory in the Faulted state is aborted, since Close would throw
                // there, while an Opened or Created factory is closed normally.
                if (this._channelFactory.State != CommunicationState.Faulted
                    && this._channelFactory.State != CommunicationState.Closing
                    && this._channelFactory.State != CommunicationState.Closed)
                {
                    this._channelFactory.Close();
                }
                else
                {
                    this._channelFactory.Abort();
                }
            }
            catch (Exception)
            {
            }

            // A separate try, so the process is still killed when closing the factory failed. Kill
            // on an already exited process throws and is ignored.
            try
            {
                if (this._splashProcess != null)
                {
                    this._splashProcess.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a splash line from the token's toolbar name. For example, a DisplayName of
        /// "Reports" with the default translation gives "Reports Initializing".
        /// </summary>
        private void ViewTokenAdded(ViewToken token)
        {
            try
            {
                // A null ToolbarSettings throws here and is logged instead of propagated.
                WriteMessageToSplash(token.ToolbarSettings.DisplayName + " " + TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Initializing", "Initializing"));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion Methods
    }
}
