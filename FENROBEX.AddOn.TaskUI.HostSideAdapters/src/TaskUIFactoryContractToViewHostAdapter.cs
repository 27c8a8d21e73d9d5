using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.Contracts;
using FENROBEX.AddOn.TaskUI.HostView;

namespace FENROBEX.AddOn.TaskUI.HostSideAdapters
{
    /// <summary>
    /// The client's TaskUIFactory_HostView over the task UI contract; the wizards it returns are host views
    /// over wizard contracts.
    /// </summary>
    [HostAdapter]
    public class TaskUIFactoryContractToViewHostAdapter : TaskUIFactory_HostView
    {
        private readonly ITaskUIFactoryContract _contract;
        private readonly ContractHandle _handle;

        public TaskUIFactoryContractToViewHostAdapter(ITaskUIFactoryContract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException("contract");
            }
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            _contract.Init(commonConfigurationXml, customConfigurationXml);
        }

        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            IUIElementWrapperContract wrapper = _contract.GetUI(pqzConfiguration, binaryRequest, xmlRequest);
            return wrapper == null ? null : new UIElementWrapperContractToViewHostAdapter(wrapper);
        }

        public void Close()
        {
            _contract.Close();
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
