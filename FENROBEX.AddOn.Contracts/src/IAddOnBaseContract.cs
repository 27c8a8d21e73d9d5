using System;
using System.AddIn.Contract;

namespace FENROBEX.AddOn.Contracts
{
    /// <summary>
    /// The members every add-on contract carries: those of IAddOnBase in the host view (FENROBEX.AddOn.HostView) and
    /// the add-in view (FENROBEX.AddOn.Views).
    /// </summary>
    public interface IAddOnBaseContract : IContract
    {
        string Status { get; }

        void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest);

        string Request(string request);

        byte[] Request(byte[] request);

        bool IsLicenseRequired { get; }

        void Dispose();
    }
}
