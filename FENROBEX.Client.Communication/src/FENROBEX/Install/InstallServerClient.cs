/*
 * Gives callers a WCF client for the install contract: the constructors pick the endpoint from
 * configuration, an explicit address or a binding, and both methods forward the install path over
 * the channel that ClientBase opens. Each returns the unsigned value the service sends back.
 */
namespace FENROBEX.Client.Communication.FENROBEX.Install {
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class InstallServerClient : global::System.ServiceModel.ClientBase<IInstallServer>, IInstallServer {
        
        /// <remarks/>
        public InstallServerClient() {
        }
        
        /// <remarks/>
        public InstallServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public InstallServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public InstallServerClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public InstallServerClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public uint Install(string installPath) {
            // Blocks until the service replies. Nothing here catches anything, so transport and
            // service faults reach the caller as the usual WCF exceptions.
            return base.Channel.Install(installPath);
        }
        
        /// <remarks/>
        public global::System.Threading.Tasks.Task<uint> InstallAsync(string installPath) {
            // Returns the channel's task as is, so any fault shows up only when the caller awaits
            // it.
            return base.Channel.InstallAsync(installPath);
        }
    }
}
