/*
 * Acts as a client-side site object that forwards calls to a remote server through a
 * FENROBEXServerProxy built from the server URL at construction. Report and status queries call
 * the server proxy directly and rethrow any exception as translated by
 * ClientExceptions.TranslateException. Parameter and operation calls build a typed request, wrap
 * it in a FENROBEXRequest addressed to this site's full path, send it through FENROBEXRequest, and
 * cast the first response item back to the expected type. Dispose releases the server proxy.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Site;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Security;

namespace FENROBEX.Server.Common.Proxy
{
    public class FENROBEXSiteRemoteProxy : IPQSSite, IDisposable
    {
        /// <summary>
        /// The physical name is sent with status queries; the full path below is the target
        /// component of each request wrapped by Request(BaseRequest).
        /// </summary>
        String _PhysicalName;
        String _FullPath;
        String _ServerURL;
        FENROBEXProxyFactory.Bindings _Binding;
        FENROBEXServerProxy _ServerProxy;
        Version _ServerVersion;

        FENROBEXServerProxy ServerProxy
        {
            get
            {
                return this._ServerProxy;
            }
        }

        public FENROBEXSiteRemoteProxy(String PhysicalName, String FullPath, String ServerURL, FENROBEXProxyFactory.Bindings Binding,
            SecurityMode SMode, bool IgnoreSSLErrors)
        {
            this._PhysicalName = PhysicalName;
            this._FullPath = FullPath;
            this._ServerURL = ServerURL;
            // The Uri constructor throws on a null or malformed URL, so a bad address fails here
            // rather than at the first call; the binding, security mode and SSL flag go to the
            // server proxy unchanged.
            this._ServerProxy = new FENROBEXServerProxy(new Uri(this._ServerURL), Binding, SMode, IgnoreSSLErrors);
        }

        #region IPQSSite Members

        public ICollection<ReportParameter> GetReportParameters(string physicalName, ReportInfo report)
        {
            try
            {
                // With no server proxy the method returns an empty list without calling out;
                // failures from the remote call are rethrown as whatever TranslateException
                // returns.
                if (this.ServerProxy != null)
                    return this.ServerProxy.GetReportParameters(physicalName, report);
                else
                    return new List<ReportParameter>();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        public string GetDefaultOutputFormat(string physicalName, ReportInfo report)
        {
            try
            {
                if (this.ServerProxy != null)
                    return this.ServerProxy.GetDefaultOutputFormat(physicalName, report);
                else
                    return string.Empty;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        public List<string> GetAllSupportedOutputFormats(string physicalName, ReportInfo report)
        {
            try
            {
                // This reads the field where the other report methods read the property; both give
                // the same value.
                if (this._ServerProxy != null)
                    return this._ServerProxy.GetAllSupportedOutputFormats(physicalName, report);
                else
                    return new List<string>();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        public List<ISolsaVelBase> GetComponents()
        {
            throw new NotImplementedException();
        }

        public SolsaVelType GetObjectType()
        {
            // Answered locally, without contacting the server.
            return SolsaVelType.Site;
        }

        public SolsaVelStatus GetStatus()
        {
            try
            {
                // Status is asked for by this proxy's own physical name, not by the name passed to
                // the report methods; with no server proxy it is Unknown.
                if (this.ServerProxy != null)
                    return this.ServerProxy.GetComponentStatus(this._PhysicalName);
                else
                    return SolsaVelStatus.Unknown;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        public string Ping()
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public bool StartSync(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public bool WaitForAllServicesRunning(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        public bool StopSync(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public bool WaitForAllServicesStopped(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public Version GetVersion()
        {
            throw new NotImplementedException();
        }

        public Version GetDatabaseVersion()
        {
            throw new NotImplementedException();
        }

        public SolsaVelDescriptor GetComponentDescriptor()
        {
            throw new NotImplementedException();
        }

        public string GetPhysicalName()
        {
            throw new NotImplementedException();
        }

        public string GetVirtualName()
        {
            throw new NotImplementedException();
        }

        public int GetLastEventID()
        {
            throw new NotImplementedException();
        }

        public int GetLastPQEventID()
        {
            throw new NotImplementedException();
        }

        public int GetLastSystemEventID()
        {
            throw new NotImplementedException();
        }

        public EventBase GetEvent(int EventID)
        {
            throw new NotImplementedException();
        }

        public List<EventBase> GetEvents(RequestResponse.Common.EventRequest Request)
        {
            throw new NotImplementedException();
        }

        #endregion


        #region ISolsaVelBase Members

        public FENROBEXResponse FENROBEXRequest(RequestResponse.FENROBEXRequestGroup.FENROBEXRequest Request)
        {
            // Overwrites the caller's SoftwareID with "PQSCADA" before sending, so the passed
            // request is changed in place; unlike the report methods, exceptions here are not
            // translated.
            Request.ClientInfo.SoftwareID = "PQSCADA";
            if (this.ServerProxy != null)
                return this.ServerProxy.FENROBEXRequest(Request);
            else
                return new FENROBEXResponse();
        }

        public string Request(string Request)
        {
            throw new NotImplementedException();
        }

        public void Refresh()
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Wraps one typed request in a single RequestItem aimed at _FullPath and returns the
        /// ResponseData of the first response item, or null when the server answered with no items.
        /// Callers cast the result and treat a type mismatch the same as null.
        /// </summary>
        IResponse Request(BaseRequest Request)
        {
            FENROBEXRequest CRequest = new FENROBEXRequest();
            CRequest.ClientInfo.SoftwareID = "PQSCADA";
            RequestItem Item = new RequestItem();
            Item.RequestData = Request;
            Item.TargetComponents.Add(this._FullPath);
            CRequest.RequestItems.Add(Item);
            FENROBEXResponse Response = FENROBEXRequest(CRequest);
            if (Response.ResponseItems.Count == 0)
                return null;
            ResponseItem RItem = Response.ResponseItems[0];
            return RItem.ResponseData;
        }

        #region ISiteBase Members

        public object GetParameter(SiteParameter Parameter)
        {
            // Builds a one-element list and indexes the result, so a null result from
            // GetParameters throws NullReferenceException and a reply without this key throws
            // KeyNotFoundException.
            List<SiteParameter> Parameters = new List<SiteParameter>(1);
            Parameters.Add(Parameter);
            Dictionary<SiteParameter, object> ResultSet = this.GetParameters(Parameters);
            return ResultSet[Parameter];
        }

        public Dictionary<SiteParameter, object> GetParameters(List<SiteParameter> Parameters)
        {
            // Each parameter is added through AddParameter; the reply's dictionary is returned as
            // is, and null comes back when the reply is missing or is not a
            // SiteGetParametersResponse.
            SiteGetParametersRequest Req = new SiteGetParametersRequest(Guid.Empty);
            foreach (SiteParameter P in Parameters)
                Req.AddParameter(P);

            SiteGetParametersResponse ResponseMessage = this.Request(Req) as SiteGetParametersResponse;
            if (ResponseMessage == null)
                return null;
            return ResponseMessage.Parameters;
        }

        public object SetParameter(SiteParameter Parameter, object Value)
        {
            // Same single-item pattern as GetParameter: the returned value is the server's entry
            // for this parameter, and a null or incomplete reply throws on the lookup.
            Dictionary<SiteParameter, object> P1 = new Dictionary<SiteParameter, object>(1);
            P1.Add(Parameter, Value);
            Dictionary<SiteParameter, object> R1 = this.SetParameters(P1);
            return R1[Parameter];
        }

        public Dictionary<SiteParameter, object> SetParameters(Dictionary<SiteParameter, object> Parameters)
        {
            SiteSetParametersRequest Req = new SiteSetParametersRequest(Guid.Empty);
            foreach (KeyValuePair<SiteParameter, object> P1 in Parameters)
                Req.Parameters.Add(P1.Key, P1.Value);
            // Returns null when the reply is missing or of another type, otherwise the parameter
            // map the server sent back.
            SiteSetParametersResponse ResponseMessage = this.Request(Req) as SiteSetParametersResponse;
            if (ResponseMessage == null)
                return null;
            return ResponseMessage.Parameters;
        }

        public object RequestOperation(OperationRequestType OperationType, Dictionary<string, object> Parameters)
        {
            SiteOperationRequest Req = new SiteOperationRequest(Guid.Empty);
            // Sends exactly one operation and returns the Response of the first result, or null if
            // no reply or no results came back.
            Req.Operations.Add(new OperationRequest<OperationRequestType>.Operation(OperationType, Parameters));
            SiteOperationResponse ResponseMessage = this.Request(Req) as SiteOperationResponse;
            if (ResponseMessage == null || ResponseMessage.OperationsResults.Count == 0)
                return null;
            return ResponseMessage.OperationsResults[0].Response;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The server proxy created in the constructor is the only resource released here.
            this._ServerProxy.Dispose();
        }

        #endregion
    }
}
