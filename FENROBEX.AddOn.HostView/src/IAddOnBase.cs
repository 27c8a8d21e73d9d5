using System;

namespace FENROBEX.AddOn.HostView
{
    /// <summary>
    /// Initialize receives both callback-style and blocking request delegates, each for binary and
    /// text payloads, so an add-on can reach the host either way.
    /// </summary>
    public interface IAddOnBase:IDisposable
    {
        /// <summary>
        /// return the state of the addon
        /// </summary>
        string Status { get; }

        /// <summary>
        /// Initialize the addon whether converter or gateway
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="binaryAsyncRequest"></param>
        /// <param name="xmlAsyncRequest"></param>
        /// <param name="binaryRequest"></param>
        /// <param name="xmlRequest"></param>
        void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest);

        /// <summary>
        /// These overloads differ only by payload type: a string for text or XML and a byte array
        /// for binary.
        /// </summary>
        string Request(string request);

        byte[] Request(byte[] request);

        /// <summary>
        /// Indicates if the component is required a serial number
        /// </summary>
        /// <returns></returns>
        bool IsLicenseRequired { get; }
    }
}
