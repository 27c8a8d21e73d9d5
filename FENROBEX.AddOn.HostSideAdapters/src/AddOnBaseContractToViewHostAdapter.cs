using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.HostView;

namespace FENROBEX.AddOn.HostSideAdapters
{
    /// <summary>
    /// The IAddOnBase part of every add-on host adapter: hands the host's calls to the contract and holds the
    /// contract alive until the host disposes the add-on.
    /// </summary>
    public abstract class AddOnBaseContractToViewHostAdapter : IAddOnBase
    {
        private readonly IAddOnBaseContract _contract;
        private readonly ContractHandle _handle;

        protected AddOnBaseContractToViewHostAdapter(IAddOnBaseContract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException("contract");
            }
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public string Status
        {
            get { return _contract.Status; }
        }

        public bool IsLicenseRequired
        {
            get { return _contract.IsLicenseRequired; }
        }

        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _contract.Initialize(configuration, binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest);
        }

        public string Request(string request)
        {
            return _contract.Request(request);
        }

        public byte[] Request(byte[] request)
        {
            return _contract.Request(request);
        }

        public void Dispose()
        {
            try
            {
                _contract.Dispose();
            }
            finally
            {
                _handle.Dispose();
            }
        }
    }
}
