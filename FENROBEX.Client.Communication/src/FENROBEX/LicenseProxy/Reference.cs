/*
 * Client proxy for the license service, offering a text request and a byte-array request in three
 * styles: blocking calls, Begin/End pairs, and event-based calls that raise a completed event. The
 * event-based path runs through ClientBase.InvokeAsync. A begin delegate unpacks the argument
 * array and calls the Begin method, an end delegate calls the End method and packs the reply into
 * a one-element array, and a completion callback wraps that array in a typed event-args object.
 * The cached delegate fields are shared state, reused by every later event-based call on the same
 * client.
 */
namespace FENROBEX.Client.Communication.FENROBEX.LicenseProxy {
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RequestXMLCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Holds the output array built by OnEndRequestXML; only index 0, the reply string, is ever
        /// read.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Built by OnRequestXMLCompleted from the InvokeAsyncCompletedEventArgs, so the error,
        /// cancel flag and user state come straight from the finished call.
        /// </summary>
        public RequestXMLCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                // Throws before the result is touched if the call failed or was cancelled.
                // AsyncCompletedEventArgs rethrows the error wrapped in a
                // TargetInvocationException, or raises InvalidOperationException when the call was
                // cancelled.
                this.RaiseExceptionIfNecessary();
                // The cast matches the string that OnEndRequestXML stored at index 0.
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RequestBinaryCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        public RequestBinaryCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                // Same pattern as the text result: the byte array is the sole element that
                // OnEndRequestBinary put there.
                return ((byte[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class FENROBEXLicenseServerClient : global::System.ServiceModel.ClientBase<IPQSLicenseServer>, IPQSLicenseServer {
        
        /// <summary>
        /// Created on the first RequestXMLAsync call and reused afterwards, so repeated calls do
        /// not allocate new delegates.
        /// </summary>
        private global::System.ServiceModel.ClientBase<IPQSLicenseServer>.BeginOperationDelegate onBeginRequestXMLDelegate;
        
        private global::System.ServiceModel.ClientBase<IPQSLicenseServer>.EndOperationDelegate onEndRequestXMLDelegate;
        
        /// <summary>
        /// Completion callback handed to InvokeAsync. ClientBase posts it through the
        /// synchronization context captured when the call started, so the event is raised there,
        /// for example on a UI thread.
        /// </summary>
        private global::System.Threading.SendOrPostCallback onRequestXMLCompletedDelegate;
        
        /// <summary>
        /// Binary counterparts of the three XML delegates, cached the same way by
        /// RequestBinaryAsync.
        /// </summary>
        private global::System.ServiceModel.ClientBase<IPQSLicenseServer>.BeginOperationDelegate onBeginRequestBinaryDelegate;
        
        private global::System.ServiceModel.ClientBase<IPQSLicenseServer>.EndOperationDelegate onEndRequestBinaryDelegate;
        
        private global::System.Threading.SendOrPostCallback onRequestBinaryCompletedDelegate;

        /// <remarks/>
        public FENROBEXLicenseServerClient() {
        }
        
        /// <remarks/>
        public FENROBEXLicenseServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public FENROBEXLicenseServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public FENROBEXLicenseServerClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public FENROBEXLicenseServerClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public event System.EventHandler<RequestXMLCompletedEventArgs> RequestXMLCompleted;
        
        /// <remarks/>
        public event System.EventHandler<RequestBinaryCompletedEventArgs> RequestBinaryCompleted;
        
        /// <remarks/>
        public string RequestXML(string request) {
            // Blocking call over the channel; exceptions from the service or transport propagate
            // to the caller.
            return base.Channel.RequestXML(request);
        }
        
        /// <remarks/>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public global::System.IAsyncResult BeginRequestXML(string request, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestXML(request, callback, asyncState);
        }
        
        /// <remarks/>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndRequestXML(global::System.IAsyncResult result) {
            return base.Channel.EndRequestXML(result);
        }
        
        /// <summary>
        /// Begin delegate for InvokeAsync. inValues is the array built in RequestXMLAsync, so index
        /// 0 must stay the request string.
        /// </summary>
        private global::System.IAsyncResult OnBeginRequestXML(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            string request = ((string)(inValues[0]));
            return this.BeginRequestXML(request, callback, asyncState);
        }
        
        private object[] OnEndRequestXML(global::System.IAsyncResult result) {
            // End delegate: wraps the reply in a one-element array, which becomes e.Results and,
            // from there, RequestXMLCompletedEventArgs.Result.
            string retVal = this.EndRequestXML(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRequestXMLCompleted(object state) {
            // With no subscribers the finished call is dropped silently, along with any error it
            // carried.
            if ((this.RequestXMLCompleted != null)) {
                // InvokeAsync passes its completion data as a plain object, so it is cast back to
                // read the results, error, cancellation and user state.
                global::System.ServiceModel.ClientBase<IPQSLicenseServer>.InvokeAsyncCompletedEventArgs e = ((global::System.ServiceModel.ClientBase<IPQSLicenseServer>.InvokeAsyncCompletedEventArgs)(state));
                this.RequestXMLCompleted(this, new RequestXMLCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void RequestXMLAsync(string request) {
            // Passes a null user state, so handlers cannot tell overlapping calls apart by their
            // state.
            this.RequestXMLAsync(request, null);
        }
        
        /// <remarks/>
        public void RequestXMLAsync(string request, object userState) {
            if ((this.onBeginRequestXMLDelegate == null)) {
                this.onBeginRequestXMLDelegate = new global::System.ServiceModel.ClientBase<IPQSLicenseServer>.BeginOperationDelegate(this.OnBeginRequestXML);
            }
            if ((this.onEndRequestXMLDelegate == null)) {
                this.onEndRequestXMLDelegate = new global::System.ServiceModel.ClientBase<IPQSLicenseServer>.EndOperationDelegate(this.OnEndRequestXML);
            }
            if ((this.onRequestXMLCompletedDelegate == null)) {
                this.onRequestXMLCompletedDelegate = new global::System.Threading.SendOrPostCallback(this.OnRequestXMLCompleted);
            }
            // Starts the call without blocking. The request is boxed into the input array that
            // OnBeginRequestXML unpacks, and userState comes back unchanged on the event args.
            base.InvokeAsync(this.onBeginRequestXMLDelegate, new object[] {
                        request}, this.onEndRequestXMLDelegate, this.onRequestXMLCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public byte[] RequestBinary(byte[] request) {
            return base.Channel.RequestBinary(request);
        }
        
        /// <remarks/>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public global::System.IAsyncResult BeginRequestBinary(byte[] request, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestBinary(request, callback, asyncState);
        }
        
        /// <remarks/>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public byte[] EndRequestBinary(global::System.IAsyncResult result) {
            return base.Channel.EndRequestBinary(result);
        }
        
        private global::System.IAsyncResult OnBeginRequestBinary(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            // Index 0 must match the single-element array built in RequestBinaryAsync.
            byte[] request = ((byte[])(inValues[0]));
            return this.BeginRequestBinary(request, callback, asyncState);
        }
        
        private object[] OnEndRequestBinary(global::System.IAsyncResult result) {
            // The reply bytes become results[0] for RequestBinaryCompletedEventArgs.
            byte[] retVal = this.EndRequestBinary(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRequestBinaryCompleted(object state) {
            // Completions with no subscribers are discarded, as with the XML event.
            if ((this.RequestBinaryCompleted != null)) {
                global::System.ServiceModel.ClientBase<IPQSLicenseServer>.InvokeAsyncCompletedEventArgs e = ((global::System.ServiceModel.ClientBase<IPQSLicenseServer>.InvokeAsyncCompletedEventArgs)(state));
                this.RequestBinaryCompleted(this, new RequestBinaryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void RequestBinaryAsync(byte[] request) {
            this.RequestBinaryAsync(request, null);
        }
        
        /// <remarks/>
        public void RequestBinaryAsync(byte[] request, object userState) {
            if ((this.onBeginRequestBinaryDelegate == null)) {
                this.onBeginRequestBinaryDelegate = new global::System.ServiceModel.ClientBase<IPQSLicenseServer>.BeginOperationDelegate(this.OnBeginRequestBinary);
            }
            if ((this.onEndRequestBinaryDelegate == null)) {
                this.onEndRequestBinaryDelegate = new global::System.ServiceModel.ClientBase<IPQSLicenseServer>.EndOperationDelegate(this.OnEndRequestBinary);
            }
            if ((this.onRequestBinaryCompletedDelegate == null)) {
                this.onRequestBinaryCompletedDelegate = new global::System.Threading.SendOrPostCallback(this.OnRequestBinaryCompleted);
            }
            // Same three-step flow as RequestXMLAsync, with the byte array as the single input
            // value.
            base.InvokeAsync(this.onBeginRequestBinaryDelegate, new object[] {
                        request}, this.onEndRequestBinaryDelegate, this.onRequestBinaryCompletedDelegate, userState);
        }
    }
}
