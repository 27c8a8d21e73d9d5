/*
 * Wraps one System.AddIn add-in of type T in a host-side object that starts it, exposes its
 * settings and shuts it down. The token constructor copies name and version from the AddInToken
 * and calls StartAddon at once. StartAddon reads the add-in's qualification data into fields and
 * properties, builds AddOnDetails and, when the licence is valid, activates the add-in in a
 * separate process, a new AppDomain or the current AppDomain. Derived wrappers forward calls to
 * the protected Addon property and treat null as no active add-in. Dispose releases the add-in and
 * then its domain or process, and Start runs activation again with the stored flags.
 */
using System;
using System.Collections.Generic;
using System.AddIn.Hosting;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.AddOn.HostView;
using System.Diagnostics;
using System.Security.Policy;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers
{
    /// <summary>
    /// The IDisposable constraint on T lets Dispose release the add-in through its host view.
    /// GetAddOnType supplies the type recorded in AddOnDetails.
    /// </summary>
    public abstract class BaseWrapper<T> where T : IDisposable
    {
        public abstract AddOnTypeEnum GetAddOnType();

        #region Fields

        protected Version _Version;
        protected string _Name;
        protected string _Code;
        protected byte _PQZVersion = 1;
        private AppDomain _appDomain;
        private AddInToken _token;
        protected bool _isLicenceValid;
        protected bool _isEmbedded;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BaseWrapper class without an add-in token.
        /// </summary>
        /// <param name="isEmbedded">Is Embedded</param>
        internal BaseWrapper(bool isEmbedded)
        {
            _isEmbedded = isEmbedded;
            _Version = new Version(1, 0, 0, 0);
        }

        /// <summary>
        /// Initializes a new instance of the BaseWrapper class.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="isLicenceValid">Is Licence Valid</param>
        internal BaseWrapper(AddInToken token, bool isLicenceValid, bool isEmbedded)
        {
            if (token is null)
            {
                throw new ArgumentNullException("token");
            }
           
            _token = token;
            _isLicenceValid = isLicenceValid;
            _isEmbedded = isEmbedded;
            _Version = new Version(_token.Version);
            _Name = _token.Name;
            // StartAddon is virtual and runs here, before the derived constructor body, so an
            // override cannot rely on fields that the derived constructor sets.
            StartAddon(isLicenceValid, isEmbedded);

        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Activation order: RunInAnotherProcess equal to "true" wins over an Isolation key, and
        /// either wins over the current AppDomain. Isolation counts when the key is present,
        /// whatever its value. With no AddIn-segment qualifications none of the properties below
        /// are assigned, so IsRunOnLocal keeps its earlier value, false on first start.
        /// </summary>
        protected virtual void StartAddon(bool isLicenceValid, bool isEmbedded)
        {
            var displayName = string.Empty;
            var isProcessRequired = false;
            var platformName = string.Empty;
            var isDemandRequired = false;

            IDictionary<string, string> qualifications;
            if (_token.QualificationData.TryGetValue(AddInSegmentType.AddIn, out qualifications))
            {
                var code = string.Empty;
                if (qualifications.TryGetValue("AddOnCode", out code))
                {
                    _Code = code;
                }

                var pqzsupport = string.Empty;
                if (qualifications.TryGetValue("PQZVersion", out pqzsupport))
                {
                    byte pqzVersion = 1;
                    // _PQZVersion starts at 1. A value that is not numeric or falls outside
                    // 0..255, such as "300", fails the parse and leaves it unchanged.
                    if (byte.TryParse(pqzsupport, out pqzVersion))
                    {
                        _PQZVersion = pqzVersion;
                    }
                }

                var IsLicenceRequired = string.Empty;
                if (qualifications.TryGetValue("IsLicenceRequired", out IsLicenceRequired))
                {
                    // Only the exact lower-case "true" counts here, so "True" gives false. The
                    // checks further down lower-case the value first.
                    this.IsLicenseRequired = IsLicenceRequired == "true";
                }

                var IsRunInAnotherProcess = string.Empty;
                if (
                    qualifications.TryGetValue("RunInAnotherProcess", out IsRunInAnotherProcess)
                    )
                {
                    isProcessRequired = IsRunInAnotherProcess == "true";
                    // If AnotherProcessPlatform is absent, TryGetValue sets platformName to null
                    // and DefinePlatform returns Platform.Host.
                    qualifications.TryGetValue("AnotherProcessPlatform", out platformName);
                }

                if (
                    qualifications.ContainsKey("Isolation")
                    )
                {
                    isDemandRequired = true;
                }

                DoCopyIntelDLL = false;
                var copyIntelDLL = string.Empty;
                if (qualifications.TryGetValue("CompyIntelDLL", out copyIntelDLL) && copyIntelDLL.ToLower() == "true")
                {
                    DoCopyIntelDLL = true;
                }

                StsrtTaskWhenServiceStarts = false;
                var startWhenServiceStart = string.Empty;
                if (qualifications.TryGetValue("StartWhenServiceStart", out startWhenServiceStart) && startWhenServiceStart.ToLower() == "true")
                {
                    StsrtTaskWhenServiceStarts = true;
                }


                // RunOnLocal defaults to true. Only "false", in any case, turns it off, so "no" or
                // an empty value keeps it true.
                IsRunOnLocal = true;
                var runLocal = string.Empty;
                if (qualifications.TryGetValue("RunOnLocal", out runLocal) && runLocal.ToLower() == "false")
                {
                    IsRunOnLocal = false;
                }

                // A missing key sets displayName to null. An add-in with no AddIn-segment
                // qualifications keeps string.Empty.
                qualifications.TryGetValue("DisplayName", out displayName);
                
            }

            // AddOnDetails is rebuilt on every start, including when the licence is invalid, so
            // details exist even when no add-in is activated.
            AddOnDetails = new AddOnDetails(_token.Name, new Version(_token.Version), "", isLicenceValid, isEmbedded, GetAddOnType());

            AddOnDetails.DisplayName = displayName;

            // With an invalid licence Addon is not assigned. It stays null on first start, and
            // every forwarding wrapper method takes its null path.
            if (isLicenceValid)
            {
                if (isProcessRequired)
                {
                    AddInProcess process;
                    process = new AddInProcess(DefinePlatform(platformName));
                    // The add-in runs in a new external process of the chosen platform with full
                    // trust. Dispose later shuts this process down.
                    this.Addon = _token.Activate<T>(process, AddInSecurityLevel.FullTrust);
                }
                else if (isDemandRequired)
                {
                    this.Addon = _token.Activate<T>(CreateDomain(_token));

                }
                else
                {
                    this.Addon = _token.Activate<T>(AppDomain.CurrentDomain);
                }
            }


        }

        /// <summary>
        /// The match is exact and case-sensitive: "x64" or null gives Platform.Host, the same as
        /// the default case.
        /// </summary>
        private Platform DefinePlatform(string platform)
        {
            switch (platform)
            {
                case "X86":
                    return Platform.X86;
                case "X64":
                    return Platform.X64;
                case "Host":
                    return Platform.Host;
                case "AnyCpu":
                    return Platform.AnyCpu;
                case "ARM":
                    return Platform.ARM;
                default:
                    return Platform.Host;
            }
        }

        protected T Addon
        {
            get;
            set;
        }
      

        protected AppDomain CreateDomain(AddInToken token)
        {

            var ac = new AppDomainSetup();
            ac.ApplicationName = token.Name + token.Version;
            ac.ShadowCopyFiles = "true";
            ac.DisallowApplicationBaseProbing = true;
            ac.DisallowBindingRedirects = true;
            System.UriBuilder uri = new System.UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            // CodeBase is a file URI. Unescaping turns sequences such as %20 back into spaces, so
            // the path matches the folder on disk.
            string path = System.Uri.UnescapeDataString(uri.Path);
            ac.ApplicationBase = System.IO.Path.GetDirectoryName(path);

            // The new domain reuses the current domain's evidence and permission set. The empty
            // StrongName array lists no fully trusted assemblies.
            return AppDomain.CreateDomain(token.Name + token.Version, AppDomain.CurrentDomain.Evidence, ac, AppDomain.CurrentDomain.PermissionSet, new StrongName[0]);
        }


        #endregion // Methods
        #region IConnectorBase interface implementation
        public AddOnDetails AddOnDetails  {get; set;}
      
        /// <summary>
        /// The outer catch swallows every exception, so Dispose never throws. Addon is moved into a
        /// local and cleared first, so a repeated call finds null and returns at once.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (Addon != null)
                {
                    var addon = Addon;
                    Addon = default(T);
                    if (addon != null)
                    {
                        // The controller is fetched before addon.Dispose so the domain or process
                        // that hosts the add-in can still be reached afterwards.
                        var controller = AddInController.GetAddInController(addon);

                        try
                        {
                            addon.Dispose();
                        }
                        catch(Exception ex)
                        {
                            Trace.TraceWarning("Addin :Process id " + controller.AddInEnvironment.Process.ProcessId + " exception thrown on dispose: " + ex);
                        }

                        // An add-in in its own AppDomain is released by unloading that domain. One
                        // in the current domain skips this branch.
                        if (controller.AppDomain != null && controller.AppDomain != AppDomain.CurrentDomain)
                        {
                            AppDomain.Unload(controller.AppDomain);
                        }
                        else if (controller.AddInEnvironment.Process != null)
                        {
                            Trace.TraceWarning("Addin :Process id " + controller.AddInEnvironment.Process.ProcessId + " going to remove");

                            // The Process object is taken before Shutdown, while the id still
                            // names a running process, so WaitForExit can follow. GetProcessById
                            // throws for an id with no running process.
                            var process = Process.GetProcessById(controller.AddInEnvironment.Process.ProcessId);
                            if (!controller.AddInEnvironment.Process.IsCurrentProcess)
                            {
                                Trace.TraceWarning("Addin :Shutdown the addon ");
                                controller.AddInEnvironment.Process.Shutdown();
                                try
                                {
                                    Trace.TraceWarning("Addin :waiting the process finished ");
                                    process.WaitForExit();
                                    Trace.TraceWarning("Addin :adding process ended ");
                                }
 
                                catch(Exception ex)
                                {
                                    Trace.TraceError(ex.Message + " " + ex.StackTrace);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception )
            {
                
            }
        }

        #endregion
        public void ShutdownAddon()
        {
            Dispose();
        }
        /// <summary>
        /// Runs activation again with the flags from construction, rebuilding AddOnDetails and
        /// assigning Addon anew. After ShutdownAddon this restarts the add-in.
        /// </summary>
        public void Start()
        {
            StartAddon(_isLicenceValid, _isEmbedded);
        }

        public string GetName()
        {
            return _Name;
        }

        public Version GetAddOnVersion()
        {
            return _Version;

        }

        public string GetAddOnCode()
        {
            return _Code;

        }

      

        #region IConnectorBase interface


        public bool IsLicenseRequired
        {
            get; protected set;
        }

        public bool IsInitialized
        {
            get;

            set;

        }

        public bool DoCopyIntelDLL { get; protected set; }

        public bool IsRunOnLocal
        {
            get;
            protected set;
        }

        public bool StsrtTaskWhenServiceStarts { get; protected set; }

        #endregion
    }
}
