using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Views.Common;

namespace FENROBEX.AddOn.AddInSideAdapters
{
    /// <summary>
    /// The IAddOnBase part of every add-on adapter: hands the host's calls to the add-in view unchanged.
    /// </summary>
    public abstract class AddOnBaseViewToContractAdapter : ContractBase, IAddOnBaseContract
    {
        private readonly IAddOnBase _view;

        protected AddOnBaseViewToContractAdapter(IAddOnBase view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            _view = view;
        }

        public string Status
        {
            get { return _view.Status; }
        }

        public bool IsLicenseRequired
        {
            get { return _view.IsLicenseRequired; }
        }

        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _view.Initialize(configuration, binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest);
        }

        public string Request(string request)
        {
            return _view.Request(request);
        }

        public byte[] Request(byte[] request)
        {
            return _view.Request(request);
        }

        public void Dispose()
        {
            _view.Dispose();
        }
    }
}
