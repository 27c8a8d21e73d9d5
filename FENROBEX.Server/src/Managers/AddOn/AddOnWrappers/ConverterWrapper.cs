/*
 * Exposes a converter add-in through IConverter by forwarding each call to the activated add-in.
 * When no add-in is active, because the licence was invalid or the wrapper was disposed, each
 * method returns a neutral value instead. That value is a null status, a null response, NaN for
 * progress or "No licence" as status, and out parameters are set to empty or null first.
 * IsInitialized becomes true once InitiateConverter has been forwarded.
 */
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.HostView.Converter;
using FENROBEX.Data.Common.AddOns;
namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers
{
    public class ConverterWrapper : BaseWrapper<IConverter>, IConverter
    {
        #region Constructor
        /// <summary>
        /// The base constructor has already read the qualifications and activated the add-in before
        /// this body runs. isEmbedded defaults to false.
        /// </summary>
        public ConverterWrapper(AddInToken token, bool isLicenceValid, bool isEmbedded = false)
            :
            base(token, isLicenceValid, isEmbedded)
        {

        }
        #endregion // Constructor
        #region IConverter Members

        public override AddOnTypeEnum GetAddOnType()
        {
            return AddOnTypeEnum.Converter;
        }


        public double GetReadingPercentage(Guid ID)
        {
            if (Addon != null)
                return Addon.GetReadingPercentage(ID);

            // NaN means no progress is available. Callers test it with double.IsNaN, because any
            // plain comparison with NaN is false.
            return double.NaN;
        }

        public IOperationStatus InitiateConverter(string configuration, IEnumerable<Stream> inputStreams, out Guid ID)
        {
            // An out parameter must be assigned on every path, so ID is Guid.Empty when no add-in
            // is active. When the call is forwarded, the add-in's value replaces it.
            ID = Guid.Empty;
            if (Addon != null)
            {
                var result = Addon.InitiateConverter(configuration, inputStreams, out ID);
                // Set whatever status the add-in returned, as long as the call completed without
                // throwing.
                IsInitialized = true;
                return result;
            }

            return null;
        }

        public IOperationStatus GetNextRecord(Guid ID, ref Stream outputStream, out List<string> log)
        {
            // An empty list is assigned so the no-add-in path never hands back a null log. When
            // the call is forwarded, the add-in's own out value replaces it.
            log = new List<string>();
            if (Addon != null)
                return Addon.GetNextRecord(ID, ref outputStream, out log);

            return null;
        }

        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, ref Stream outputStream, out List<string> log)
        {
            log = new List<string>();
            if (Addon != null)
                return Addon.ConvertToPQZ(configuration, inputStreams, ref outputStream, out log);

            return null;
        }

        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, out byte[] output, out List<string> log)
        {
            log = new List<string>();
            // output is null on the no-add-in path, where the returned status is null too. Callers
            // check the status before reading output.
            output = null;
            if (Addon != null)
                return Addon.ConvertToPQZ(configuration, inputStreams, out output, out log);

            return null;
        }

        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, out string output, out List<string> log)
        {
            log = new List<string>();
            output = null;
            if (Addon != null)
                return Addon.ConvertToPQZ(configuration, inputStreams, out output, out log);

            return null;
        }

        public IOperationStatus ConvertFromPQZ(string configuration, Stream inputStream, IEnumerable<Stream> outputStreams, out List<string> log)
        {
            log = new List<string>();
            if (Addon != null)
                return Addon.ConvertFromPQZ(configuration, inputStream, outputStreams, out log);

            return null;
        }

        public IOperationStatus ConvertFromPQZ(string configuration, byte[] inputPQZ, IEnumerable<Stream> output, out List<string> log)
        {
            log = new List<string>();
            if (Addon != null)
                return Addon.ConvertFromPQZ(configuration, inputPQZ, output, out log);

            return null;
        }

        public IOperationStatus ConvertFromPQZ(string configuration, string inputXML, IEnumerable<Stream> output, out List<string> log)
        {
            log = new List<string>();
            if (Addon != null)
                return Addon.ConvertFromPQZ(configuration, inputXML, output, out log);

            return null;
        }

        #endregion

        #region IConnectorBase


        public string Status
        {
            get
            {
                if (Addon == null)
                {
                    return "No licence";
                }
                else
                {
                    return Addon.Status;
                }
            }
        }

       
       

        /// <summary>
        /// The arguments are not forwarded and IsInitialized is not set here. Within this class it
        /// changes only through InitiateConverter.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
           
        }

        public string Request(string request)
        {
            if (Addon == null)
                return null;
            return Addon.Request(request);
        }

        public byte[] Request(byte[] request)
        {
            if (Addon == null)
                return null;
            return Addon.Request(request);
        }

        #endregion  // IConnectorBase
    }
}
